/*
 * One placed editor item as saved: its prefab name under LevelEditorItems, its transform as
 * CustomVector3 values with rotation in Euler angles, its speed and its kinematic flag, all read
 * back by CustomLevel.Load.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelItemInfo
{
    public LevelItemInfo(string name, Vector3 position, Vector3 rotation, Vector3 scale, int speed, bool isKinematic)
    {
        Name        = name;
        Position    = new CustomVector3(position);
        Rotation    = new CustomVector3(rotation);
        Scale       = new CustomVector3(scale);
        Speed       = speed;
        IsKinematic = isKinematic;
    }

    public string        Name        { get; private set; }
    public CustomVector3 Position    { get; private set; }
    public CustomVector3 Rotation    { get; private set; }
    public CustomVector3 Scale       { get; private set; }
    public int           Speed       { get; private set; }
    public bool          IsKinematic { get; private set; }
}
