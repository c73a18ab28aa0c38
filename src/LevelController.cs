/*
 * Manages the sequence of gameplay levels, each loaded as an additive scene by build index. When a
 * scene whose name matches the current LevelDesc finishes loading, the level fades in and becomes
 * InProgress. Enemies register and unregister themselves here. Removing the last one completes the
 * level as a success, while InterruptLevel completes it as a restart. ChangeLevel fades out,
 * unloads the scene, and either loads NextLevel or ends the game with a win once no levels remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelController : MonoBehaviour
{
    [Serializable]
    public class LevelDesc
    {
        public string Name;
        public int BuildIndex;
        /// <summary>
        /// Four ascending score thresholds, which HUDController maps to ranks C, B, A and S.
        /// </summary>
        public int[] ScoreGoals = new int[4];
    }

    public static LevelController Instance { get; private set; } = null;

    [SerializeField]
    private List<LevelDesc> Levels = new List<LevelDesc>();

    [Space]
    public Animation LosePanelAnim;
    public Animation ScorePanelAnim;


    [Space]
    public float LevelCompleteDelay = 3.0f;

    [Space]
    public int CurrentLevel = 1;

    public List<LevelDesc> LevelList => Levels;

    public readonly HashSet<Enemy> Enemies = new HashSet<Enemy>();

    public event Action<bool> OnLevelComplete = null;

    private Scene CurrentLevelScene;

    public int NextLevel;

    private LevelState CurrentLevelState;

    public static bool InProgress
    {
        get
        {
            // Also true when no controller exists, and during ShowScore.
            return (Instance == null || Instance.CurrentLevelState == LevelState.InProgress || Instance.CurrentLevelState == LevelState.ShowScore);
        }
    }

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.Log("wtf why got more than 1 LevelController", this);
            return;
        }

        Instance = this;
        SceneManager.sceneLoaded += OnSceneLoaded;
        ScorePanelAnim.gameObject.SetActive(false);
        LosePanelAnim.gameObject.SetActive(false);
        LoadLevel();
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;

        Enemies.Clear();
        // A duplicate that returned early in Awake leaves the live controller as Instance.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public static void RegisterEnemy(Enemy Enemy)
    {
        if (Instance == null)
            return;

        Instance.Enemies.Add(Enemy);
    }

    public static void UnregisterEnemy(Enemy Enemy)
    {
        // Once the state is ShowScore or any later LevelState value, removals no longer count
        // toward completion.
        if (Instance == null || Instance.CurrentLevelState >= LevelState.ShowScore)
            return;

        // Remove returns false for an enemy that was never registered or was already removed, so
        // only a real removal can trigger completion.
        if (Instance.Enemies.Remove(Enemy))
        {
            if (Instance.Enemies.Count <= 0)
            {
                Instance.StartCoroutine(Instance.CompleteLevel(false));
            }
        }
    }

    public void ChangeLevel()
    {
        CurrentLevelState = LevelState.Ended;

        Fader.Instance.OnComplete += OnFadeOutLevel;
        Fader.Instance.FadeOut();
    }

    public void InterruptLevel()
    {
        Instance.StartCoroutine(Instance.CompleteLevel(true));
    }

    private void LoadLevel()
    {
        // A level number past the end of the list is ignored and leaves the state unchanged.
        if (CurrentLevel - 1 >= Levels.Count)
            return;

        CurrentLevelState = LevelState.Loading;

        SceneManager.LoadSceneAsync(Levels[CurrentLevel - 1].BuildIndex, LoadSceneMode.Additive);
    }

    private void StartLevel()
    {
        // The level number is clamped to 1 through 5 for the sound event name, so level 7 posts
        // "Scene_05".
        AkSoundEngine.PostEvent("Scene_0" + (Mathf.Clamp(CurrentLevel, 1, 5).ToString()), this.gameObject);

        Fader.Instance.OnComplete += OnFadeInLevel;
        Fader.Instance.FadeIn();
    }

    private IEnumerator CompleteLevel(bool IsRestart)
    {
        CurrentLevelState = LevelState.ShowScore;
        // Enemies is cleared before OnLevelComplete is raised, so enemies destroyed after this
        // point cannot complete the level a second time.
        Enemies.Clear();

        NextLevel = IsRestart ? CurrentLevel : CurrentLevel + 1;

        // Listeners receive true for a win and false for a restart.
        OnLevelComplete?.Invoke(!IsRestart);


        yield return new WaitForSeconds(LevelCompleteDelay);

        ScoreManager.Instance.ClearLevelScore(!IsRestart);

        if (IsRestart)
        {

            yield return new WaitForSeconds(LosePanelAnim.clip.length);
            // After a restart, the controller waits for the lose animation and then for the Attack
            // button to be released before it reloads the same level. After a win, nothing happens
            // here; LevelEndTrigger calls ChangeLevel instead.
            while(Input.GetButtonUp("Attack") == false)
            {
                yield return null;
            }

            ChangeLevel();
        }
    }

    private void OnFadeInLevel()
    {
        Fader.Instance.OnComplete -= OnFadeInLevel;
        CurrentLevelState = LevelState.InProgress;
    }

    private void OnFadeOutLevel()
    {
        Fader.Instance.OnComplete -= OnFadeOutLevel;
        SceneManager.UnloadSceneAsync(CurrentLevelScene);
        ScorePanelAnim.gameObject.SetActive(false);
        LosePanelAnim.gameObject.SetActive(false);

        // With three levels, a NextLevel of 4 fails this test because 3 < 3 is false, so the game
        // ends instead of loading a level.
        if (NextLevel - 1 < Levels.Count)
        {
            CurrentLevel = NextLevel;

            LoadLevel();
        }
        else {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            ScoreManager.Instance.EndGame(EndState.Win);
        }
    }

    private void OnSceneLoaded(Scene LoadedScene, LoadSceneMode LoadedMode)
    {
        // Additive loads of other scenes also raise sceneLoaded, so only a scene named like the
        // current LevelDesc starts the level.
        bool IsLevelScene = LoadedScene.name == Levels[CurrentLevel - 1].Name;
        if (!IsLevelScene)
            return;

        CurrentLevelScene = LoadedScene;

        StartLevel();
    }
}
