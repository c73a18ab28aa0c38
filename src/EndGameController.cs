/*
 * Fades the end screen in, shows a win or lose title and the final score from ScoreManager, and on
 * a key press while no fade is running stops all sounds and fades out before loading the intro
 * menu.
 */
using UnityEngine;
using TMPro;
public class EndGameController : MonoBehaviour
{
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Score;

    public Color WinColor;
    public Color LoseColor;

    void Start()
    {
        Fader.Instance.FadeIn();

        AkSoundEngine.PostEvent("End", gameObject);

        if (Title != null)
        {
            switch (ScoreManager.Instance.CurrentEndState)
            {
                case EndState.Win:
                    Title.color = WinColor;
                    Title.text = "You Win!";
                    break;
                case EndState.Lose:
                    Title.color = LoseColor;
                    Title.text = "Such a loser";
                    break;
                default:
                    break;
            }
        }

        Score.text = ScoreManager.Instance.TotalScore.ToString();
    }

    private void Update()
    {
        if (!Fader.Instance.IsFading && Input.anyKeyDown)
        {
            AkSoundEngine.PostEvent("Stop_All", gameObject);
            // The handler is subscribed before FadeOut is called, so it is in place before that
            // fade can complete.
            Fader.Instance.OnComplete += () => UnityEngine.SceneManagement.SceneManager.LoadScene("IntroMenu");
            Fader.Instance.FadeOut(3f);
        }
    }
}
