/*
 * Fades every UI Graphic under this object, inactive ones included, from a start alpha to a target
 * alpha over a set time in unscaled time, then removes itself. Init activates the object, applies
 * the start alpha at once and destroys any other active FadeGraphicEffect in the hierarchy, so
 * only one fade drives the alphas. Disabling the object also removes the effect.
 */
using UnityEngine;

public class FadeGraphicEffect : MonoBehaviour {

    float target;

    float start;

    float time;

    float timePassed;

    UnityEngine.UI.Graphic[] graphics;

	// Use this for initialization
	public void Init (float start, float target, float time) {
        gameObject.SetActive(true);
        timePassed = 0;
        this.start = start;
        this.target = target;
        this.time = time;

        graphics = GetComponentsInChildren<UnityEngine.UI.Graphic>(true);   
        SetAlpha(start);

        foreach (FadeGraphicEffect fade in GetComponentsInChildren<FadeGraphicEffect>()) {
            if (fade != this) {
                Destroy(fade);
            }
        }
    }

    void OnDisable()
    {
        Destroy(this);
    }
	
	// Update is called once per frame
	void Update () {
        timePassed += Time.unscaledDeltaTime;

        if (timePassed >= time) {
            SetAlpha(Mathf.Lerp(start, target, 1f));
            Destroy(this);
        } else {
            SetAlpha(Mathf.Lerp(start, target, timePassed/time));
        }
	}

    void SetAlpha(float alpha)
    {
        for (int i = 0; i < graphics.Length; i++) {
            graphics[i].color = new Color(graphics[i].color.r, graphics[i].color.g, graphics[i].color.b, alpha);
            // Graphics at zero alpha are disabled as well, so a fully faded element stops
            // rendering.
            graphics[i].enabled = alpha > 0.0f;
        }
    }
}
