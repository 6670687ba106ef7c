// Stand-in for Unity's player loop and the engine services around it: the frame loop on a simulated clock,
// scenes, Instantiate's deep copy, Time, Application, Resources, PlayerPrefs, Debug and the attributes.
// Host is the small surface that the start (stubs/Player) and the tests drive it through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class Host
    {
        private static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        internal static readonly List<string> SceneOrder = new List<string>();
        internal static readonly Dictionary<string, Object> Resources =
            new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Every line the game logged through Debug, newest last.</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>When set, Debug output is also written here (the start echoes warnings and errors).</summary>
        public static TextWriter Echo;

        public static bool QuitRequested { get; set; }

        public static string DataPath
        {
            get => Application._dataPath;
            set
            {
                Application._dataPath = value;
                Directory.CreateDirectory(value);
                PlayerPrefs.Reload();
            }
        }

        public static string ActiveScene => Engine.ActiveScene;

        public static void RegisterScene(string name, Action build)
        {
            if (!_scenes.ContainsKey(name))
                SceneOrder.Add(name);
            _scenes[name] = build;
        }

        internal static Action SceneBuilder(string name) => _scenes[name];

        /// <summary>Registers a prefab, sprite or other asset under a Resources path (without extension).</summary>
        public static void RegisterResource(string path, Object asset)
        {
            if (asset is GameObject || asset is Component)
                MarkAsset(asset);
            Resources[path.Trim('/')] = asset;
        }

        /// <summary>Makes an object built in a Building scope a prefab: kept out of the scene, never woken.</summary>
        public static T MarkAsset<T>(T asset) where T : Object
        {
            ((asset as GameObject) ?? (asset as Component).gameObject)._isAsset = true;
            return asset;
        }

        /// <summary>While the returned scope is open nothing is awoken: objects are built as a scene or a prefab
        /// is, and the scene objects made in it wake up when it closes.</summary>
        public static IDisposable Building() => new BuildScope();

        /// <summary>Destroys every object, kept ones too, for a fresh start in the same process (tests).</summary>
        public static void Reset()
        {
            Engine.Reset();
            ResetInput();
            QuitRequested = false;
            Time.timeScale = 1f;
        }

        /// <summary>Loads a scene at once (the start uses it for the first scene).</summary>
        public static void LoadScene(string name) => Engine.LoadNow(name);

        /// <summary>Runs one frame of the given real duration.</summary>
        public static void Step(float dt = 1f / 60f) => Engine.Step(dt);

        /// <summary>Runs frames for the given number of real seconds.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            for (var t = 0f; t < seconds - 1e-4f; t += dt)
                Step(dt);
        }

        private sealed class BuildScope : IDisposable
        {
            private bool _closed;

            public BuildScope() { Engine.Suspended++; }

            public void Dispose()
            {
                if (_closed)
                    return;
                _closed = true;
                if (--Engine.Suspended == 0)
                    Engine.WakeAll();
            }
        }
    }

    internal static class Engine
    {
        internal static int Suspended;
        internal static string ActiveScene = string.Empty;
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<(Object obj, float time)> _destroyQueue = new List<(Object, float)>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        private static string _pendingScene;
        private static float _fixedAccum;
        private static int _fixedCount;
        private static bool _inEndOfFrame;

        internal static void Register(GameObject go) => _objects.Add(go);

        internal static void Reset()
        {
            foreach (var go in SceneObjects().Where(g => g.transform._parent == null).ToArray())
                DestroyNow(go);
            _coroutines.Clear();
            _destroyQueue.Clear();
            _pendingScene = null;
        }

        internal static IEnumerable<GameObject> SceneObjects() =>
            _objects.ToArray().Where(go => !go._destroyed && !go.IsAsset);

        internal static string PathOf(Transform t) => t._parent == null ? t.name : PathOf(t._parent) + "/" + t.name;

        // ---- lifecycle ----

        internal static MethodInfo FindMethod(Type type, string name, int args = 0)
        {
            if (_methods.TryGetValue((type, name + args), out var m))
                return m;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
                if (m != null)
                    break;
            }
            return _methods[(type, name + args)] = m;
        }

        internal static object Call(Component c, string method)
        {
            var m = FindMethod(c.GetType(), method);
            if (m == null)
                return null;
            try
            {
                return m.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static bool CallMessage(Component c, string method, object value)
        {
            var m1 = FindMethod(c.GetType(), method, 1);
            var m0 = FindMethod(c.GetType(), method);
            if (m1 == null && m0 == null)
                return false;
            try
            {
                if (m1 != null && (m0 == null || value != null))
                    m1.Invoke(c, new[] { ConvertArg(value, m1.GetParameters()[0].ParameterType) });
                else
                    m0.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        private static object ConvertArg(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
        }

        private static void Activate(Component c)
        {
            if (c._destroyed || !c._gameObject.activeInHierarchy)
                return;
            if (!c._awoken)
            {
                c._awoken = true;
                Call(c, "Awake");
            }
            if (c.IsEnabledForLoop && !c._enableCalled && !c._destroyed && c._gameObject.activeInHierarchy)
            {
                c._enableCalled = true;
                Call(c, "OnEnable");
            }
        }

        private static void Deactivate(Component c)
        {
            if (c._enableCalled)
            {
                c._enableCalled = false;
                Call(c, "OnDisable");
            }
            if (c is MonoBehaviour mb)
                StopCoroutines(mb, x => true);
        }

        private static IEnumerable<Transform> Subtree(Transform t)
        {
            yield return t;
            foreach (var child in t._children.ToArray())
                foreach (var x in Subtree(child))
                    yield return x;
        }

        internal static void ComponentAdded(Component c)
        {
            if (Suspended == 0 && !c._gameObject.IsAsset)
                Activate(c);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (Suspended > 0 || go.IsAsset)
                return;
            foreach (var t in Subtree(go.transform).ToArray())
                foreach (var c in t.gameObject._components.ToArray())
                    if (nowActive)
                        Activate(c);
                    else
                        Deactivate(c);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (Suspended > 0 || b._gameObject == null || b._gameObject.IsAsset || !b._awoken || !b._gameObject.activeInHierarchy)
                return;
            if (b.enabled)
                Activate(b);
            else if (b._enableCalled)
            {
                b._enableCalled = false;
                Call(b, "OnDisable");
            }
        }

        internal static void WakeAll()
        {
            foreach (var go in SceneObjects().ToArray())
                foreach (var c in go._components.ToArray())
                    Activate(c);
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float t) => _destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj._destroyed)
                return;
            if (obj is GameObject go)
            {
                var all = Subtree(go.transform).ToArray();
                foreach (var t in all)
                    foreach (var c in t.gameObject._components.ToArray())
                        Deactivate(c);
                foreach (var t in all)
                    foreach (var c in t.gameObject._components.ToArray())
                        if (c._awoken && !c._destroyed)
                            Call(c, "OnDestroy");
                go.transform._parent?._children.Remove(go.transform);
                go.transform._parent = null;
                foreach (var t in all)
                {
                    foreach (var c in t.gameObject._components)
                        c._destroyed = true;
                    t.gameObject._destroyed = true;
                    _objects.Remove(t.gameObject);
                }
            }
            else if (obj is Component c)
            {
                // Destroying a Transform quietly does nothing here; Unity logs an error saying a
                // GameObject's Transform can't be destroyed.
                if (c is Transform)
                    return;
                Deactivate(c);
                if (c._awoken)
                    Call(c, "OnDestroy");
                c._destroyed = true;
                c._gameObject._components.Remove(c);
            }
            else
                obj._destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
                return null;
            if (!owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because " + owner.name + " is inactive");
                return null;
            }
            var c = new Coroutine { _owner = owner, _name = name };
            c._stack.Push(routine);
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in _coroutines.ToArray())
                if (c._owner == (object)owner && which(c))
                {
                    c._done = true;
                    _coroutines.Remove(c);
                }
        }

        private static void Advance(Coroutine c)
        {
            while (!c._done)
            {
                if (c._stack.Count == 0)
                {
                    c._done = true;
                    break;
                }
                var top = c._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c._done = true;
                    break;
                }
                if (c._done)
                    break;
                if (!moved)
                {
                    c._stack.Pop();
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator inner)
                {
                    c._stack.Push(inner);
                    continue;
                }
                c._wait = y;
                c._waitFrame = Time.frameCount;
                if (y is WaitForSeconds s)
                    c._waitUntil = Time.time + s._seconds;
                else if (y is WaitForEndOfFrame && _inEndOfFrame)
                    c._waitFrame = Time.frameCount + 1;
                else if (y is WaitForFixedUpdate)
                    c._fixedCount = _fixedCount;
                return;
            }
            _coroutines.Remove(c);
        }

        private static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var c in _coroutines.ToArray())
            {
                if (c._done)
                    continue;
                if (c._owner == null || !c._owner._gameObject.activeInHierarchy)
                {
                    c._done = true;
                    _coroutines.Remove(c);
                    continue;
                }
                if (ready(c))
                    Advance(c);
            }
        }

        private static bool ReadyAfterUpdate(Coroutine c)
        {
            switch (c._wait)
            {
                case null:
                    return Time.frameCount > c._waitFrame;
                case WaitForSeconds _:
                    return Time.time >= c._waitUntil;
                case Coroutine other:
                    return other._done;
                case WaitForEndOfFrame _:
                case WaitForFixedUpdate _:
                    return false;
                default:
                    return Time.frameCount > c._waitFrame;
            }
        }

        // ---- the frame ----

        private static void CallAll(string method)
        {
            foreach (var go in SceneObjects().ToArray())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (var c in go._components.ToArray())
                    if (c._started && !c._destroyed && c.IsEnabledForLoop && FindMethod(c.GetType(), method) != null &&
                        c._gameObject.activeInHierarchy)
                        Call(c, method);
            }
        }

        private static void RunStarts()
        {
            foreach (var go in SceneObjects().ToArray())
                foreach (var c in go._components.ToArray())
                    if (c._awoken && !c._started && !c._destroyed && c.IsEnabledForLoop && go.activeInHierarchy)
                    {
                        c._started = true;
                        if (Call(c, "Start") is IEnumerator routine && c is MonoBehaviour mb)
                            StartCoroutine(mb, routine, "Start");
                    }
        }

        internal static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.realtimeSinceStartup += dt;
            var delta = dt * Time.timeScale;
            Time.deltaTime = delta;
            Time.time += delta;

            RunStarts();

            _fixedAccum += delta;
            // Every fixed step the frame owes is run, with no cap; Unity limits this catch-up by
            // Time.maximumDeltaTime, so after a long frame this stub can run more FixedUpdate
            // calls than Unity would.
            while (Time.timeScale > 0 && _fixedAccum >= Time.fixedDeltaTime)
            {
                _fixedAccum -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                // Time.time keeps the frame's value during these calls; inside FixedUpdate Unity's
                // Time.time returns Time.fixedTime instead.
                CallAll("FixedUpdate");
                _fixedCount++;
                ResumeCoroutines(c => c._wait is WaitForFixedUpdate && _fixedCount > c._fixedCount);
            }
            Time.deltaTime = delta;

            CallAll("Update");
            ResumeCoroutines(ReadyAfterUpdate);
            CallAll("LateUpdate");
            _inEndOfFrame = true;
            ResumeCoroutines(c => c._wait is WaitForEndOfFrame && c._waitFrame <= Time.frameCount);
            _inEndOfFrame = false;
            Input.ResetFrameInput();

            // Due destroys run only here, after the end-of-frame coroutines; Unity carries out
            // delayed destruction before rendering, which comes before WaitForEndOfFrame resumes,
            // so those coroutines here can still meet objects Unity would already have destroyed.
            foreach (var d in _destroyQueue.ToArray())
                if (d.time <= Time.time + 1e-6f)
                {
                    _destroyQueue.Remove(d);
                    DestroyNow(d.obj);
                }

            if (_pendingScene != null)
            {
                var scene = _pendingScene;
                _pendingScene = null;
                LoadNow(scene);
            }
        }

        // ---- scenes ----

        internal static void RequestLoad(string name) => _pendingScene = name;

        internal static void LoadNow(string name)
        {
            var builder = Host.SceneBuilder(name);
            foreach (var go in SceneObjects().Where(g => g.transform._parent == null && !g._dontDestroyOnLoad).ToArray())
                DestroyNow(go);
            ActiveScene = name;
            using (Host.Building())
                builder();
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Suspended++;
            GameObject root;
            try
            {
                var pairs = new List<(Component, Component)>();
                root = CloneGameObject(srcGo.transform, null, map, pairs);
                foreach (var (src, dst) in pairs)
                    CopyFields(src, dst, map);
                root.name = srcGo.name + "(Clone)";
                if (parent != null)
                    root.transform.SetParent(parent, false);
                if (position.HasValue)
                    root.transform.position = position.Value;
                if (rotation.HasValue)
                    root.transform.rotation = rotation.Value;
            }
            finally
            {
                Suspended--;
            }
            if (Suspended == 0 && root.activeInHierarchy)
                ActiveChanged(root, true);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CloneGameObject(Transform src, Transform parent, Dictionary<Object, Object> map,
            List<(Component, Component)> pairs)
        {
            var srcGo = src.gameObject;
            var go = new GameObject(srcGo.name, true)
            {
                _activeSelf = srcGo._activeSelf, tag = srcGo.tag, layer = srcGo.layer
            };
            map[srcGo] = go;
            foreach (var c in srcGo._components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            var t = go.transform;
            t._parent = parent;
            parent?._children.Add(t);
            foreach (var child in src._children)
                CloneGameObject(child, t, map, pairs);
            return go;
        }

        private static bool IsStub(Type t) => t.Assembly == typeof(Object).Assembly;

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    if (!IsStub(t) && !((f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)))
                        continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
                }
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return Serializable(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IDictionary).IsAssignableFrom(t);
        }

        private static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case string _:
                    return v;
                case Delegate _:
                    return null;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (var i = 0; i < a.Length; i++)
                        arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
            }
            var type = v.GetType();
            if (type.IsValueType)
                return v;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                    list.Add(CopyValue(item, map));
                return list;
            }
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return v;
            var copy = Activator.CreateInstance(type, true);
            CopyFields(v, copy, map);
            return copy;
        }
    }

    /// <summary>
    /// Lists four languages; Unity's SystemLanguage has many more, so the numeric values of these
    /// names differ from Unity's.
    /// </summary>
    public enum SystemLanguage { English, Russian, Ukrainian, Belarusian }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Grows only by the durations passed to Step, not by the wall clock as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }

        private static float _timeScale = 1f;

        public static float timeScale
        {
            get => _timeScale;
            set => _timeScale = Math.Max(0f, value);
        }
    }


    public static class Application
    {
        internal static string _dataPath;

        /// <summary>A folder four levels below the user's home, named by the stand-in.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (_dataPath == null)
                    Host.DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                        ".config", "unity3d", "StandIn", "Player");
                return _dataPath;
            }
        }

        /// <summary>
        /// Settable and English unless changed; Unity's is read-only and reports the operating
        /// system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string loadedLevelName => Engine.ActiveScene;
        public static int loadedLevel => Host.SceneOrder.IndexOf(Engine.ActiveScene);

        public static void LoadLevel(string name) => Engine.RequestLoad(name);

        public static void LoadLevel(int index) => Engine.RequestLoad(Host.SceneOrder[index]);

        /// <summary>
        /// Only logs and raises Host.QuitRequested for the host to act on; Unity's Quit shuts the
        /// player down.
        /// </summary>
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Host.QuitRequested = true;
        }

        /// <summary>
        /// Only logs the URL; Unity opens it with the system's handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public static class Resources
    {
        private static string Key(string path) => path.Replace('\\', '/').Trim('/');

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (Host.Resources.TryGetValue(Key(path), out var asset))
                return As(asset, type);
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (var ext in new[] { ".txt", ".json", ".bytes", ".csv", ".xml" })
                {
                    var file = Path.Combine(AppContext.BaseDirectory, "Resources", Key(path) + ext);
                    if (File.Exists(file))
                        return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type type)
        {
            var folder = Key(path);
            var prefix = folder.Length == 0 ? string.Empty : folder + "/";
            return Host.Resources
                .Where(p => p.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || p.Key.Equals(folder, StringComparison.OrdinalIgnoreCase))
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => As(p.Value, type))
                .Where(o => o != null)
                .ToArray();
        }

        private static Object As(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
                return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
                return go.GetComponent(type);
            if (asset is Component c)
                return type == typeof(GameObject) ? c.gameObject : c.gameObject.GetComponent(type);
            return null;
        }

        /// <summary>
        /// Does nothing and returns nothing; Unity's version frees assets no longer referenced and
        /// returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string[]> _values;

        private static string File => Path.Combine(Application.persistentDataPath, "prefs");

        internal static void Reload()
        {
            _values = System.IO.File.Exists(File)
                ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(File))
                : new Dictionary<string, string[]>();
        }

        private static Dictionary<string, string[]> Values
        {
            get
            {
                if (_values == null)
                    Reload();
                return _values;
            }
        }

        private static string Get(string key, string type) =>
            Values.TryGetValue(key, out var v) && v[0] == type ? v[1] : null;

        public static int GetInt(string key, int defaultValue = 0) =>
            Get(key, "int") is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Get(key, "float") is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Get(key, "string") ?? defaultValue;

        public static void SetInt(string key, int value) =>
            Values[key] = new[] { "int", value.ToString(CultureInfo.InvariantCulture) };

        public static void SetFloat(string key, float value) =>
            Values[key] = new[] { "float", value.ToString("R", CultureInfo.InvariantCulture) };

        public static void SetString(string key, string value) => Values[key] = new[] { "string", value ?? string.Empty };

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        /// <summary>
        /// The prefs file is written only by this call; Unity also saves PlayerPrefs by itself when
        /// the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(Values));
        }
    }

    public static class Debug
    {
        private static void Write(string kind, object message)
        {
            var line = kind + message;
            Host.Log.Add(line);
            Host.Echo?.WriteLine(line);
        }

        public static void Log(object message) => Write(string.Empty, message);
        public static void Log(object message, Object context) => Write(string.Empty, message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Exception: ", exception);
        /// <summary>
        /// Draws nothing; Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute() { }
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type type) { m_Type0 = type; }
        public RequireComponent(Type type, Type type2) { m_Type0 = type; m_Type1 = type2; }
        public RequireComponent(Type type, Type type2, Type type3) { m_Type0 = type; m_Type1 = type2; m_Type2 = type3; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName) { }
    }

    /// <summary>
    /// Holds only None; Unity's KeyCode names every key and button.
    /// </summary>
    public enum KeyCode { None }
}
