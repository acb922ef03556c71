/*
 * Each frame samples two curves at the scaled time since the component started: one sets the alpha
 * of every UI Graphic under this object, and the other sets the object's uniform scale.
 */
using UnityEngine;

public class FlashImageEffect : MonoBehaviour {

    public AnimationCurve opacityFlash;

    public AnimationCurve sizeFlash;

    float timePassed;
	
	// Update is called once per frame
	void Update () {
        timePassed += Time.deltaTime;
	
        foreach(UnityEngine.UI.Graphic graphic in GetComponentsInChildren<UnityEngine.UI.Graphic>()) {
            graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, opacityFlash.Evaluate(timePassed));
            transform.localScale = Vector3.one * sizeFlash.Evaluate(timePassed);
        }
	}
}
