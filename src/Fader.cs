using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades a full-screen image in unscaled time, so slow motion doesn't stretch the fades.
/// </summary>
public class Fader : MonoBehaviour
{
    public static Fader Instance { get; private set; } = null;

    public Image FadeImage;
    public float FadeDuration = 1.0f;

    public bool IsFading { get; private set; }

    /// <summary>
    /// Raised once a fade ends; handlers may start the next fade from inside it.
    /// </summary>
    public event Action OnComplete;

    private float FromAlpha;
    private float ToAlpha;
    private float Duration;
    private float Elapsed;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Opaque to clear.
    /// </summary>
    public void FadeIn()
    {
        Fade(1, 0, FadeDuration);
    }

    /// <summary>
    /// Clear to opaque.
    /// </summary>
    public void FadeOut()
    {
        FadeOut(FadeDuration);
    }

    public void FadeOut(float Seconds)
    {
        Fade(0, 1, Seconds);
    }

    // A new fade replaces the running one.
    private void Fade(float From, float To, float Seconds)
    {
        FromAlpha = From;
        ToAlpha = To;
        Duration = Seconds;
        Elapsed = 0;
        IsFading = true;
        SetAlpha(From);
    }

    private void Update()
    {
        if (!IsFading)
        {
            return;
        }

        Elapsed += Time.unscaledDeltaTime;
        SetAlpha(Mathf.Lerp(FromAlpha, ToAlpha, Elapsed / Duration));

        if (Elapsed >= Duration)
        {
            IsFading = false;
            OnComplete?.Invoke();
        }
    }

    private void SetAlpha(float Alpha)
    {
        Color FadeColor = FadeImage.color;
        FadeColor.a = Alpha;
        FadeImage.color = FadeColor;
    }
}
