/*
 * Scales this object by pulseCurve continuously while it is enabled, sampling the curve at the
 * seconds since enable in either scaled or unscaled time. The base scale is recorded on first
 * enable and restored at each enable, so a pulse cut short by disabling does not compound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PulseOnEnableOnTime : MonoBehaviour {

    public AnimationCurve pulseCurve;

    public bool useUnscaled;

    Vector3 startingScale;

    bool initialized;

    Transform _transform;

    void OnEnable() {
        _transform = transform;
        
        if (!initialized) {
            startingScale = _transform.localScale;
            initialized = true;
        }

        _transform.localScale = startingScale;
        
        StartCoroutine(Pulse());
	}
	
    IEnumerator Pulse()
    {
        float timePassed = 0;

        while (true) {
            timePassed += useUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            _transform.localScale = startingScale * pulseCurve.Evaluate(timePassed);
            yield return null;
        }
    }
}
