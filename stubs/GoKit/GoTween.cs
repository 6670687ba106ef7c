// Stand-in for the GoKit tween library's tweens (AbstractGoTween, GoTween, GoTweenChain), written from
// the game's calls: delay, iterations (restart or ping-pong), from-tweens, eases and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractGoTween
{
    public GoTweenState state { get; internal set; } = GoTweenState.Paused;

    internal GoUpdateType updateType;
    protected Action<AbstractGoTween> _onComplete;

    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        _onComplete = onComplete;
    }

    public void play()
    {
        if (state == GoTweenState.Paused)
            Go.addTween(this);
    }

    public void destroy()
    {
        state = GoTweenState.Destroyed;
        Go.removeTween(this);
    }

    /// <summary>Advances the tween; true once it is complete or destroyed.</summary>
    internal abstract bool update(float deltaTime);
}

public class GoTween : AbstractGoTween
{
    internal readonly object target;
    private readonly float _duration;
    private readonly float _delay;
    private readonly int _iterations;
    private readonly GoLoopType _loopType;
    private readonly GoEaseType _easeType;
    private readonly bool _isFrom;
    private readonly List<GoTweenProperty> _properties;
    private readonly Action<AbstractGoTween> _onIterationStart;
    private readonly Action<AbstractGoTween> _onUpdate;

    private bool _started;
    private float _elapsedDelay;
    private float _time;
    private int _iteration;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        _duration = duration;
        _delay = config.delay;
        _iterations = config.iterations;
        _loopType = config.loopType;
        _easeType = config.easeType;
        _isFrom = config.isFrom;
        updateType = config.updateType;
        _properties = new List<GoTweenProperty>(config.properties);
        _onComplete = config.onCompleteHandler;
        _onIterationStart = config.onIterationStartHandler;
        _onUpdate = config.onUpdateHandler;

        // A from-tween goes back to the values the properties have now.
        foreach (var property in _properties)
            property.init(target, _isFrom);
    }

    internal void removePropertiesOf(GoTween other)
    {
        _properties.RemoveAll(p => other._properties.Exists(o => o.key == p.key));
        if (_properties.Count == 0)
            destroy();
    }

    internal override bool update(float deltaTime)
    {
        if (state == GoTweenState.Complete || state == GoTweenState.Destroyed)
            return true;
        if (target is UnityEngine.Object unityObject && unityObject == null)
        {
            state = GoTweenState.Destroyed;
            return true;
        }
        state = GoTweenState.Running;

        if (!_started)
        {
            _elapsedDelay += deltaTime;
            if (_elapsedDelay < _delay)
                return false;
            deltaTime = _elapsedDelay - _delay;
            _started = true;
            foreach (var property in _properties)
                property.prepare(_isFrom);
            _onIterationStart?.Invoke(this);
            if (state == GoTweenState.Destroyed)
                return true;
        }

        _time += deltaTime;
        while (_time >= _duration)
        {
            apply(1f);
            _iteration++;
            if (_duration <= 0f || (_iterations >= 0 && _iteration >= _iterations))
            {
                state = GoTweenState.Complete;
                _onUpdate?.Invoke(this);
                _onComplete?.Invoke(this);
                return true;
            }
            _time -= _duration;
            _onIterationStart?.Invoke(this);
            if (state == GoTweenState.Destroyed)
                return true;
        }

        apply(_time / _duration);
        _onUpdate?.Invoke(this);
        return state == GoTweenState.Destroyed;
    }

    private void apply(float time)
    {
        // Odd ping-pong iterations play backwards.
        if (_loopType == GoLoopType.PingPong && _iteration % 2 == 1)
            time = 1f - time;
        float easedTime = ease(_easeType, time);
        foreach (var property in _properties)
            property.apply(easedTime);
    }

    private static float ease(GoEaseType easeType, float t)
    {
        const float back = 1.70158f;
        switch (easeType)
        {
            case GoEaseType.QuadIn: return t * t;
            case GoEaseType.QuadInOut: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case GoEaseType.CubicIn: return t * t * t;
            case GoEaseType.CubicOut: return 1f - (1f - t) * (1f - t) * (1f - t);
            case GoEaseType.ExpoOut: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case GoEaseType.BackIn: return t * t * ((back + 1f) * t - back);
            case GoEaseType.BackOut: t -= 1f; return t * t * ((back + 1f) * t + back) + 1f;
            // In this stub any ease type not listed above falls back to linear, unlike GoKit,
            // which gives each of its ease types its own curve.
            default: return t;
        }
    }
}

public class GoTweenChain : AbstractGoTween
{
    // Each item is a delay (float) or a tween, played one after the other.
    private readonly List<object> _items = new List<object>();
    private int _index;
    private float _elapsedDelay;

    public GoTweenChain appendDelay(float delay)
    {
        _items.Add(delay);
        return this;
    }

    public GoTweenChain append(AbstractGoTween tween)
    {
        _items.Add(tween);
        return this;
    }

    internal IEnumerable<GoTween> tweensWithTarget(object target)
    {
        foreach (var item in _items)
        {
            if (item is GoTween tween && ReferenceEquals(tween.target, target))
                yield return tween;
        }
    }

    internal override bool update(float deltaTime)
    {
        if (state == GoTweenState.Complete || state == GoTweenState.Destroyed)
            return true;

        while (_index < _items.Count)
        {
            if (_items[_index] is float delay)
            {
                _elapsedDelay += deltaTime;
                if (_elapsedDelay < delay)
                    return false;
                deltaTime = _elapsedDelay - delay;
                _elapsedDelay = 0f;
            }
            else
            {
                if (!((AbstractGoTween)_items[_index]).update(deltaTime))
                    return false;
                deltaTime = 0f;
            }
            _index++;
            if (state == GoTweenState.Destroyed)
                return true;
        }

        state = GoTweenState.Complete;
        _onComplete?.Invoke(this);
        return true;
    }
}
