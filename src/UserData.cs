/*
 * Holds the player's persisted settings and progress as PlayerPrefsExtended wrappers over fixed
 * PlayerPrefs keys, and builds the keys for items, level records and statistics on demand.
 */
using PlayerPrefsExtended;
using UnityEngine;

public class UserData
{
    public PlayerPrefInt   Coins           { get; private set; }
    public PlayerPrefInt   GoalIndex       { get; private set; }
    public PlayerPrefFloat GoalValue       { get; private set; }
    public PlayerPrefBool  Sound           { get; private set; }
    public PlayerPrefBool  SlowMo          { get; private set; }
    public PlayerPrefInt   PlayedTime      { get; private set; }
    public PlayerPrefInt   BackGroundColor { get; private set; }
    public PlayerPrefInt   GroundColor     { get; private set; }
    public PlayerPrefInt   ParallaxElement { get; private set; }

    public UserData()
    {
        Coins           = new PlayerPrefInt("Coins", true, 100);
        GoalIndex       = new PlayerPrefInt("GoalIndex", true);
        GoalValue       = new PlayerPrefFloat("GoalValue", true);
        Sound           = new PlayerPrefBool("Sound", true, true);
        SlowMo          = new PlayerPrefBool("SlowMo", true, true);
        PlayedTime      = new PlayerPrefInt("PlayedTime", true);
        BackGroundColor = new PlayerPrefInt("BackGroundColor", true);
        GroundColor     = new PlayerPrefInt("GroundColor", true);
        ParallaxElement = new PlayerPrefInt("ParallaxElement", true);
    }

    /// <summary>
    /// The key is the item name plus " HasBought", giving "Level Editor HasBought"; a new wrapper
    /// is made on each call, so nothing is cached here.
    /// </summary>
    public bool GetItemBuyStatus(string itemName) => new PlayerPrefBool(itemName + " HasBought", true).Value;

    public void SetAndSaveItemBuyStatus(string itemName, bool status) => new PlayerPrefBool(itemName + " HasBought", true).SetAndSave(status);

    /// <summary>
    /// The key is the level name plus " Record"; custom levels arrive here as "Custom" plus their
    /// name.
    /// </summary>
    public int GetLevelRecord(string levelName) => new PlayerPrefInt(levelName + " Record", true).Value;

    public void SetAndSaveLevelRecord(string levelName, int score) => new PlayerPrefInt(levelName + " Record", true).SetAndSave(score);

    public void RemoveLevelRecord(string levelName)
    {
        PlayerPrefs.DeleteKey(levelName + " Record");
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The key ends with the enum member's name, so renaming a member leaves its stored count under
    /// the old key; a missing key reads as 0.
    /// </summary>
    public int GetStatistics(StatisticsName statName) => PlayerPrefs.GetInt("Statistics: " + statName, 0);

    public void SetStatistics(StatisticsName statName, int value)
    {
        PlayerPrefs.SetInt("Statistics: " + statName, value);
        PlayerPrefs.Save();
    }

    public void AddStatistics(StatisticsName statName, int value)
    {
        // A negative value can lower a count but never below 0, so 3 plus -5 stores 0.
        PlayerPrefs.SetInt("Statistics: " + statName, Mathf.Clamp(GetStatistics(statName) + value, 0, int.MaxValue));
        PlayerPrefs.Save();
    }

    public void SaveAll()
    {
        Coins.Save();
        GoalIndex.Save();
        GoalValue.Save();
        SlowMo.Save();
        PlayedTime.Save();
        BackGroundColor.Save();
        GroundColor.Save();
        ParallaxElement.Save();
    }
}
