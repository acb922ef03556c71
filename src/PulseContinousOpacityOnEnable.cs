/*
 * Pulses the opacity of every UI Graphic under this object for as long as it is enabled. The first
 * enable records each Graphic's alpha. Each frame then sets alpha to that recorded value times
 * pulseCurve at the unscaled time since this enable, so a curve value of 0.5 halves it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PulseContinousOpacityOnEnable : MonoBehaviour {

    public AnimationCurve pulseCurve;

    UnityEngine.UI.Graphic[] graphics;

    float[] opacities;
    bool initialized;

	// Use this for initialization
	void OnEnable() {
        if (!initialized) {
            initialized = true;
            graphics = GetComponentsInChildren<UnityEngine.UI.Graphic>(true);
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
