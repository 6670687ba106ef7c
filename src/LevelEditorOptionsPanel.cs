/*
 * Editor options dialog showing the level name with play, rename and exit buttons. Play raises the
 * save event and loads the "Game" scene; exit asks first, then saves and loads "Menu". Show and
 * Hide scale the content between 0.25 and 1 and fade the backdrop, ignoring calls while the scale
 * tween runs.
 */
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

public class LevelEditorOptionsPanel : MonoBehaviour
{
    [SerializeField] private Transform _content;
    [SerializeField] private Image _back;
    [SerializeField] private Text _levelName;
    [SerializeField] private Button _playButton;
    [SerializeField] private Button _renameButton;
    [SerializeField] private Button _exitButton;

    private Color _backColor;
    private GoTween _tween;

    public event System.Action OnSaveLevelClicked;

    private void Awake()
    {
        _playButton.onClick.AddListener(() =>
        {
            if (OnSaveLevelClicked != null)
                OnSaveLevelClicked();

            // The save event is raised before the scene load starts.
            Loading.Load("Game");
        });

        _renameButton.onClick.AddListener(RenameDialog);

        _exitButton.onClick.AddListener(() =>
        {
            MessageBox.Show(Sl.GetValue("ExitLevelEditorDialog"),
                new MessageBoxConfig()
                    .SetCancelButton(true)
                    .SetOkButtonText(Sl.GetValue("Exit"))
                    .SetOkAction(s =>
                    {
                        if (OnSaveLevelClicked != null)
                            OnSaveLevelClicked();

                        Loading.Load("Menu");
                    })
            );
        });

        // Starts in the hidden pose so the first Show animates from it; the backdrop's full colour
        // is kept for fading back in.
        _content.localScale = Vector3.one * 0.25f;
        _backColor = _back.color;
        _back.color = new Color(_back.color.r, _back.color.g, _back.color.b, 0f);
    }

    public string LevelName { get { return _levelName.text; } }

    public void Show(string levelName, bool canPlay)
    {
        // Ignored if the panel is already open or still animating.
        if (gameObject.activeSelf || (_tween != null && _tween.state == GoTweenState.Running))
            return;

        _levelName.text = levelName;

        gameObject.SetActive(true);
        _playButton.interactable = canPlay;

        _tween = Go.to(_content, 0.35f, new GoTweenConfig()
            .scale(1f)
            .setEaseType(GoEaseType.BackOut));

        Go.to(_back, 0.25f, new GoTweenConfig()
            .colorProp("color", _backColor)
            .setEaseType(GoEaseType.Linear));
    }

    public void Hide()
    {
        if (!gameObject.activeSelf || (_tween != null && _tween.state == GoTweenState.Running))
            return;

        _tween = Go.to(_content, 0.2f, new GoTweenConfig()
            .scale(0.25f)
            .setEaseType(GoEaseType.CubicIn));
        // The object stays active until the shrink ends, so Show stays blocked until then.
        _tween.setOnCompleteHandler(tween => gameObject.SetActive(false));

        // Fades to the backdrop's current colour with zero alpha.
        Go.to(_back, 0.2f, new GoTweenConfig()
            .colorProp("color", new Color(_back.color.r, _back.color.g, _back.color.b, 0f))
            .setEaseType(GoEaseType.Linear));
    }

    private void RenameDialog()
    {
        // Opens an input box; a cancelled box changes nothing.
        MessageBox.Show(string.Format(Sl.GetValue("RenameLevelDialog")),
            new MessageBoxConfig()
                .SetCancelButton(true)
                .SetInputField(true)
                .SetOnHideEndAction((ok, text) =>
                {
                    if (!ok)
                        return;

                    // A name that corrects to empty shows a message and then reopens this dialog.
                    if (string.IsNullOrEmpty(CustomLevelsManager.CorrectName(text)))
                    {
                        MessageBox.Show(Sl.GetValue("LevelEmptyDialog"), new MessageBoxConfig()
                            .SetOnHideEndAction((b, s) => RenameDialog()));

                        return;
                    }

                    // The typed text, not its corrected form, is checked against existing levels;
                    // a clash shows a message and then reopens the dialog.
                    if (CustomLevelsManager.CheckLevelExist(text))
                    {
                        MessageBox.Show(string.Format(Sl.GetValue("LevelExistsDialog"), text),
                            new MessageBoxConfig()
                                .SetOnHideEndAction((b, s) => RenameDialog())
                        );

                        return;
                    }

                    // Only the corrected name is stored, and LevelName reads it back from this
                    // text.
                    _levelName.text = CustomLevelsManager.CorrectName(text);
                })
        );
    }
}
