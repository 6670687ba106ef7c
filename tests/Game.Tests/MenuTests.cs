/*
 * Drives the game through its start and menu scenes with typed commands and checks the screen
 * text, the saved prefs and the music player. Each scenario saves whatever values it needs first,
 * then reaches the menu through Menu or StartToMenu. It then sends clicks and waits through Do and
 * reads the results from Screen, App.UserData, PlayerPrefs and the AudioSource behind the music
 * manager. Waits of about a second let screen changes and dialogs finish before the next click.
 * The last scenarios check the underlying rules directly: plural texts, set versus saved values,
 * the goal list and Program.Main fed from a redirected console.
 */
using System;
using System.IO;
using System.Linq;
using ReplaySystem;
using ReplaySystem.Models;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The start, the menu screens and options, statistics and customization, the levels screen,
/// the exit dialog, links and music; then the rules they rest on (texts, saved values, the goal list, buying,
/// the secret code) and the start program itself.
/// </summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Sixteen bits sent through Tap; only this exact sequence, entered from a fresh start, turns
    /// the balance into a million coins.
    /// </summary>
    private const string Code = "0101011001000111";

    /// <summary>
    /// True when an active object of type T is in the scene, which is how the scenarios tell which
    /// menu screen is open.
    /// </summary>
    private static bool Shown<T>() where T : Component => Object.FindObjectOfType<T>() != null;

    /// <summary>
    /// Reads the music manager's private _music field through Wiring, so volume, clip and playing
    /// state can be checked directly. The manager is looked up on every access, so the value
    /// follows scene loads.
    /// </summary>
    private static AudioSource Music => (AudioSource)Wiring.Get(Object.FindObjectOfType<MusicManager>(), "_music");

    private static void Menu(int coins)
    {
        // Saved before the start so the menu opens with this balance; SetAndSave also puts it in
        // PlayerPrefs.
        App.UserData.Coins.SetAndSave(coins);
        StartToMenu();
    }

    /// <summary>Sound taps enter a 0, slow-motion taps a 1.</summary>
    private static void Tap(string bits)
    {
        // One tap per character, in order; any character other than '1' becomes a sound tap.
        foreach (var bit in bits)
            Do(bit == '1' ? "click slowmoButton" : "click soundButton");
    }

    [Fact]
    public void SplashLoadsSavedReplaysAndLevelsThenShowsTheMenuWithMusic()
    {
        App.UserData.Sound.SetAndSave(true);
        // A replay with score 1234 and a custom level are saved before the first scene loads, so
        // the start has something to read.
        ReplayManager.SaveReplay("Long jump", new Replay(null), new DismountData("Doll", "Level1", 0, "Car", new string[0], 1234));
        CustomLevelsManager.SaveLevel(new CustomLevel("My hill"));
        Host.LoadScene("First");
        Host.Run(2f);
        // Two seconds in, the start scene is still showing and no replay is loaded yet. Two more
        // seconds bring the menu with both lists filled and the menu track playing.
        Assert.Equal("First", Host.ActiveScene);
        Assert.Empty(App.ReplaysData);
        Host.Run(2f);
        Assert.Equal("Menu", Host.ActiveScene);
        Assert.Equal(1234, App.ReplaysData["Long jump"].Score);
        Assert.Equal("My hill", Assert.Single(App.CustomLevels).Name);
        Assert.Contains("[playButton]", Screen);
        Assert.True(MusicManager.IsMenuMusicPlaying);
        Assert.True(Music.isPlaying);
        Assert.Equal("menuTrack", Music.clip.name);
    }

    [Fact]
    public void MenuScreensGoBackThroughHistoryAndTheOptionsToggleSoundAndSlowMotion()
    {
        Menu(100);
        Do("click playButton", "wait 1");
        Assert.True(Shown<LevelsScreen>());
        Assert.False(Shown<MainScreen>());
        // Back returns to the main screen and leaves no levels screen behind.
        Do("click backButton", "wait 1");
        Assert.True(Shown<MainScreen>());
        Assert.False(Shown<LevelsScreen>());
        // Back in while the background still fades out: it fades in again.
        Do("click playButton", "wait 1", "click backButton", "wait 0.1", "click playButton", "wait 1");
        Assert.Equal(0.8f, ((SpriteRenderer)Wiring.Get(MenuScreensManager.Instanse, "_whiteBack")).color.a, 2);
        Do("click backButton", "wait 1");

        Assert.DoesNotContain("[soundButton]", Screen);
        Do("click optionsButton", "click optionsButton", "wait 1"); // a click while it opens is ignored
        Assert.Contains("[soundButton]", Screen);
        // Back from statistics lands on the main screen, with neither statistics nor the levels
        // screen visited earlier still open.
        Do("click statisticsButton", "wait 1", "click backButton", "wait 1");
        Assert.True(Shown<MainScreen>());
        Assert.False(Shown<StatisticsScreen>());
        Assert.False(Shown<LevelsScreen>());

        // Sound off is saved as 0 at once and stops the music. Turning it on again saves 1 and
        // restarts the menu track.
        Do("click soundButton");
        Assert.False(App.UserData.Sound.Value);
        Assert.Equal(0, PlayerPrefs.GetInt("Sound"));
        Assert.False(Music.isPlaying);
        Do("click soundButton");
        Assert.Equal(1, PlayerPrefs.GetInt("Sound"));
        Assert.True(MusicManager.IsMenuMusicPlaying);
        Assert.True(Music.isPlaying);
        // Slow motion is saved on the tap too, with no screen change needed.
        Do("click slowmoButton");
        Assert.Equal(0, PlayerPrefs.GetInt("SlowMo"));

        // A second options click closes the panel; none of the toggles above changed the 100
        // coins.
        Do("click optionsButton", "wait 1");
        Assert.DoesNotContain("[soundButton]", Screen);
        Assert.Equal(100, App.UserData.Coins.Value);
    }

    [Fact]
    public void SecretCodeGivesAMillionCoinsOnlyForItsExactBitsInOrder()
    {
        Menu(100);
        Do("click optionsButton", "wait 1");
        // The first fifteen bits followed by a 0 in place of the code's last bit, so the last tap
        // is wrong.
        Tap(Code.Substring(0, 15) + "0");
        Tap(Code); // the taps are never cleared, so after a wrong bit the code no longer matches
        Assert.Equal(100, App.UserData.Coins.Value);
        Assert.False(MessageBox.IsShowing);

        // Restarting to the menu gives a fresh record of taps, so the full code entered alone is
        // accepted.
        StartToMenu();
        Do("click optionsButton", "wait 1");
        Tap(Code);
        Do("wait 1");
        // The balance is replaced, not added to: 100 becomes 1000000, not 1000100. The message
        // writes the amount with spaces between the thousands.
        Assert.Equal(1000000, App.UserData.Coins.Value);
        Assert.Equal(1000000, PlayerPrefs.GetInt("Coins"));
        Assert.Contains("1 000 000 coins", Screen);
    }

    [Fact]
    public void StatisticsShowSavedCountsAndCustomizationSavesColoursAndParallaxOnLeaving()
    {
        // Flips is set to 7 and all three customization indices to 0, so every step below starts
        // from a known value.
        App.UserData.SetStatistics(StatisticsName.FlipsCount, 7);
        App.UserData.BackGroundColor.SetAndSave(0);
        App.UserData.GroundColor.SetAndSave(0);
        App.UserData.ParallaxElement.SetAndSave(0);
        Menu(100);
        Do("click optionsButton", "wait 1", "click statisticsButton", "wait 1");
        // Each statistic is a cloned item; Dismounts was never set and shows 0.
        Assert.Contains("statItem(Clone): Flips\nvalue: 7\n", Screen);
        Assert.Contains("statItem(Clone): Dismounts\nvalue: 0\n", Screen);

        Do("click backButton", "wait 1", "click customizationButton", "wait 1");
        Do("click backGroundField/nextButton", "click groundField/prevButton", "click elementField/nextButton#1");
        var last = App.GroundColors.Length - 1;
        Assert.Equal(1, App.UserData.BackGroundColor.Value);
        Assert.Equal(last, App.UserData.GroundColor.Value); // stepping back from the first wraps to the last
        Assert.Equal(1, App.UserData.ParallaxElement.Value);
        // The choices apply at once: camera background, floor colour, and every parallax image's
        // sprite named after the chosen index.
        Assert.Equal(App.BackGroundColors[1], Camera.main.backgroundColor);
        Assert.Equal(App.GroundColors[last], GameObject.Find("floor").GetComponent<SpriteRenderer>().color);
        Assert.All(GameObject.Find("parallax").GetComponentsInChildren<Image>(), i => Assert.Equal("1", i.sprite.name));
        Assert.Equal(0, PlayerPrefs.GetInt("BackGroundColor")); // kept in memory until the screen is left

        Do("click backButton", "wait 1");
        // Leaving the screen writes all three indices to PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("BackGroundColor"));
        Assert.Equal(last, PlayerPrefs.GetInt("GroundColor"));
        Assert.Equal(1, PlayerPrefs.GetInt("ParallaxElement"));
    }

    [Fact]
    public void LevelsScreenListsPricesAndLocksBuysALevelAndOpensItWithTheMusicFaded()
    {
        Menu(100);
        Do("click playButton", "wait 1");
        var screen = Screen;
        // With 100 coins, LEVEL1 shows no price, LEVEL2 costs 100 and can be clicked, and LEVEL3
        // at 5000 is disabled.
        Assert.Contains("] LEVEL1\n", screen);
        Assert.Contains("] LEVEL2 | 100\n", screen);
        Assert.Contains("] LEVEL3 | 5000 (disabled)\n", screen);

        Do("click LEVEL2", "wait 1");
        Assert.Contains("Buy LEVEL2?", Screen);
        // Cancel closes the purchase dialog without spending.
        Do("click cancelButton", "wait 1");
        Assert.Equal(100, App.UserData.Coins.Value);
        // OK spends exactly the 100 price, leaving 0 both in memory and in PlayerPrefs. It also
        // saves Level2 as bought, so its price leaves the list.
        Do("click LEVEL2", "wait 1", "click okButton", "wait 1");
        Assert.Equal(0, App.UserData.Coins.Value);
        Assert.Equal(0, PlayerPrefs.GetInt("Coins"));
        Assert.True(App.UserData.GetItemBuyStatus("Level2"));
        Assert.Contains("] LEVEL2\n", Screen);
        Assert.Contains("text: 0\n", Screen);

        Assert.Equal(1f, Music.volume);
        // Clicking a bought level starts loading it. The volume starts falling from 1 at once and
        // settles at 0.2 within 0.3 s.
        Do("click LEVEL2");
        Assert.InRange(Music.volume, 0.2f, 0.25f);
        Do("wait 0.3");
        Assert.Equal(0.2f, Music.volume, 3);
        // About two seconds after the click, Game is the active scene with Level2 as the current
        // level and no custom level set.
        Do("wait 1.5");
        Assert.Equal("Game", Host.ActiveScene);
        Assert.Equal("Level2", App.CurrentLevelName);
        Assert.Null(App.CustomLevel);
        Assert.Equal(1f, Music.volume, 3); // back up once the loading layer fades out
    }

    [Fact]
    public void ALevelDearerThanTheCoinsLeftIsNotBought()
    {
        // With 5000 coins, buying LEVEL2 for 100 leaves 4900, which is below LEVEL3's 5000.
        Menu(5000);
        Do("click playButton", "wait 1", "click LEVEL2", "wait 1", "click okButton", "wait 1");
        Assert.Equal(4900, App.UserData.Coins.Value);
        // LEVEL3 was priced against 5000 coins and still takes clicks; the screen checks the coins left
        Assert.Contains("] LEVEL3 | 5000\n", Screen);
        // The click opens no dialog and spends nothing: 4900 is kept, Level3 stays unbought and
        // the menu stays active.
        Do("click LEVEL3", "wait 1");
        Assert.False(MessageBox.IsShowing);
        Assert.Equal(4900, App.UserData.Coins.Value);
        Assert.False(App.UserData.GetItemBuyStatus("Level3"));
        Assert.Equal("Menu", Host.ActiveScene);
    }

    [Fact]
    public void ExitAsksFirstLinksOpenAndTheMusicRotates()
    {
        Menu(100);
        // Exit asks first; cancel closes the dialog and no quit is requested.
        Do("click exitButton", "wait 1");
        Assert.Contains("Do you really want to exit?", Screen);
        Do("click cancelButton", "wait 1");
        Assert.False(MessageBox.IsShowing);
        Assert.False(Host.QuitRequested);

        // Each of the three link buttons logs one OpenURL with an https address.
        Do("click moreGamesButton", "click FBButton", "click VKButton");
        Assert.Equal(3, Host.Log.Count(l => l.StartsWith("OpenURL https://")));

        Do("wait 2.5"); // the 2 s menu track starts again when it ends
        Assert.True(Music.isPlaying);
        Assert.Equal("menuTrack", Music.clip.name);

        // After 4.1 s a different clip is playing, named with Track but not Track1; four seconds
        // later it has changed again.
        MusicManager.PlayMusic(0);
        Do("wait 4.1");
        var second = Music.clip.name;
        Assert.True(Music.isPlaying);
        Assert.NotEqual("Track1", second);
        Assert.StartsWith("Track", second);
        Do("wait 4");
        Assert.NotEqual(second, Music.clip.name);
        Assert.True(MusicManager.IsMusicPlaying);

        // Music slowed with the time scale is at full volume again once it no longer follows it.
        var volume = Music.volume;
        MusicManager.IsTimeScaleDepended = true;
        Time.timeScale = 0.2f;
        Do("wait 0.1");
        // While the music follows the time scale, its volume is multiplied by it: at 0.2 it is a
        // fifth of the earlier volume.
        Assert.Equal(volume * 0.2f, Music.volume, 3);
        MusicManager.IsTimeScaleDepended = false;
        Do("wait 0.1");
        Assert.Equal(volume, Music.volume, 3);
        Time.timeScale = 1f;

        // Paused music stays paused.
        MusicManager.PauseMusic();
        Do("wait 4.1");
        Assert.False(Music.isPlaying);
    }

    [Fact]
    public void GoalTextsTakeThePluralFormAndAMissingKeyComesBackAsItself()
    {
        // A Score goal's text uses "point" for 1 and "points" for 2 and for 0.
        Assert.Equal("Score 1 point", new Goal(110, GoalType.Score, 1, false).Description);
        Assert.Equal("Score 2 points", new Goal(110, GoalType.Score, 2, false).Description);
        Assert.EndsWith(" 0 points", new Goal(110, GoalType.Score, 0, false).Description);
        // A key with no text comes back unchanged, with or without a count.
        Assert.Equal("No such text", Sl.GetValue("No such text"));
        Assert.Equal("No such text", Sl.GetValue("No such text", 2));
    }

    [Fact]
    public void ASetValueIsKeptOnlyWhenSavedAndSavedValuesSurviveARestart()
    {
        var coins = App.UserData.Coins;
        // 250 is saved and 900 only set. Value shows 900 until Revert brings back the saved 250.
        coins.SetAndSave(250);
        coins.Set(900);
        Assert.Equal(900, coins.Value);
        coins.Revert();
        Assert.Equal(250, coins.Value);
        App.UserData.SetAndSaveItemBuyStatus("Level3", true);
        App.UserData.GoalValue.SetAndSave(2f);
        // Add on the saved 2 gives 5 in memory but does not save it.
        App.UserData.GoalValue.Add(3f);
        Assert.Equal(5f, App.UserData.GoalValue.Value);

        Host.DataPath = Data; // the prefs are read again from the data folder's file
        // A new UserData sees only saved values: 250 coins, not 900; goal value 2, not 5; Level3
        // bought and Level2 not.
        var restarted = new UserData();
        Assert.Equal(250, restarted.Coins.Value);
        Assert.True(restarted.GetItemBuyStatus("Level3"));
        Assert.Equal(2f, restarted.GoalValue.Value);
        Assert.False(restarted.GetItemBuyStatus("Level2"));
    }

    [Fact]
    public void TheGoalListIsBuiltFromTheFixedSeedOnThisRuntime()
    {
        Assert.Equal(330, App.Goals.Count); // every goal of every variant
        Assert.Equal(110, App.Goals[0].Reward);
        // The first and last rewards fit 100 plus 10 per position: goal 1 gets 110 and goal 330
        // gets 100 + 3300 = 3400.
        Assert.Equal(100 + 330 * 10, App.Goals[329].Reward);
        // only the seven variants open from the start make up the first two rounds
        var opening = new[] { GoalType.Score, GoalType.Air, GoalType.Flips, GoalType.Velocity };
        // The first 14 goals are all Score, Air, Flips or Velocity; Bones appears only after them.
        Assert.All(App.Goals.Take(14), g => Assert.Contains(g.Type, opening));
        Assert.Contains(App.Goals.Skip(14), g => g.Type == GoalType.Bones);
    }

    [Fact]
    public void TheStartReadsTypedCommandsAndEndsWhenTheGameQuitsThroughTheExitDialogWritingThePrefs()
    {
        // Set but never saved by the scenario, so it can reach the prefs file only when the game
        // ends.
        PlayerPrefs.SetString("Unsaved", "kept");
        // One command per line: wait out the start, ask to exit, dump the screen, confirm. The
        // final screen command must stay unread.
        var input = new StringReader("wait 4\nclick exitButton\nwait 1\nscreen\nclick okButton\nscreen\n");
        var output = new StringWriter();
        // The real console streams are kept so the finally block can restore them even if Main
        // throws.
        var (stdin, stdout) = (Console.In, Console.Out);
        Console.SetIn(input);
        Console.SetOut(output);
        try
        {
            // Main returns 0 once the confirmed exit requests a quit.
            Assert.Equal(0, Program.Main());
        }
        finally
        {
            Console.SetIn(stdin);
            Console.SetOut(stdout);
            Host.Echo = null;
        }
        Assert.True(Host.QuitRequested);
        Assert.Contains("Application.Quit", Host.Log);
        // Output begins with the first scene's name and includes the screen dump taken while the
        // exit dialog was open.
        Assert.StartsWith("scene First\n", output.ToString());
        Assert.Contains("text: Do you really want to exit?", output.ToString());
        Assert.Equal("screen", input.ReadLine()); // nothing is read after the quit
        Host.DataPath = Data; // the prefs are read again from the data folder's file
        Assert.Equal("kept", PlayerPrefs.GetString("Unsaved")); // written when the game ended
    }
}
