/*
 * Pulses the alpha of every SpriteRenderer under this object while it is enabled, scaling each
 * one's alpha recorded at first enable by pulseCurve. The curve is sampled at Time.time rather
 * than time since enable, so all instances share the same phase no matter when they were enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PulseContinousOpacityOnEnableOnTime : MonoBehaviour {

    public AnimationCurve pulseCurve;

    SpriteRenderer[] graphics;

    float[] opacities;

    bool initialized;

    void OnEnable() {
        if (!initialized) {
            initialized = true;
            graphics = GetComponentsInChildren<SpriteRenderer>(true);
            opacities = new float[graphics.Length];
            for (int i = 0; i < graphics.Length; i++) {
                opacities[i] = graphics[i].color.a;
            }
        }
        StartCoroutine(Pulse());
	}
	
    IEnumerator Pulse()
    {
        float timePassed = 0;

        while (true) {
            timePassed = Time.time;
            
            for (int i = 0; i < graphics.Length; i++) {
                graphics[i].color = ColorHelper.ChangeAlpha(graphics[i].color, opacities[i] * pulseCurve.Evaluate(timePassed));
            }
            yield return null;
        }
    }
}
