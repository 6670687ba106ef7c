/*
 * Runs the main-menu scene: it shows one random prop, mutes time-scale-dependent audio, sets the
 * menu doll riding the vehicle at high speed and starts menu music. When the doll is first hit,
 * global time is cut back and the doll is eased into slow motion with a camera shake. LoadLevel
 * and LoadCustomLevel store the chosen level in App and hand over to the Game scene. On the first
 * menu load of the process, remote notifications are fetched and shown one at a time, optionally
 * opening a link and granting coins.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleLocalization.Models;

public class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Static, so it keeps its value across reloads of the menu scene and notifications run only
	/// once per process.
	/// </summary>
	private static bool _firstTime = true;
	
	[SerializeField]
	private Transform _level;
	[SerializeField]
	private CameraFollow _cameraFollow;
	[SerializeField]
	private Doll _doll;
	[SerializeField]
	private Vehicle _vehicle;
	[SerializeField]
	private GameObject[] _props;
	
	public static MainMenu Instance { get; private set; }
	public Doll Doll { get { return _doll; } }

	private void Awake()
	{
		Instance = this;
		App.Init();
		
		UnityEngine.Random.seed = DateTime.Now.Millisecond;
		// Exactly one prop stays active, chosen uniformly from the array.
		var id = UnityEngine.Random.Range(0, _props.Length);
		for (int i = 0; i < _props.Length; i++)
		{
			_props[i].SetActive(id == i);
		}

		var timeScaleDependedAudios = FindObjectsOfType<TimeScaleDependedAudio>();
		for (int i = 0; i < timeScaleDependedAudios.Length; i++)
		{
			timeScaleDependedAudios[i].AudioSource.mute = true;
		}
	}
	
	private void Start()
	{
		_doll.PartHit += DollOnPartHit;
		// A zero-length tween sets the doll's TimeScale to 10 at once.
		Go.to(_doll, 0f, new GoTweenConfig().floatProp("TimeScale", 10f));
		_doll.IsUseBehaviour = false;
		_doll.SetPose(_vehicle.Poses[0]);
		_doll.StartSimulate(0f);
		_vehicle.StartSimulate(UnityEngine.Random.Range(0.8f, 0.9f), false);
		
		MenuScreensManager.Instanse.Show<MainScreen>();

		MusicManager.Init();
		MusicManager.IsTimeScaleDepended = false;
		MusicManager.MusicVolume = 1f;
		if (App.UserData.Sound.Value)
		{
			MusicManager.PlayMenuMusic();
		}
		else
		{
			MusicManager.StopMusic(true);
		}

		if (_firstTime)
		{
			MusicManager.MusicVolume = 1f;
			StartCoroutine(Notifications());
		}
		_firstTime = false;

		App.SetLevelColors(_cameraFollow.Camera, _level);
	}

	private void OnDestroy()
	{
		_doll.PartHit -= DollOnPartHit;
	}

	public void LoadLevel(string levelName)
	{
		// Over the loading fade the doll's TimeScale eases back to 1 while music drops to a
		// quarter.
		Go.to(Doll, Loading.FadeTime, new GoTweenConfig()
			.floatProp("TimeScale", 1f)
			.setEaseType(GoEaseType.ExpoOut)
			.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
		MusicManager.MusicVolume = 0.25f;
				
		App.CurrentLevelName = levelName;
		App.CustomLevel = null;
    	
		Loading.Load("Game");
	}

	public void LoadCustomLevel(CustomLevel level)
	{
		Go.to(Doll, Loading.FadeTime, new GoTweenConfig()
			.floatProp("TimeScale", 1f)
			.setEaseType(GoEaseType.ExpoOut)
			.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
		MusicManager.MusicVolume = 0.25f;
				
		App.CurrentLevelName = "Custom";
		App.CustomLevel = level;
    	
		Loading.Load("Game");
	}

	private void DollOnPartHit(DollPart dollPart, int damage)
	{
		// Runs only while global time is at least 10; setting it to 1 below keeps later hits from
		// repeating the effect.
		if (Time.timeScale < 10f)
			return;

		Time.timeScale = 1f;
		// Both tweens use time-scale-independent updates so they run at real speed whatever the
		// time scale.
		Go.to(_doll, 1f, new GoTweenConfig().floatProp("TimeScale", 0.01f).setEaseType(GoEaseType.ExpoOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
		Go.to(_cameraFollow.transform, 0.25f, new GoTweenConfig()
			.shake(new Vector3(1f, 1f, 0f), GoShakeType.Position)
			.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
	}

	private IEnumerator Notifications()
	{
		// Notifications are checked on a one-day interval; the loop begins only after Load
		// finishes.
		VGNotificate.Init("Stickman Dismounting", TimeSpan.FromDays(1));
		yield return StartCoroutine(VGNotificate.Load());

		foreach (var notification in VGNotificate.Notifications)
		{
			// The local copy gives each OK and Cancel lambda its own notification.
			var n = notification;
			if (!string.IsNullOrEmpty(n["gameProgress"]))
			{
				int progress = 0;
				// An unparseable value leaves progress at 0. Example: with 3 level names, progress
				// 3 is skipped because 3 - 1 < 3; otherwise the level at that index must be
				// bought.
				int.TryParse(n["gameProgress"], out progress);
				if (App.LevelNames.Count - 1 < progress || !App.UserData.GetItemBuyStatus(App.LevelNames[progress]))
					continue;
			}

			var header = n["header_en"];
			var text = n["text_en"];
			// Russian text is used only when present, falling back to the English text.
			if (Sl.CurrentLanguage.Id == "ru")
			{
				header = !string.IsNullOrEmpty(n["header_ru"])	? n["header_ru"] : header;
				text = !string.IsNullOrEmpty(n["text_ru"]) ? n["text_ru"] : text;
			}

			if (string.IsNullOrEmpty(text))
				continue;

			if (!string.IsNullOrEmpty(header))
			{
				text = header + "\n\n" + text;
			}

			MessageBox.Show(text, new MessageBoxConfig()
				.SetCancelButton(!string.IsNullOrEmpty(n["url"]))
				.SetOkAction(s =>
				{
					if (!string.IsNullOrEmpty(n["url"]))
					{
						Application.OpenURL(n["url"]);
					}
					n.SetCompleted();
					var reward = 0;
					// A missing or unparseable reward parses to 0 and grants nothing.
					int.TryParse(n["reward"], out reward);
					if (reward > 0)
					{
						App.UserData.Coins.SetAndSave(App.UserData.Coins.Value + reward);
					}
				})
				.SetCancelAction(s =>
				{
					n.SetShown();
				}));

			// Waiting until the box closes means only one notification shows at a time.
			while (MessageBox.IsShowing)
				yield return new WaitForEndOfFrame();
		}
	}
}
