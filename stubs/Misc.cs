// Stand-ins for the rest of what the game's scripts name: Unity's logging, animation, particles,
// renderers, sprites and UI images, TextMesh Pro's text, Cinemachine's dolly cart and the Wwise
// audio engine. Nothing is drawn, animated or played: what would be seen or heard is kept or printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void Log(object message, Object context)
        {
            Console.WriteLine(message);
        }

        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<int, object> Parameters = new Dictionary<int, object>();

        public static int StringToHash(string name)
        {
            return name.GetHashCode();
        }

        public void SetFloat(int id, float value)
        {
            Parameters[id] = value;
        }

        public void SetInteger(int id, int value)
        {
            Parameters[id] = value;
        }

        public void SetTrigger(int id)
        {
            Parameters[id] = true;
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Straight lines between keys, holding the end values outside them.</summary>
    public class AnimationCurve
    {
        private readonly Keyframe[] Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            Keys = keys.OrderBy(key => key.time).ToArray();
        }

        /// <summary>The number of keys.</summary>
        public int length => Keys.Length;

        public Keyframe this[int index] => Keys[index];

        public float Evaluate(float time)
        {
            if (Keys.Length == 0)
            {
                return 0;
            }
            int next = Array.FindIndex(Keys, key => key.time > time);
            if (next <= 0)
            {
                return next == 0 ? Keys[0].value : Keys[Keys.Length - 1].value;
            }
            Keyframe a = Keys[next - 1];
            Keyframe b = Keys[next];
            return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
        }
    }

    /// <summary>Effects are not drawn: Play does nothing.</summary>
    public class ParticleSystem : Component
    {
        public float time;

        public void Play()
        {
        }
    }

    public class Renderer : Behaviour
    {
    }

    public class Sprite : Object
    {
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text = "";
        public Color color = new Color(1, 1, 1, 1);
    }
}

namespace Cinemachine
{
    /// <summary>The camera track is not rebuilt: the cart only has its enabled switch.</summary>
    public class CinemachineDollyCart : MonoBehaviour
    {
    }
}

public static class AkSoundEngine
{
    /// <summary>The audio engine is not rebuilt: the event's name is printed.</summary>
    public static void PostEvent(string eventName, GameObject gameObject)
    {
        Console.WriteLine("Sound: " + eventName);
    }
}
