/*
 * Base class for menu screens that fade a required CanvasGroup in and out with Go tweens. The
 * tweens run on unscaled time, so screens still animate while the game's time scale is changed.
 * Show activates the object and fades alpha to 1, then makes the group interactable. Hide fades
 * alpha to 0 and deactivates the object at the end.
 */
using UnityEngine;

[AddComponentMenu("")]
[RequireComponent(typeof(CanvasGroup))]
public abstract class BaseMenuScreen : MonoBehaviour
{
    /// <summary>
    /// Fetches the CanvasGroup on first access and caches it; RequireComponent guarantees one
    /// exists on the same object.
    /// </summary>
    protected CanvasGroup CanvasGroup
    {
        get
        {
            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
            return _canvasGroup;
        }
    }

    [SerializeField]
    private bool _showBack = true;

    private CanvasGroup _canvasGroup;

    public bool IsShowBackground { get { return _showBack; } }

    public virtual void Show(float time = 0.5f)
    {
        // Killing earlier tweens first stops a Hide that is still running from finishing and
        // deactivating the object after this Show has started.
        Go.killAllTweensWithTarget(CanvasGroup);
        gameObject.SetActive(true);
        CanvasGroup.alpha = 0f;
        Go.to(CanvasGroup, time, new GoTweenConfig()
            .floatProp("alpha", 1)
            .setEaseType(GoEaseType.CubicOut)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
            .onComplete(tween => { CanvasGroup.interactable = true; }));
    }

    public virtual void Hide(float time = 0.5f)
    {
        Go.killAllTweensWithTarget(CanvasGroup);
        CanvasGroup.alpha = 1;
        Go.to(CanvasGroup, time, new GoTweenConfig()
            .floatProp("alpha", 0)
            .setEaseType(GoEaseType.CubicOut)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
            .onComplete(tween => { gameObject.SetActive(false); }));
    }
}
