/*
 * A hinge-jointed wheel part. Init sets its spring and, for driven wheels, its motor. Update
 * cross-fades sharp and blurred sprites by spin speed. Slipping ground contact emits dust and
 * records it as a replay event, which ShowDust replays by parsing the same string.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(HingeJoint))]
public class VehicleWheel : VehiclePart
{
	[SerializeField]
	[Range(0, 1)]
	private float _torqueCoefficient;

	[SerializeField]
	private SpriteRenderer _normal;

	[SerializeField]
	private SpriteRenderer _blured;

	[SerializeField]
	private int _blurSpeed = 10;

	[SerializeField]
	[Space(10)]
	private float _angularSpeed;

	[SerializeField]
	private string _particleName = "wheeldust";


	private Rigidbody _rigidbody;
	private SphereCollider _sphereCollider;

	private Color _normalColor;
	private Color _normalColorAlpha;
	private Color _bluredColor;
	private Color _bluredColorAlpha;

	public float Grip
	{
		// Ratio of linear speed to rim speed: 1 means rolling without slip, lower means spinning
		// faster than it moves. Example: velocity 2, angular speed 10 and radius 0.5 give 2 / 5 =
		// 0.4.
		get { return _rigidbody.velocity.magnitude / Mathf.Abs(AngularSpeed * _sphereCollider.radius); }
	}

	public float TorqueCoefficient
	{
		get { return _torqueCoefficient; }
	}

	public float AngularSpeed
	{
		get { return _rigidbody.angularVelocity.z; }
	}

	public HingeJoint HingeJoint
	{
		get; private set;
	}

	protected override void Awake()
	{
		base.Awake();

		_rigidbody = GetComponent<Rigidbody>();
		_sphereCollider = GetComponent<SphereCollider>();

		HingeJoint = GetComponent<HingeJoint>();

		if (_normal == null || _blured == null)
		{
			return;
		}

		_normalColor = _normal.color;
		_normalColorAlpha = _normalColor;
		_normalColorAlpha.a = 0;

		_bluredColor = _blured.color;
		_bluredColorAlpha = _bluredColor;
		_bluredColorAlpha.a = 0;
	}

	private void Update()
	{
		if (_normal == null || _blured == null)
		{
			return;
		}

		if (!_rigidbody.isKinematic)
		{
			// While kinematic, the stored speed keeps its last value instead of being read from
			// the rigidbody.
			_angularSpeed = AngularSpeed;
		}

		// Color.Lerp clamps t. Example with blurSpeed 10: at speed 5 the blurred sprite is fully
		// opaque and the normal one still visible, and at speed 10 the normal sprite is fully
		// transparent.
		var lerp = Mathf.Abs(_angularSpeed) / (_blurSpeed * 0.5f);

		_normal.color = Color.Lerp(_normalColor, _normalColorAlpha, lerp - 1);
		_blured.color = Color.Lerp(_bluredColorAlpha, _bluredColor, lerp);
	}

	private void OnCollisionStay(Collision collision)
	{
		if(_torqueCoefficient <=0 || collision.contacts.Length == 0 || Time.timeScale <= 0)
		{
			return;
		}

		var grip = Grip;

		// A wheel at rest has no grip value (0/0) and throws no dust.
		if (grip > 0.95f || float.IsNaN(grip))
		{
			return;
		}

		var ground = collision.gameObject.GetComponent<Ground>();

		if (ground == null)
		{
			return;
		}

		var speed = (int)collision.relativeVelocity.magnitude;
		var particle = ParticlesManager.Get(_particleName);

		if (particle == null || grip >= .8f)
		{
			return;
		}

		// Example: speed 10, mass 10 and grip 0.5 give 20 * 0.5 / 20 = 0.5.
		var count = (speed + _rigidbody.mass) * (1 - grip) / 20f;

		particle.Emit(collision.contacts[0].point, 0, count);

		var parameters = count.ToString();
		// Format is "count_x;y;z", which ShowDust splits back apart.
		parameters += "_" + collision.contacts[0].point.x + ";" + collision.contacts[0].point.y + ";" + collision.contacts[0].point.z;

		if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
		{
			Game.Instanse.ReplayManager.AddEvent(_path, "ShowDust", parameters);
		}
	}

	public void ShowDust(string parameters)
	{
		var particle = ParticlesManager.Get(_particleName);

		if(particle == null)
		{
			return;
		}

		var parms = parameters.Split('_');
		var count = float.Parse(parms[0]);
		var pos = parms[1].Split(';');

		particle.Emit(new Vector3(float.Parse(pos[0]), float.Parse(pos[1]), float.Parse(pos[2])), 0, count);
	}

	public void Init(float torque, float speed)
	{
		HingeJoint.useSpring = false;
		// The spring is ten times the motor force and is set even on undriven wheels. It stays
		// disabled until Vehicle turns useSpring on.
		HingeJoint.spring = new JointSpring { spring = torque * _torqueCoefficient * 10f };

		if (_torqueCoefficient <= 0)
		{
			return;
		}

		HingeJoint.useMotor = true;
		// The target is in degrees per second. For example, speed 100 gives -6000.
		HingeJoint.motor = new JointMotor { force = torque * _torqueCoefficient, targetVelocity = -speed * 60, freeSpin = true };
	}

}
