/*
 * Checks a run of the game on Level1 and on custom levels: the setup screens and their purchases,
 * manual mode, scores from hits, slow motion and pause, statistics, goals, bombs, the doll's
 * holders, the end of movement, and the ad rewards. Goal writes the saved goal, while Static and
 * Vehicle set Game's private static choice fields by reflection before a scene starts. Level1
 * loads the Game scene directly. Launch holds and releases the play button, after which each test
 * feeds hits and waits through Do and reads scores, statistics, PlayerPrefs and the screen.
 * Statics that a test changes are put back in finally blocks so that later tests start from the
 * defaults.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>The setup before a launch, the run behind the launch's quit check, free coins and the
/// loading screen's ad turn; then the rules of a run.</summary>
public class GameRunTests : GameTest
{
    /// <summary>
    /// Both the index and the progress are saved, so a test can start part-way toward a goal.
    /// </summary>
    private static void Goal(int index, float value)
    {
        App.UserData.GoalIndex.SetAndSave(index);
        App.UserData.GoalValue.SetAndSave(value);
    }

    /// <summary>
    /// Game keeps the setup choices in private static fields; writing them by reflection lets a
    /// test skip the setup screens.
    /// </summary>
    private static FieldInfo Field(string name) => typeof(Game).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);

    private static void Static(string name, object value) => Field(name).SetValue(null, value);

    /// <summary>
    /// Tests call this before Level1, so the scene starts with that vehicle.
    /// </summary>
    private static void Vehicle(string name) => Static("_vehicleName", name);

    private static void Level1()
    {
        // Setting the level name before the load picks the built-in level, and two seconds covers
        // the load.
        App.CurrentLevelName = "Level1";
        Host.LoadScene("Game");
        Do("wait 2");
    }

    /// <summary>Holds the play button while the power bar swings and lets go: the launch asks to quit (the data
    /// folder lacks the game's names) and the run goes on behind that request.</summary>
    private static void Launch()
    {
        // 0.3 seconds of holding lets the power bar move before the release launches.
        Do("down playButton", "wait 0.3", "up playButton");
        Assert.True(Host.QuitRequested);
        Assert.True(Doll.IsSimulating);
    }

    /// <summary>
    /// Read again on every use, since each scene load brings a new Game.Instanse and doll.
    /// </summary>
    private static Doll Doll => Game.Instanse.Doll;

    /// <summary>
    /// Parts are the doll's children found by name, such as "spine3", each with a Rigidbody that
    /// tests push or inspect.
    /// </summary>
    private static Rigidbody Part(string name) => Doll.transform.Find(name).GetComponent<Rigidbody>();

    private static int Stat(StatisticsName name) => App.UserData.GetStatistics(name);

    [Fact]
    public void SetupPicksPoseVehicleDollAndPropsBuyingLockedOnes()
    {
        // 500 coins pays for Bike at 300, Robot at 80 and TNT at 50, leaving 70.
        App.UserData.Coins.SetAndSave(500);
        StartToMenu();
        Do("click playButton", "wait 1", "click LEVEL1", "wait 3");
        var head = Doll.transform.Find("head");
        var lean = head.localEulerAngles.z;
        // nextButton switches the doll's pose, which shows as a change in the head's lean.
        Do("click nextButton");
        Assert.NotEqual(lean, head.localEulerAngles.z);

        Do("click vehicleButton", "wait 1", "click Bike", "wait 1");
        Assert.Contains("Buy BIKE?", Screen);
        Do("click okButton", "wait 1");
        Assert.Equal("Bike(Clone)", Game.Instanse.Vehicle.name);
        Assert.Equal(60f, head.localEulerAngles.z, 1); // the vehicle's own pose
        Do("click charButton", "wait 1", "click Robot", "wait 1", "click okButton", "wait 1");
        Assert.Equal("Robot", Doll.Name);

        Do("click propsButton", "wait 1");
        // While the props screen is open the play button reads DONE, and once props are chosen it
        // reads START again.
        Assert.Contains("[playButton] DONE", Screen);
        Do("click placeholder1", "wait 1", "click TNT", "wait 1", "click okButton", "wait 1", "click playButton", "wait 1");
        Assert.Contains("[playButton] START", Screen);
        Assert.Equal(500 - 300 - 80 - 50, App.UserData.Coins.Value);
        Assert.All(new[] { "Bike", "Robot", "TNT" }, n => Assert.True(App.UserData.GetItemBuyStatus(n)));

        // The choices come back when a run is reset.
        Launch();
        // After a launch, playButton resets the run.
        Do("click playButton", "wait 2");
        // The reset keeps the vehicle, doll and prop chosen before it.
        Assert.Equal("Bike(Clone)", Game.Instanse.Vehicle.name);
        Assert.Equal("Robot", Doll.Name);
        Assert.NotNull(GameObject.Find("prop1").GetComponentInChildren<Bomb>());
    }

    [Fact]
    public void ManualModeIsBoughtThenSwitchedAndDrivesTheVehicle()
    {
        Vehicle("Car");
        // 150 coins is far below the price, so the dialog only says there are not enough coins.
        App.UserData.Coins.SetAndSave(150);
        Level1();
        Do("click changeModeButton", "wait 1");
        Assert.Contains("enough coins", Screen);
        Do("click okButton", "wait 1");
        Assert.False(App.UserData.GetItemBuyStatus("Manual Mode"));

        // 10500 leaves 500, so the mode costs 10000.
        App.UserData.Coins.SetAndSave(10500);
        Do("click changeModeButton", "wait 1", "click okButton", "wait 1");
        Assert.Equal(500, App.UserData.Coins.Value);
        Assert.True(App.UserData.GetItemBuyStatus("Manual Mode"));
        Assert.DoesNotContain("[accelerateButton]", Screen); // buying only unlocks it
        // A second click on the owned mode switches to manual controls and hides the play button.
        Do("click changeModeButton", "wait 1");
        Assert.Contains("[accelerateButton]", Screen);
        Assert.DoesNotContain("[playButton]", Screen);

        // The first press launches at full power; then accelerate drives the motor and stop brakes.
        Do("down accelerateButton", "wait 0.1");
        // Every launch asks to quit, so the request shows that the first accelerate press launched
        // the run.
        Assert.True(Host.QuitRequested);
        var wheel = GameObject.Find("wheelBack").GetComponent<HingeJoint>();
        // Accelerate drives the back wheel's hinge motor; stop swaps the motor for a spring, which
        // brakes; accelerate swaps back.
        Assert.True(wheel.useMotor);
        Do("up accelerateButton", "down stopButton", "wait 0.1");
        Assert.True(wheel.useSpring && !wheel.useMotor);
        Do("up stopButton", "down accelerateButton", "wait 0.1");
        Assert.True(wheel.useMotor && !wheel.useSpring);
    }

    [Fact]
    public void LaunchScoresAndTheEndBringsRecordFireworksGoalAndReward()
    {
        Goal(0, 9800); // score 10000 over several dismounts, reward 110
        StartToMenu();
        Do("click playButton", "wait 1", "click LEVEL1", "wait 3", "down playButton", "wait 0.3");
        var bar = Object.FindObjectOfType<PowerBar>();
        // While held, the bar's value stays between 0.1 and 1.
        Assert.InRange(bar.Value, 0.1f, 1f);
        Do("up playButton");
        Assert.True(Host.QuitRequested);
        // Damage is ten times the hit's strength. 16 on the leg gives 160 and breaks the bone for
        // 100 more, and 5 on the arm gives 50; 160 + 100 + 50 = 310.
        Do("wait 0.5", "hit legLL 16", "hit armLU 5");
        Assert.Contains("mainScore: SCORE: 310", Screen);

        // Eight seconds lets the doll stop and the end countdown finish.
        Do("wait 8");
        var screen = Screen;
        Assert.Contains("endCountText: LEVEL RECORD", screen);
        Assert.Equal(310, PlayerPrefs.GetInt("Level1 Record"));
        Assert.True(Object.FindObjectsOfType<ParticleElement>().Single(p => p.name == "FireWorks")
            .GetComponent<ParticleSystem>().particleCount > 0);
        Assert.Contains("Damage: 210 / Broken bones: 100", screen);
        // 9800 + 310 reaches 10000, so the goal completes and the goal index moves on to 1.
        Assert.Contains("GOAL COMPLETED +110", screen);
        Assert.Contains("[replayButton]", screen);
        Assert.Equal(210, App.UserData.Coins.Value);
        Assert.Equal(1, App.UserData.GoalIndex.Value);
        Assert.Equal(1, Stat(StatisticsName.StartsCount));
        // A replay of the finished run is kept.
        Assert.NotNull(App.Replay);

        Do("click restartButton", "wait 2");
        // After the restart the best score shown is the 310 record.
        Assert.Contains("bestScore: BEST: 310", Screen);
    }

    [Fact]
    public void PauseResumesTheSlowMotionOrLeavesForTheMenuOrTheEditor()
    {
        Vehicle("Car");
        Level1();
        Launch();
        Do("hit spine3 25"); // 250 damage: slow motion
        // A hard hit with SlowMo on runs time at 0.2.
        Assert.Equal(0.2f, Time.timeScale);
        Do("click pauseButton", "wait 0.5");
        // Pause stops time completely, and Resume brings back the slow motion, which ends by
        // itself within five seconds.
        Assert.Equal(0f, Time.timeScale);
        Assert.DoesNotContain("[additionalButton]", Screen);
        Do("click Resume", "wait 0.5");
        Assert.Equal(0.2f, Time.timeScale);
        Do("wait 5");
        Assert.Equal(1f, Time.timeScale);
        // Leaving for the menu clears Game's choice fields.
        Do("click pauseButton", "wait 0.5", "click cancelButton", "wait 2");
        Assert.Equal("Menu", Host.ActiveScene);
        Assert.Null(Field("_vehicleName").GetValue(null)); // the choices are cleared

        // Without the SlowMo setting a hard hit keeps the pace; a custom level's pause leads to the editor.
        App.UserData.SlowMo.Set(false);
        // Setting App.CustomLevel makes the Game scene build that empty custom level.
        App.CustomLevel = new CustomLevel("Mine");
        Host.LoadScene("Game");
        Do("wait 2");
        Launch();
        // The empty level has no ground, so the hit must name floor as the other object.
        Do("hit spine3 25 floor");
        Assert.Equal(1f, Time.timeScale);
        Do("click pauseButton", "wait 0.5", "click Editor", "wait 2");
        Assert.Equal("LevelEditor", Host.ActiveScene);
        Assert.Equal(1, Stat(StatisticsName.StartsCount)); // the launch on the custom level is not counted

        // From the editor through the menu to a level with prop places the custom level lacked.
        Do("click levelEditorOptionsButton", "wait 1", "click exitButton", "wait 1", "click okButton", "wait 4",
            "click playButton", "wait 1", "click LEVEL1", "wait 3", "click propsButton", "wait 1", "click placeholder1", "wait 1", "click Crate", "wait 1");
        // The custom level had no prop places, yet Level1's props screen still offers them.
        Assert.NotNull(GameObject.Find("prop1"));
    }

    [Fact]
    public void DamageBecomesScoreBreaksBonesAndTearsParts()
    {
        // SlowMo is off so that hard hits leave the time scale alone.
        App.UserData.SlowMo.Set(false);
        Level1();
        Launch();
        var scores = Game.Instanse.ScorePanel.Scores;
        Do("hit legLL 1.9"); // 19 is under the least damage
        Assert.Equal(0, Game.Instanse.ScorePanel.Score);
        // 10 gives 100 damage without breaking a bone.
        Do("hit legLL 10");
        Assert.Equal(100, scores[ScoreType.Damage]);
        Assert.Empty(Doll.BrokenBones);
        // 15 gives 150 damage and breaks the leg, which is worth 100 in broken bones.
        Do("hit legLL 15");
        Assert.Equal(1, Doll.BrokenBones["legLL"]);
        Assert.Equal(100, scores[ScoreType.BrokenBones]);
        Assert.True(Doll.IsAlive);
        // 60 on the head tears it off for 500 and kills the doll.
        Do("hit head 60", "wait 0.1");
        Assert.Equal("head", Assert.Single(Doll.TearedParts).name);
        Assert.Equal(500, scores[ScoreType.Dismemberments]);
        Assert.False(Doll.IsAlive);
        // Damage 100 + 150 + 600, broken bones 200 once the head's bone is added, and 500 for the
        // torn head.
        Assert.Equal(100 + 150 + 600 + 200 + 500, Game.Instanse.ScorePanel.Score);
    }

    [Fact]
    public void TheEndOfARunAddsItsStatistics()
    {
        App.UserData.SlowMo.Set(false);
        Level1();
        Launch();
        var spine = Part("spine2");
        spine.angularVelocity = new Vector3(0, 0, 2 * Mathf.PI); // one turn a second
        // 1.2 seconds at one turn a second makes one full flip.
        Do("wait 1.2");
        spine.angularVelocity = Vector3.zero;
        // Each hit of 16 breaks one bone: two on legs, one arm, the head and the spine.
        foreach (var part in new[] { "legLL", "footR", "armLU", "head", "spine1" })
            Do("hit " + part + " 16");
        // 60 on legRU breaks a sixth bone (the third on a leg) and tears the part, giving one
        // dismemberment.
        Do("hit legRU 60", "wait 8");
        Assert.Equal(6, Stat(StatisticsName.BrokenBones));
        Assert.Equal(6, Stat(StatisticsName.MaxBrokenBones));
        Assert.Equal(3, Stat(StatisticsName.BrokenLegs));
        Assert.Equal(1, Stat(StatisticsName.BrokenArms));
        Assert.Equal(1, Stat(StatisticsName.BrokenHead));
        Assert.Equal(1, Stat(StatisticsName.BrokenSpine));
        Assert.Equal(1, Stat(StatisticsName.TotalDismemberments));
        Assert.Equal(1, Stat(StatisticsName.FlipsCount));
        Assert.Equal(1, Stat(StatisticsName.AirTime));
        Assert.Equal(Game.Instanse.ScorePanel.Score, Stat(StatisticsName.BestScore));

        // A smaller run adds to the totals and leaves the bests.
        Do("click restartButton", "wait 2");
        Launch();
        Do("hit legLL 16", "wait 8");
        // One more broken bone brings the total to 7, while the best of one run stays at 6.
        Assert.Equal(7, Stat(StatisticsName.BrokenBones));
        Assert.Equal(6, Stat(StatisticsName.MaxBrokenBones));
        Assert.Equal(1, Stat(StatisticsName.MaxFlipsCount));
        Assert.Equal(2, Stat(StatisticsName.StartsCount));
        Assert.True(Stat(StatisticsName.BestScore) > Game.Instanse.ScorePanel.Score);
    }

    [Fact]
    public void ABoneGoalWithALimbGroupCountsOnlyThatGroup()
    {
        App.UserData.SlowMo.Set(false);
        // FindIndex picks the first goal that counts bones in the Leg group.
        Goal(App.Goals.FindIndex(g => g.Type == GoalType.Bones && g.Additional == "Leg"), 0);
        Level1();
        Launch();
        // Broken arm, head and spine bones add nothing to this goal.
        Do("hit armLU 16", "hit head 16", "hit spine1 16");
        Assert.Equal(0f, App.UserData.GoalValue.Value);
        // legLL and footR both count as Leg, so the progress is 2.
        Do("hit legLL 16", "hit footR 16");
        Assert.Equal(2f, App.UserData.GoalValue.Value);
    }

    [Fact]
    public void ABombExplodesOnceOnAHardHitAndBreaksTheVehicleNearIt()
    {
        Vehicle("Car");
        // TNT goes in the first prop place, and the second stays empty.
        Static("_propNames", new[] { "TNT", null });
        Goal(App.Goals.FindIndex(g => g.Type == GoalType.TNT), 0);
        Level1();
        Launch();
        // A hit of strength 9 is too soft to set the bomb off.
        Do("hit tnt 9 body");
        Assert.Equal(0f, App.UserData.GoalValue.Value);
        // Two hard hits explode the bomb only once, so the TNT goal counts 1.
        Do("hit tnt 20 body", "hit tnt 20 body", "wait 0.1");
        Assert.Equal(1f, App.UserData.GoalValue.Value);
        Assert.Equal(1, Game.Instanse.Vehicle.GetBrokenPartsCount()); // the front wheel, 4.2 from the bomb
    }

    [Fact]
    public void EjectOrABrokenHolderLetsTheDollGo()
    {
        Vehicle("Car");
        Level1();
        var breaks = 0;
        // Subscribed after Level1, because each load gives a new doll.
        Doll.BreakHolders += () => breaks++;
        Launch();
        var holder = Part("spine3").GetComponent<FixedJoint>();
        Assert.Equal("body", holder.connectedBody.name);
        Assert.Equal(1000f + 500f, holder.breakForce); // the doll's own force raised by the car's
        // Eject breaks the holder once and removes the joint from the doll.
        Do("down ejectButton", "up ejectButton");
        Assert.Equal(1, breaks);
        Assert.Null(Part("spine3").GetComponent<FixedJoint>());

        Do("click playButton", "wait 2"); // reset
        breaks = 0;
        // The assertion expects exactly 1, so the reset leaves no earlier handler counting; the
        // counter is attached again.
        Doll.BreakHolders += () => breaks++;
        Launch();
        // Breaking the joint from the host counts as a broken holder just as eject does.
        Host.BreakJoint(Part("spine3").GetComponent<FixedJoint>());
        Do("wait 0.1");
        Assert.Equal(1, breaks);
    }

    [Fact]
    public void MoveEndComesOnceThePartsStopAndNewMovementCancelsTheCountdown()
    {
        Level1();
        var ends = 0;
        Doll.MoveEnd += () => ends++;
        Launch();
        // MoveEnd fires once, between 1 and 4 seconds after the launch, when the parts have come
        // to rest, and the end countdown then starts.
        Do("wait 1");
        Assert.Equal(0, ends);
        Do("wait 3");
        Assert.Equal(1, ends);
        Assert.Contains("endCountText:", Screen);
        // New movement of the spine hides the countdown, and no restart button appears until the
        // parts stop again.
        Part("spine2").velocity = Vector3.right * 3;
        Do("wait 0.1");
        Assert.DoesNotContain("endCountText:", Screen);
        Do("wait 4");
        Assert.DoesNotContain("[restartButton]", Screen);
        Do("wait 4");
        // After the second stop, MoveEnd fires again.
        Assert.Equal(2, ends);
        Assert.Contains("endCountText: DISMOUNT COMPLETED", Screen); // no score, no record
    }

    [Fact]
    public void GoalProgressIsKeptOnlyWhenItMayAddUpOverDismounts()
    {
        App.UserData.SlowMo.Set(false);
        Level1();
        Launch();
        Do("hit legLL 10", "wait 8"); // goal 0: score 10000 over several dismounts
        // The 100 comes from the leg hit's damage and is saved, since this goal adds up over
        // several dismounts.
        Assert.Equal(100f, PlayerPrefs.GetFloat("GoalValue"));

        // A run left for the menu before its end drops its progress.
        Do("click restartButton", "wait 2");
        Launch();
        // The run left through pause before its end adds no second 100.
        Do("hit legLL 10", "click pauseButton", "wait 0.5", "click cancelButton", "wait 2");
        Assert.Equal(100f, App.UserData.GoalValue.Value);

        Goal(1, 0); // score 2000 in one dismount
        Level1();
        Launch();
        Do("hit legLL 10", "wait 8");
        // A one-dismount goal that was not reached drops back to 0 and stays at goal 1.
        Assert.Equal(0f, PlayerPrefs.GetFloat("GoalValue"));
        Assert.Equal(1, App.UserData.GoalIndex.Value);
    }

    [Fact]
    public void FreeCoinsAreOfferedAfterFiveRunsAndPaidOnlyForAFinishedAd()
    {
        try
        {
            Level1();
            // The offer must stay hidden before each of the first five launches.
            for (var i = 0; i < 5; i++)
            {
                Assert.DoesNotContain("[freeCoinsButton]", Screen);
                Launch();
                Do("wait 8", "click restartButton", "wait 2");
            }
            Do("click freeCoinsButton", "wait 1", "click watchButton", "wait 3");
            // By default the ad reports Skipped, so no coins are paid.
            Assert.Contains("Advertisement.Show rewardedVideo: Skipped", Host.Log);
            Assert.Equal(100, App.UserData.Coins.Value); // a user's watch is never finished
            // The Finished result pays 250.
            Advertisement.StandInResult = ShowResult.Finished;
            Do("click watchButton", "wait 2.8");
            Assert.Equal(100 + 250, App.UserData.Coins.Value);
            Assert.DoesNotContain("[watchButton]", Screen);
            // Opened again while its button slides away, the window can still be closed.
            Do("click freeCoinsButton", "wait 1", "click cancelButton", "wait 1");
            Assert.DoesNotContain("[watchButton]", Screen);
            // A fresh load of the level no longer shows the offer.
            Level1();
            Assert.DoesNotContain("[freeCoinsButton]", Screen);
        }
        finally
        {
            // The setting is static, so it goes back to Skipped for the other tests.
            Advertisement.StandInResult = ShowResult.Skipped;
        }
    }

    [Fact]
    public void TheLoadingScreenShowsAnInterstitialEveryEighthLoadWhenOneIsReady()
    {
        try
        {
            Level1();
            // Counts the interstitial shows recorded in the host's log.
            int Shows() => Host.Log.Count(l => l.StartsWith("Advertisement.Show video"));
            for (var i = 0; i < 16; i++)
            {
                // By the ninth run one interstitial has been shown; with no ad ready from here on,
                // the next eight loads show none.
                if (i == 8)
                {
                    Assert.Equal(1, Shows());
                    Advertisement.StandInReady = false;
                }
                Launch();
                Do("click playButton", "wait 2");
            }
            Assert.Equal(1, Shows());
        }
        finally
        {
            // Ready again, so later tests keep the default.
            Advertisement.StandInReady = true;
        }
    }
}
