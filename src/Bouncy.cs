using UnityEngine;

/// <summary>
/// Marks a bouncy ground. The bounce itself comes from its collider's physics material; App keeps the
/// ground's own colour.
/// </summary>
public class Bouncy : MonoBehaviour
{
}
