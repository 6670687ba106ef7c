// Stand-in for the GoKit tween library's GoTweenConfig and its tweened properties, written from the
// game's calls: transform values, shake, and float/Color/Vector2/Vector3 members found by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class GoTweenConfig
{
    internal readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();
    internal float delay;
    internal int iterations = 1;
    internal GoLoopType loopType;
    internal GoEaseType easeType;
    internal GoUpdateType updateType;
    internal bool isFrom;
    internal Action<AbstractGoTween> onCompleteHandler;
    internal Action<AbstractGoTween> onIterationStartHandler;
    internal Action<AbstractGoTween> onUpdateHandler;

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        return add(new GoTweenProperty("position", false, endValue, isRelative));
    }

    public GoTweenConfig localPosition(Vector3 endValue)
    {
        return add(new GoTweenProperty("localPosition", false, endValue, false));
    }

    public GoTweenConfig scale(float endValue, bool isRelative = false)
    {
        return add(new GoTweenProperty("localScale", false, Vector3.one * endValue, isRelative));
    }

    public GoTweenConfig eulerAngles(Vector3 endValue, bool isRelative = false)
    {
        return add(new GoTweenProperty("eulerAngles", false, endValue, isRelative));
    }

    public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frequency = 1, bool useLocalProperties = false)
    {
        return add(new GoShakeProperty(shakeMagnitude, shakeType, frequency, useLocalProperties));
    }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        return add(new GoTweenProperty(propertyName, true, endValue, isRelative));
    }

    public GoTweenConfig colorProp(string propertyName, Color endValue)
    {
        return add(new GoTweenProperty(propertyName, true, endValue, false));
    }

    public GoTweenConfig vector2Prop(string propertyName, Vector2 endValue)
    {
        return add(new GoTweenProperty(propertyName, true, endValue, false));
    }

    public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false)
    {
        return add(new GoTweenProperty(propertyName, true, endValue, isRelative));
    }

    public GoTweenConfig setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType type)
    {
        easeType = type;
        return this;
    }

    public GoTweenConfig setUpdateType(GoUpdateType type)
    {
        updateType = type;
        return this;
    }

    /// <summary>-1 repeats for ever.</summary>
    public GoTweenConfig setIterations(int count, GoLoopType type = GoLoopType.RestartFromBeginning)
    {
        iterations = count;
        loopType = type;
        return this;
    }

    public GoTweenConfig setIsFrom()
    {
        isFrom = true;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> handler)
    {
        onCompleteHandler = handler;
        return this;
    }

    public GoTweenConfig onIterationStart(Action<AbstractGoTween> handler)
    {
        onIterationStartHandler = handler;
        return this;
    }

    public GoTweenConfig onUpdate(Action<AbstractGoTween> handler)
    {
        onUpdateHandler = handler;
        return this;
    }

    private GoTweenConfig add(GoTweenProperty property)
    {
        properties.Add(property);
        return this;
    }
}

/// <summary>
/// One tweened value: a transform value (position, localPosition, localScale, eulerAngles,
/// localEulerAngles) or a float/Color/Vector2/Vector3 property or field of the target by name.
/// </summary>
internal class GoTweenProperty
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>What the property writes; a new tween of the same key replaces the running one.</summary>
    internal readonly string key;
    private readonly bool _isMember;
    private readonly object _value;
    private readonly bool _isRelative;
    protected Func<object> _get;
    protected Action<object> _set;
    private object _start;
    private object _end;

    internal GoTweenProperty(string key, bool isMember, object value, bool isRelative)
    {
        this.key = key;
        _isMember = isMember;
        _value = value;
        _isRelative = isRelative;
    }

    /// <summary>At creation. A from-tween ends at the value the property has now.</summary>
    internal void init(object target, bool isFrom)
    {
        bind(target);
        if (_get != null && isFrom)
        {
            _end = _get();
            _start = _isRelative ? add(_end, _value) : _value;
        }
    }

    /// <summary>When the tween starts, after its delay.</summary>
    internal virtual void prepare(bool isFrom)
    {
        if (_get == null)
            return;
        if (isFrom)
        {
            _set(_start);
            return;
        }
        _start = _get();
        _end = _isRelative ? add(_start, _value) : _value;
    }

    internal virtual void apply(float easedTime)
    {
        if (_set != null)
            _set(lerp(_start, _end, easedTime));
    }

    private void bind(object target)
    {
        if (!_isMember)
        {
            var transform = ((Component)target).transform;
            switch (key)
            {
                case "position": _get = () => transform.position; _set = v => transform.position = (Vector3)v; break;
                case "localPosition": _get = () => transform.localPosition; _set = v => transform.localPosition = (Vector3)v; break;
                case "localScale": _get = () => transform.localScale; _set = v => transform.localScale = (Vector3)v; break;
                case "eulerAngles": _get = () => transform.eulerAngles; _set = v => transform.eulerAngles = (Vector3)v; break;
                case "localEulerAngles": _get = () => transform.localEulerAngles; _set = v => transform.localEulerAngles = (Vector3)v; break;
            }
            return;
        }

        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var property = type.GetProperty(key, Members);
            if (property != null)
            {
                _get = () => property.GetValue(target);
                _set = v => property.SetValue(target, v);
                return;
            }
            var field = type.GetField(key, Members);
            if (field != null)
            {
                _get = () => field.GetValue(target);
                _set = v => field.SetValue(target, v);
                return;
            }
        }
        if (Go.logLevel != GoLogLevel.None)
            Debug.LogWarning("GoKit: " + target.GetType().Name + " has no property or field '" + key + "' to tween");
    }

    private static object add(object a, object b)
    {
        switch (a)
        {
            case float f: return f + (float)b;
            case Vector2 v2: return v2 + (Vector2)b;
            case Vector3 v3: return v3 + (Vector3)b;
            default: return (Color)a + (Color)b;
        }
    }

    private static object lerp(object a, object b, float t)
    {
        // Unclamped: back eases overshoot.
        switch (a)
        {
            case float f: return f + ((float)b - f) * t;
            case Vector2 v2: return v2 + ((Vector2)b - v2) * t;
            case Vector3 v3: return v3 + ((Vector3)b - v3) * t;
            default: var c = (Color)a; return c + ((Color)b - c) * t;
        }
    }
}

/// <summary>
/// Shakes the position or rotation around the value it had at the start, by a random offset within the
/// magnitude that fades out as the tween goes on; a new offset every frequency-th update.
/// </summary>
internal sealed class GoShakeProperty : GoTweenProperty
{
    /// <summary>
    /// This stub draws shake offsets from a generator with a fixed seed, so every run repeats the
    /// same offsets, unlike GoKit, which draws them from Unity's random generator.
    /// </summary>
    private static readonly System.Random _random = new System.Random(0);

    private readonly Vector3 _magnitude;
    private readonly int _frequency;
    private Vector3 _origin;
    private Vector3 _offset;
    private int _updates;

    internal GoShakeProperty(Vector3 magnitude, GoShakeType shakeType, int frequency, bool useLocalProperties)
        : base(shakeType == GoShakeType.Eulers ? (useLocalProperties ? "localEulerAngles" : "eulerAngles")
            : (useLocalProperties ? "localPosition" : "position"), false, null, false)
    {
        _magnitude = magnitude;
        _frequency = Mathf.Max(1, frequency);
    }

    internal override void prepare(bool isFrom)
    {
        _origin = (Vector3)_get();
    }

    internal override void apply(float easedTime)
    {
        if (_updates++ % _frequency == 0)
        {
            _offset = new Vector3(_magnitude.x * next(), _magnitude.y * next(), _magnitude.z * next());
        }
        _set(_origin + _offset * (1f - easedTime));
    }

    private static float next()
    {
        return (float)(_random.NextDouble() * 2.0 - 1.0);
    }
}
