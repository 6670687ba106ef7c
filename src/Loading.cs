/*
 * Single persistent overlay that fades in, runs a scene load, then fades out again, lowering music
 * volume while it is shown and sometimes showing a video ad. The first DoLoad instantiates the
 * Loading prefab from Resources, keeps it across scene changes and caches it in _instance;
 * IsVisible, FadeTime and Hide read that cached instance. After the fade-in, DoLoad records the
 * current scene in PrevSceneName and PrevSceneIndex, runs the load action and then calls Hide.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Layer above all to prevent user interaction during loading
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class Loading : MonoBehaviour
{
    /// <summary>
    /// The ad check runs before the increment on each completed fade-in. Starting at 6 with
    /// ADS_FREQ 8, the third load sees 8 and can show an ad, and so can every eighth load after
    /// that (16, 24, ...).
    /// </summary>
    private static int _adsCounter = 6;
    private const int ADS_FREQ = 8;
    private static Loading _instance;

    private CanvasGroup _canvasGroup;

    [SerializeField]
    private float _fadeTime = 0.25f;

    [SerializeField]
    private float _hideDelayTime = 0.5f;

    public static bool IsVisible
    {
        get { return (_instance != null) && _instance.gameObject.activeSelf; }
    }

    /// <summary>
    /// Returns 0 until a load has created the overlay.
    /// </summary>
    public static float FadeTime
    {
        get { return _instance == null ? 0f : _instance._fadeTime; }
    }

    public static string PrevSceneName
    {
        get;
        private set;
    }
    public static int PrevSceneIndex
    {
        get;
        private set;
    }

    /// <summary>
    /// Fades in the layer and loads scene with specific index
    /// </summary>
    public static void Load(int sceneIndex, Action action = null)
    {
        DoLoad(() =>
        {
            Application.LoadLevel(sceneIndex);
            if (action != null)
            {
                action();
            }
        });
    }

    /// <summary>
    /// Fades in the layer and loads scene with specific name
    /// </summary>
    public static void Load(string sceneName, Action action = null)
    {
        DoLoad(() =>
        {
            Application.LoadLevel(sceneName);
            if (action != null)
            {
                action();
            }
        });
    }

    /// <summary>
    /// Hides layer
    /// </summary>
    public static void Hide()
    {
        // Does nothing when the overlay was never created or is already inactive.
        if (!IsVisible)
        {
            return;
        }

        Go.killAllTweensWithTarget(_instance._canvasGroup);

        // The fade-out first waits _hideDelayTime, brings music volume back to full when its
        // iteration starts, and deactivates the overlay at the end. Deactivation is what lets
        // IsVisible turn false and the next DoLoad go ahead.
        Go.to(_instance._canvasGroup, _instance._fadeTime,
            new GoTweenConfig()
                .floatProp("alpha", 0f)
                .setEaseType(GoEaseType.Linear)
                .setDelay(_instance._hideDelayTime)
                .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                .onIterationStart(tween =>
                {
                    if (MusicManager.IsInited)
                    {
                        MusicManager.SetMusicVolume(1f, _instance._fadeTime);
                    }
                })
                .onComplete(tween => { _instance.gameObject.SetActive(false); }));
    }

    private static void DoLoad(Action loadAction)
    {
        // A load requested while the overlay is still active, including during its fade-out, is
        // ignored.
        if (IsVisible)
        {
            return;
        }

        if (_instance == null)
        {
            _instance = Instantiate(Resources.Load<Loading>("Loading"));
            _instance._canvasGroup = _instance.GetComponent<CanvasGroup>();
            DontDestroyOnLoad(_instance.gameObject);
        }

        Go.killAllTweensWithTarget(_instance._canvasGroup);
        _instance.gameObject.SetActive(true);

        _instance._canvasGroup.alpha = 0f;

        Go.to(_instance._canvasGroup, _instance._fadeTime,
            new GoTweenConfig()
                .floatProp("alpha", 1f)
                .setEaseType(GoEaseType.Linear)
                .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                .onComplete(tween =>
                {
                    if (_adsCounter%ADS_FREQ == 0)
                    {
                        if (Advertisement.IsReady("video"))
                        {
                            Advertisement.Show("video");
                        }
                    }
                    _adsCounter++;
                    // Captured before loadAction runs, so they name the scene being left.
                    PrevSceneName = Application.loadedLevelName;
                    PrevSceneIndex = Application.loadedLevel;
                    loadAction();
                    Hide();
                }));

        if (MusicManager.IsInited)
        {
            MusicManager.SetMusicVolume(0.2f, _instance._fadeTime);
        }
    }
}
