// Stand-in for Unity's legacy Animation (Animation, AnimationState, AnimationClip, AnimationEvent, AnimationCurve,
// Keyframe): clips built in code are played on the simulated clock, their curves sampled onto the objects they name
// and their events sent with SendMessage as their time passes.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps only a time and a value; Unity's Keyframe also carries in and out tangents and
    /// weights, which shape the curve between keys.
    /// </summary>
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Keys kept in time order; Evaluate is linear between keys and clamped at the ends.</summary>
    [Serializable]
    public class AnimationCurve
    {
        private List<Keyframe> _keys = new List<Keyframe>();

        public int length => _keys.Count;

        public int AddKey(float time, float value)
        {
            return AddKey(new Keyframe(time, value));
        }

        public int AddKey(Keyframe key)
        {
            int i = _keys.Count;
            while (i > 0 && _keys[i - 1].time > key.time)
                i--;
            if (i > 0 && _keys[i - 1].time == key.time)
                return -1;
            _keys.Insert(i, key);
            return i;
        }

        /// <summary>
        /// Between keys the result is a straight-line blend of the bracketing pair, found by binary
        /// search, so keys (0,0) and (2,4) give 2 at time 1; Unity evaluates a cubic Hermite curve
        /// from each key's tangents, so values between keys can differ.
        /// </summary>
        public float Evaluate(float time)
        {
            if (_keys.Count == 0)
                return 0;
            if (time <= _keys[0].time)
                return _keys[0].value;
            if (time >= _keys[_keys.Count - 1].time)
                return _keys[_keys.Count - 1].value;

            int lo = 0, hi = _keys.Count - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (_keys[mid].time <= time)
                    lo = mid;
                else
                    hi = mid;
            }
            var a = _keys[lo];
            var b = _keys[hi];
            return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
        }

        internal float LastTime => _keys.Count == 0 ? 0 : _keys[_keys.Count - 1].time;

        internal void SetValue(int index, float value)
        {
            _keys[index] = new Keyframe(_keys[index].time, value);
        }

        internal float ValueAt(int index) => _keys[index].value;

        internal AnimationCurve Copy() => new AnimationCurve { _keys = new List<Keyframe>(_keys) };
    }

    /// <summary>
    /// Carries only an int argument, which is always what the event passes; Unity's AnimationEvent
    /// also has float, string and object parameters and picks one by the receiving method's
    /// signature.
    /// </summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        internal class Binding
        {
            public string path;
            public Type type;
            public string propertyName;
            public AnimationCurve curve;
        }

        internal readonly List<Binding> Bindings = new List<Binding>();
        internal readonly List<AnimationEvent> Events = new List<AnimationEvent>();

        public float length
        {
            get
            {
                float length = 0;
                foreach (var b in Bindings)
                    length = Math.Max(length, b.curve.LastTime);
                foreach (var e in Events)
                    length = Math.Max(length, e.time);
                return length;
            }
        }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            Bindings.RemoveAll(b => b.path == relativePath && b.type == type && b.propertyName == propertyName);
            if (curve != null)
                Bindings.Add(new Binding { path = relativePath, type = type, propertyName = propertyName, curve = curve });
        }

        public void AddEvent(AnimationEvent evt)
        {
            int i = Events.Count;
            while (i > 0 && Events[i - 1].time > evt.time)
                i--;
            Events.Insert(i, evt);
        }

        /// <summary>Flips the sign of rotation keys where needed so each key lies in the same hemisphere as the one before.</summary>
        public void EnsureQuaternionContinuity()
        {
            var byPath = new Dictionary<string, AnimationCurve[]>();
            foreach (var b in Bindings)
            {
                if (b.type != typeof(Transform) || !b.propertyName.StartsWith("localRotation."))
                    continue;
                int component = "xyzw".IndexOf(b.propertyName[b.propertyName.Length - 1]);
                if (component < 0)
                    continue;
                if (!byPath.TryGetValue(b.path, out var curves))
                    byPath[b.path] = curves = new AnimationCurve[4];
                curves[component] = b.curve;
            }

            foreach (var curves in byPath.Values)
            {
                int count = -1;
                bool aligned = true;
                foreach (var c in curves)
                {
                    if (c == null)
                        continue;
                    if (count >= 0 && c.length != count)
                        aligned = false;
                    count = c.length;
                }
                if (!aligned)
                    continue;

                for (int k = 1; k < count; k++)
                {
                    float dot = 0;
                    foreach (var c in curves)
                    {
                        if (c != null)
                            dot += c.ValueAt(k) * c.ValueAt(k - 1);
                    }
                    if (dot >= 0)
                        continue;
                    foreach (var c in curves)
                    {
                        if (c != null)
                            c.SetValue(k, -c.ValueAt(k));
                    }
                }
            }
        }
    }

    public class AnimationState
    {
        public string name;
        public float time;
        public float speed = 1f;
        public bool enabled;

        internal readonly List<AnimationClip.Binding> Bindings = new List<AnimationClip.Binding>();
        internal readonly List<AnimationEvent> Events = new List<AnimationEvent>();
        internal float Length;

        public float length => Length;
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Only stored: nothing in this stub starts a clip on its own, whereas Unity plays the
        /// default clip on start when this is true.
        /// </summary>
        public bool playAutomatically = true;

        [NonSerialized] private List<AnimationState> _states;
        [NonSerialized] private Dictionary<string, Transform> _targets;

        private List<AnimationState> States => _states ?? (_states = new List<AnimationState>());

        public bool isPlaying => States.Exists(s => s.enabled);

        public AnimationState this[string name] => States.Find(s => s.name == name);

        /// <summary>Copies the clip's curves and events, so destroying the clip afterwards leaves the state usable.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            var state = new AnimationState { name = newName, Length = clip.length };
            foreach (var b in clip.Bindings)
                state.Bindings.Add(new AnimationClip.Binding { path = b.path, type = b.type, propertyName = b.propertyName, curve = b.curve.Copy() });
            state.Events.AddRange(clip.Events);
            States.Add(state);
        }

        public void RemoveClip(string clipName)
        {
            States.RemoveAll(s => s.name == clipName);
        }

        /// <summary>
        /// Plays the first clip added; Unity's Play() plays the default clip set through
        /// Animation.clip, which this stub lacks.
        /// </summary>
        public bool Play()
        {
            return States.Count > 0 && Play(States[0].name);
        }

        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null)
                return false;
            foreach (var s in States)
            {
                if (s != state && s.enabled)
                {
                    s.enabled = false;
                    s.time = 0;
                }
            }
            state.enabled = true;
            return true;
        }

        public void Stop()
        {
            foreach (var s in States)
            {
                s.enabled = false;
                s.time = 0;
            }
        }

        /// <summary>
        /// Time advances and curves are sampled inside this component's own Update, so other
        /// scripts' Update may see the pose from before or after this frame's step; Unity applies
        /// legacy animation after all Update calls and before LateUpdate.
        /// </summary>
        private void Update()
        {
            foreach (var state in States.ToArray())
            {
                if (!state.enabled)
                    continue;

                float from = state.time;
                float to = from + Time.deltaTime * state.speed;
                bool ended = to >= state.Length && to > from;
                if (ended)
                    to = state.Length;
                if (to < 0)
                    to = 0;

                state.time = to;
                Sample(state, to);

                var fired = new List<AnimationEvent>();
                if (to > from)
                {
                    foreach (var e in state.Events)
                    {
                        if (e.time >= from && (e.time < to || (ended && e.time <= to)))
                            fired.Add(e);
                    }
                }

                // Unity's default wrap: at the end the state stops and its time goes back to 0.
                if (ended)
                {
                    state.enabled = false;
                    state.time = 0;
                }

                foreach (var e in fired)
                    gameObject.SendMessage(e.functionName, e.intParameter, SendMessageOptions.DontRequireReceiver);
            }
        }

        private Transform Target(string path)
        {
            if (_targets == null)
                _targets = new Dictionary<string, Transform>();
            if (_targets.TryGetValue(path, out var target) && target != null)
                return target;
            target = string.IsNullOrEmpty(path) ? transform : transform.Find(path);
            _targets[path] = target;
            return target;
        }

        private void Sample(AnimationState state, float time)
        {
            // Components of one property (localPosition.x/y/z, ...) are gathered per target and written back together.
            var positions = new Dictionary<Transform, Vector3>();
            var rotations = new Dictionary<Transform, Quaternion>();
            var scales = new Dictionary<Transform, Vector3>();
            var colors = new Dictionary<SpriteRenderer, Color>();

            foreach (var b in state.Bindings)
            {
                Transform target = Target(b.path);
                if (target == null)
                    continue;
                float value = b.curve.Evaluate(time);
                string property = b.propertyName;
                int dot = property.LastIndexOf('.');
                string head = dot < 0 ? property : property.Substring(0, dot);
                char part = dot < 0 ? ' ' : property[dot + 1];

                if (b.type == typeof(Transform) && head == "localPosition")
                {
                    if (!positions.TryGetValue(target, out var v))
                        v = target.localPosition;
                    positions[target] = With(v, part, value);
                }
                else if (b.type == typeof(Transform) && head == "localRotation")
                {
                    if (!rotations.TryGetValue(target, out var q))
                        q = target.localRotation;
                    int i = "xyzw".IndexOf(part);
                    if (i >= 0)
                        q[i] = value;
                    rotations[target] = q;
                }
                else if (b.type == typeof(Transform) && head == "localScale")
                {
                    if (!scales.TryGetValue(target, out var v))
                        v = target.localScale;
                    scales[target] = With(v, part, value);
                }
                else if (b.type == typeof(SpriteRenderer) && head == "m_Color")
                {
                    var renderer = target.GetComponent<SpriteRenderer>();
                    if (renderer == null)
                        continue;
                    if (!colors.TryGetValue(renderer, out var c))
                        c = renderer.color;
                    if (part == 'r') c.r = value;
                    else if (part == 'g') c.g = value;
                    else if (part == 'b') c.b = value;
                    else if (part == 'a') c.a = value;
                    colors[renderer] = c;
                }
                else
                {
                    var component = target.GetComponent(b.type);
                    if (component != null)
                        SetMember(component, property, value);
                }
            }

            foreach (var p in positions)
                p.Key.localPosition = p.Value;
            foreach (var r in rotations)
                r.Key.localRotation = r.Value.normalized;
            foreach (var s in scales)
                s.Key.localScale = s.Value;
            foreach (var c in colors)
                c.Key.color = c.Value;
        }

        private static Vector3 With(Vector3 v, char part, float value)
        {
            if (part == 'x') v.x = value;
            else if (part == 'y') v.y = value;
            else if (part == 'z') v.z = value;
            return v;
        }

        private static void SetMember(Component component, string name, float value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var type = component.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, flags);
                if (field != null && field.FieldType == typeof(float))
                {
                    field.SetValue(component, value);
                    return;
                }
                var property = type.GetProperty(name, flags);
                if (property != null && property.CanWrite && property.PropertyType == typeof(float))
                {
                    property.SetValue(component, value);
                    return;
                }
            }
        }
    }
}
