/*
 * Keeps the running score, a total for each ScoreType and the best score, and shows them in the
 * panel's texts. AddScore updates all three and also adds the raw amount to the user's goal
 * progress when the current game goal counts score.
 */
using System;
using System.Collections.Generic;
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

public class ScorePanel : MonoBehaviour
{
    private ScoreElement _last;

    [SerializeField] private ScoreElement _scoreElementPrefab;
    
    [SerializeField] private Text _mainScore;
    [SerializeField] private Text _bestScore;
    
    [SerializeField] private RectTransform _scoreElementsTransform;

    private string _scoreText = Sl.GetValue("SCORE");

    [SerializeField] private float _elementFadeInTime = 0.25f;
    [SerializeField] private float _elementDuration = 0.5f;
    [SerializeField] private float _elementFadeOutTime = 0.5f;

    public int Score { get; private set; }

    public int BestScore { get; private set; }

    public Dictionary<ScoreType, int> Scores { get; private set; }

    private void Awake()
    {
        // Every ScoreType value is added with 0, so the Scores[type] indexer in AddScore always
        // finds its key.
        Scores = new Dictionary<ScoreType, int>();

        foreach (string e in Enum.GetNames(typeof(ScoreType)))
        {
            Scores.Add((ScoreType) Enum.Parse(typeof(ScoreType), e), 0);
        }
    }

    public bool IsDisabled { get; set; }

    public void AddScore(int amount, ScoreType type, string desc = null, bool withElement = true)
    {
        if (IsDisabled)
        {
            return;
        }
        
        // The totals never go below zero: with Score 10 and amount -30, Score becomes 0.
        Scores[type] = Mathf.Clamp(Scores[type] + amount, 0, int.MaxValue);
        
        Score = Mathf.Clamp(Score + amount, 0, int.MaxValue);
        _mainScore.text = _scoreText + ": " + Score;
        
        if (Score > BestScore)
        {
            SetBestScore(Score);
        }

        // Goal progress gets the unclamped amount, negative amounts included. The second goal type
        // counts only while the game has no vehicle.
        if (Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.Score)
        {
            App.UserData.GoalValue.Add(amount);
        }
        
        if (Game.Instanse.Goal != null && 
            Game.Instanse.Goal.Type == GoalType.ScoreWithoutVehicle && Game.Instanse.Vehicle == null)
        {
            App.UserData.GoalValue.Add(amount);
        }
    }

    public void SetBestScore(int bestScore)
    {
        BestScore = bestScore;
        _bestScore.text = Sl.GetValue("BEST") + ": " + BestScore;
    }
    
    /// <summary>
    /// Resets only the running score; the per-type totals and the best score are kept.
    /// </summary>
    public void ClearScore()
    {
        Score = 0;
        _mainScore.text = Sl.GetValue("SCORE") + ": " + Score;
    }
}
