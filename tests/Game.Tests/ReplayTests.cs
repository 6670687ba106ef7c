/*
 * Plays a recorded Level1 run in the Replay scene and checks what the replay controls do to the
 * time scale and replay time. It also checks how replays are saved to, listed from and deleted
 * from the data folder. RunToReplayButton is the shared setup: it loads Game on Level1, launches,
 * lands a hit on the head and waits for the replay button. The run is then either opened at once
 * or saved through ReplayManager.SaveReplay and reopened from the menu, and its curves and events
 * are compared with the recorded ones. A pair of unreadable files shows what the start does with
 * bad data.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using ReplaySystem;
using ReplaySystem.Models;
using SimpleLocalization.Models;
using UnityEngine;
using Xunit;

/// <summary>A run's replay played, saved, listed, opened and deleted; the replay files' rules.</summary>
public class ReplayTests : GameTest
{
    /// <summary>A run on Level1 behind the launch's quit check, with a hit on the head, up to the replay button.</summary>
    private static void RunToReplayButton()
    {
        StartToMenu();
        App.CurrentLevelName = "Level1";
        Host.LoadScene("Game");
        // Play is pressed and held for 0.3 s before release; the quit request is expected to be
        // set by then.
        Do("wait 1", "down playButton", "wait 0.3", "up playButton");
        Assert.True(Host.QuitRequested);
        // The hit lands 3 s after the launch, which the replay relies on when it waits past 3 s.
        Do("wait 3", "hit head 20", "wait 8");
        Assert.Contains("[replayButton]", Screen);
    }

    /// <summary>
    /// Looked up on every access, so after a scene load it is the Replay scene's manager.
    /// </summary>
    private static ReplayManager Manager => Object.FindObjectOfType<ReplayManager>();

    [Fact]
    public void ReplayOfARunPlaysChangesSpeedRewindsHidesControlsSavesWithItsChecksAndExits()
    {
        RunToReplayButton();
        Do("click replayButton", "wait 2");
        Assert.Equal("Replay", Host.ActiveScene);
        // The replay opens paused, with time scale 0 at replay time 0.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0f, Manager.ReplayTime);

        Do("click playButton", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        // Past the recorded hit (at 3 s) its events are sent again: hit particles from the head, slow motion from the doll.
        Do("wait 2.2");
        Assert.True(Manager.ReplayTime > 3f);
        Assert.True(ParticlesManager.Get("Crash").GetComponent<ParticleSystem>().particleCount > 0);
        Assert.Equal(0.2f, Time.timeScale);

        Do("click speedDownButton");
        // Speed steps down from its own setting, not from the slow-motion 0.2: first 0.5, then
        // 0.2, where the button is disabled as the lowest step.
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Contains("timescaleText: " + Sl.GetValue("ReplaySpeed") + "0.5", Screen);
        Do("click speedDownButton");
        Assert.Equal(0.2f, Time.timeScale);
        Assert.Contains("[speedDownButton] speedDownButton (disabled)", Screen);

        var time = Manager.ReplayTime;
        // Holding rewind runs at 4 and moves replay time back more than a second. Releasing it
        // restores the chosen 0.2.
        Do("down backwardsButton", "wait 0.25");
        Assert.Equal(4f, Time.timeScale);
        Assert.True(Manager.ReplayTime < time - 1f);
        Do("up backwardsButton");
        Assert.Equal(0.2f, Time.timeScale);

        time = Manager.ReplayTime;
        // Holding forward also runs at 4, ahead by more than half a second. Play then pauses again
        // at 0.
        Do("down forwardsButton", "wait 0.25");
        Assert.Equal(4f, Time.timeScale);
        Assert.True(Manager.ReplayTime > time + 0.5f);
        Do("up forwardsButton", "click playButton");
        Assert.Equal(0f, Time.timeScale);

        var controls = Commands.Find("controls").transform;
        var y = controls.position.y;
        // Show/hide slides the controls 300 units down and then back.
        Do("click showHideButton", "wait 1");
        Assert.Equal(y - 300f, controls.position.y, 1);
        Do("click showHideButton", "wait 1");
        Assert.Equal(y, controls.position.y, 1);

        // An empty name shows its message and opens the dialog again; a new name saves the files.
        Do("click saveButton", "wait 1", "click okButton", "wait 1");
        Assert.Contains(Sl.GetValue("ReplayEmptyDialog"), Screen);
        Do("click okButton", "wait 1");
        Assert.Contains(Sl.GetValue("SaveReplayDialog"), Screen);
        Do("type Long fall", "click okButton", "wait 1");
        // Saving writes a .rpl and an .add file named after the replay, adds it to the list and
        // removes the save button.
        Assert.True(File.Exists(Path.Combine(Data, "Long fall.rpl")));
        Assert.True(File.Exists(Path.Combine(Data, "Long fall.add")));
        Assert.True(App.ReplaysData.ContainsKey("Long fall"));
        Assert.DoesNotContain("[saveButton]", Screen);

        // Opened right after a run, exit returns to Game and clears App.Replay.
        Do("click exitButton", "wait 2");
        Assert.Equal("Game", Host.ActiveScene);
        Assert.Null(App.Replay);
        // A prop placed for the next run is not in the saved run.
        Do("click propsButton", "wait 1", "click placeholder1", "wait 1", "click Crate", "wait 1");
        Assert.Null(App.ReplaysData["Long fall"].PropNames[1]);
    }

    [Fact]
    public void SavedReplayIsListedAfterARestartOpensWithItsKeysAndEventsPlaysAndIsDeleted()
    {
        RunToReplayButton();
        var recorded = App.Replay;
        var score = App.ReplayData.Score;
        // Saved straight through ReplayManager, without the dialog.
        Assert.True(ReplayManager.SaveReplay("First run", recorded, App.ReplayData));

        // The list is emptied in memory, so the menu must read it back from the files.
        App.ReplaysData.Clear();
        StartToMenu();
        // The log is cleared so only exceptions raised while opening the list are checked.
        Host.Log.Clear();
        Do("click replaysButton", "wait 1");
        Assert.DoesNotContain(Host.Log, l => l.StartsWith("Exception: "));
        Assert.Contains("[ReplayElement(Clone)] First run | " + Sl.GetValue("Level") + ": " + Sl.GetValue("Level1") +
                        "\n" + Sl.GetValue("Score") + ": " + score, Screen);

        Do("click First run", "wait 2");
        Assert.Equal("Replay", Host.ActiveScene);
        var loaded = App.Replay;
        // Loaded from the files, so it is a different object with equal curves and events.
        Assert.NotSame(recorded, loaded);
        Assert.Equal(recorded.Curves.Count, loaded.Curves.Count);
        for (var i = 0; i < recorded.Curves.Count; i++)
        {
            Assert.Equal(recorded.Curves[i].GameObjectPath, loaded.Curves[i].GameObjectPath);
            Assert.Equal(recorded.Curves[i].Type, loaded.Curves[i].Type);
            Assert.Equal(recorded.Curves[i].PropertyName, loaded.Curves[i].PropertyName);
            Assert.Equal(recorded.Curves[i].Keys, loaded.Curves[i].Keys);
        }
        Assert.Equal(recorded.Events.Select(e => (e.Time, e.GameObjectPath, e.MethodName, e.MethodParameter)),
            loaded.Events.Select(e => (e.Time, e.GameObjectPath, e.MethodName, e.MethodParameter)));

        // Played to the end, the doll's head stands where its curve's last key puts it.
        var curve = loaded.Curves.First(c => c.GameObjectPath.EndsWith("/head") && c.PropertyName == "localPosition.y");
        Do("click playButton", "wait 7");
        Assert.Equal(curve.Keys.Last().Value, Manager.transform.Find(curve.GameObjectPath).localPosition.y, 3);

        // Its own name is taken: the dialog says so and opens again.
        Do("click saveButton", "wait 1", "type First run", "click okButton", "wait 1");
        Assert.Contains(string.Format(Sl.GetValue("ReplayExistsDialog"), "First run"), Screen);
        // OK dismisses the message; cancel closes the reopened dialog without saving.
        Do("click okButton", "wait 1", "click cancelButton", "wait 1");

        // Opened from the menu list, exit goes back to Menu rather than Game.
        Do("click exitButton", "wait 2");
        Assert.Equal("Menu", Host.ActiveScene);
        // Remove asks first; OK deletes both files, the entry in memory and the list item.
        Do("click replaysButton", "wait 1", "click removeButton", "wait 1");
        Assert.Contains(string.Format(Sl.GetValue("ReplayDeleteDialog"), "First run"), Screen);
        Do("click okButton", "wait 1");
        Assert.False(File.Exists(Path.Combine(Data, "First run.rpl")));
        Assert.False(File.Exists(Path.Combine(Data, "First run.add")));
        Assert.Empty(App.ReplaysData);
        Assert.DoesNotContain("First run", Screen);
    }

    [Fact]
    public void CorruptReplayFileIsSkippedAtStart()
    {
        // Both files of the pair hold text that cannot be read as a replay.
        File.WriteAllText(Path.Combine(Data, "Broken.rpl"), "not a replay");
        File.WriteAllText(Path.Combine(Data, "Broken.add"), "not a replay");
        StartToMenu();
        // The start goes on: the exception is logged, and no entry is loaded or listed.
        Assert.Empty(App.ReplaysData);
        Assert.Contains(Host.Log, l => l.StartsWith("Exception: "));
        Do("click replaysButton", "wait 1");
        Assert.DoesNotContain("Broken", Screen);
    }
}
