using UnityEngine;

/// <summary>
/// Turns its body at a steady speed (degrees per second, counter-clockwise) while a game runs.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class AngularVelocity : MonoBehaviour
{
    [SerializeField] private float _velocity;

    private Rigidbody _rigidbody;

    public float Velocity
    {
        get { return _velocity; }
        set { _velocity = value; }
    }

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        // Like Pendulum, it stays still outside a game, so the editor and the menu keep its angle.
        if (Game.Instanse == null)
            return;

        _rigidbody.MoveRotation(_rigidbody.rotation * Quaternion.Euler(0f, 0f, _velocity * Time.fixedDeltaTime));
    }
}
