/*
 * Main menu hub. Start waits for the end of the first frame, then wires each button to navigation,
 * purchases, settings toggles, external links or backup dialogs, and slides the title and button
 * group into place. Show refreshes the level counter and the editor lock every time the screen
 * appears, and pulses the lock when the editor can be bought. The sound and slow-motion toggles
 * are saved at once and also feed a bit sequence that grants coins when it matches _cheatValue.
 */
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

public class MainScreen : BaseMenuScreen 
{
    [SerializeField]
    private Text _titleText;

    [SerializeField]
    private Transform _buttons;

    [SerializeField]
    private Button _playButton;
    [SerializeField]
    private Button _editorButton;
    [SerializeField]
    private Button _replaysButton;
    [SerializeField]
    private Button _exitButton;

    [SerializeField]
    private Indicator _levelsIndicator;


    [SerializeField]
    private GameObject _editorLock;

    [SerializeField]
    private Text _editorLockCoinsText;

    [SerializeField]
    private Transform _editorLockImage;

    [SerializeField]
    private Button _optionsButton;

    [SerializeField]
    private Button _customizationButton;

    [SerializeField]
    private RectTransform _optionsButtonsTransform;

    [SerializeField]
    private Button _soundButton;
    [SerializeField]
    private Image _soundOnImage;
    [SerializeField]
    private Image _soundOffImage;

    [SerializeField]
    private Button _slowmoButton;
    [SerializeField]
    private Image _slowmoOnImage;
    [SerializeField]
    private Image _slowmoOffImage;

    [SerializeField]
    private Button _statisticsButton;
    [SerializeField]
    private Button _backupButton;

    [SerializeField]
    private Button _moreGamesButton;

    [SerializeField]
    private Button _FBButton;
    [SerializeField]
    private Button _VKButton;

    /// <summary>
    /// The price text's scene color, captured in Awake so the price can return to it when the
    /// player cannot afford the editor.
    /// </summary>
    private Color _originPriceColor;

    private bool _isEnoughEditorCoins;

    /// <summary>
    /// Mirrors the saved Level Editor buy status; Show reloads it and a confirmed purchase sets it.
    /// </summary>
    private bool _isEditorOpen;

    /// <summary>
    /// Last size tween of the options panel; the options button ignores clicks while it runs so
    /// open and close animations can't overlap.
    /// </summary>
    private GoTween _tween;

    private void Awake()
    {
        _originPriceColor = _editorLockCoinsText.color;
    }

    private string _cheatValue = "0101011001000111";

    private string _cheatBits = string.Empty;

    /// <summary>
    /// Each toggle press appends one bit (sound adds 0, slow motion adds 1), and the whole
    /// accumulated string is compared with _cheatValue; a match sets and saves one million coins.
    /// </summary>
    private void CheckForCheat(bool bit)
    {
        _cheatBits += (bit ? "1" : "0");
        if (_cheatBits.Equals(_cheatValue))
        {
            App.UserData.Coins.SetAndSave(1000000);
            MessageBox.Show("You are smart enough to get\n1 000 000 coins!", null);
        }
    }

    private System.Collections.IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();

        _playButton.onClick.AddListener(() =>
        {
            MenuScreensManager.Instanse.Show<LevelsScreen>();
        });

        _editorButton.onClick.AddListener(() =>
        {
            // Once bought, the button opens the custom levels screen. Otherwise it needs at least
            // EDITOR_PRICE coins and a confirmed purchase, which deducts the price, saves the
            // Level Editor status and hides the lock.
            if (_isEditorOpen)
            {
                MenuScreensManager.Instanse.Show<CustomLevelsScreen>();
                return;
            }

            if (App.UserData.Coins.Value < App.EDITOR_PRICE)
            {
                return;
            }

            MessageBox.Show(string.Format(Sl.GetValue("BuyDialog"), Sl.GetValue("LEVELEDITOR")),
            new MessageBoxConfig().SetOkAction(s =>
            {
                // Coins are read again when OK is pressed, so the deduction uses the balance at
                // confirmation time.
                App.UserData.Coins.SetAndSave(App.UserData.Coins.Value - App.EDITOR_PRICE);
                App.UserData.SetAndSaveItemBuyStatus("Level Editor", true);
                _isEditorOpen = true;
                _editorLock.gameObject.SetActive(false);
            }).SetCancelButton(true));
        });

        _replaysButton.onClick.AddListener(() =>
        {
            MenuScreensManager.Instanse.Show<ReplaysScreen>();
        });

        _exitButton.onClick.AddListener(() =>
        {
            MessageBox.Show(Sl.GetValue("ExitDialog"),
                new MessageBoxConfig().SetOkAction(s =>
                {
                    Application.Quit();
                }).SetCancelButton(true));
        });

        // The title jumps 500 units up and tweens back to its start after 0.6 s, and the button
        // group does the same from 1000 units to the right; BackOut overshoots slightly before
        // settling.
        _titleText.transform.position += new Vector3(0, 500, 0);
        Go.to(_titleText.transform, 0.25f, new GoTweenConfig()
            .position(_titleText.transform.position - new Vector3(0, 500, 0))
            .setDelay(0.6f)
            .setEaseType(GoEaseType.BackOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

        _buttons.position += new Vector3(1000, 0, 0);
        Go.to(_buttons, 0.25f, new GoTweenConfig()
            .position(_buttons.position - new Vector3(1000, 0, 0))
            .setDelay(0.6f)
            .setEaseType(GoEaseType.BackOut)
        .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

        _soundOnImage.gameObject.SetActive(App.UserData.Sound.Value);
        _soundOffImage.gameObject.SetActive(!App.UserData.Sound.Value);

        _slowmoOnImage.gameObject.SetActive(App.UserData.SlowMo.Value);
        _slowmoOffImage.gameObject.SetActive(!App.UserData.SlowMo.Value);

        _optionsButton.onClick.AddListener(() =>
        {
            if (_tween != null && _tween.state == GoTweenState.Running)
            {
                return;
            }

            // Opening rotates the button to -180 degrees and grows the panel from zero height to
            // its current sizeDelta with Go.from. Closing rotates the button back, shrinks the
            // height to zero, then deactivates the panel.
            if (!_optionsButtonsTransform.gameObject.activeSelf)
            {
                Go.to(_optionsButton.transform, 0.35f, new GoTweenConfig()
                    .eulerAngles(Vector3.forward * -180f)
                    .setEaseType(GoEaseType.BackOut)
                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

                _optionsButtonsTransform.gameObject.SetActive(true);
                _tween = Go.from(_optionsButtonsTransform, 0.35f, new GoTweenConfig()
                    .vector2Prop("sizeDelta", new Vector2(_optionsButtonsTransform.sizeDelta.x, 0))
                    .setEaseType(GoEaseType.BackOut)
                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
            }
            else
            {
                Go.to(_optionsButton.transform, 0.35f, new GoTweenConfig()
                    .eulerAngles(Vector3.zero)
                    .setEaseType(GoEaseType.BackOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

                // The full size must be kept before shrinking; restoring it on completion gives
                // the next opening's Go.from a full height to grow to.
                var size = _optionsButtonsTransform.sizeDelta;

                _tween = Go.to(_optionsButtonsTransform, 0.35f, new GoTweenConfig()
                    .vector2Prop("sizeDelta", new Vector2(_optionsButtonsTransform.sizeDelta.x, 0))
                    .setEaseType(GoEaseType.CubicOut)
                    .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
                    .onComplete(tween =>
                    {
                        _optionsButtonsTransform.gameObject.SetActive(false);
                        _optionsButtonsTransform.sizeDelta = size;
                    }));

            }
        });

        _customizationButton.onClick.AddListener(() =>
        {
            MenuScreensManager.Instanse.Show<CustomizationScreen>();
        });

        _soundButton.onClick.AddListener(() =>
        {
            App.UserData.Sound.SetAndSave(!App.UserData.Sound.Value);
            _soundOnImage.gameObject.SetActive(App.UserData.Sound.Value);
            _soundOffImage.gameObject.SetActive(!App.UserData.Sound.Value);
            if (App.UserData.Sound.Value)
            {
                MusicManager.PlayMenuMusic();
            }
            else
            {
                MusicManager.StopMusic(true);
            }

            CheckForCheat(false);
        });

        _slowmoButton.onClick.AddListener(() =>
        {
            App.UserData.SlowMo.SetAndSave(!App.UserData.SlowMo.Value);
            _slowmoOnImage.gameObject.SetActive(App.UserData.SlowMo.Value);
            _slowmoOffImage.gameObject.SetActive(!App.UserData.SlowMo.Value);
            CheckForCheat(true);
        });

        // The three link buttons open external pages through Application.OpenURL.
        _moreGamesButton.onClick.AddListener(() => { Application.OpenURL("https://play.google.com/store/apps/developer?id=RalsaNor"); });

        _FBButton.onClick.AddListener(() => { Application.OpenURL("https://www.facebook.com/RalsaNorDev"); });
        _VKButton.onClick.AddListener(() => { Application.OpenURL("https://vk.com/ralsanordev"); });

        _statisticsButton.onClick.AddListener(() =>
        {
            MenuScreensManager.Instanse.Show<StatisticsScreen>();
        });

        _backupButton.onClick.AddListener(() =>
        {
#pragma warning disable 618
            // Warning 618 is the C# obsolete-member warning, turned off around these message box
            // calls.
            MessageBox.Show(Sl.GetValue("BackupDialog"),
                new MessageBoxConfig().SetOkButtonText(Sl.GetValue("Save")).SetCancelButton(true).SetCancelButtonText(Sl.GetValue("Load")).SetOnHideEndAction((ok, text) =>
                {
                    if (ok)
                    {
                        MessageBox.Show(Sl.GetValue("SaveBackupDialog"),
                                new MessageBoxConfig().SetOkAction(s => { BackupManager.SaveBackup(); }).SetCancelButton(true));
                    }
                    else
                    {
                        MessageBox.Show(Sl.GetValue("LoadBackupDialog"),
                            new MessageBoxConfig().SetCancelButton(true).SetOnHideEndAction((ok1, text1) =>
                            {
                                // Loading runs only on OK, and a false result from LoadBackup
                                // shows the missing-backup message.
                                if (!ok1)
                                {
                                    return;
                                }
                                if (!BackupManager.LoadBackup())
                                {
                                    MessageBox.Show(Sl.GetValue("MissedBackupExistDialog"),
                                        new MessageBoxConfig());
                                }
                            }));
                    }
                }));
#pragma warning restore 618
        });
    }

    public override void Show(float time = 0.5F)
    {
        base.Show(time);
        // Because this runs every time the screen appears, the level count and editor state
        // include purchases made on other screens.
        _levelsIndicator.Value = App.GetAvailableLevelsCount();

        _isEditorOpen = App.UserData.GetItemBuyStatus("Level Editor");
        _editorLock.gameObject.SetActive(!_isEditorOpen);

        // When the editor is already bought the lock is hidden and nothing else needs refreshing.
        if (_isEditorOpen)
        {
            return;
        }

        // The price text turns _canBuyColor and the button stays interactable once coins reach
        // EDITOR_PRICE. With a price of 500, for example, 600 coins gives the buy color while 400
        // gives the original color and a disabled button.
        _editorLockCoinsText.text = App.EDITOR_PRICE.ToString();
        _isEnoughEditorCoins = App.UserData.Coins.Value >= App.EDITOR_PRICE;
        _editorButton.interactable = _isEditorOpen || _isEnoughEditorCoins;
        _editorLockCoinsText.color = _isEnoughEditorCoins ? _canBuyColor : _originPriceColor;
        // Resetting rotation and scale and killing tweens clears any pulse left from an earlier
        // Show, since that loop never ends on its own.
        _editorLockImage.transform.eulerAngles = Vector3.zero;
        _editorLockImage.transform.localScale = Vector3.one;
        Go.killAllTweensWithTarget(_editorLockImage.transform);

        if (_isEditorOpen || !_isEnoughEditorCoins)
        {
            return;
        }
        // For an affordable editor, the lock starts at 1.1 scale and loops forever, ping-ponging a
        // z-rotation shake of 10 and a scale toward 1 every 0.5 s.
        _editorLockImage.transform.localScale = Vector3.one * 1.1f;
        Go.to(_editorLockImage.transform, 0.5f, new GoTweenConfig()
            .shake(Vector3.forward * 10, GoShakeType.Eulers, 5)
            .scale(1f)
            .setEaseType(GoEaseType.CubicOut)
            .setIterations(-1, GoLoopType.PingPong)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
    }

    /// <summary>
    /// Defaults to green unless it is set in the Inspector.
    /// </summary>
    [SerializeField]
    private Color _canBuyColor = Color.green;

    private void OnDestroy()
    {
        // Removes the listeners that Start added to these buttons.
        _playButton.onClick.RemoveAllListeners();
        _replaysButton.onClick.RemoveAllListeners();
        _moreGamesButton.onClick.RemoveAllListeners();
        _exitButton.onClick.RemoveAllListeners();
        _soundButton.onClick.RemoveAllListeners();
        _slowmoButton.onClick.RemoveAllListeners();
        _customizationButton.onClick.RemoveAllListeners();
    }

}
