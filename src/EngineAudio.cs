/*
 * Engine sound whose pitch rises with Value and follows game speed. Muting sets the volume to
 * zero, and unmuting restores the volume read in Awake.
 */
using UnityEngine;

public class EngineAudio : TimeScaleDependedAudio
{
	private float _volume;
	private bool _mute;
	
	private float _pitch = 1;
	public float MaxPitch = 5;
	
	protected override void Awake()
	{
		base.Awake();
		
		_volume = AudioSource.volume;
	}
	
	protected override void Update()
	{
		if (AudioSource.pitch != Time.timeScale * _pitch)
		{
			AudioSource.pitch = Time.timeScale * _pitch;
		}
	}
	
	/// <summary>
	/// Pitch [0; 1]
	/// </summary>
	public float Value
	{
		get { return _pitch; }
		// Maps 0–1 onto Pitch–MaxPitch: with Pitch 1 and MaxPitch 5, a value of 0.5 gives 3.
		set { _pitch = Pitch + Mathf.Clamp01(value) * (MaxPitch - Pitch); }
	}
	
	public bool IsMuted 
	{
		get { return _mute; }
		set { _mute = value; AudioSource.volume = _mute ? 0 : _volume; }
	}
}
