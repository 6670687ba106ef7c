using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Persistent music player created through Init from a prefab in Resources named MusicManager.
/// </summary>
public class MusicManager : MonoBehaviour 
{
	private static MusicManager _instance;
	
	private static int _trackIndex;

	private static float _musicVolume = 1;
	private static float _baseMusicVolume;
	private static List<int> _trackIndexies = new List<int>();
	
	[SerializeField] private AudioSource _music;
	[SerializeField] [Space(10)] private AudioClip _menuTrack;
	[SerializeField] private AudioClip[] _tracks;
	
	[SerializeField] [Space(10)] private bool _timeScaleDepended;
	
	private void Awake()
	{
		// Inspector volume is the full-scale level that MusicVolume multiplies.
		_baseMusicVolume = _music.volume;
		DontDestroyOnLoad(gameObject);
	}
	
	private void Update()
	{
		// Starts the next track when the current one ends: a random gameplay track, or the menu
		// track repeated.
		if (IsMusicPlaying && !_instance._music.isPlaying)
		{
			PlayMusic();
		}
		else if (IsMenuMusicPlaying && !_instance._music.isPlaying)
		{
			PlayMenuMusic();
		}
		
		if (!_timeScaleDepended)
		{
			if (_music.pitch != 1.0f)
			{
				_music.pitch = 1.0f;
				_music.volume = _baseMusicVolume * _musicVolume;
			}
		}
		else if (_music.pitch != Time.timeScale)
		{
			_music.pitch = Time.timeScale;
			// Volume follows timeScale too, so at zero speed the music is silent.
			_music.volume = _baseMusicVolume * _musicVolume * Time.timeScale;
		}
	}
	
	public static bool IsInited { get { return _instance != null; } }
	
	public static bool IsTimeScaleDepended
	{
		get { return _instance._timeScaleDepended; }
		set { _instance._timeScaleDepended = value; }
	}
	
	/// <summary>
	/// Играет ли фоновая музыка меню?
	/// </summary>
	public static bool IsMenuMusicPlaying { get; private set; }
	/// <summary>
	/// Играет ли фоновая композиция?
	/// </summary>
	public static bool IsMusicPlaying { get; private set; }
	
	/// <summary>
	/// Громкость фоновой музыки.
	/// </summary>
	public static float MusicVolume
	{
		get { return _musicVolume; }
		set
		{
			_musicVolume = Mathf.Clamp01(value);
			_instance._music.volume = _baseMusicVolume * _musicVolume;
		}
	}
	
	public static void Init()
	{
		if (_instance != null)
			return;
		
		_instance = Instantiate(Resources.Load<MusicManager>(typeof(MusicManager).Name));
	}
	
	/// <summary>
	/// Воспроизвести фоновую музыку в меню.
	/// </summary>
	public static void PlayMenuMusic()
	{
		_instance._music.clip = _instance._menuTrack;
		_instance._music.Play();
		IsMusicPlaying = false;
		IsMenuMusicPlaying = true;
	}
	
	/// <summary>
	/// Воспроизвести фоновую композицию.
	/// </summary>
	/// <param name="index">Номер трека, установите отрицательное число для выбора композиции случайным образом.</param>
	public static void PlayMusic(int index = -1)
	{
		if (index > -1)
		{
			_trackIndex = index;
		}
		else
		{
			_trackIndexies.Clear();
			
			for (int i = 0; i < _instance._tracks.Length; i++)
			{
				// Leaves out the track just played so the same one never plays twice in a row
				// unless there is only one.
				if (i != _trackIndex)
					_trackIndexies.Add(i);
			}
			
			// With a single track the list is empty and the current index is kept.
			if (_trackIndexies.Count > 0)
				_trackIndex = _trackIndexies[UnityEngine.Random.Range(0, _trackIndexies.Count)];
		}
		
		_instance._music.clip = _instance._tracks[_trackIndex];
		_instance._music.Play();
		IsMusicPlaying = true;
		IsMenuMusicPlaying = false;
	}

	/// <summary>
	/// Остановить воспроизведение фоновой музыки \ композиции.
	/// </summary>
	/// <param name="pause">пауза</param>
	public static void StopMusic(bool pause = false)
	{
		if (pause)
		{
			_instance._music.Pause();
		}
		else
		{
			_instance._music.Stop();
		}
		
		// Both flags are cleared so Update does not start the music again.
		IsMusicPlaying = false;
		IsMenuMusicPlaying = false;
	}

	/// <summary>
	/// Пауза фоновой композиции \ музыки.
	/// </summary>
	public static void PauseMusic()
	{
		// Both flags are cleared so Update does not start the music again.
		_instance._music.Pause();
		IsMusicPlaying = false;
		IsMenuMusicPlaying = false;
	}
	
	/// <summary>
	/// Установить громкость фоновой музыки за заданное время.
	/// </summary>
	/// <param name="time">Установите отрицательное число, чтобы изменить громкость мгновенно.</param>
	public static void SetMusicVolume(float volume, float time)
	{
		if (time < 0)
		{
			MusicVolume = volume;
			return;
		}
		
		// The value is stored right away, while the source volume moves towards it over the given
		// time.
		_musicVolume = Mathf.Clamp01(volume);

		Go.to(_instance._music, time, new GoTweenConfig().floatProp("volume", _baseMusicVolume * _musicVolume, false).setEaseType(GoEaseType.Linear));
	}
}
