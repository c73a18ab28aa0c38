/*
 * Cycles through a set of help panels so that exactly one is visible at a time, moving to the next
 * every rotateTime seconds and wrapping to the first after the last. Start needs at least one
 * panel.
 */
using UnityEngine;

public class IntroMenuHelpRotate : MonoBehaviour
{
    public float rotateTime = 10.0f;
    public RectTransform[] panels;

    private int currentIx;
    private float currentTime;

    void Start()
    {
        for (int i = 0; i < panels.Length; i++)
        {
            panels[i].gameObject.SetActive(false);
        }

        panels[currentIx].gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        currentTime += Time.deltaTime;
        if (currentTime > rotateTime)
        {
            // The timer restarts at zero rather than subtracting rotateTime, so any overshoot from
            // the frame is dropped.
            currentTime = 0;
            panels[currentIx].gameObject.SetActive(false);
            currentIx++;
            if (currentIx >= panels.Length)
            {
                currentIx = 0;
            }
            panels[currentIx].gameObject.SetActive(true);
        }
    }
}
