using UnityEngine;

/// <summary>
/// A particle effect that ParticlesManager finds by its object's name. Each Emit moves the system to
/// the point and emits a share of its count.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticleElement : MonoBehaviour
{
    [SerializeField] private int _count = 20;

    private ParticleSystem _particleSystem;

    private void Awake()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Angle turns the emitter about z; an amount of 1 emits the whole count, 0.5 half of it.
    /// </summary>
    public void Emit(Vector3 position, float angle, float amount)
    {
        var count = Mathf.RoundToInt(_count * amount);
        if (count <= 0)
            return;

        transform.position = position;
        transform.eulerAngles = new Vector3(0f, 0f, angle);
        _particleSystem.Emit(count);
    }
}
