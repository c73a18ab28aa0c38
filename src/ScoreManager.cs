using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps the scores across scenes and records the combo of each dash: its hits, bounces and slides
/// add their points, and each hit raises the multiplier.
/// </summary>
public class ScoreManager : MonoBehaviour
{
    public static ScoreManager Instance { get; private set; } = null;

    public int HitPoints = 100;
    public int BouncePoints = 50;
    public int SlidePoints = 25;

    public int LevelScore;
    public int TotalScore;
    public EndState CurrentEndState;

    public bool IsRecordingCombo;
    public int ComboMultiplier = 1;
    public int HitScore;
    public int BounceScore;
    public int SlideScore;

    public int ComboScore => (BounceScore + HitScore + SlideScore) * ComboMultiplier;

    public event Action OnHitComboStep;
    public event Action OnBounceComboStep;
    public event Action OnSlideComboStep;

    private void Awake()
    {
        // The menu scene brings a new manager each time it loads; the first one stays.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Clear()
    {
        StartCombo();
        IsRecordingCombo = false;
        LevelScore = 0;
        TotalScore = 0;
        CurrentEndState = EndState.None;
    }

    /// <summary>
    /// A won level banks its score into the total; a restarted one drops it.
    /// </summary>
    public void ClearLevelScore(bool AddToTotal)
    {
        if (AddToTotal)
        {
            TotalScore += LevelScore;
        }

        LevelScore = 0;
    }

    public void EndGame(EndState State)
    {
        CurrentEndState = State;
        SceneManager.LoadScene("EndGame");
    }

    public void StartCombo()
    {
        HitScore = 0;
        BounceScore = 0;
        SlideScore = 0;
        ComboMultiplier = 1;
        IsRecordingCombo = true;
    }

    public void EndCombo()
    {
        LevelScore += ComboScore;
        IsRecordingCombo = false;
    }

    public void HitComboStep()
    {
        if (IsRecordingCombo)
        {
            HitScore += HitPoints;
            ComboMultiplier++;
            OnHitComboStep?.Invoke();
        }
    }

    public void BounceComboStep()
    {
        if (IsRecordingCombo)
        {
            BounceScore += BouncePoints;
            OnBounceComboStep?.Invoke();
        }
    }

    public void SlideComboStep()
    {
        if (IsRecordingCombo)
        {
            SlideScore += SlidePoints;
            OnSlideComboStep?.Invoke();
        }
    }
}
