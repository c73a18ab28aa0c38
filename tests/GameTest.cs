using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine with the example's scenes registered, and reads what the
/// game prints (log lines and sound events).
/// </summary>
public abstract class GameTest
{
    protected readonly StringWriter Output = new StringWriter();

    protected GameTest()
    {
        Engine.Reset();
        UnityEngine.Random.InitState(1);
        Scenes.Register();
        Console.SetOut(Output);
    }

    /// <summary>
    /// The score manager that the intro menu would have left, then the Game scene with Level1 in
    /// progress.
    /// </summary>
    protected void StartLevel()
    {
        Scenes.Managers();
        Engine.Frame();
        SceneManager.LoadScene("Game");
        Engine.Run(1.2f);
    }

    /// <summary>
    /// Stops the level's own enemies from moving or striking.
    /// </summary>
    protected static void FreezeEnemies()
    {
        foreach (Enemy enemy in Find<Enemy>())
        {
            enemy.DebugNoMove = true;
        }
    }

    protected static T[] Find<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>();
    }

    protected static T Find<T>(string name) where T : Component
    {
        return Find<T>().Single(c => c.name == name);
    }

    protected static string Text(string name)
    {
        return Find<TextMeshProUGUI>(name).text;
    }

    protected static string LoadedScenes()
    {
        return string.Join(",", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
    }

    protected static void Hold(string button, float seconds)
    {
        Input.Buttons.Add(button);
        Engine.Run(seconds);
        Input.Buttons.Remove(button);
    }
}
