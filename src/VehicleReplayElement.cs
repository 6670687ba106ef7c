/*
 * Registers replay curves that sample the vehicle's engine and move-body audio levels into the
 * Vehicle fields named by string. It adds a curve only for each audio component the vehicle has.
 */
using ReplaySystem;
using ReplaySystem.Models;
using UnityEngine;

[RequireComponent(typeof(Vehicle))]
public class VehicleReplayElement : BaseReplayElement
{
	private Vehicle _vehicle;

	protected override void Awake()
	{
		base.Awake();
		_vehicle = GetComponent<Vehicle>();
	}

	public override void PrepareToRecord()
	{
		base.PrepareToRecord();

		var path = ReplayManager.GetGameObjectPath(transform);

		if (_vehicle.EngineAudio != null)
		{
			AddCurve(new ReplayCurve(path, typeof(Vehicle), "_engineAudioValue",() => _vehicle.EngineAudio.Value));
		}

		if (_vehicle.MoveBodyAudio != null)
		{
			AddCurve(new ReplayCurve(path, typeof(Vehicle), "_moveBodyAudioValue", () => _vehicle.MoveBodyAudio.Value));
		}
	}
}
