using System;

namespace ReplaySystem.Models
{
    /// <summary>A method sent by name to the object at GameObjectPath when a replay reaches Time.
    /// MethodParameter must itself be serializable (the callers pass strings and floats).</summary>
    [Serializable]
    public class ReplayEvent
    {
        public ReplayEvent(float time, string gameObjectPath, string methodName, object parameter)
        {
            Time = time;
            GameObjectPath = gameObjectPath;
            MethodName = methodName;
            MethodParameter = parameter;
        }

        public float Time { get; private set; }
        public string GameObjectPath { get; private set; }
        public string MethodName { get; private set; }
        public object MethodParameter { get; private set; }
    }
}
