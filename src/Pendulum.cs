/*
 * Swings a rigidbody back and forth around Z. An endless ping-pong tween drives Angle between
 * +_angle and -_angle, and each FixedUpdate step applies it with MoveRotation. With the defaults,
 * it goes from 45° to -45° in 3 s and back.
 */
using UnityEngine;

[RequireComponent (typeof (Rigidbody))]
public class Pendulum : MonoBehaviour
{

	private Rigidbody _rigidbody;
	[SerializeField]
	private float _time				= 3f;
	[SerializeField]
	private float _angle			= 45f;
	public float Angle				{ get; set; }
	[SerializeField]
	private float _randomDelay;
	[SerializeField]
	private float _gizmosRadius;
	
	void Start ()
	{
		// Outside a running game there is no tween, so the object keeps its editor rotation.
		if (Game.Instanse == null)
		{
			return;
		}
		_rigidbody	= GetComponent<Rigidbody>();
		Angle		= _angle;
		transform.eulerAngles	= new Vector3(0f, 0f, _angle);
		Go.to(
			this, 
			_time, 
			new GoTweenConfig()
				.floatProp("Angle", -Angle)
				.setIterations(-1, GoLoopType.PingPong)
				.setDelay(UnityEngine.Random.Range(0f, _randomDelay))
				.setEaseType(GoEaseType.QuadInOut)
				.setUpdateType(GoUpdateType.FixedUpdate)
				.onUpdate(delegate(AbstractGoTween tween)
				          {
							_rigidbody.MoveRotation(Quaternion.Euler(0, 0, Angle));
				          })
		);
	}
	
	void OnDestroy ()
	{
		// Stops the endless tween so it no longer calls back into a destroyed object.
		Go.killAllTweensWithTarget (this);
	}

	void OnDrawGizmos ()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawWireSphere(transform.position, _gizmosRadius);
	}
}
