/*
 * Shows a sequence of sprite panels on one Image, each for its own duration, from a coroutine
 * started by Play, and hides that Image until then. Skip sets a flag that the wait loop checks
 * each frame; OnComplete then reports whether the sequence was cut short. SetToFirstFrame and
 * SetToLastFrame set the sprite directly without playing, and expect at least one panel.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Cutscene : MonoBehaviour
{
    [SerializeField]
    private Image DisplayTarget;
    [SerializeField]
    private Image DisplayTarget2;

    public Image backgroundImage;

    [SerializeField]
    private float TransitionTime = 0.5f;

    [SerializeField]
    private Panel[] Panels = new Panel[] { };

    public bool IsPlaying;
    private bool IsSkipped;

    public event Action<bool> OnComplete;

    private void Awake()
    {
        DisplayTarget.enabled = false;
    }

    public void Play()
    {
        StartCoroutine(Begin());
    }

    public void Skip()
    {
        IsSkipped = true;
    }

    private IEnumerator Begin()
    {
        IsPlaying = true;

        float CurrentTime = 0;

       

        DisplayTarget.enabled = true;
        for (int i = 0; i < Panels.Length; ++i)
        {
            var Panel = Panels[i];
            CurrentTime = 0;
            DisplayTarget.sprite = Panel.Image;
            // Index 3 is the fourth panel, so this sound is posted as that panel appears, and only
            // if no skip came first.
            if(i == 3)
            {
                AkSoundEngine.PostEvent("SwordStinger", gameObject);
            }
            // Time is counted from the frame after the sprite changes, so a panel with Duration 1
            // stays up for at least one second of scaled time.
            while (!IsSkipped && CurrentTime < Panel.Duration)
            {
                yield return null;
                CurrentTime += Time.deltaTime;
            }
            if(IsSkipped)
            {
                break;
            }
        }

        OnComplete?.Invoke(IsSkipped);

        IsPlaying = false;
    }

    public void SetToLastFrame()
    {
        DisplayTarget.sprite = Panels[Panels.Length - 1].Image;
    }

    public void SetToFirstFrame()
    {
        DisplayTarget.sprite = Panels[0].Image;
        DisplayTarget.enabled = true;
        backgroundImage.enabled = true;
    }

    [Serializable]
    private class Panel
    {
        public Sprite Image;
        public float Duration = 1;
    }
}
