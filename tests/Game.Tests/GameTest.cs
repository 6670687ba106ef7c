using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: the game runs on the engine stand-in with the start's scenes, in a temporary data
/// folder four levels deep (BackupManager writes four levels up), and is driven by the start's typed commands.
/// The game's static state lives for the process, so each test starts again from the splash with no saved files.
/// </summary>
public abstract class GameTest
{
    protected static readonly string Data =
        Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId, "user", "config", "standin", "player");

    static GameTest()
    {
        Host.DataPath = Data;
        World.Register();
    }

    protected GameTest()
    {
        Host.Reset();
        Directory.Delete(Path.Combine(Data, "../../../.."), true);
        Host.DataPath = Data;
        App.ReplaysData.Clear();
        App.CustomLevels.Clear();
        App.CustomLevel = null;
        Host.Log.Clear();
        // A new data folder is a first start: App marks the free items bought, as it does at each start, and the
        // saved values are back at their defaults. Game's choices outlive its scene: on foot, first doll, no props.
        foreach (var (names, prices) in new[] { (App.LevelNames, App.LevelPrices), (App.PropNames, App.PropPrices),
                     (App.VehicleNames, App.VehiclePrices), (App.DollNames, App.DollPrices) })
            for (var i = 0; i < names.Count; i++)
                if (prices[i] <= 0)
                    App.UserData.SetAndSaveItemBuyStatus(names[i], true);
        App.UserData.Coins.SetAndSave(100);
        App.UserData.GoalIndex.SetAndSave(0);
        App.UserData.GoalValue.SetAndSave(0);
        App.UserData.Sound.SetAndSave(true);
        App.UserData.SlowMo.SetAndSave(true);
        foreach (var (field, value) in new (string, object)[] { ("_propNames", null), ("_vehicleName", null), ("_dollName", null),
                     ("_poseIndex", 0), ("_dismountsToVideo", 0), ("_isManualMode", false) })
            typeof(Game).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    /// <summary>Runs typed commands, as a player types them into the start.</summary>
    protected static string Do(params string[] commands) => string.Concat(commands.Select(Commands.Run));

    protected static string Screen => Commands.Screen();

    /// <summary>From the splash to the main menu.</summary>
    protected static void StartToMenu()
    {
        Host.LoadScene("First");
        Host.Run(4f);
        Assert.Equal("Menu", Host.ActiveScene);
    }
}
