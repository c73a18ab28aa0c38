/*
 * Bobs the camera's height by playing AnimationCurves as a Y offset over its starting height,
 * crossfading from the previous curve over 0.2 s whenever a new one starts. Update swaps between
 * the idle and charge curves when the controller's charging flag changes, and PlayHit plays the
 * hit curve and slows time for a while before returning to idle. One curve coroutine at a time is
 * tracked in currentRoutine, and all timing uses unscaled time so slow motion does not stretch the
 * camera motion.
 */
using System.Collections;
using UnityEngine;

public class FollowCam : MonoBehaviour
{
    public PlayerController controller;
    public AnimationCurve hitCurve;
    public AnimationCurve chargeCurve;
    public AnimationCurve idleCurve;

    public float slowTimePercentage = 0.1f;
    public float slowTimeDuration = 1f;

    private float currentYOffset;
    private float startYpos;
    
    private Coroutine currentRoutine;
    public Coroutine slowTimeRoutine;


    /// <summary>
    /// The curve being faded out and its playback time, both taken over from the incoming pair when
    /// a new curve starts.
    /// </summary>
    AnimationCurve outCurve;
    float outCurveT;

    AnimationCurve inCurve;
    float inCurveT;

    bool wasCharging;
    static float crossfadeTime = 0.2f;

    void Start()
    {
        startYpos = transform.position.y;
        currentRoutine = StartCoroutine(CoPlayCurve(idleCurve));
    }

    void Update()
    {
        // Only changes of isCharging restart a curve, so the charge curve is not restarted every
        // frame.
        if(!wasCharging && controller.isCharging)
        {
            if (currentRoutine != null)
            {
                StopCoroutine(currentRoutine);
            }
            currentRoutine = StartCoroutine(CoPlayCurve(chargeCurve));
            wasCharging = true;
        }
        else if(wasCharging && !controller.isCharging)
        {
            if (currentRoutine != null)
            {
                StopCoroutine(currentRoutine);
            }
            currentRoutine = StartCoroutine(CoPlayCurve(idleCurve));
            wasCharging = false;
        }
    }

    void OnDestroy()
    {
        // Restores normal time if the object is destroyed during slow motion.
        Time.timeScale = 1;
    }

    public void PlayHit()
    {
        if (currentRoutine != null)
        {
            StopCoroutine(currentRoutine);
        }

        currentRoutine = StartCoroutine(CoPlayCurve(hitCurve));
        

        if (slowTimeRoutine != null)
        {
            StopCoroutine(slowTimeRoutine);
        }
        slowTimeRoutine = StartCoroutine(CoSlowTime());
    }


    IEnumerator CoPlayCurve(AnimationCurve curve)
    {
        // The previous curve keeps running from where it was during the fade, so the handover has
        // no jump.
        outCurve = inCurve;
        outCurveT = inCurveT;

        inCurve = curve;
        inCurveT = 0;
        while (inCurveT < crossfadeTime)
        {
            inCurveT += Time.unscaledDeltaTime;
            outCurveT += Time.unscaledDeltaTime;
            currentYOffset = EvaluateCrossFadeCurve(inCurveT / crossfadeTime);
            SetPositionWithOffset();

            yield return null;
        }
        // Plays up to the last key's time; an empty curve has none.
        while (inCurve.length > 0 && inCurveT < inCurve[inCurve.length - 1].time)
        {
            inCurveT += Time.unscaledDeltaTime;
            currentYOffset = inCurve.Evaluate(inCurveT);
            SetPositionWithOffset();
            yield return null;
        }
    }

    IEnumerator CoSlowTime()
    {
        float timeToSlow = slowTimeDuration;
        Time.timeScale = slowTimePercentage;
        while(timeToSlow > 0)
        {
            timeToSlow -= Time.unscaledDeltaTime;
            yield return null;
        }

        // Once normal speed returns, whatever curve is playing is replaced by idle.
        Time.timeScale = 1;

        if(currentRoutine != null)
        {
            StopCoroutine(currentRoutine);
        }

        currentRoutine = StartCoroutine(CoPlayCurve(idleCurve));
    }

    float EvaluateCrossFadeCurve(float crossFade)
    {
        float value = 0;
        if (inCurve != null && outCurve != null)
        {
            // Linear blend: at crossFade 0.5 each curve contributes half; on the first run
            // outCurve is null and the incoming curve is used alone.
            value = inCurve.Evaluate(inCurveT) * crossFade + outCurve.Evaluate(outCurveT) * (1-crossFade);
        }
        else if(inCurve != null)
        {
            value = inCurve.Evaluate(inCurveT);
        }
        return value;
    }

    void SetPositionWithOffset()
    {
        Vector3 pos = transform.position;
        pos.y = startYpos + currentYOffset;
        transform.position = pos;
    }
}
