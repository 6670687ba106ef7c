/*
 * Runs the splash screen. It resets time and music, asks for storage read permission, fades the
 * logo in and holds it, then initializes the app. It refills the replay and custom level lists
 * from storage and finally loads the menu scene. With the default timings, App.Init runs about 2.5
 * s after Start.
 */
using System;
using UnityEngine;
using System.Collections;
using ReplaySystem;

public class FirstScene : MonoBehaviour
{

	[SerializeField]
	private SpriteRenderer _logo;
	[SerializeField]
	private float _logoShowDelay		= 0.5f;
	[SerializeField]
	private float _logoShowTime			= 1f;
	[SerializeField]
	private float _logoStandTime		= 1f;

	void Awake ()
	{
		// A scene that was left while paused or in slow motion could leave the time scale changed,
		// so it is set back to normal here.
		Time.timeScale	= 1;
		MusicManager.Init();
		MusicManager.StopMusic(false);
	}

	IEnumerator Start ()
	{
		// If the permission request throws, the exception is logged and the splash sequence
		// continues.
		try
		{
			Plugins.Android.PermissionPlease.PermissionPlease.GrantPermission(Plugins.Android.PermissionPlease.PermissionPlease.AndroidPermission.READ_EXTERNAL_STORAGE);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		// The logo starts fully transparent so the tween below can fade it to opaque white.
		_logo.color	= new Color(1, 1, 1, 0);
		yield return new WaitForSeconds(_logoShowDelay);
		Go.to(_logo, _logoShowTime, new GoTweenConfig().colorProp("color", Color.white).setEaseType(GoEaseType.Linear));
		// This waits through the fade and then the hold time, so the default is 1 + 1 = 2 s after
		// the fade begins.
		yield return new WaitForSeconds(_logoShowTime + _logoStandTime);
		App.Init();
		try
		{
			// A backup loaded from the menu starts the game here again: the lists are read anew.
			App.ReplaysData.Clear();
			App.CustomLevels.Clear();
			string[] replaysNames		= ReplayManager.LoadReplaysNames();
			for (int i = 0; i < replaysNames.Length; i++)
			{
				// Each replay is added with false and the list is sorted once after the loop.
				App.AddReplayData(replaysNames[i], ReplayManager.LoadReplayAdditionalData<DismountData>(replaysNames[i]), false);
			}
			App.SortReplaysData();
			App.CustomLevels.AddRange(CustomLevelsManager.LoadLevels());
		}
		catch (Exception e)
		{
			// A failed load is logged and the menu still opens, possibly with partial lists.
			Debug.LogException (e);
		}
		Loading.Load("Menu");
	}
}
