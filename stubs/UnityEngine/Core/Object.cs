// Stand-in for Unity's object model: Object (with Unity's null rules), GameObject, Component, Behaviour,
// MonoBehaviour and coroutines. Lifecycle calls are driven by the loop in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public partial class Object
    {
        private static int _lastId;
        [NonSerialized] private readonly int _id = ++_lastId;
        [NonSerialized] internal bool _destroyed;
        [NonSerialized] private string _name = string.Empty;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public int GetInstanceID() => _id;

        public static bool operator ==(Object a, Object b)
        {
            var aNull = a is null || a._destroyed;
            var bNull = b is null || b._destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !(o == null);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && _destroyed;

        public override int GetHashCode() => _id;

        public override string ToString() => name + " (" + GetType().Name + ")";

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj == null)
                return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        /// <summary>
        /// DontDestroyOnLoad here marks the root of the target's hierarchy even when the target is
        /// a child, whereas Unity applies it only to root GameObjects (or components on them) and
        /// logs a warning for anything else.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject._dontDestroyOnLoad = true;
        }

        public static Object Instantiate(Object original) => Engine.Clone(original, null, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Engine.Clone(original, position, rotation, null);

        public static Object Instantiate(Object original, Transform parent) => Engine.Clone(original, null, null, parent);

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Engine.Clone(original, position, rotation, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Engine.Clone(original, null, null, parent);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type)
        {
            var result = new List<Object>();
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    result.Add(go);
                foreach (var c in go._components)
                    if (type.IsInstanceOfType(c))
                        result.Add(c);
            }
            return result.ToArray();
        }
    }

    public sealed partial class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> _components = new List<Component>();
        [NonSerialized] internal bool _activeSelf = true;
        [NonSerialized] internal bool _isAsset;
        [NonSerialized] internal bool _dontDestroyOnLoad;
        /// <summary>
        /// This stub accepts any string as a tag and CompareTag simply compares strings, whereas
        /// Unity throws when a tag that is not defined in the project is assigned.
        /// </summary>
        [NonSerialized] public string tag = "Untagged";
        [NonSerialized] public int layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.Register(this);
            AddComponentInternal(typeof(Transform), false);
            foreach (var type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool bare)
        {
            this.name = name;
            Engine.Register(this);
        }

        public GameObject gameObject => this;

        public Transform transform => (Transform)_components[0];

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t._parent)
                    if (!t.gameObject._activeSelf)
                        return false;
                return true;
            }
        }

        internal bool IsAsset => transform.root.gameObject._isAsset;

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            var was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy)
                Engine.ActiveChanged(this, !was);
        }

        public bool CompareTag(string t) => tag == t;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null)
                        AddComponent(req == typeof(Collider) ? typeof(BoxCollider) : req);
            return AddComponentInternal(type, true);
        }

        internal Component AddComponentInternal(Type type, bool lifecycle)
        {
            if (typeof(Transform).IsAssignableFrom(type) && _components.Count > 0)
            {
                // A RectTransform replaces the plain Transform, as in Unity.
                var old = transform;
                if (type.IsInstanceOfType(old))
                    return old;
                var rt = (Transform)Activator.CreateInstance(type, true);
                rt._gameObject = this;
                old.MoveTo(rt);
                _components[0] = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            if (lifecycle)
                Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed)
                    return c;
            return null;
        }

        public T[] GetComponents<T>() => _components.Where(c => c is T && !c._destroyed).Cast<T>().ToArray();

        public Component[] GetComponents(Type type) =>
            _components.Where(c => type.IsInstanceOfType(c) && !c._destroyed).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) =>
            GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            if (includeInactive || activeInHierarchy || IsAsset)
                Collect(transform, type, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect(Transform t, Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !t.gameObject._activeSelf)
                return;
            foreach (var c in t.gameObject._components)
                if (type.IsInstanceOfType(c) && !c._destroyed)
                    result.Add(c);
            foreach (var child in t._children.ToArray())
                Collect(child, type, includeInactive, result);
        }

        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();

        /// <summary>
        /// The includeInactive argument is ignored in this stub, so components on inactive parents
        /// are always returned, whereas Unity skips inactive GameObjects unless includeInactive is
        /// true.
        /// </summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            for (var t = transform; t != null; t = t._parent)
                result.AddRange(t.gameObject.GetComponents<T>());
            return result.ToArray();
        }

        public void SendMessage(string methodName, object value = null,
            SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy)
                return;
            var received = false;
            foreach (var c in _components.ToArray())
                received |= Engine.CallMessage(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public static GameObject Find(string name)
        {
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                // A path containing '/' matches any active object whose full path ends with that
                // text, so "A/B" also finds B under X/A, and a leading '/' is stripped; Unity
                // walks the path from a root and treats a leading '/' as requiring a root object.
                if (name.Contains("/") ? Engine.PathOf(go.transform).EndsWith(name.TrimStart('/')) : go.name == name)
                    return go;
            }
            return null;
        }
    }

    public partial class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        [NonSerialized] internal bool _awoken;
        [NonSerialized] internal bool _started;
        [NonSerialized] internal bool _enableCalled;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public bool CompareTag(string t) => _gameObject.tag == t;
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        public void SendMessage(string methodName, object value = null,
            SendMessageOptions options = SendMessageOptions.RequireReceiver) =>
            _gameObject.SendMessage(methodName, value, options);

        internal virtual bool IsEnabledForLoop => true;
    }

    public partial class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject.activeInHierarchy;

        internal override bool IsEnabledForLoop => _enabled;
    }

    public partial class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Engine.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            var routine = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c._name == methodName);

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c._stack.Contains(routine));

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(this, c => c == routine);

        public void StopAllCoroutines() => Engine.StopCoroutines(this, c => true);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal string _name;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal object _wait;
        internal int _waitFrame;
        internal float _waitUntil;
        internal int _fixedCount;
    }
}
