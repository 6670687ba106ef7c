using System;
using System.Collections.Generic;

namespace ReplaySystem.Models
{
    /// <summary>
    /// The recorded values of one property of one object. The component type is kept by its
    /// assembly-qualified name and the getter is not saved, so the curve serializes with
    /// BinaryFormatter; a loaded curve only plays back.
    /// </summary>
    [Serializable]
    public class ReplayCurve
    {
        private readonly string _typeName;

        [NonSerialized]
        private readonly Func<float> _getter;

        public ReplayCurve(string gameObjectPath, Type type, string propertyName, Func<float> getter)
        {
            GameObjectPath = gameObjectPath;
            _typeName = type.AssemblyQualifiedName;
            PropertyName = propertyName;
            _getter = getter;
            Keys = new List<ReplayKey>();
        }

        public string GameObjectPath { get; private set; }
        public Type Type => Type.GetType(_typeName);
        public string PropertyName { get; private set; }
        public List<ReplayKey> Keys { get; private set; }

        public void AddKey(float time) => Keys.Add(new ReplayKey(time, _getter()));
    }
}
