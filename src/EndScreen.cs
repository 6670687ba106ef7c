using System.Collections.Generic;
using System.Text;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result of a run: score by kind and total, and for built-in levels the goal's progress. A
/// completed goal pays its reward into the coins and the next goal is shown.
/// </summary>
public class EndScreen : MonoBehaviour
{
    [SerializeField] private Text _scoresText;
    [SerializeField] private Text _totalText;
    [SerializeField] private GameObject _goal;
    [SerializeField] private Text _goalText;
    [SerializeField] private GameObject _goalCompleted;
    [SerializeField] private Text _rewardText;
    [SerializeField] private Text _newGoalText;
    [SerializeField] private Button _restartButton;
    [SerializeField] private Button _menuButton;
    [Space(10)] [SerializeField] private float _showTime = 0.5f;

    private void Awake()
    {
        // After the run the play and pause buttons have left the screen, so these lead on.
        _restartButton.onClick.AddListener(() =>
        {
            Time.timeScale = 1;
            Loading.Load("Game");
        });
        _menuButton.onClick.AddListener(() =>
        {
            Time.timeScale = 1;
            Game.Instanse.Clear();
            Loading.Load("Menu");
        });
    }

    private void OnDestroy()
    {
        _restartButton.onClick.RemoveAllListeners();
        _menuButton.onClick.RemoveAllListeners();
        Go.killAllTweensWithTarget(transform);
    }

    public void Show(Doll doll, Vehicle vehicle, Dictionary<ScoreType, int> scores, Goal goal, bool goalCompleted,
        Goal newGoal, bool isCustom = false)
    {
        var builder = new StringBuilder();
        int total = 0;
        foreach (var score in scores)
        {
            // The score kind's name is its localization key.
            builder.AppendLine(Sl.GetValue(score.Key.ToString()) + ": " + score.Value);
            total += score.Value;
        }
        _scoresText.text = builder.ToString();
        _totalText.text = Sl.GetValue("SCORE") + ": " + total;

        // Custom levels have no goal and get the plain result only.
        bool withGoal = !isCustom && goal != null;
        _goal.SetActive(withGoal);
        _goalCompleted.SetActive(withGoal && goalCompleted);
        if (withGoal)
        {
            _goalText.text = Sl.GetValue("GOAL") + ": " + goal.Description + '\n' + goal.GetAmountDescription();

            if (goalCompleted)
            {
                _rewardText.text = Sl.GetValue("GOAL COMPLETED") + " +" + goal.Reward;
                Game.Instanse.Coins += goal.Reward;

                // Null once the last goal has been completed.
                _newGoalText.text = newGoal != null ? Sl.GetValue("NEW GOAL") + ": " + newGoal.Description : string.Empty;
            }
        }

        gameObject.SetActive(true);
        Go.killAllTweensWithTarget(transform);
        transform.localScale = Vector3.one;
        Go.from(transform, _showTime, new GoTweenConfig()
            .scale(0f)
            .setEaseType(GoEaseType.BackOut)
            .setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
    }
}
