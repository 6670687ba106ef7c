using System;
using System.Collections.Generic;
using ReplaySystem;
using UnityEngine;

/// <summary>
/// The stick figure: its parts are the DollPart children of this object. Before the launch the parts
/// are kinematic and keep the pose; StartSimulate launches the doll, or holds it on the vehicle, and
/// from then on the doll keeps the run's totals and feeds the goal that belongs to the doll.
/// </summary>
public class Doll : BaseShopElement
{
	[SerializeField]
	[Space(10)]
	private Transform _transformToFollow;

	[SerializeField]
	private Transform _arrowEnd;

	[SerializeField]
	private int _minDamage = 20;

	[SerializeField]
	private float _hitDamage = 10f;

	[SerializeField]
	private float _launchVelocity = 30f;

	[SerializeField]
	private float _holdersBreakForce = 1000f;

	[SerializeField]
	private float _muscleStrength = 100f;

	[SerializeField]
	[Space(10)]
	private int _boneBreakScore = 100;

	[SerializeField]
	private int _dismembermentScore = 500;

	[SerializeField]
	[Space(10)]
	private int _slowMoDamage = 200;

	[SerializeField]
	private float _slowMoTime = 0.5f;

	[SerializeField]
	[Space(10)]
	private float _stopVelocity = 0.2f;

	[SerializeField]
	private float _stopTime = 0.5f;

	private DollPart[] _parts;
	private DollPose _pose;
	private readonly List<FixedJoint> _holders = new List<FixedJoint>();
	private float _muscleStrengthOnVehicle;
	private bool _isUseBehaviour = true;

	private bool _isMoving;
	private float _stillTime;
	private float _startX;
	private float _lastAngle;
	private float _flipAngle;

	public event Action MoveStart;
	public event Action MoveEnd;
	public event Action BreakHolders;
	public event Action<DollPart, int> PartHit;

	public string Name { get { return name.Replace("(Clone)", string.Empty); } }
	public Transform TransformToFollow { get { return _transformToFollow; } }
	public Transform ArrowEnd { get { return _arrowEnd; } }
	public int MinDamage { get { return _minDamage; } }
	/// <summary>Damage of a contact per unit of impact speed.</summary>
	public float HitDamage { get { return _hitDamage; } }
	public bool IsSimulating { get; private set; }

	public float HoldersBreakForce
	{
		get { return _holdersBreakForce; }
		set { _holdersBreakForce = value; }
	}

	/// <summary>
	/// Tweened by name and set by the pause dialog.
	/// </summary>
	public float TimeScale
	{
		get { return Time.timeScale; }
		set { Time.timeScale = value; }
	}

	public bool IsUseSlowMo { get; set; }

	/// <summary>
	/// The doll's behaviour is its muscles: springs on the parts' joints that keep the launch pose
	/// while the doll is alive. Off, the doll is limp.
	/// </summary>
	public bool IsUseBehaviour
	{
		get { return _isUseBehaviour; }
		set
		{
			_isUseBehaviour = value;
			UpdateMuscles();
		}
	}

	public bool IsAlive { get; private set; }
	public int TotalBoneBreaksCount { get; private set; }
	public Dictionary<string, int> BrokenBones { get; private set; }
	public int TotalFlipCount { get; private set; }
	public float TotalAirTime { get; private set; }
	public List<DollPart> TearedParts { get; private set; }

	/// <summary>
	/// Horizontal distance of the followed part from where it was at the launch.
	/// </summary>
	public float TotalMeters
	{
		get { return IsSimulating ? Mathf.Abs(_transformToFollow.position.x - _startX) : 0f; }
	}

	private void Awake()
	{
		IsUseSlowMo = true;
		IsAlive = true;
		BrokenBones = new Dictionary<string, int>();
		TearedParts = new List<DollPart>();

		_parts = GetComponentsInChildren<DollPart>();
		for (int i = 0; i < _parts.Length; i++)
		{
			_parts[i].Doll = this;
			// Kinematic until the launch, so the pose holds and a replay can drive the parts.
			_parts[i].GetComponent<Rigidbody>().isKinematic = true;
		}
	}

	public void SetPose(DollPose pose)
	{
		_pose = pose;
		foreach (Transform child in pose.transform)
		{
			var part = transform.Find(child.name);
			if (part == null)
			{
				continue;
			}
			part.localPosition = child.localPosition;
			part.localRotation = child.localRotation;
		}
	}

	public void StartSimulate(float power)
	{
		IsSimulating = true;
		_isMoving = true;
		_startX = _transformToFollow.position.x;
		_lastAngle = _transformToFollow.eulerAngles.z;
		_arrowEnd.gameObject.SetActive(false);

		for (int i = 0; i < _parts.Length; i++)
		{
			_parts[i].Rigidbody.isKinematic = false;
		}

		var vehicle = _pose != null && _pose.Holders.Length > 0 ? FindObjectOfType<Vehicle>() : null;
		_muscleStrengthOnVehicle = _muscleStrength * (vehicle != null ? vehicle.DollPoseStrength : 1f);
		for (int i = 0; i < _parts.Length; i++)
		{
			_parts[i].HoldPose(_muscleStrengthOnVehicle);
		}
		UpdateMuscles();

		if (vehicle == null)
		{
			// On foot the whole doll flies towards the arrow's end.
			var velocity = (_arrowEnd.position - _transformToFollow.position).normalized * _launchVelocity * power;
			for (int i = 0; i < _parts.Length; i++)
			{
				_parts[i].Rigidbody.AddForce(velocity, ForceMode.VelocityChange);
			}
			return;
		}

		foreach (var holder in _pose.Holders)
		{
			var part = transform.Find(holder.Part);
			var body = vehicle.transform.Find(holder.Body);
			if (part == null || body == null || body.GetComponent<Rigidbody>() == null)
			{
				continue;
			}
			var joint = part.gameObject.AddComponent<FixedJoint>();
			joint.connectedBody = body.GetComponent<Rigidbody>();
			joint.breakForce = _holdersBreakForce;
			_holders.Add(joint);
		}
	}

	public void Eject()
	{
		if (_holders.Count == 0)
		{
			return;
		}
		ReleaseHolders();
	}

	private void ReleaseHolders()
	{
		foreach (var holder in _holders)
		{
			if (holder != null)
			{
				Destroy(holder);
			}
		}
		_holders.Clear();

		if (BreakHolders != null)
		{
			BreakHolders();
		}
	}

	private void FixedUpdate()
	{
		if (!IsSimulating)
		{
			return;
		}

		// One broken holder dismounts the doll: the rest are let go too.
		if (_holders.Count > 0 && _holders.Exists(h => h == null))
		{
			ReleaseHolders();
		}

		float maxSpeed = 0f;
		bool isGrounded = false;
		for (int i = 0; i < _parts.Length; i++)
		{
			var part = _parts[i];
			maxSpeed = Mathf.Max(maxSpeed, part.Rigidbody.velocity.magnitude);
			isGrounded = isGrounded || part.CheckForGrounded();

			if (part.IsTeared && !TearedParts.Contains(part))
			{
				TearedParts.Add(part);
				AddScore(_dismembermentScore, ScoreType.Dismemberments);
				if (part.IsVital)
				{
					Die();
				}
			}
		}
		// A held doll moves as fast as what holds it.
		foreach (var holder in _holders)
		{
			if (holder.connectedBody != null)
			{
				maxSpeed = Mathf.Max(maxSpeed, holder.connectedBody.velocity.magnitude);
			}
		}

		if (!isGrounded)
		{
			TotalAirTime += Time.fixedDeltaTime;
			if (IsGoal(GoalType.Air))
			{
				App.UserData.GoalValue.Add(Time.fixedDeltaTime);
			}
		}

		// A flip is a whole turn of the followed part, either way.
		float angle = _transformToFollow.eulerAngles.z;
		_flipAngle += Mathf.DeltaAngle(_lastAngle, angle);
		_lastAngle = angle;
		if (Mathf.Abs(_flipAngle) >= 360f)
		{
			_flipAngle -= Mathf.Sign(_flipAngle) * 360f;
			TotalFlipCount++;
			if (IsGoal(GoalType.Flips))
			{
				App.UserData.GoalValue.Add(1);
			}
		}

		if (IsGoal(GoalType.Velocity) && maxSpeed > App.UserData.GoalValue.Value)
		{
			App.UserData.GoalValue.Set(maxSpeed);
		}

		if (maxSpeed > _stopVelocity)
		{
			_stillTime = 0f;
			if (!_isMoving)
			{
				_isMoving = true;
				if (MoveStart != null)
				{
					MoveStart();
				}
			}
		}
		else if (_isMoving)
		{
			_stillTime += Time.fixedDeltaTime;
			if (_stillTime >= _stopTime)
			{
				_isMoving = false;
				if (MoveEnd != null)
				{
					MoveEnd();
				}
			}
		}
	}

	/// <summary>
	/// Called by a part for each damage it takes.
	/// </summary>
	public void AddHit(DollPart part, int damage)
	{
		AddScore(damage, ScoreType.Damage);

		// Hard hits slow the game down; the replay plays the slow motion from the recorded event.
		if (damage >= _slowMoDamage && Game.Instanse != null)
		{
			if (Game.Instanse.ReplayManager.IsRecording)
			{
				Game.Instanse.ReplayManager.AddEvent(ReplayManager.GetGameObjectPath(transform), "SlowMo");
			}
			SlowMo();
		}

		if (PartHit != null)
		{
			PartHit(part, damage);
		}
	}

	/// <summary>
	/// Called by a part whose bone a hit has broken. A part can break again on a later hit.
	/// </summary>
	public void AddBrokenBone(DollPart part)
	{
		int count;
		BrokenBones.TryGetValue(part.name, out count);
		BrokenBones[part.name] = count + 1;
		TotalBoneBreaksCount++;
		AddScore(_boneBreakScore, ScoreType.BrokenBones);

		if (part.IsVital)
		{
			Die();
		}

		if (IsGoal(GoalType.Bones))
		{
			string group = Game.Instanse.Goal.Additional;
			if (string.IsNullOrEmpty(group) || group == GetBoneGroup(part.name))
			{
				App.UserData.GoalValue.Add(1);
			}
		}
	}

	public void SlowMo()
	{
		if (!IsUseSlowMo || !App.UserData.SlowMo.Value || TimeScale <= 0)
		{
			return;
		}
		Go.killAllTweensWithTarget(this);
		TimeScale = 0.2f;
		// Scaled time, so the slow motion waits while the game is paused.
		Go.to(this, 0.25f, new GoTweenConfig()
			.floatProp("TimeScale", 1f)
			.setDelay(_slowMoTime)
			.setEaseType(GoEaseType.QuadIn));
	}

	private void Die()
	{
		IsAlive = false;
		UpdateMuscles();
	}

	private void UpdateMuscles()
	{
		if (_parts == null)
		{
			return;
		}
		for (int i = 0; i < _parts.Length; i++)
		{
			_parts[i].SetMuscle(_isUseBehaviour && IsAlive && IsSimulating);
		}
	}

	private static void AddScore(int amount, ScoreType type)
	{
		if (Game.Instanse != null)
		{
			Game.Instanse.ScorePanel.AddScore(amount, type);
		}
	}

	private static bool IsGoal(GoalType type)
	{
		return Game.Instanse != null && Game.Instanse.Goal != null && Game.Instanse.Goal.Type == type;
	}

	/// <summary>
	/// The limb group of a part, as the bone goals name it and as Game groups the statistics.
	/// </summary>
	private static string GetBoneGroup(string partName)
	{
		switch (partName)
		{
			case "head":
				return "Head";
			case "armRL":
			case "armRU":
			case "armLL":
			case "armLU":
				return "Arm";
			case "spine1":
			case "spine2":
			case "spine3":
				return "Spine";
			case "legRL":
			case "legRU":
			case "footR":
			case "legLL":
			case "legLU":
			case "footL":
				return "Leg";
		}
		return null;
	}
}
