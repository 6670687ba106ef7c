/*
 * Shows one menu screen at a time and keeps a most-recent-first history for the back button.
 * Show<T> picks a screen by exact runtime type, swaps it in and pushes it to the front of the
 * history. ShowPrevious drops the front entry and reshows the next one. Both then call
 * CheckForBackground, which fades the backdrop and slides the back button in or out to match the
 * new screen's IsShowBackground flag. Start parks the back button 500 units right of its laid-out
 * position, which is where it slides in from and back out to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuScreensManager : MonoBehaviour
{
	public static MenuScreensManager Instanse { get; private set; }

	[SerializeField] private SpriteRenderer _whiteBack;
	[SerializeField] private Button _backButton;
	[SerializeField] private BaseMenuScreen[] _screens;

	[SerializeField] private float _showTime = 0.5f;
	[Range(0,1)]
	[SerializeField] private float _backAlpha = 0.8f;

	private BaseMenuScreen _current;
	private List<BaseMenuScreen> _history = new List<BaseMenuScreen>();
	private Vector3 _backButtonPosition;

	private void Awake()
	{
		Instanse = this;

		_backButton.gameObject.SetActive(false);
		_backButton.onClick.AddListener(ShowPrevious);

		for (int i = 0; i < _screens.Length; i++)
		{
			_screens[i].gameObject.SetActive(false);
		}
	}

	private void Start()
	{
		_backButtonPosition = _backButton.transform.position;
		_backButton.transform.position = _backButtonPosition + Vector3.right * 500;
	}

	private void OnDestroy()
	{
		_backButton.onClick.RemoveAllListeners();
	}

	public void Show<T>()
		where T : BaseMenuScreen
	{
		BaseMenuScreen screen = null;

		for (int i = 0; i < _screens.Length; i++)
		{
			// Only an exact type match counts, so a subclass of T is not found here.
			if (_screens[i].GetType() != typeof(T))
				continue;

			screen = _screens[i];
			break;
		}

		// Asking for the screen already on display does nothing, so the history never gets the
		// same screen twice in a row.
		if (screen == null || screen == _current)
		{
			return;
		}

		if (_current != null)
		{
			_current.Hide(_showTime);
		}

		_current = screen;
		_current.Show(_showTime);

		CheckForBackground(_current);

		// Index 0 is always the screen on display: after Show<A> then Show<B> the history is [B,
		// A].
		_history.Insert(0, _current);
	}

	public void ShowPrevious()
	{
		// From [B, A], this removes B and shows A again; with a single entry there is nothing to
		// go back to.
		if (_history.Count <= 1)
		{
			return;
		}
		_history.RemoveAt(0);

		if (_current != null)
		{
			_current.Hide(_showTime);
		}

		_current = _history[0];
		_current.Show(_showTime);

		CheckForBackground(_current);
	}

	private void CheckForBackground(BaseMenuScreen screen)
	{
		// Stopping running tweens first keeps an unfinished fade or slide from competing with the
		// new one.
		Go.killAllTweensWithTarget(_whiteBack);
		Go.killAllTweensWithTarget(_backButton.transform);

		// A background still fading out from a quick switch is faded back in.
		if (screen.IsShowBackground)
		{
			_whiteBack.gameObject.SetActive(true);
			Go.to(_whiteBack, _showTime,
				new GoTweenConfig()
					.colorProp("color", new Color(_whiteBack.color.r, _whiteBack.color.g, _whiteBack.color.b, _backAlpha))
					.setEaseType(GoEaseType.CubicOut)
					.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

			_backButton.gameObject.SetActive(true);
			Go.to(_backButton.transform, _showTime,
				new GoTweenConfig()
					.position(_backButtonPosition)
					.setEaseType(GoEaseType.BackOut)
					.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
		}
		else if (!screen.IsShowBackground && _whiteBack.gameObject.activeSelf)
		{
			Go.to(_whiteBack, _showTime,
				new GoTweenConfig()
					.colorProp("color", new Color(_whiteBack.color.r, _whiteBack.color.g, _whiteBack.color.b, 0))
					.setEaseType(GoEaseType.CubicOut)
					.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
					.onComplete(tween => _whiteBack.gameObject.SetActive(false)));

			Go.to(_backButton.transform, _showTime,
				new GoTweenConfig()
					.position(_backButtonPosition + Vector3.right * 500)
					.setEaseType(GoEaseType.BackOut)
					.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
					.onComplete(tween => _backButton.gameObject.SetActive(false)));
		}
	}
}
