/*
 * A physics vehicle built from VehiclePart children. Awake loads the doll poses from a Resources
 * folder named after the object and registers every part with this vehicle. StartSimulate releases
 * the parts into physics and initialises the wheels with torque scaled by DismountPower. It also
 * gives the optional push body a short fading push. Update turns the motor wheels' speed and the
 * move body's velocity into audio levels. FixedUpdate applies the move-body force and, in manual
 * mode, switches wheel motors and springs by the sign of DismountPower.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Vehicle : BaseShopElement
{
	[SerializeField]
	[Space(10)]
	private int _speed = 100;

	[SerializeField]
	private int _maxTorque = 20;

	[SerializeField]
	private int _addDollHoldersBreakForce;

	[SerializeField]
	private float _dollPoseStrength = 1f;

	[SerializeField]
	private Rigidbody _pushBody;

	[SerializeField]
	private Vector2 _pushBodyForce;

	[SerializeField]
	private Rigidbody _moveBody;

	[SerializeField]
	private Vector2 _moveBodyForce;

	[SerializeField]
	private EngineAudio _engineAudio;

	[SerializeField]
	private EngineAudio _moveBodyAudio;

	/// <summary>
	/// VehicleReplayElement names this field and _moveBodyAudioValue by string in its replay
	/// curves, so the names must stay in sync.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	[Space(10)]
	private float _engineAudioValue;

	[HideInInspector]
	[SerializeField]
	private float _moveBodyAudioValue;

	[SerializeField]
	private string _crashParticleName = "Crash";

	private readonly List<VehicleWheel> _wheels = new List<VehicleWheel>();
	private readonly List<VehicleWheel> _torquedWheels = new List<VehicleWheel>();
	private readonly List<VehicleWheel> _notBrokentorquedWheels = new List<VehicleWheel>();
	private readonly List<VehiclePart> _parts = new List<VehiclePart>();

	private bool _engineBroken;
	private bool _isManualMode;

	public DollPose[] Poses
	{
		get;
		private set;
	}

	public string CrashParticleName
	{
		get { return _crashParticleName; }
	}

	public int AddDollHoldersBreakForce
	{
		get { return _addDollHoldersBreakForce; }
	}

	public float DollPoseStrength
	{
		get { return _dollPoseStrength; }
	}

	public EngineAudio EngineAudio
	{
		get { return _engineAudio; }
	}

	public EngineAudio MoveBodyAudio
	{
		get { return _moveBodyAudio; }
	}


	/// <summary>
	/// Scales the move-body force and the push force, and picks the torque within its range. In
	/// manual mode its sign chooses motor or spring.
	/// </summary>
	public float DismountPower
	{
		get;
		set;
	}

	private void Awake()
	{
		// Example: an instance named "Car(Clone)" loads its poses from "Poses/Car/".
		Poses = Resources.LoadAll<DollPose>(string.Format("Poses/{0}/", name.Replace("(Clone)", string.Empty)));

		var parts = GetComponentsInChildren<VehiclePart>();
		for (int i = 0; i < parts.Length; i++)
		{
			parts[i].Vehicle = this;
			_parts.Add(parts[i]);
		}
	}

	private void Update()
	{
		if (_engineAudio != null)
		{
			_engineAudio.Value = _engineAudioValue;

			// The mute state is changed only on a transition across zero.
			if (_engineAudioValue <= 0 && !_engineAudio.IsMuted)
			{
				_engineAudio.IsMuted = true;
			}
			else if (_engineAudioValue > 0 && _engineAudio.IsMuted)
			{
				_engineAudio.IsMuted = false;
			}
		}

		if (_moveBody != null && _moveBodyAudio != null)
		{
			_moveBodyAudio.Value = _moveBodyAudioValue;

			if (_moveBodyAudioValue <= 0 && !_moveBodyAudio.IsMuted)
			{
				_moveBodyAudio.IsMuted = true;
			}
			else if (_moveBodyAudioValue > 0 && _moveBodyAudio.IsMuted)
			{
				_moveBodyAudio.IsMuted = false;
			}

			if(_moveBody.isKinematic)
			{
				_moveBodyAudioValue = 0;
			}
			else
			{
				// Speed as a percentage of the force magnitude. For example, velocity 5 with force
				// magnitude 50 gives 10. It is assigned after the audio has read the value, so the
				// audio runs one frame behind.
				_moveBodyAudioValue = _moveBody.velocity.magnitude*100f/_moveBodyForce.magnitude;
			}
		}


		// Once _engineBroken is set, this check skips the engine-audio update on every later
		// frame.
		if (_engineAudio == null || _engineBroken || _torquedWheels.Count == 0)
		{
			return;
		}

		_engineBroken = true;

		_notBrokentorquedWheels.Clear();
		foreach (var w in _torquedWheels)
		{
			if (w.IsBroken)
			{
				continue;
			}

			_notBrokentorquedWheels.Add(w);
			_engineBroken = false;
		}

		if (_engineBroken)
		{
			_engineAudioValue = 0;
			return;
		}

		// Sorts by signed angular speed, ascending. The motor target is negative, so the first
		// wheel is the one turning fastest in the drive direction. Example: speed 100 gives a
		// target of -6000, and an angular speed of -50 gives -3000 / -6000 = 0.5.
		_notBrokentorquedWheels.Sort((wheel1, wheel2) => wheel1.AngularSpeed.CompareTo(wheel2.AngularSpeed));

		var w2 = _notBrokentorquedWheels[0];
		_engineAudioValue = (w2.AngularSpeed * 60) / w2.HingeJoint.motor.targetVelocity;

	}

	private void FixedUpdate()
	{
		if (Game.Instanse == null)
		{
			return;
		}

		if (_moveBody != null)
		{
			_moveBody.AddRelativeForce(_moveBodyForce * DismountPower);
		}

		if (!_isManualMode)
		{
			return;
		}

		foreach (var w in _wheels)
		{
			if (w.IsBroken)
			{
				continue;
			}

			if (_torquedWheels.Contains(w))
			{
				// The motor stays off for wheels that were not driven at start. At zero power both
				// motor and spring are off.
				w.HingeJoint.useMotor = DismountPower > 0;
			}

			w.HingeJoint.useSpring = DismountPower < 0;
		}
	}

	public void StartSimulate(float dismountPower, bool isManualMode = false)
	{
		DismountPower = dismountPower;
		_isManualMode = isManualMode;

		for (int i = 0; i < _parts.Count; i++)
		{
			_parts[i].GetComponent<Rigidbody>().isKinematic = false;
		}

		VehicleWheel[] wheels = GetComponentsInChildren<VehicleWheel>();
		for (int i = 0; i < wheels.Length; i++)
		{
			// Mathf.Lerp clamps power to 0..1. Example: maxTorque 20 and power 0.5 give 12.5, and
			// the random factor makes it 11.25 to 13.75.
			wheels[i].Init(Random.Range(0.9f, 1.1f) * Mathf.Lerp(_maxTorque * 0.25f, _maxTorque, DismountPower), _speed);

			_wheels.Add(wheels[i]);

			// Init enables the motor only for wheels with a positive torque coefficient, so this
			// collects the driven wheels.
			if (wheels[i].HingeJoint.useMotor)
			{
				_torquedWheels.Add(wheels[i]);
			}
		}

		if (_pushBody == null)
		{
			return;
		}

		_pushBody.isKinematic = false;
		StartCoroutine(Push(_pushBodyForce * DismountPower, 10));
	}

	public int GetBrokenPartsCount()
	{
		var c = 0;
		foreach (var p in _parts)
		{
			if (p.IsBroken)
			{
				c++;
			}
		}

		return c;
	}

	/// <summary>
	/// Applies the force to each unbroken part's rigidbody, so the total grows with the number of
	/// intact parts.
	/// </summary>
	public void AddForce(Vector2 force)
	{
		foreach (var part in _parts)
		{
			if (part.IsBroken)
			{
				continue;
			}

			part.Rigidbody.AddForce(force);
		}
	}

	private IEnumerator Push(Vector3 force, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			// The force fades linearly: frame 0 gets the full force, and the last of 10 frames
			// gets 10%.
			_pushBody.AddForce(force * Mathf.Lerp(1, 0, (float)i / frames));
			yield return new WaitForFixedUpdate();
		}
	}
}
