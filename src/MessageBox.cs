using System.Collections.Generic;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Modal dialog above all scenes. A box shown while another is open waits in a queue and opens
/// after it.
/// </summary>
public class MessageBox : MonoBehaviour
{
    private static MessageBox _instance;

    private readonly Queue<KeyValuePair<string, MessageBoxConfig>> _queue =
        new Queue<KeyValuePair<string, MessageBoxConfig>>();

    private MessageBoxConfig _config;
    private bool _isHiding;
    private bool _okPressed;
    private string _typedText;
    private Color _backColor;

    [SerializeField] private Transform _content;
    [SerializeField] private Image _back;
    [SerializeField] private Text _text;
    [SerializeField] private InputField _inputField;
    [SerializeField] private Button _okButton;
    [SerializeField] private Text _okButtonText;
    [SerializeField] private Button _cancelButton;
    [SerializeField] private Text _cancelButtonText;
    [SerializeField] private Button _additionalButton;
    [SerializeField] private Text _additionalButtonText;
    [Space(10)] [SerializeField] private float _showTime = 0.35f;
    [SerializeField] private float _hideTime = 0.2f;

    /// <summary>
    /// True from the first Show until the last queued box has finished hiding.
    /// </summary>
    public static bool IsShowing
    {
        get { return _instance != null && _instance.gameObject.activeSelf; }
    }

    public static void Show(string text, MessageBoxConfig config = null)
    {
        if (_instance == null)
        {
            // Created lazily from Resources/MessageBox and kept across scene loads, like Loading.
            _instance = Instantiate(Resources.Load<MessageBox>("MessageBox"));
            DontDestroyOnLoad(_instance.gameObject);
            _instance.Init();
        }

        // Without a config the box is a plain notice with OK only.
        _instance._queue.Enqueue(new KeyValuePair<string, MessageBoxConfig>(text, config ?? new MessageBoxConfig()));

        if (_instance._config == null)
        {
            _instance.ShowNext();
        }
    }

    private void Init()
    {
        _backColor = _back.color;

        _okButton.onClick.AddListener(() =>
        {
            if (CanClick())
            {
                Hide(true, _config.OkAction);
            }
        });
        _cancelButton.onClick.AddListener(() =>
        {
            if (CanClick())
            {
                Hide(false, _config.CancelAction);
            }
        });
        _additionalButton.onClick.AddListener(() =>
        {
            if (CanClick())
            {
                Hide(false, _config.AdditionalAction);
            }
        });

        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        _okButton.onClick.RemoveAllListeners();
        _cancelButton.onClick.RemoveAllListeners();
        _additionalButton.onClick.RemoveAllListeners();
    }

    private bool CanClick()
    {
        return _config != null && !_isHiding;
    }

    private void ShowNext()
    {
        var next = _queue.Dequeue();
        _config = next.Value;

        _text.text = next.Key;

        _inputField.text = string.Empty;
        _inputField.gameObject.SetActive(_config.IsInputField);

        _okButtonText.text = _config.OkButtonText ?? Sl.GetValue("OK");

        _cancelButton.gameObject.SetActive(_config.IsCancelButton);
        _cancelButtonText.text = _config.CancelButtonText ?? Sl.GetValue("Cancel");

        _additionalButton.gameObject.SetActive(_config.IsAdditionalButton);
        _additionalButtonText.text = _config.AdditionalButtonText ?? string.Empty;

        gameObject.SetActive(true);

        Go.killAllTweensWithTarget(_content);
        Go.killAllTweensWithTarget(_back);

        // Time-scale independent, so the box also opens while the game is paused.
        _content.localScale = Vector3.one * 0.25f;
        Go.to(_content, _showTime, new GoTweenConfig()
            .scale(1f)
            .setEaseType(GoEaseType.BackOut)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

        _back.color = new Color(_backColor.r, _backColor.g, _backColor.b, 0f);
        Go.to(_back, _showTime, new GoTweenConfig()
            .colorProp("color", _backColor)
            .setEaseType(GoEaseType.Linear)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
    }

    /// <summary>
    /// The button's action gets the typed text at once; the OnHideEnd action runs when the hide
    /// animation completes.
    /// </summary>
    private void Hide(bool ok, System.Action<string> action)
    {
        _isHiding = true;
        _okPressed = ok;
        _typedText = _inputField.text;

        Go.killAllTweensWithTarget(_content);
        Go.killAllTweensWithTarget(_back);

        Go.to(_content, _hideTime, new GoTweenConfig()
            .scale(0.25f)
            .setEaseType(GoEaseType.CubicIn)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
            .onComplete(tween => OnHideEnd()));

        Go.to(_back, _hideTime, new GoTweenConfig()
            .colorProp("color", new Color(_backColor.r, _backColor.g, _backColor.b, 0f))
            .setEaseType(GoEaseType.Linear)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

        if (action != null)
        {
            action(_typedText);
        }
    }

    private void OnHideEnd()
    {
        MessageBoxConfig config = _config;
        _config = null;
        _isHiding = false;

        // A box shown from this action opens at once (or after the ones already queued).
        if (config.OnHideEndAction != null)
        {
            config.OnHideEndAction(_okPressed, _typedText);
        }

        if (_config != null)
        {
            return;
        }

        if (_queue.Count > 0)
        {
            ShowNext();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
