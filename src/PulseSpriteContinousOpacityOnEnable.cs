/*
 * Pulses the alpha of every SpriteRenderer under this object for as long as it is enabled. Alphas
 * are recorded once, on the first enable. Each frame sets each renderer to its recorded alpha
 * times pulseCurve at the unscaled seconds since this enable, so the pulse restarts from the
 * curve's start on every enable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PulseSpriteContinousOpacityOnEnable : MonoBehaviour {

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
            timePassed += Time.unscaledDeltaTime;
            
            for (int i = 0; i < graphics.Length; i++) {
                graphics[i].color = ColorHelper.ChangeAlpha(graphics[i].color, opacities[i] * pulseCurve.Evaluate(timePassed));
            }
            yield return null;
        }
    }
}
