/*
 * Stores each custom level as a BinaryFormatter file named after its corrected name in a
 * CustomLevels folder under the persistent data path. Every public method calls Check first, so
 * the formatter and the folder exist before any file is touched.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class CustomLevelsManager
{
    private static BinaryFormatter _formatter;

    public static bool SaveLevel(CustomLevel level)
    {
        // The file name comes from the corrected name while the object keeps its original Name, so
        // "A-1" and "A1" share one file and the later save replaces the earlier one.
        var name = CorrectName(level.Name);
        Check();
        try
        {
            // Written aside first, so a failed write leaves the saved level as it was.
            using (var fs = File.Create(GetPath(name, "tmp")))
            {
                _formatter.Serialize(fs, level);
            }
            File.Move(GetPath(name, "tmp"), GetPath(name, "lvl"), true);
            Debug.Log($"SAVE LEVEL {name}");
            return true;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    public static void DeleteLevel(string name)
    {
        Check();
        // CheckLevelExist corrects the name itself, so a caller may pass the raw level name.
        if (!CheckLevelExist(name)) return;
        name = CorrectName(name);

        File.Delete(GetPath(name, "lvl"));
        Debug.Log($"DELETE LEVEL {name}");
    }

    public static bool CheckLevelExist(string name)
    {
        Check();
        return File.Exists(GetPath(CorrectName(name), "lvl"));
    }

    public static CustomLevel[] LoadLevels()
    {
        Check();
        // Only top-level .lvl files are read, so a leftover .tmp from a failed save is skipped;
        // the array follows the order Directory.GetFiles returns.
        var paths = Directory.GetFiles(Application.persistentDataPath + "/CustomLevels", "*.lvl", SearchOption.TopDirectoryOnly);
        var customLevels = new CustomLevel[paths.Length];
        if (_formatter == null) _formatter = new BinaryFormatter();
        for (var i = 0; i < paths.Length; i++)
        {
            using (var fs = File.Open(paths[i], FileMode.Open))
            {
                customLevels[i] = (CustomLevel)_formatter.Deserialize(fs);
                Debug.Log($"LOAD LEVEL {Path.GetFileNameWithoutExtension(paths[i])}");
            }
        }
        return customLevels;
    }

    /// <summary>
    /// Keeps only letters, digits and spaces; "My Ramp #2!" becomes "My Ramp 2", and a name with
    /// none of these yields an empty string and the file ".lvl".
    /// </summary>
    public static string CorrectName(string text)
    {
        var correct = string.Empty;
        for (var i = 0; i < text.Length; i++)
        {
            if (Char.IsLetterOrDigit(text[i]) || text[i] == ' ') correct += text[i];
        }
        return correct;
    }

    private static string GetPath(string name, string ext)
    {
        return Application.persistentDataPath + "/CustomLevels/" + name + "." + ext;
    }

    private static void Check()
    {
        if (_formatter == null) _formatter = new BinaryFormatter();
        // Creates the folder when it is missing, because Directory.GetFiles and File.Create fail
        // on a folder that does not exist.
        if (!Directory.Exists(Application.persistentDataPath + "/CustomLevels"))
            Directory.CreateDirectory(Application.persistentDataPath + "/CustomLevels");
    }
}
