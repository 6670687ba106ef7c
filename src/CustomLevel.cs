/*
 * A level built in the editor: FillLevelItems records each placed item's transform, speed and
 * kinematic flag and decides whether the level is valid, and Load rebuilds the level from
 * Resources prefabs and shifts it so the stickman zone lands at a fixed point, moving the floor by
 * the same offset. CopyCustomLevel gives an editable duplicate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class CustomLevel
{
    public CustomLevel(string name)
    {
        Name              = name;
        LevelItemsInfo    = new List<LevelItemInfo>();
        // With this default zone, Load's shift is zero in x and y, so a level whose zone was never
        // moved stays where it was built.
        StickmanZonePosition = new CustomVector3(0, 5, 0.1f);
        CameraPosition    = new CustomVector3(-2, -3, -100f);
        CameraOrtho       = 14;
    }

    public string            Name                { get; private set; }
    public byte[]            Image               { get; private set; }
    public DateTime          Time                { get; private set; }
    public CustomVector3     StickmanZonePosition { get; set; }
    public List<LevelItemInfo> LevelItemsInfo     { get; private set; }
    public bool              IsValid             { get; set; }
    public CustomVector3     CameraPosition      { get; set; }
    public float             CameraOrtho        { get; set; }

    public void Update(string name, byte[] image)
    {
        Name  = name;
        Image = image;
    }

    public void FillLevelItems(List<LevelItem> levelItems, bool stickmanZoneIsIntersected)
    {
        // Time marks the last fill, not when the level was created.
        Time = DateTime.Now;
        LevelItemsInfo.Clear();
        // The level is valid only if neither the stickman zone nor any item is intersected; once
        // false it stays false, though every remaining item is still recorded.
        IsValid = !stickmanZoneIsIntersected;
        foreach (var levelItem in levelItems)
        {
            LevelItemsInfo.Add(new LevelItemInfo(levelItem.Name, levelItem.transform.position, levelItem.transform.eulerAngles, levelItem.transform.localScale, levelItem.CurrentSpeed, levelItem.IsKinematic));
            if (!IsValid || !levelItem.IsIntersected) continue;
            IsValid = false;
        }
    }

    public Level Load(Transform floor)
    {
        var level   = new GameObject("Custom" + Name).AddComponent<Level>();
        var counter = 0;
        foreach (var info in LevelItemsInfo)
        {
            counter++;
            var resource = Object.Instantiate(Resources.Load<LevelItem>("LevelEditorItems/" + info.Name));
            resource.SetItem(info.Position.ToVector3(), info.Rotation.ToVector3(), info.Scale.ToVector3(), info.Speed);
            // Content names are numbered from 1 in stored order; the third item's content becomes
            // "3 " followed by its name.
            resource.Content.name = counter + " " + resource.Content.name;
            resource.Content.parent = level.transform;

            var rigids = resource.Content.GetComponentsInChildren<Rigidbody>();
            foreach (var rigid in rigids)
            {
                rigid.isKinematic   = info.IsKinematic;
                rigid.interpolation = RigidbodyInterpolation.Interpolate;
            }
            var colliders = resource.Content.GetComponentsInChildren<Collider>();
            foreach (var col in colliders)
            {
                col.enabled = true;
            }
            // Content has already been moved under the level; only the instance it came from is
            // destroyed.
            Object.Destroy(resource.gameObject);
        }
        // The new object starts at the origin, so this moves the level by (-X, 5 - Y, 0); a zone
        // at (3, 8) lands at (0, 5) and leaves the level at (-3, -3, 0), which the next line adds
        // to the floor.
        level.transform.position -= new Vector3(StickmanZonePosition.X, StickmanZonePosition.Y - 5);
        floor.transform.position += level.transform.position;
        return level;
    }

    public CustomLevel CopyCustomLevel()
    {
        var newLevel = new CustomLevel(Name);
        newLevel.Update(Name, Image);
        newLevel.StickmanZonePosition = StickmanZonePosition;
        // The list is new but holds the same LevelItemInfo objects as the source; Time is left at
        // its default.
        newLevel.LevelItemsInfo.AddRange(LevelItemsInfo);
        newLevel.IsValid = IsValid;
        newLevel.CameraPosition = CameraPosition;
        newLevel.CameraOrtho = CameraOrtho;
        return newLevel;
    }
}
