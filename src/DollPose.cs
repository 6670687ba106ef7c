using System;
using UnityEngine;

/// <summary>
/// A pose prefab: its children are named like the doll's parts, and Doll.SetPose copies their local
/// position and rotation. A vehicle pose also lists which parts are held to which vehicle body.
/// </summary>
public class DollPose : MonoBehaviour
{
    [Serializable]
    public class Holder
    {
        /// <summary>Name of the doll part.</summary>
        public string Part;
        /// <summary>Path of the body under the vehicle root, as Transform.Find reads it.</summary>
        public string Body;
    }

    [SerializeField] private Holder[] _holders = new Holder[0];

    public Holder[] Holders { get { return _holders; } }
}
