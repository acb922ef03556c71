/*
 * Briefly drives a ContrastEnhance image effect on the same object. Flicker enables the effect and
 * sets its intensity from limitMaximumCurve, sampled from 0 to 1 over timeToFlicker seconds of
 * unscaled time, then disables it. Calling Flicker during a run restarts the timer instead of
 * starting a second coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FlickerContrastStretch : MonoBehaviour {

    public AnimationCurve limitMaximumCurve;

    public float timeToFlicker;

    UnityStandardAssets.ImageEffects.ContrastEnhance contrast;

    float timePassed;

    void Awake()
    {
        contrast = GetComponent<UnityStandardAssets.ImageEffects.ContrastEnhance>();
        contrast.enabled = false;
    }

    public void Flicker()
    {
        timePassed = 0;
        if (!contrast.enabled) {
            StartCoroutine(HandleFlicker());
        }
    }

    IEnumerator HandleFlicker()
    {
        contrast.enabled = true;

        while (timePassed <= timeToFlicker) {
            timePassed += Time.unscaledDeltaTime;
            contrast.intensity = limitMaximumCurve.Evaluate(timePassed/timeToFlicker);
            yield return null;
        }

        contrast.enabled = false;
    }

}
