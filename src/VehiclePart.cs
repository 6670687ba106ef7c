using ReplaySystem;
using UnityEngine;

/// <summary>
/// A body of a vehicle. A part joined to the vehicle by its joint is broken once that joint is gone;
/// the first time, it throws the vehicle's crash particles and counts for the vehicle parts goal.
/// </summary>
public class VehiclePart : GroundDedector
{
	/// <summary>
	/// The replay path, known from Start on, once the vehicle sits in its scene.
	/// </summary>
	protected string _path;

	private Joint _joint;
	private bool _hasJoint;
	private bool _isBrokenShown;

	public Vehicle Vehicle { get; set; }

	public bool IsBroken
	{
		get { return _hasJoint && _joint == null; }
	}

	protected override void Awake()
	{
		base.Awake();

		_joint = GetComponent<Joint>();
		_hasJoint = _joint != null;
	}

	protected virtual void Start()
	{
		_path = ReplayManager.GetGameObjectPath(transform);
	}

	private void FixedUpdate()
	{
		if (_isBrokenShown || !IsBroken)
		{
			return;
		}
		_isBrokenShown = true;

		ShowCrash();
		if (Game.Instanse == null)
		{
			return;
		}
		if (Game.Instanse.ReplayManager.IsRecording)
		{
			Game.Instanse.ReplayManager.AddEvent(_path, "ShowCrash");
		}
		if (Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.VehicleParts)
		{
			App.UserData.GoalValue.Add(1);
		}
	}

	/// <summary>
	/// Tears the part off the vehicle, as an explosion does.
	/// </summary>
	public void Break()
	{
		if (_joint != null)
		{
			Destroy(_joint);
		}
	}

	public void ShowCrash()
	{
		var particle = Vehicle != null ? ParticlesManager.Get(Vehicle.CrashParticleName) : null;
		if (particle != null)
		{
			particle.Emit(transform.position, 0f, 1f);
		}
	}
}
