using UnityEngine;

/// <summary>
/// Prefab type of the score panel's elements; nothing calls it.
/// </summary>
public class ScoreElement : MonoBehaviour
{
}
