/*
 * Popup that offers coins for watching a rewarded ad. Show scales it in over a fading backdrop and
 * sets the coin amount. A finished ad runs GenerateCoins, which pays that amount into the game's
 * coins, hides the window and then calls the callback passed to Show. Hide scales the window out
 * and switches both objects off once the tween ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class FreeCoinsWindow : MonoBehaviour
{
    private Color _blackColor;
    private System.Action _onSuccesAction;

    [SerializeField] private Button _watchButton;
    [SerializeField] private Button _cancelButton;
    [SerializeField] private DynamicText _coinsText;
    [SerializeField] private Image _black;
    [Space(10)] [SerializeField] private float _showTime = 0.25f;
    [SerializeField] private GoEaseType _showType = GoEaseType.BackOut;
    [SerializeField] private float _hideTime = 0.25f;
    [SerializeField] private GoEaseType _hideType = GoEaseType.ExpoOut;

    private void Awake()
    {
        // Captured before any fade, so both tweens can bring the backdrop back to its full colour
        // and alpha.
        _blackColor = _black.color;

        _watchButton.onClick.AddListener(() =>
        {
            Advertisement.Show("rewardedVideo", new ShowOptions
            {
                resultCallback = result =>
                {
                    // Skipped or failed views give nothing; only a completed view pays out.
                    if (result == ShowResult.Finished)
                    {
                        StartCoroutine(GenerateCoins());
                    }
                }
            });
        });
        _cancelButton.onClick.AddListener(Hide);
    }

    private void OnDestroy()
    {
        _watchButton.onClick.RemoveAllListeners();
        _cancelButton.onClick.RemoveAllListeners();
    }

    public bool IsVisible { get; private set; }

    public void Show(System.Action onSuccesAction)
    {
        if (IsVisible)
            return;

        // Kept until the reward is paid; a later Show replaces it.
        _onSuccesAction = onSuccesAction;

        IsVisible = true;
        gameObject.SetActive(true);
        _watchButton.interactable = _cancelButton.interactable = true;

        transform.localScale = Vector3.zero;
        Go.to(transform, _showTime, new GoTweenConfig()
            .scale(1f)
            .setEaseType(_showType)
        );

        _black.gameObject.SetActive(true);
        _black.color = new Color(_blackColor.r, _blackColor.g, _blackColor.b, 0f);
        Go.to(_black, _showTime, new GoTweenConfig()
            .colorProp("color", _blackColor)
            .setEaseType(GoEaseType.Linear)
        );

        // The offer grows with the goal index: index 3 gives 250 + 3*10 = 280 coins.
        _coinsText.Clear(250 + App.UserData.GoalIndex.Value*10);
    }

    public void Hide()
    {
        // Hide is ignored while any tween still runs on the window, including the show scale, so
        // pressing cancel mid-animation does nothing.
        if (!IsVisible || Go.tweensWithTarget(transform).Count > 0)
            return;

        IsVisible = false;
        Go.to(transform, _hideTime, new GoTweenConfig()
            .scale(0f)
            .setEaseType(_hideType)
            .onComplete(tween =>
            {
                gameObject.SetActive(false);
                _black.gameObject.SetActive(false);
            })
        );

        Go.to(_black, _hideTime, new GoTweenConfig()
            .colorProp("color", new Color(_blackColor.r, _blackColor.g, _blackColor.b, 0f))
            .setEaseType(GoEaseType.Linear)
        );
    }

    private IEnumerator GenerateCoins()
    {
        // Both buttons stay disabled while the reward is paid; the next Show turns them back on.
        _watchButton.interactable = _cancelButton.interactable = false;

        yield return new WaitForSeconds(0.5f);

        // The amount shown in the text is what gets added, and the text is then zeroed.
        Game.Instanse.Coins += _coinsText.Value;
        _coinsText.Value = 0;

        yield return new WaitForSeconds(2f);

        // The callback runs even if Hide returned early.
        Hide();
        if (_onSuccesAction != null)
            _onSuccesAction();
    }
}
