/*
 * Record of one dismount run kept beside its replay: doll, level, pose, vehicle, props and score,
 * stamped with the local time when it is constructed.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DismountData
{
    public DismountData(string dollName, string levelName, int poseIndex, string vehicleName, string[] propNames, int score)
    {
        Time        = DateTime.Now;
        DollName    = dollName;
        LevelName   = levelName;
        PoseIndex   = poseIndex;
        VehicleName = vehicleName;
        PropNames   = propNames;
        Score       = score;
    }

    public DateTime Time        { get; private set; }
    public string   DollName    { get; private set; }
    public string   LevelName   { get; private set; }
    public int      PoseIndex   { get; private set; }
    public string   VehicleName { get; private set; }
    public string[] PropNames   { get; private set; }
    public int      Score       { get; private set; }
    /// <summary>
    /// The only settable member and not set by the constructor, so it stays null until a caller
    /// assigns it.
    /// </summary>
    public List<int[]> SpawnedIds { get; set; }
}
