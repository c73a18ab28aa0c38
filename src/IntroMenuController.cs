/*
 * Runs the title-screen and intro-cutscene flow as a small state machine driven by Fader
 * completion callbacks. Start calls OnCutsceneFadeOut directly, so the title screen fades in and
 * the state becomes Menu. Any key then fades out, rewinds the cutscene and fades back in to play
 * it. When the cutscene completes, a final fade-out loads the "Game" scene. Each fade handler
 * removes itself from Fader.OnComplete, so it runs once per fade.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IntroMenuController : MonoBehaviour
{
    /// <summary>
    /// Update reacts only in Cutscene and Menu, so key presses during the transition states are
    /// ignored.
    /// </summary>
    private enum State
    {
        TransitionToCutscene,
        Cutscene,
        TransitionToMenu,
        Menu,
        TransitionToGame,
    }

    public Cutscene Cutscene = null;
    public GameObject TitleScreen = null;

    public CinemachineDollyCart DollyCart = null;

    private State CurrentState;

    private void Start()
    {

        AkSoundEngine.PostEvent("MainTitles", this.gameObject);

        DollyCart.enabled = false;
        TitleScreen.SetActive(false);

        OnCutsceneFadeOut();
        // Clears ScoreManager so a run that starts from this menu begins with no carried-over
        // score.
        ScoreManager.Instance.Clear();
    }

    private void Update()
    {
        switch (CurrentState)
        {
            case State.Cutscene:
                {
                    // A key press counts as a skip only while the cutscene reports that it is
                    // playing.
                    bool IsSkipRequest = Cutscene.IsPlaying && Input.anyKeyDown;
                    if (IsSkipRequest)
                    {
                        Cutscene.Skip();
                        CurrentState = State.TransitionToGame;
                    }
                    break;
                }

            case State.Menu:
                {
                    bool IsPlayRequest = Input.anyKeyDown;
                    if (IsPlayRequest)
                    {
                        AkSoundEngine.PostEvent("Intro", this.gameObject);


                        CurrentState = State.TransitionToCutscene;
                        
                        Fader.Instance.OnComplete += OnMenuFadeOut;
                        Fader.Instance.FadeOut();
                    }

                    break;
                }
        }
    }

    private void OnInitialFadeIn()
    {
        Fader.Instance.OnComplete -= OnInitialFadeIn;
        CurrentState = State.Cutscene;

        // This handler is an anonymous lambda, so it cannot be unsubscribed later. Reaching
        // OnInitialFadeIn again would add a second one.
        Cutscene.OnComplete += (b) =>
        {
            Fader.Instance.OnComplete += () => { SceneManager.LoadScene("Game"); };
            Fader.Instance.FadeOut();
        };

        Cutscene.Play();
    }

    private void ShowTitleScreen(bool IsSkipped)
    {
        Cutscene.OnComplete -= ShowTitleScreen;

        Fader.Instance.FadeOut();
        Fader.Instance.OnComplete += OnCutsceneFadeOut;
    }

    private void OnCutsceneFadeOut()
    {
        Cutscene.SetToLastFrame();
        CurrentState = State.TransitionToMenu;
        TitleScreen.SetActive(true);
        DollyCart.enabled = true;

        // This handler removes itself before FadeIn and subscribes OnMenuFadeIn after it, so the
        // fade-in that it starts triggers only OnMenuFadeIn.
        Fader.Instance.OnComplete -= OnCutsceneFadeOut;
        Fader.Instance.FadeIn();
        Fader.Instance.OnComplete += OnMenuFadeIn;
    }

    private void OnMenuFadeIn()
    {
        Fader.Instance.OnComplete -= OnMenuFadeIn;
        CurrentState = State.Menu;
    }

    private void OnMenuFadeOut()
    {
        Fader.Instance.OnComplete -= OnMenuFadeOut;
        TitleScreen.SetActive(false);
        // The cutscene is rewound to its first frame while the screen is faded out, so the start
        // of playback is not seen jumping from the last frame.
        Cutscene.SetToFirstFrame();

        Fader.Instance.FadeIn();
        Fader.Instance.OnComplete += OnInitialFadeIn;
    }
}
