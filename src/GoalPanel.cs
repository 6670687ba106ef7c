/*
 * Shows a goal's description and reward in a panel that drops in from 200 units above after a
 * delay. It stays for the given time, then rises back out and switches off, all as one tween chain
 * that each call replaces.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoalPanel : MonoBehaviour
{
    private GoTweenChain _chain;
    private Vector3 _position;
    [SerializeField] private Text _text;
    [SerializeField] private Text _rewardText;

    private void OnDestroy()
    {
        if (_chain != null)
            _chain.destroy();
        // Stops pending tweens so none touch the panel after it is gone.
        Go.killAllTweensWithTarget(transform);
    }

    public void ShowAndHide(float delay, float time, Goal goal)
    {
        if (goal == null)
            return;

        // A previous chain is stopped and the panel put back where that call found it, so each
        // call drops in to the same place.
        if (_chain != null)
        {
            _chain.destroy();
            transform.position = _position;
        }
        _position = transform.position;

        // Hidden during the leading delay; the start of the show tween switches it back on.
        gameObject.SetActive(false);

        _text.text = goal.Description + (!goal.InOneDismount ? '\n' + goal.GetAmountDescription() : string.Empty);
        _rewardText.text = goal.Reward.ToString();

        // setIsFrom makes the tween start 200 units higher and end at the current position.
        var showTween = new GoTween(transform, 0.5f, new GoTweenConfig()
            .setIsFrom()
            .position(transform.position + new Vector3(0, 200))
            .setEaseType(GoEaseType.BackOut)
            .onIterationStart(tween => gameObject.SetActive(true))
        );

        var hideTween = new GoTween(transform, 0.5f, new GoTweenConfig()
            .position(transform.position + new Vector3(0, 200))
            .setEaseType(GoEaseType.BackIn)
        );

        _chain = new GoTweenChain();
        _chain.appendDelay(delay).append(showTween).appendDelay(time).append(hideTween);
        _chain.setOnCompleteHandler(tween => gameObject.SetActive(false));
        _chain.play();
    }
}
