// Stand-in for the GoKit tween library's Go class and enums, written from the game's calls: Go is also
// the hidden updater component, on a "GoKit" object kept across scene loads, that advances the tweens.
using System.Collections.Generic;
using UnityEngine;

public enum GoEaseType { Linear, QuadIn, QuadInOut, CubicIn, CubicOut, ExpoOut, BackIn, BackOut }

public enum GoUpdateType { Update, FixedUpdate, TimeScaleIndependentUpdate }

public enum GoLoopType { RestartFromBeginning, PingPong }

public enum GoShakeType { Position, Eulers }

public enum GoTweenState { Running, Paused, Complete, Destroyed }

public enum GoDuplicatePropertyRuleType { None, RemoveRunningProperty }

public enum GoLogLevel { None, Info }

public class Go : MonoBehaviour
{
    public static GoDuplicatePropertyRuleType duplicatePropertyRule = GoDuplicatePropertyRuleType.None;
    public static GoLogLevel logLevel = GoLogLevel.Info;

    // Static, so running tweens survive scene loads; those of destroyed targets drop out on their own.
    private static readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();
    private static Go _instance;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    public static GoTween from(object target, float duration, GoTweenConfig config)
    {
        config.setIsFrom();
        return to(target, duration, config);
    }

    public static List<GoTween> tweensWithTarget(object target, bool traverseCollections = false)
    {
        var result = new List<GoTween>();
        foreach (var tween in _tweens)
        {
            var goTween = tween as GoTween;
            if (goTween != null && ReferenceEquals(goTween.target, target))
                result.Add(goTween);
            var chain = tween as GoTweenChain;
            if (chain != null && traverseCollections)
                result.AddRange(chain.tweensWithTarget(target));
        }
        return result;
    }

    public static void killAllTweensWithTarget(object target)
    {
        foreach (var tween in tweensWithTarget(target, true))
            tween.destroy();
    }

    internal static void addTween(AbstractGoTween tween)
    {
        if (_instance == null)
        {
            // The updater is kept across scene loads, so it is gone only when the whole world was torn
            // down (a new host run): what was left running belonged to that world.
            _tweens.Clear();
            var go = new GameObject("GoKit");
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<Go>();
        }

        var goTween = tween as GoTween;
        if (goTween != null && duplicatePropertyRule == GoDuplicatePropertyRuleType.RemoveRunningProperty)
        {
            foreach (var other in tweensWithTarget(goTween.target))
                other.removePropertiesOf(goTween);
        }

        tween.state = GoTweenState.Running;
        if (!_tweens.Contains(tween))
            _tweens.Add(tween);
    }

    internal static void removeTween(AbstractGoTween tween)
    {
        _tweens.Remove(tween);
    }

    private static void updateTweens(bool fixedUpdate)
    {
        // A copy: callbacks start and kill tweens while this runs.
        foreach (var tween in _tweens.ToArray())
        {
            if ((tween.updateType == GoUpdateType.FixedUpdate) != fixedUpdate || tween.state == GoTweenState.Paused)
                continue;

            float deltaTime = tween.updateType == GoUpdateType.FixedUpdate ? Time.fixedDeltaTime
                : tween.updateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime
                : Time.deltaTime;
            if (tween.update(deltaTime))
                _tweens.Remove(tween);
        }
    }

    private void Update()
    {
        updateTweens(false);
    }

    private void FixedUpdate()
    {
        if (Time.timeScale > 0f)
            updateTweens(true);
    }
}
