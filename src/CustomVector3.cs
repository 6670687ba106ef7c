/*
 * Holds a Vector3's three components in a type from the game's own assembly, so saved levels pass
 * BackupBinder, which rejects UnityEngine types.
 */
using System;
using UnityEngine;

[Serializable]
public struct CustomVector3
{
    public CustomVector3(float x, float y, float z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public CustomVector3(Vector3 vector3)
    {
        X = vector3.x;
        Y = vector3.y;
        Z = vector3.z;
    }

    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }

    public Vector3 ToVector3()
    {
        return new Vector3(X,Y,Z);
    }
}
