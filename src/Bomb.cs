using ReplaySystem;
using UnityEngine;

/// <summary>
/// Explodes once on a hard hit: pushes every body within the radius away, damages doll parts and
/// tears vehicle parts off, more the nearer they are.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class Bomb : MonoBehaviour
{
	[SerializeField] private float _minHitVelocity = 10f;
	[SerializeField] private float _radius = 5f;
	[SerializeField] private float _force = 30f;
	[SerializeField] private int _damage = 500;
	[SerializeField] private string _particleName = "Crash";

	private bool _exploded;

	private void OnCollisionEnter(Collision collision)
	{
		if (_exploded || collision.relativeVelocity.magnitude < _minHitVelocity)
		{
			return;
		}
		Explode();
	}

	private void Explode()
	{
		_exploded = true;
		GetComponent<Collider>().enabled = false;

		foreach (var body in FindObjectsOfType<Rigidbody>())
		{
			var offset = body.position - transform.position;
			if (body.gameObject == gameObject || offset.magnitude > _radius)
			{
				continue;
			}
			// Full strength at the centre, none at the radius.
			var strength = 1f - offset.magnitude / _radius;
			body.AddForce(offset.normalized * _force * strength, ForceMode.VelocityChange);

			var dollPart = body.GetComponent<DollPart>();
			if (dollPart != null)
			{
				dollPart.Damage((int)(_damage * strength), new[] {body.position}, 1f);
			}
			var vehiclePart = body.GetComponent<VehiclePart>();
			if (vehiclePart != null)
			{
				vehiclePart.Break();
			}
		}

		ShowExplosion();
		if (Game.Instanse == null)
		{
			return;
		}
		if (Game.Instanse.ReplayManager.IsRecording)
		{
			Game.Instanse.ReplayManager.AddEvent(ReplayManager.GetGameObjectPath(transform), "ShowExplosion");
		}
		if (Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.TNT)
		{
			App.UserData.GoalValue.Add(1);
		}
	}

	/// <summary>
	/// The visible side of the explosion, also played by the replay: the particles, and the bomb's
	/// sprites fade out.
	/// </summary>
	public void ShowExplosion()
	{
		var particle = ParticlesManager.Get(_particleName);
		if (particle != null)
		{
			particle.Emit(transform.position, 0f, 1f);
		}
		foreach (var sprite in GetComponentsInChildren<SpriteRenderer>())
		{
			var color = sprite.color;
			color.a = 0f;
			sprite.color = color;
		}
	}
}
