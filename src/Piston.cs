/*
 * Moves a kinematic-style ground piece back and forth along _movement, rotated by the object's Z
 * angle. An endless ping-pong tween animates Position relative to its start value. Each
 * FixedUpdate step moves the rigidbody to the start point, or the parent's current position, plus
 * the rotated offset. In a replay scene no tween starts.
 */
using UnityEngine;

[RequireComponent (typeof (Rigidbody))]
public class Piston : Ground
{
	private Rigidbody _rigidbody;
	/// <summary>
	/// This is the rest point that offsets are added to. When _parent is set, it follows the parent
	/// instead.
	/// </summary>
	private Vector3 _startPosition;
	[SerializeField]
	private Vector3 _movement		= new Vector3(0, 5f);
	[SerializeField]
	private bool _splitMovement;
	public Vector3 Position			{ get; set; }
	[SerializeField]
	private Transform _parent;
	[SerializeField]
	private float _time				= 0.4f;
	[SerializeField]
	private float _randomDelay		= 0.5f;

	void Start ()
	{
		_rigidbody	= GetComponent<Rigidbody>();
		_startPosition	= _rigidbody.position;
		if (_splitMovement)
		{
			// Position starts at zero, so split movement starts at -_movement/2. The relative
			// tween then runs to +_movement/2, centring the travel on the rest point.
			Position	-= _movement / 2f;
		}
		if (ReplayScene.Instanse != null)
		{
			// During replays, the recorded data moves the piston, so no live tween is started.
			return;
		}
		Go.to(
			this, 
			_time, 
			new GoTweenConfig()
				.vector3Prop("Position", _movement, true)
				.setIterations(-1, GoLoopType.PingPong)
				.setDelay(UnityEngine.Random.Range(0f, _randomDelay))
				.setEaseType(GoEaseType.Linear)
				.setUpdateType(GoUpdateType.FixedUpdate)
				.onUpdate(delegate(AbstractGoTween tween)
				          {
							if (_parent != null)
								_startPosition	= _parent.position;
							// The offset is rotated into the object's orientation before it is
							// added to the base point.
							_rigidbody.MovePosition(_startPosition + TransformPoint(Position));
				          })
		);
	}

	void OnDestroy ()
	{
		Go.killAllTweensWithTarget (this);
	}
	
	/// <summary>
	/// Rotates a 2D point by the Z euler angle using the standard rotation formula, and drops any Z
	/// component. Example: at 90°, (0, 5) becomes (-5, 0).
	/// </summary>
	private Vector3 TransformPoint(Vector2 point)
	{
		return new Vector3
			(
				point.x * Mathf.Cos(transform.eulerAngles.z * Mathf.Deg2Rad) - point.y * Mathf.Sin(transform.eulerAngles.z * Mathf.Deg2Rad),
				point.x * Mathf.Sin(transform.eulerAngles.z * Mathf.Deg2Rad) + point.y * Mathf.Cos(transform.eulerAngles.z * Mathf.Deg2Rad)
			);
	}
}
