/*
 * Applies wind inside a trigger. Doll parts take a fixed hit on entry, and every rigidbody inside
 * gets a jittered push along the local force direction each physics step, weaker with distance.
 */
using UnityEngine;

[RequireComponent (typeof (Collider))]
public class Wind : MonoBehaviour
{
	private Collider _collider;
	[SerializeField]
	private Vector2 _force				= new Vector2(0f, 10f);
	[SerializeField]
	private int _damage					= 50;
	[SerializeField]
	private float _random				= 0.1f;

	void Awake ()
	{
		_collider	= GetComponent<Collider>();
	}

	void OnTriggerEnter (Collider other)
	{
		// A damage of zero or less turns off the entry hit, and the push still works.
		if (_damage <= 0)
		{
			return;
		}
		DollPart part	= other.GetComponent<DollPart>();
		if (part == null)
		{
			return;
		}
		part.Damage(_damage, new[] {part.transform.position}, 1f);
	}

	void OnTriggerStay (Collider other)
	{
		if (other.attachedRigidbody == null || Time.timeScale <= 0)
		{
			return;
		}
		// The push is the force direction plus per-axis noise of up to ±_random times the force
		// magnitude. It is scaled from 1 at the centre down to 0 at a distance equal to the
		// collider height. Lerp clamps, so farther bodies get nothing. With height 10 and distance
		// 5, the scale is 0.5.
		other.attachedRigidbody.AddForce((transform.TransformDirection(_force) + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * _force.magnitude * _random) * Mathf.Lerp(1f, 0f, Vector2.Distance(transform.position, other.transform.position) / _collider.bounds.size.y));
	}
}
