using System;
using System.Collections.Generic;

namespace ReplaySystem.Models
{
    /// <summary>A recorded run: the custom level it was played on (null for a built-in level), the
    /// curves of the recorded elements and the events sent during the run.</summary>
    [Serializable]
    public class Replay
    {
        public Replay(CustomLevel customLevel)
        {
            CustomLevel = customLevel;
            Curves = new List<ReplayCurve>();
            Events = new List<ReplayEvent>();
        }

        public CustomLevel CustomLevel { get; private set; }
        public List<ReplayCurve> Curves { get; private set; }
        public List<ReplayEvent> Events { get; private set; }
    }
}
