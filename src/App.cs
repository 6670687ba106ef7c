/*
 * Builds one static hub of game-wide state: on first use it loads the level, prop, vehicle and
 * doll catalogs from Resources, marks free items as owned, and generates a fixed list of goals
 * from a seeded shuffle. The rest of the class reads from that state. Replay and custom-level
 * collections are held here and can be reordered on demand. Level colors come from palettes
 * indexed by UserData settings. Affordable-item counts use the parallel name and price lists. The
 * tween helpers slide UI transforms on or off screen. Everything is set up in the static
 * constructor, so the first access to any member, including the empty Init, performs the whole
 * setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ReplaySystem.Models;

public static class App
{
    public const int EDITOR_PRICE = 100000;
    public const int MANUAL_MODE_PRICE = 10000;

    #region Singleton

    public static UserData UserData { get; private set; }

    public static List<string> LevelNames { get; private set; }
    public static List<int> LevelPrices { get; private set; }

    public static List<string> PropNames { get; private set; }
    public static List<int> PropPrices { get; private set; }

    public static List<string> VehicleNames { get; private set; }
    public static List<int> VehiclePrices { get; private set; }

    public static List<string> DollNames { get; private set; }
    public static List<int> DollPrices { get; private set; }

    public static List<Goal> Goals { get; private set; }

    /// <summary>
    /// Runs once, before the first use of any static member. Each step depends on the ones before
    /// it: UserData must exist before the catalog loops mark free items, and the seed must be set
    /// before goal shuffling.
    /// </summary>
    static App()
    {
        // A failure to initialize ads is only logged, so the rest of the setup still runs.
        try
        {
            UnityEngine.Advertisements.Advertisement.Initialize("YOUR_GAME_ID");
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        // Russian, Ukrainian and Belarusian systems all switch to "ru", but only if that language
        // is available; otherwise the current language stays.
        if (Application.systemLanguage == SystemLanguage.Russian ||
            Application.systemLanguage == SystemLanguage.Ukrainian ||
            Application.systemLanguage == SystemLanguage.Belarusian)
        {
            if (SimpleLocalization.Models.Sl.IsLanguageExist("ru"))
                SimpleLocalization.Models.Sl.ChangeLanguage("ru");
        }

        UserData = new UserData();

        ReplaysData = new Dictionary<string, DismountData>();

        CustomLevels = new List<CustomLevel>();

        #region Levels

        // LevelNames and LevelPrices are parallel lists: index i in one matches index i in the
        // other, and the Get…Count methods depend on that pairing. The same pattern holds for
        // props, vehicles and dolls.
        LevelNames = new List<string>();
        LevelPrices = new List<int>();

        var levels = Resources.LoadAll<Level>("Levels/");
        // Sorts ascending by price, so catalogs list the cheapest items first. Array.Sort is not
        // stable, so items with equal prices may appear in either order.
        Array.Sort(levels, (l1, l2) => l1.Price.CompareTo(l2.Price));

        foreach (var level in levels)
        {
            LevelNames.Add(level.name);
            LevelPrices.Add(level.Price);

            // Items priced zero or below are recorded as bought on every launch, so free items
            // never show up as purchasable.
            if (level.Price <= 0)
                UserData.SetAndSaveItemBuyStatus(level.name, true);
        }

        #endregion

        #region Props

        PropNames = new List<string>();
        PropPrices = new List<int>();

        var props = Resources.LoadAll<Prop>("Props/");
        Array.Sort(props, (p1, p2) => p1.Price.CompareTo(p2.Price));

        foreach (var prop in props)
        {
            PropNames.Add(prop.name);
            PropPrices.Add(prop.Price);

            if (prop.Price <= 0)
                UserData.SetAndSaveItemBuyStatus(prop.name, true);
        }

        #endregion

        #region Vehicles

        VehicleNames = new List<string>();
        VehiclePrices = new List<int>();

        var vehicles = Resources.LoadAll<Vehicle>("Vehicles/");
        Array.Sort(vehicles, (v1, v2) => v1.Price.CompareTo(v2.Price));

        foreach (var vehicle in vehicles)
        {
            VehicleNames.Add(vehicle.name);
            VehiclePrices.Add(vehicle.Price);

            if (vehicle.Price <= 0)
                UserData.SetAndSaveItemBuyStatus(vehicle.name, true);
        }

        #endregion

        #region Dolls

        DollNames = new List<string>();
        DollPrices = new List<int>();

        var dolls = Resources.LoadAll<Doll>("Dolls/");
        Array.Sort(dolls, (v1, v2) => v1.Price.CompareTo(v2.Price));

        foreach (var doll in dolls)
        {
            DollNames.Add(doll.name);
            DollPrices.Add(doll.Price);

            if (doll.Price <= 0)
                UserData.SetAndSaveItemBuyStatus(doll.name, true);
        }

        #endregion

        // Flushes the purchase flags written by the four loops to disk in one call.
        // Resources.UnloadUnusedAssets then frees the loaded catalog assets, since only their
        // names and prices are kept.
        PlayerPrefs.Save();
        Resources.UnloadUnusedAssets();
        
        #region Goals

        Goals = new List<Goal>();

        // Each variant is given a goal type, a boolean flag, an optional bone name, a count, a
        // formula for the i-th target value and, optionally, an ApearAfter threshold. For example,
        // "i => 20000 + i * 3000" gives targets 23000, 26000 and so on, and a threshold of 158
        // keeps that variant out until 158 goals have been generated.
        var desired = new List<GoalVariant>
                          {
                              new GoalVariant(GoalType.Score, true, null, 10, i => i * 2000),
                              new GoalVariant(GoalType.Score, false, null, 10, i => i * 10000),

                              new GoalVariant(GoalType.ScoreWithoutVehicle, true, null, 10, i => i * 1500, 20),
                              new GoalVariant(GoalType.ScoreWithoutVehicle, false, null, 10, i => i * 10000, 20),

                              new GoalVariant(GoalType.Air, true, null, 5, i => 1 + i),
                              new GoalVariant(GoalType.Air, false, null, 10, i => i * 5),

                              new GoalVariant(GoalType.Flips, true, null, 5, i => i),
                              new GoalVariant(GoalType.Flips, false, null, 10, i => i * 3),

                              new GoalVariant(GoalType.VehicleParts, true, null, 9, i => i, 10),
                              new GoalVariant(GoalType.VehicleParts, false, null, 9, i => i * 10, 10),

                              new GoalVariant(GoalType.Velocity, true, null, 10, i => (i + 1) * 10),

                              new GoalVariant(GoalType.Bones, true, null, 10, i => 1 + (i - 1) * 4, 10),
                              new GoalVariant(GoalType.Bones, false, null, 10, i => i * 20, 10),

                              new GoalVariant(GoalType.Bones, true, "Leg", 5, i => i * 2, 30),
                              new GoalVariant(GoalType.Bones, false, "Leg", 5, i => i * 20, 30),

                              new GoalVariant(GoalType.Bones, true, "Arm", 5, i => i * 2, 30),
                              new GoalVariant(GoalType.Bones, false, "Arm", 5, i => i * 20, 30),

                              new GoalVariant(GoalType.Bones, true, "Spine", 5, i => i, 30),
                              new GoalVariant(GoalType.Bones, false, "Spine", 5, i => i * 20, 30),

                              new GoalVariant(GoalType.Bones, true, "Head", 5, i => i, 30),
                              new GoalVariant(GoalType.Bones, false, "Head", 5, i => i * 20, 30),

                              new GoalVariant(GoalType.Score, true, null, 10, i => 20000 + i * 3000, 158),
                              new GoalVariant(GoalType.Score, false, null, 10, i => 100000 + i * 30000, 158),

                              new GoalVariant(GoalType.ScoreWithoutVehicle, true, null, 10, i => 15000 + i * 1500, 158),
                              new GoalVariant(GoalType.ScoreWithoutVehicle, false, null, 10, i => 100000 + i * 10000, 158),
                              
                              new GoalVariant(GoalType.Air, true, null, 4, i => 6 + i, 180),
                              new GoalVariant(GoalType.Air, false, null, 5, i => 50 + i * 5, 158),

                              new GoalVariant(GoalType.VehicleParts, false, null, 3, i => 90 + i * 10, 160),

                              new GoalVariant(GoalType.TNT, true, null, 10, i => i, 158),
                              new GoalVariant(GoalType.TNT, false, null, 10, i => i * 5, 158),

                              new GoalVariant(GoalType.Bones, true, null, 6, i => 38 + i * 2, 180),
                              new GoalVariant(GoalType.Bones, false, null, 5, i => 200 + i * 20, 160),

                              new GoalVariant(GoalType.ScoreAlive, true, null, 10, i => i * 1000, 242),
                              new GoalVariant(GoalType.ScoreAlive, false, null, 5, i => i * 5000, 242),

                              new GoalVariant(GoalType.Arrows, true, null, 10, i => i * 1, 242),
                              new GoalVariant(GoalType.Arrows, false, null, 10, i => i * 10, 242),

                              new GoalVariant(GoalType.Saws, true, null, 10, i => i * 1, 242),
                              new GoalVariant(GoalType.Saws, false, null, 10, i => i * 10, 242),

                              new GoalVariant(GoalType.Meters, true, null, 12, i => 40 + i * 5, 242),
                              new GoalVariant(GoalType.Meters, false, null, 12, i => 250 + i * 50, 242),
                              new GoalVariant(GoalType.TNT, false, null, 10, i => 50 + i * 5, 250),

                          };

        // A fixed seed makes every Random call below return the same sequence on every launch. As
        // a result, the generated goal list is the same each time as long as the variants and
        // their order stay unchanged.
        var seed = 24;
        UnityEngine.Random.seed = seed;
        var goalsAmount = 100;
        var currentLevel = 0;

        var availableGoals = new List<GoalVariant>();
        // Each round takes the variants unlocked by the number of goals generated so far, shuffles
        // them, and draws one goal from each. It repeats until no variant has any goals left.
        while (goalsAmount > 0)
        {
            availableGoals.Clear();

            foreach (var goalVariant in desired)
            {
                if (goalVariant.ApearAfter <= currentLevel)
                    availableGoals.Add(goalVariant);
            }

            // If nothing is unlocked yet, every remaining variant is used so the loop still makes
            // progress.
            if (availableGoals.Count == 0)
                availableGoals.AddRange(desired);

            // The comparer returns -1, 0 or 1 at random (the int Range upper bound is exclusive),
            // which scrambles the round's order using the seeded generator.
            availableGoals.Sort((v1,v2)=>UnityEngine.Random.Range(-1,2));

            foreach (var goalVariant in availableGoals)
            {
                // currentLevel counts goals generated so far. It drives both the unlock thresholds
                // and the reward, so the first goal's reward is 100 + 1 * 10 = 110 and the
                // second's is 120.
                currentLevel ++;
                Goals.Add(goalVariant.GetNextGoal(100 + currentLevel * 10));

                // A variant is removed from desired while the loop walks the separate
                // availableGoals list, so the removal does not disturb this enumeration.
                if (goalVariant.Left == 0)
                    desired.Remove(goalVariant);
            }

            // The remaining total is recomputed from scratch from each surviving variant's Left.
            // When it reaches zero, the loop ends.
            goalsAmount = 0;
            foreach (var goalVariant in desired)
            {
                goalsAmount += goalVariant.Left;
            }
        }

        #endregion

        // Sets the Go tween library options once, before any of the tween helpers below can run:
        // how a tween on a property that is already tweening is handled, and the log level.
        Go.duplicatePropertyRule = GoDuplicatePropertyRuleType.RemoveRunningProperty;
        Go.logLevel = GoLogLevel.Info;
    }

    /// <summary>
    /// Has no body; calling it forces the static constructor to run at a chosen moment rather than
    /// on some later first access.
    /// </summary>
    public static void Init()
    {
    }

    #endregion

    #region Replays control
    
    /// <summary>
    /// Plain static slots with no validation; whichever caller sets them last decides what other
    /// code reads.
    /// </summary>
    public static string CurrentLevelName { get; set; }

    public static Replay Replay { get; set; }
    public static DismountData ReplayData { get; set; }

    public static bool ReplayFromMenu { get; set; }

    public static Dictionary<string, DismountData> ReplaysData { get; private set; }

    /// <summary>
    /// Dictionary.Add throws if a replay with the same name is already stored.
    /// </summary>
    public static void AddReplayData(string name, DismountData data, bool withSort = false)
    {
        ReplaysData.Add(name, data);
    }

    /// <summary>
    /// Copies the entries out, sorts them by ascending Time, then clears the dictionary and re-adds
    /// them in that order.
    /// </summary>
    public static void SortReplaysData()
    {
        var dataList = new List<KeyValuePair<string, DismountData>>(ReplaysData);
        dataList.Sort((pair1, pair2) => pair1.Value.Time.CompareTo(pair2.Value.Time));

        ReplaysData.Clear();
        foreach (var data in dataList)
        {
            ReplaysData.Add(data.Key, data.Value);
        }
    }

    #endregion

    #region User Levels

    public static CustomLevel CustomLevel { get; set; }
    public static List<CustomLevel> CustomLevels { get; private set; }

    public static void SortCustomLevelsInfos()
    {
        // The arguments are compared in reverse, so custom levels end up sorted by descending
        // Time.
        CustomLevels.Sort((info1, info2) => info2.Time.CompareTo(info1.Time));
    }

    #endregion

    #region Design
    
    /// <summary>
    /// The two palettes are indexed by UserData.BackGroundColor and UserData.GroundColor, so both
    /// indices must be in the range 0–8. Each ground color is the background entry at the same
    /// index with every RGB channel lowered by 100.
    /// </summary>
    private static readonly Color[] _backGroundColors = new Color[]
        {
            new Color32(200, 200, 200, 255),
            new Color32(175, 200, 200, 255),
            new Color32(150, 175, 200, 255),
            new Color32(175, 175, 200, 255),
            new Color32(200, 175, 200, 255),
            new Color32(200, 175, 175, 255),
            new Color32(200, 175, 150, 255),
            new Color32(200, 200, 175, 255),
            new Color32(175, 200, 175, 255),
        };

    private static readonly Color[] _groundColors = new Color[]
        {
            new Color32(100, 100, 100, 255),
            new Color32(75, 100, 100, 255),
            new Color32(50, 75, 100, 255),
            new Color32(75, 75, 100, 255),
            new Color32(100, 75, 100, 255),
            new Color32(100, 75, 75, 255),
            new Color32(100, 75, 50, 255),
            new Color32(100, 100, 75, 255),
            new Color32(75, 100, 75, 255),
        };

    public static Color[] BackGroundColors
    {
        get { return _backGroundColors; }
    }

    public static Color[] GroundColors
    {
        get { return _groundColors; }
    }

    /// <summary>
    /// Either argument may be null. A null camera skips the background color, and a null level
    /// stops the method before any ground or particle is touched.
    /// </summary>
    public static void SetLevelColors(Camera cam, Transform level)
    {
        if (cam != null) 
            cam.backgroundColor = BackGroundColors[UserData.BackGroundColor.Value];
        if (level == null)
            return;

        var groundColor = GroundColors[UserData.GroundColor.Value];
        var grounds = level.GetComponentsInChildren<Ground>();
        foreach (var item in grounds)
        {
            // Grounds that also have a Bouncy or Piston component keep their own sprite color.
            if (item.GetComponent<Bouncy>() != null || item.GetComponent<Piston>() != null)
                continue;
            item.GetComponent<SpriteRenderer>().color = groundColor;
        }

        // Looks up an object named "floor" by name, so the scene must contain an active object
        // with that name and a SpriteRenderer.
        GameObject.Find("floor").GetComponent<SpriteRenderer>().color = groundColor;
        // Doubling brightens the dust relative to the ground. For example, (100, 75, 50) becomes
        // roughly (0.78, 0.59, 0.39) in 0–1 units. Alpha is doubled too, but it is discarded below
        // in favor of each particle system's own alpha.
        groundColor *= 2f;
        var particle = ParticlesManager.Get("Dust");
        if (particle != null)
        {
            var particleSystem = particle.GetComponent<ParticleSystem>();
            particleSystem.startColor = new Color(groundColor.r, groundColor.g, groundColor.b, particleSystem.startColor.a);
        }

        var wheelDust = ParticlesManager.Get("WheelDust");
        if (wheelDust != null)
        {
            var particleSystem = wheelDust.GetComponent<ParticleSystem>();
            particleSystem.startColor = new Color(groundColor.r, groundColor.g, groundColor.b, particleSystem.startColor.a);
        }
    }

    #endregion

    #region Buyables

    /// <summary>
    /// Counts levels that are not yet bought and whose price is at most the current coins. For
    /// example, with 500 coins, prices [0, 300, 1000] and the free level already owned, the result
    /// is 1. The other three counters follow the same rule for their catalogs.
    /// </summary>
    public static int GetAvailableLevelsCount()
    {
        var count = 0;
        for (int i = 0; i < LevelNames.Count; i++)
        {
            if (UserData.GetItemBuyStatus(LevelNames[i]) || LevelPrices[i] > UserData.Coins.Value)
                continue;
            count++;
        }

        return count;
    }

    public static int GetAvailableVehiclesCount()
    {
        var count = 0;
        for (int i = 0; i < VehicleNames.Count; i++)
        {
            if (UserData.GetItemBuyStatus(VehicleNames[i]) || VehiclePrices[i] > UserData.Coins.Value)
                continue;
            count++;
        }

        return count;
    }

    public static int GetAvailablePropsCount()
    {
        var count = 0;
        for (int i = 0; i < PropNames.Count; i++)
        {
            if (UserData.GetItemBuyStatus(PropNames[i]) || PropPrices[i] > UserData.Coins.Value)
                continue;
            count++;
        }

        return count;
    }

    public static int GetAvailableDollsCount()
    {
        var count = 0;
        for (int i = 0; i < DollNames.Count; i++)
        {
            if (UserData.GetItemBuyStatus(DollNames[i]) || DollPrices[i] > UserData.Coins.Value)
                continue;
            count++;
        }

        return count;
    }

    #endregion

    #region Utility

    /// <summary>
    /// Unity's overloaded == also treats destroyed components as null. activeSelf ignores parents,
    /// so a component under an inactive parent counts as not disabled.
    /// </summary>
    public static bool IsNullOrDisabled(Component component)
    {
        return component == null || !component.gameObject.activeSelf;
    }
    #endregion

    #region Tweens

    /// <summary>
    /// Hides the object first, then tweens it from 300 units above back to its current position
    /// over a random 0.35–0.7 seconds. The object is shown again only when the tween iteration
    /// starts, so it stays hidden during the optional Loading.FadeTime delay. Because the tween
    /// ignores time scale, it also plays while the game is paused.
    /// </summary>
    public static void TweenFromTop(Transform trnsfrm, bool withDelay = true){
        trnsfrm.gameObject.SetActive(false);
        Go.from(trnsfrm, UnityEngine.Random.Range(0.35f, 0.7f), new GoTweenConfig().position(trnsfrm.position + new Vector3(0f, 300f, 0f), false).setDelay(withDelay ? Loading.FadeTime : 0f).setEaseType(GoEaseType.BackOut)
                                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                                    .onIterationStart(tween => trnsfrm.gameObject.SetActive(true)));
    }

    /// <summary>
    /// Slides the object 300 units up, then deactivates it and puts it back at its start position,
    /// so a later TweenFromTop starts from the right place.
    /// </summary>
    public static void TweenToTop(Transform trnsfrm){
        var startPos = trnsfrm.position;
        Go.to(trnsfrm, UnityEngine.Random.Range(0.35f, 0.7f), new GoTweenConfig().position(startPos + new Vector3(0f, 300f, 0f), false)
                                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                                    .setEaseType(GoEaseType.BackOut).onComplete(tween => {trnsfrm.gameObject.SetActive(false); trnsfrm.position = startPos;}));
    }

    /// <summary>
    /// Same as TweenFromTop, but the object enters from 300 units below.
    /// </summary>
    public static void TweenFromBottom(Transform trnsfrm, bool withDelay = true){
        trnsfrm.gameObject.SetActive(false);
        Go.from(trnsfrm, UnityEngine.Random.Range(0.35f, 0.7f), new GoTweenConfig().position(trnsfrm.position + new Vector3(0f, -300f, 0f), false).setDelay(withDelay ? Loading.FadeTime : 0f).setEaseType(GoEaseType.BackOut)
                                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                                    .onIterationStart(tween => trnsfrm.gameObject.SetActive(true)));
    }

    /// <summary>
    /// Mirrors TweenToTop, moving 300 units down before hiding the object and restoring its
    /// position.
    /// </summary>
    public static void TweenToBottom(Transform trnsfrm){
        var startPos = trnsfrm.position;
        Go.to(trnsfrm, UnityEngine.Random.Range(0.35f, 0.7f), new GoTweenConfig().position(startPos + new Vector3(0f, -300f, 0f), false)
                                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                                    .setEaseType(GoEaseType.BackOut).onComplete(tween => {trnsfrm.gameObject.SetActive(false); trnsfrm.position = startPos;}));
    }

    /// <summary>
    /// Horizontal entries use a 350-unit offset instead of 300. This one enters from the right.
    /// </summary>
    public static void TweenFromRight(Transform trnsfrm, bool withDelay = true){
        trnsfrm.gameObject.SetActive(false);
        Go.from(trnsfrm, UnityEngine.Random.Range(0.35f, 0.7f), new GoTweenConfig().position(trnsfrm.position + new Vector3(350f, 0f, 0f), false).setDelay(withDelay ? Loading.FadeTime : 0f).setEaseType(GoEaseType.BackOut)
                                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                                    .onIterationStart(tween => trnsfrm.gameObject.SetActive(true)));
    }

    /// <summary>
    /// Slides 350 units right, then hides the object and restores its start position.
    /// </summary>
    public static void TweenToRight(Transform trnsfrm){
        var startPos = trnsfrm.position;
        Go.to(trnsfrm, UnityEngine.Random.Range(0.35f, 0.7f), new GoTweenConfig().position(startPos + new Vector3(350f, 0f, 0f), false)
                                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                                    .setEaseType(GoEaseType.BackOut).onComplete(tween => {trnsfrm.gameObject.SetActive(false); trnsfrm.position = startPos;}));
    }

    /// <summary>
    /// Enters from 350 units to the left, with the same hide, delay and reactivation steps as the
    /// other entry tweens.
    /// </summary>
    public static void TweenFromLeft(Transform trnsfrm, bool withDelay = true){
        trnsfrm.gameObject.SetActive(false);
        Go.from(trnsfrm, UnityEngine.Random.Range(0.35f, 0.7f), new GoTweenConfig().position(trnsfrm.position + new Vector3(-350f, 0f, 0f), false).setDelay(withDelay ? Loading.FadeTime : 0f).setEaseType(GoEaseType.BackOut)
                                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                                    .onIterationStart(tween => trnsfrm.gameObject.SetActive(true)));
    }

    /// <summary>
    /// Slides 350 units left, then hides the object and restores its start position.
    /// </summary>
    public static void TweenToLeft(Transform trnsfrm){
        var startPos = trnsfrm.position;
        Go.to(trnsfrm, UnityEngine.Random.Range(0.35f, 0.7f), new GoTweenConfig().position(startPos + new Vector3(-350f, 0f, 0f), false)
                                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                                    .setEaseType(GoEaseType.BackOut).onComplete(tween => {trnsfrm.gameObject.SetActive(false); trnsfrm.position = startPos;}));
    }

    #endregion
    /// <summary>
    /// Sums the rewards of the first goalsAmount goals using the same 100 + 10 * n formula as goal
    /// generation. For example, 2 gives 110 + 120 = 230, and 0 or a negative value gives 0.
    /// </summary>
    private static int GetTotalGoalsMoney(int goalsAmount)
    {
        int res = 0;
        for (int i = 0; i < goalsAmount;i++)
        {
            res += 100 + 10 * (i + 1);
        }

        return res;
    }
}
