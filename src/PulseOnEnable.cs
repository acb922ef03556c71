/*
 * Plays one scale pulse each time the object is enabled. The scale from first enable is multiplied
 * by pulseCurve, sampled from 0 to 1 over timeToPulse seconds of unscaled time, and the object is
 * reset to that base scale at the start and at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PulseOnEnable : MonoBehaviour {

    public float timeToPulse;

    public AnimationCurve pulseCurve;

    Vector3 startingScale;

    bool initialized;

    void OnEnable() {
        if (!initialized) {
            startingScale = transform.localScale;
            initialized = true;
        }

        transform.localScale = startingScale;
        
        StartCoroutine(Pulse());
	}
	
    IEnumerator Pulse()
    {
        float timePassed = 0;

        while (timePassed < timeToPulse) {
            timePassed += Time.unscaledDeltaTime;
            transform.localScale = startingScale * pulseCurve.Evaluate(timePassed/timeToPulse);
            yield return null;
        }

        transform.localScale = startingScale;
    }
}
