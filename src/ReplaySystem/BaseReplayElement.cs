using System.Collections.Generic;
using ReplaySystem.Models;
using UnityEngine;

namespace ReplaySystem
{
    /// <summary>
    /// An object whose values are recorded into a replay. ReplayManager calls PrepareToRecord and
    /// takes the curves with GetCurves when a recording starts, then calls AddKey at each frame of
    /// the recording.
    /// </summary>
    public abstract class BaseReplayElement : MonoBehaviour
    {
        private List<ReplayCurve> _curves = new List<ReplayCurve>();
        // Set once the curves are handed to a recording. Subclasses that override PrepareToRecord
        // without calling the base still start a new list with their first AddCurve.
        private bool _curvesTaken;

        protected virtual void Awake()
        {
        }

        public virtual void PrepareToRecord()
        {
            StartNewCurves();
        }

        protected void AddCurve(ReplayCurve curve)
        {
            if (_curvesTaken) StartNewCurves();
            _curves.Add(curve);
        }

        public List<ReplayCurve> GetCurves()
        {
            if (_curvesTaken) StartNewCurves();
            _curvesTaken = true;
            return _curves;
        }

        public void AddKey(float time)
        {
            foreach (var curve in _curves)
            {
                curve.AddKey(time);
            }
        }

        private void StartNewCurves()
        {
            _curves = new List<ReplayCurve>();
            _curvesTaken = false;
        }
    }
}
