/*
 * Mirrors ScoreManager and LevelController state onto the in-game HUD: the running score, a combo
 * panel, a row of health icons, and the win or lose panel shown when a level ends. Update polls
 * ScoreManager every frame to show, refresh or hide the combo panel and the score. The three
 * combo-step handlers rewrite the combo texts as soon as ScoreManager raises its events.
 * OnLevelComplete restores every health icon and then either shows a random lose message or fills
 * in the score goals and a rank letter. OnPlayerTakeDamage hides the health icons one by one.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDController : MonoBehaviour
{
    public string[] LoseMessages = new string[]
    {
        "Such a loser",
        "Git Gud"
    };
    public RectTransform ComboPanel = null;
    public TextMeshProUGUI PotentialScoreText = null;
    public TextMeshProUGUI MultiplierText = null;
    public TextMeshProUGUI ComboText = null;
    public TextMeshProUGUI ScoreText = null;
    
    public RectTransform PostStagePanel = null;
    public RectTransform PostStagePanelLose = null;
    public TextMeshProUGUI[] Goals = null;
    public TextMeshProUGUI RankLetter = null;
    public TextMeshProUGUI ScoreNumber = null;
    public Image[] health;
    [Space]
    public TextMeshProUGUI LoseLabel = null;

    /// <summary>
    /// Set at the end of Start and cleared in OnDestroy, so it stays null until this HUD's Start
    /// has run.
    /// </summary>
    public static HUDController Instance = null;

    /// <summary>
    /// Seconds the combo panel stays visible after a combo stops recording; it is reset to 1
    /// whenever the panel is filled.
    /// </summary>
    private float comboTimer = 1.0f;
    /// <summary>
    /// Number of health icons hidden so far, which is also the index of the next icon to hide.
    /// </summary>
    private int playerHit;

    private void Start()
    {
        // ScoreManager.Instance and LevelController.Instance must already exist when Start runs,
        // because both are used here without a null check.
        ScoreManager.Instance.OnHitComboStep += OnHitComboStep;
        ScoreManager.Instance.OnBounceComboStep += OnBounceComboStep;
        ScoreManager.Instance.OnSlideComboStep += OnSlideComboStep;

        ScoreText.text = ScoreManager.Instance.LevelScore.ToString();

        LevelController.Instance.OnLevelComplete += OnLevelComplete;

        Instance = this;
    }

    private void OnDestroy()
    {
        ScoreManager.Instance.OnHitComboStep -= OnHitComboStep;
        ScoreManager.Instance.OnBounceComboStep -= OnBounceComboStep;
        ScoreManager.Instance.OnSlideComboStep -= OnSlideComboStep;
        if (LevelController.Instance != null)
        {
            LevelController.Instance.OnLevelComplete -= OnLevelComplete;
        }

        Instance = null;
    }

    private void Update()
    {
        if (ScoreManager.Instance.IsRecordingCombo)
        {
            // Text is filled before the panel is shown so it never appears with stale values for a
            // frame, and again when a combo starts while the last one's panel is counting down.
            if (!ComboPanel.gameObject.activeSelf || comboTimer < 1.0f)
            {
                MultiplierText.text = "x" + ScoreManager.Instance.ComboMultiplier.ToString();
                PotentialScoreText.text = ScoreManager.Instance.ComboScore.ToString();
                ComboText.text = string.Format("{0} Bounce + {1} Hit + {2} Slide", ScoreManager.Instance.BounceScore, ScoreManager.Instance.HitScore, ScoreManager.Instance.SlideScore);

                ComboPanel.gameObject.SetActive(true);

                comboTimer = 1.0f;
            }
        }
        else
        {
            // After the combo ends, the panel lingers for the time left in comboTimer (one second
            // from a reset) and is then hidden.
            if (ComboPanel.gameObject.activeSelf)
            {
                comboTimer -= Time.deltaTime;

                if (comboTimer <= 0.0f)
                    ComboPanel.gameObject.SetActive(false);
            }
        }

        // The score is rewritten every frame, so it also catches changes that raise no combo
        // event.
        ScoreText.text = ScoreManager.Instance.LevelScore.ToString();
    }

    private void OnHitComboStep()
    {
        // A hit step is the only one of the three that also refreshes the multiplier text.
        MultiplierText.text = "x" + ScoreManager.Instance.ComboMultiplier.ToString();
        PotentialScoreText.text = ScoreManager.Instance.ComboScore.ToString();
        ComboText.text = string.Format("{0} Bounce + {1} Hit + {2} Slide", ScoreManager.Instance.BounceScore, ScoreManager.Instance.HitScore, ScoreManager.Instance.SlideScore);
    }

    private void OnBounceComboStep()
    {
        PotentialScoreText.text = ScoreManager.Instance.ComboScore.ToString();
        ComboText.text = string.Format("{0} Bounce + {1} Hit + {2} Slide", ScoreManager.Instance.BounceScore, ScoreManager.Instance.HitScore, ScoreManager.Instance.SlideScore);
    }

    private void OnSlideComboStep()
    {
        PotentialScoreText.text = ScoreManager.Instance.ComboScore.ToString();
        ComboText.text = string.Format("{0} Bounce + {1} Hit + {2} Slide", ScoreManager.Instance.BounceScore, ScoreManager.Instance.HitScore, ScoreManager.Instance.SlideScore);
    }

    private void OnLevelComplete(bool IsSuccess)
    {
        // Restoring the health icons on both outcomes leaves the row full for the next attempt or
        // the next level.
        playerHit = 0;
        for (int i = 0; i < health.Length; i++)
        {
            health[i].enabled = true;
        }

        if (!IsSuccess)
        {
            PostStagePanelLose.gameObject.SetActive(true);

            // Random.Range with int arguments excludes the upper bound, so any entry of
            // LoseMessages can be chosen; an empty array has no valid entry.
            LoseLabel.text = LoseMessages[UnityEngine.Random.Range(0, LoseMessages.Length)];
            return;
        }

        ScoreNumber.text = ScoreManager.Instance.LevelScore.ToString();
        int rankIndex = 0;
        // CurrentLevel counts from 1, so the matching LevelDesc is at CurrentLevel - 1.
        LevelController.LevelDesc curLevel = LevelController.Instance.LevelList[LevelController.Instance.CurrentLevel - 1];
        // Goals must have at least as many labels as the level has score goals. rankIndex ends as
        // the highest goal that the score reaches. With goals 100, 200, 300, 400 and a score of
        // 250 it is 1, which gives "B". A score below every goal leaves it at 0, so that also
        // shows "C".
        for (int i = 0; i < curLevel.ScoreGoals.Length; i++)
        {
            Goals[i].text = curLevel.ScoreGoals[i].ToString();
            if (ScoreManager.Instance.LevelScore >= curLevel.ScoreGoals[i])
            {
                rankIndex = i;
            }
        }

        string rankText = "";
        // Only indices 0 to 3 map to a letter, which matches the four goals a LevelDesc starts
        // with; a larger index leaves the rank blank.
        switch (rankIndex)
        {
            case 0:
                rankText = "C";
                break;
            case 1:
                rankText = "B";
                break;
            case 2:
                rankText = "A";
                break;
            case 3:
                rankText = "S";
                break;
        }

        RankLetter.text = rankText;
        PostStagePanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// Each call hides the next icon from index 0 upward. Calls made after every icon is hidden
    /// change nothing.
    /// </summary>
    public void OnPlayerTakeDamage()
    {
        if (playerHit > -1 && playerHit < health.Length)
        {
            health[playerHit].enabled = false;
            playerHit++;
        }
    }

}
