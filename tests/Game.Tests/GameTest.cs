using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the job tests: the game runs on the engine stand-in with the start's scenes, in a temporary data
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
