/*
 * Lists replays in a selection panel. Clicking one marks the replay as started from the menu,
 * stores its data in App, and calls Loading.Load with "Replay", whose callback loads the replay by
 * its name.
 */
using UnityEngine;

public class ReplaysScreen : BaseMenuScreen
{
	[SerializeField] private ReplaySelectPanel _replaySelectPanel;

	private void Start()
	{
		_replaySelectPanel.Init();
		_replaySelectPanel.ElementClick += ReplaySelectPanelOnElementClick;
	}

	private void OnDestroy()
	{
		_replaySelectPanel.ElementClick -= ReplaySelectPanelOnElementClick;
	}

	private void ReplaySelectPanelOnElementClick(ReplayScrollElement replayScrollElement)
	{
		App.ReplayFromMenu = true;
		App.ReplayData = replayScrollElement.ReplayData;

		Loading.Load("Replay", () =>
		{
			App.Replay = ReplaySystem.ReplayManager.LoadReplay(replayScrollElement.ReplayName);
		});
	}
}
