/*
 * A serializable time/value pair that stores one sampled point of a recorded float curve.
 */
using System;
using UnityEngine;

namespace ReplaySystem.Models
{
    [Serializable]
    public struct ReplayKey
    {
        public float Time;
        public float Value;

        public ReplayKey(float time, float value)
        {
            this.Time = time;
            this.Value = value;
        }
    }
}
