/*
 * Plays a random clip on hard impacts with anything but a DollPart. Volume is speed over max, so
 * 15 at max 30 gives 0.5.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class HitAudio : RandomAudio
{
	[SerializeField] private float _minForceToSound = 10;
	[SerializeField] private float _maxForceToSound = 30;
	
	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.GetComponent<DollPart>() != null)
			return;

		float force = collision.relativeVelocity.magnitude;

		if (force < _minForceToSound)
			return;

		Play(force / _maxForceToSound);
	}
}
