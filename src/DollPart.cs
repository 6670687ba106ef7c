using ReplaySystem;
using UnityEngine;

/// <summary>
/// A body of the doll, joined to another part by its own joint. Hits damage it: a hard enough hit
/// breaks its bone, a very hard one tears it off by destroying its joint.
/// </summary>
public class DollPart : GroundDedector
{
	[SerializeField] private bool _isVital;
	[SerializeField] private int _boneBreakDamage = 150;
	[SerializeField] private int _tearDamage = 600;
	[SerializeField] private string _particleName = "Crash";
	[SerializeField] private float _particlesPerDamage = 0.01f;

	private Joint _joint;
	private HingeJoint _hinge;
	private bool _hasJoint;
	private float _restAngle;

	public Doll Doll { get; set; }
	/// <summary>Losing a vital part's bone, or the part itself, kills the doll.</summary>
	public bool IsVital { get { return _isVital; } }
	/// <summary>Its own joint is gone: broken by the host or torn by a hit.</summary>
	public bool IsTeared { get { return _hasJoint && _joint == null; } }

	protected override void Awake()
	{
		base.Awake();

		_joint = GetComponent<Joint>();
		_hasJoint = _joint != null;
		_hinge = _joint as HingeJoint;
		if (_hinge != null && _hinge.connectedBody != null)
		{
			_restAngle = GetAngle();
		}
	}

	protected override void OnCollisionEnter(Collision collision)
	{
		base.OnCollisionEnter(collision);

		if (Doll == null || !Doll.IsSimulating)
		{
			return;
		}
		// The doll's own parts touching each other do no harm.
		var other = collision.gameObject.GetComponent<DollPart>();
		if (other != null && other.Doll == Doll)
		{
			return;
		}

		var damage = (int)(collision.relativeVelocity.magnitude * Doll.HitDamage);
		if (damage < Doll.MinDamage)
		{
			return;
		}

		var points = new Vector3[collision.contacts.Length];
		for (int i = 0; i < points.Length; i++)
		{
			points[i] = collision.contacts[i].point;
		}
		Damage(damage, points, 1f);
	}

	/// <summary>
	/// The damage becomes score; particles shows how many hit particles come out at the points.
	/// </summary>
	public void Damage(int damage, Vector3[] points, float particles)
	{
		if (Doll == null || !Doll.IsSimulating || damage <= 0)
		{
			return;
		}

		// Event format is "amount_x;y;z_x;y;z...", as parsed by ShowHit.
		var amount = damage * _particlesPerDamage * particles;
		var events = amount.ToString();
		for (int i = 0; i < points.Length; i++)
		{
			Emit(points[i], amount);
			events += "_" + points[i].x + ";" + points[i].y + ";" + points[i].z;
		}
		if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
		{
			Game.Instanse.ReplayManager.AddEvent(ReplayManager.GetGameObjectPath(transform), "ShowHit", events);
		}

		Doll.AddHit(this, damage);
		if (damage >= _boneBreakDamage)
		{
			Doll.AddBrokenBone(this);
		}
		// The doll sees the missing joint at its next physics step and counts the part as torn.
		if (damage >= _tearDamage && _joint != null)
		{
			Destroy(_joint);
		}
	}

	public void ShowHit(string parameters)
	{
		var splits = parameters.Split('_');
		var amount = float.Parse(splits[0]);
		for (int i = 1; i < splits.Length; i++)
		{
			var vals = splits[i].Split(';');
			Emit(new Vector3(float.Parse(vals[0]), float.Parse(vals[1]), float.Parse(vals[2])), amount);
		}
	}

	/// <summary>
	/// Sets the joint's spring to keep the part at its present angle to the connected part.
	/// </summary>
	public void HoldPose(float strength)
	{
		if (_hinge == null || _hinge.connectedBody == null)
		{
			return;
		}
		_hinge.spring = new JointSpring { spring = strength, targetPosition = Mathf.DeltaAngle(_restAngle, GetAngle()) };
	}

	public void SetMuscle(bool isOn)
	{
		if (_hinge != null)
		{
			_hinge.useSpring = isOn;
		}
	}

	private float GetAngle()
	{
		return Mathf.DeltaAngle(_hinge.connectedBody.transform.eulerAngles.z, transform.eulerAngles.z);
	}

	private void Emit(Vector3 point, float amount)
	{
		var particle = ParticlesManager.Get(_particleName);
		if (particle != null)
		{
			particle.Emit(point, 0f, amount);
		}
	}
}
