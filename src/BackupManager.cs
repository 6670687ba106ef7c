/*
 * Gathers the player's progress from App.UserData, the custom levels and the replays into one
 * Backup object, writes it with BinaryFormatter to a single file, and later reads it back and
 * writes every part into its own store again. SaveBackup and LoadBackup both call Check before
 * touching the file, so the shared formatter exists and always carries BackupBinder, which limits
 * the types a read file may create. Loading restores every store before it hands control to
 * Loading.Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Serializable snapshot of all backed-up progress; the constructor takes the four scalar values
/// and starts every collection empty for SaveBackup to fill.
/// </summary>
[Serializable]
public class Backup
{
    public Backup(int coins, int goalIndex, float goalValue, int playedTime)
    {
        Coins       = coins;
        GoalIndex   = goalIndex;
        GoalValue   = goalValue;
        PlayedTime  = playedTime;

        ItemBuyStatus   = new Dictionary<string, bool>();
        Customlevels    = new List<CustomLevel>();
        LevelsRecords   = new Dictionary<string, int>();
        Replays         = new Dictionary<string, ReplaySystem.Models.Replay>();
        ReplaysData     = new Dictionary<string, DismountData>();

        Statistics = new Dictionary<StatisticsName, int>();
    }

    public int   Coins      { get; private set; }
    public int   GoalIndex  { get; private set; }
    public float GoalValue  { get; private set; }
    public int   PlayedTime { get; private set; }

    public Dictionary<string, bool>                      ItemBuyStatus { get; private set; }
    public List<CustomLevel>                             Customlevels  { get; private set; }
    public Dictionary<string, int>                       LevelsRecords { get; private set; }
    public Dictionary<string, ReplaySystem.Models.Replay> Replays      { get; private set; }
    public Dictionary<string, DismountData>              ReplaysData   { get; private set; }

    public Dictionary<StatisticsName, int> Statistics { get; private set; }
}

public static class BackupManager
{
    private static readonly string _path = Application.persistentDataPath + "/../../../../StickmanDismounting.bak";
    private static BinaryFormatter _formatter;

    public static bool SaveBackup()
    {
        var backup        = new Backup(App.UserData.Coins.Value, App.UserData.GoalIndex.Value, App.UserData.GoalValue.Value, App.UserData.PlayedTime.Value);
        var itemBuyStatus = new List<string>();
        itemBuyStatus.AddRange(App.PropNames);
        itemBuyStatus.AddRange(App.DollNames);
        itemBuyStatus.AddRange(App.LevelNames);
        itemBuyStatus.AddRange(App.VehicleNames);
        // Names from all four catalogues are merged and the "None" entries dropped; a name listed
        // twice makes Dictionary.Add throw, and this runs before the try block below.
        foreach (var item in from itemName in itemBuyStatus where itemName != "None" select itemName)
        {
            backup.ItemBuyStatus.Add(item, App.UserData.GetItemBuyStatus(item));
        }
        backup.ItemBuyStatus.Add("Level Editor", App.UserData.GetItemBuyStatus("Level Editor"));

        backup.Customlevels.AddRange(App.CustomLevels);
        foreach (var customLevel in backup.Customlevels)
        {
            // Custom level records use the key "Custom" plus the level name, the same name
            // CustomLevel.Load gives its level object; a level named "Ramp" is stored under
            // "CustomRamp".
            backup.LevelsRecords.Add("Custom" + customLevel.Name, App.UserData.GetLevelRecord("Custom" + customLevel.Name));
        }
        foreach (var levelName in App.LevelNames)
        {
            backup.LevelsRecords.Add(levelName, App.UserData.GetLevelRecord(levelName));
        }

        foreach (var replayData in App.ReplaysData)
        {
            // Each replay key gets its body from ReplayManager and its metadata beside it under
            // the same key, which LoadBackup relies on when it looks the body up by that key.
            backup.Replays.Add(replayData.Key, ReplaySystem.ReplayManager.LoadReplay(replayData.Key));
            backup.ReplaysData.Add(replayData.Key, replayData.Value);
        }
        foreach (StatisticsName statName in Enum.GetValues(typeof(StatisticsName)))
        {
            backup.Statistics.Add(statName, App.UserData.GetStatistics(statName));
        }

        // Runs after the data is gathered and before the file is opened, so the formatter exists
        // and carries the binder.
        Check();
        try
        {
            using (var fs = File.Create(_path))
            {
                _formatter.Serialize(fs, backup);
            }

            Debug.Log($"SAVE BACKUP {_path}");
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// Returns false only when no backup file exists; a failure while reading or restoring is not
    /// caught here and reaches the caller.
    /// </summary>
    public static bool LoadBackup()
    {
        if (!File.Exists(_path))
        {
            return false;
        }

        Check();
        Backup backup;
        using (var fs = File.Open(_path, FileMode.Open))
        {
            Debug.Log("LOAD BACKUP");
            // Every type named in the file passes through BackupBinder, which throws
            // SerializationException for anything outside its list.
            backup = (Backup)_formatter.Deserialize(fs);
        }

        App.UserData.Coins.SetAndSave(backup.Coins);
        App.UserData.GoalIndex.SetAndSave(backup.GoalIndex);
        App.UserData.GoalValue.SetAndSave(backup.GoalValue);
        App.UserData.PlayedTime.SetAndSave(backup.PlayedTime);

        foreach (var itemBuyStatus in backup.ItemBuyStatus) App.UserData.SetAndSaveItemBuyStatus(itemBuyStatus.Key, itemBuyStatus.Value);
        foreach (var customLevel in backup.Customlevels) CustomLevelsManager.SaveLevel(customLevel);
        foreach (var levelRecord in backup.LevelsRecords) App.UserData.SetAndSaveLevelRecord(levelRecord.Key, levelRecord.Value);
        // The indexer throws if a metadata key has no body; SaveBackup always adds the two
        // together, so its files never hit this.
        foreach (var replayData in backup.ReplaysData) ReplaySystem.ReplayManager.SaveReplay(replayData.Key, backup.Replays[replayData.Key], replayData.Value);
        foreach (var statistics in backup.Statistics) App.UserData.SetStatistics(statistics.Key, statistics.Value);

        Loading.Load("First", null);

        return true;
    }

    private static void Check()
    {
        if (_formatter == null) _formatter = new BinaryFormatter { Binder = new BackupBinder() };
    }

    /// <summary>
    /// The backup lies outside the game's own folder, so a loaded file may name only the types a
    /// backup holds: the game's own, the collections they use, primitives, strings and dates.
    /// </summary>
    private sealed class BackupBinder : SerializationBinder
    {
        /// <summary>
        /// Generic type definitions a backup may contain, matched by name with the arity suffix, so
        /// Dictionary&lt;string, int&gt; is matched as "Dictionary`2".
        /// </summary>
        private static readonly string[] Collections =
            { "Dictionary`2", "KeyValuePair`2", "List`1", "GenericEqualityComparer`1", "EnumEqualityComparer`1" };

        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = Type.GetType(typeName + ", " + assemblyName, true);
            if (!IsAllowed(type))
                throw new SerializationException("A backup holds no " + type);
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            // Arrays are judged by their element type, so the List<int[]> in DismountData passes
            // through int.
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            // A generic type is allowed only if it is one of the listed collections and every type
            // argument is allowed in turn; Dictionary<string, DismountData> passes because string
            // is built in and DismountData is in the game's assembly.
            if (type.IsGenericType)
                return type.Namespace == "System.Collections.Generic" && Collections.Contains(type.Name) && type.GetGenericArguments().All(IsAllowed);
            // A non-generic type must come from the same assembly as Backup or be a primitive,
            // string or DateTime.
            return type.Assembly == typeof(Backup).Assembly || type.IsPrimitive || type == typeof(string) || type == typeof(DateTime);
        }
    }
}
