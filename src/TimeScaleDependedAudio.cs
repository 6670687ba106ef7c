using UnityEngine;

/// <summary>
/// Компонент, позволяющий менять скорость воспроизведения звука, в зависимости от скорости игры (TimeScale).
/// Подходит к любому AudioSource. 
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class TimeScaleDependedAudio : MonoBehaviour
{
	public float Pitch = 1;

	private AudioSource _audio;
	
	public AudioSource AudioSource
	{
		get { return _audio ? _audio : _audio = GetComponent<AudioSource>(); }
	}
	
	protected virtual void Awake()
	{
		// Disabled at startup when the user has sound turned off; changing the setting later does
		// not affect this source.
		AudioSource.enabled = App.UserData.Sound.Value;
	}
	
	protected virtual void Update()
	{
		// Assigned only when the value differs, so an unchanged pitch is not set every frame.
		if (AudioSource.pitch != Time.timeScale * Pitch)
		{
			AudioSource.pitch = Time.timeScale * Pitch;
		}
	}
}
