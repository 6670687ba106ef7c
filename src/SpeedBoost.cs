/*
 * Pushes intact vehicle parts along the booster's local X axis when they enter its trigger.
 */
using UnityEngine;

[RequireComponent (typeof (Collider))]
public class SpeedBoost : MonoBehaviour
{

	[SerializeField]
	private float _force		= 1000f;

	void OnTriggerEnter (Collider other)
	{
		VehiclePart part	= other.GetComponent<VehiclePart>();
		if (part == null || part.IsBroken)
		{
			return;
		}
		// The impulse is _force plus 2000 per unit of mass. A 1-mass part gets 3000 with the
		// default setting.
		part.Rigidbody.AddForce(transform.TransformDirection(_force + part.Rigidbody.mass * 2000f, 0, 0));
	}
}
