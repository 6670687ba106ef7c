/*
 * Emits a dust particle burst where hard impacts touch this collider. While a replay is recording,
 * it also stores the burst as a "ShowDust" event, whose parameter string ShowDust parses to emit
 * the same burst again.
 */
using ReplaySystem;
using UnityEngine;

[RequireComponent(typeof (Collider))]
public class Ground : MonoBehaviour
{
    private string _path;

    [SerializeField] private string _particleName = "dust";
    [SerializeField] private float _minForceToParticle = 26f;

    private void Start()
    {
        _path = ReplayManager.GetGameObjectPath(transform);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Impact strength is the relative speed plus the other body's own speed, truncated to an
        // int.
        var force = (int)(collision.relativeVelocity.magnitude + collision.rigidbody.velocity.magnitude);

        var particle = ParticlesManager.Get(_particleName);
        if (particle == null || force < _minForceToParticle)
            return;

        // Force 40 on mass 2 gives 40*(1+1.5)/200 = 0.5; a bomb would get 0.05.
        float amount = force*(1 + collision.rigidbody.mass*0.75f)/200;
        if (collision.gameObject.GetComponent<Bomb>())
            amount*= 0.1f;

        // Format: the amount, then up to three "_x;y;z" contact points.
        var events = amount.ToString();
        for (int i = 0; i < collision.contacts.Length && i < 3; i++)
        {
            particle.Emit(collision.contacts[i].point, 0f, amount);
            events += "_" + collision.contacts[i].point.x + ";" + collision.contacts[i].point.y + ";" + collision.contacts[i].point.z;
        }

        if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
            Game.Instanse.ReplayManager.AddEvent(_path, "ShowDust", events);
    }

    public void ShowDust(string parameters)
    {
        var particle = ParticlesManager.Get(_particleName);
        if (particle == null)
            return;

        // The first part is the amount and each further part is one point, matching the string
        // built in OnCollisionEnter.
        var splits = parameters.Split('_');
        var amount = float.Parse(splits[0]);
        for (int i = 1; i < splits.Length; i++)
        {
            var vals = splits[i].Split(';');
            var point = new Vector3(float.Parse(vals[0]), float.Parse(vals[1]), float.Parse(vals[2]));
            particle.Emit(point, 0f, amount);
        }
    }
}
