// The host's part: loads the intro menu, holds the keys that each line of standard input names
// for its seconds, then prints the screen as text.
using System;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("IntroMenu");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }

            foreach (string word in words.Skip(1))
            {
                string[] axis = word.Split('=');
                if (axis.Length == 2)
                {
                    Input.Axes[axis[0]] = float.Parse(axis[1], CultureInfo.InvariantCulture);
                }
                else
                {
                    Input.Buttons.Add(word);
                }
            }
            Engine.Run(float.Parse(words[0], CultureInfo.InvariantCulture));
            Input.Buttons.Clear();
            Input.Axes.Clear();
            PrintScreen();
        }
    }

    private static void PrintScreen()
    {
        Console.WriteLine("=== " + string.Join(", ", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name)));
        foreach (TextMeshProUGUI text in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Where(t => t.enabled))
        {
            Console.WriteLine("  " + text.name + ": " + text.text);
        }
        foreach (Entity entity in UnityEngine.Object.FindObjectsOfType<Entity>())
        {
            Console.WriteLine("  " + entity.name + " at " + entity.transform.position + ", health " + entity.HealthPoints);
        }
    }
}
