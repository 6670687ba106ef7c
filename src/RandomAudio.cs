using UnityEngine;
using ReplaySystem;

/// <summary>
/// Держит несколько AudioClip-ов и играет один из них случайным образом.
/// </summary>
public class RandomAudio : TimeScaleDependedAudio
{
	public AudioClip[] Clips;
	
	private string _path;

	private void Start()
	{
		// The object path is read once in Start and used as the event key in the replay.
		_path = ReplayManager.GetGameObjectPath(transform);
	}

	/// <summary>
	/// Воспроизвести трек случайным образом.
	/// </summary>
	/// <param name="volumeScale">Громкость.</param>
	public void Play(float volumeScale = 1)
	{
		// Clips must not be empty, otherwise the indexing throws.
		AudioSource.PlayOneShot(Clips[Random.Range(0, Clips.Length)], volumeScale);
		
		if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
			Game.Instanse.ReplayManager.AddEvent(_path, "Play", volumeScale);
	}
}
