using UnityEngine;

/// <summary>
/// Scale with campaign zoom.
/// </summary>
public class ScaleWithCampaignZoom : MonoBehaviour {
	/// <summary>
	/// The type of scale curve based off of campaign zoom.
	/// </summary>
	public AnimationCurve type;

	/// <summary>
	/// The base scale.
	/// </summary>
	private Vector3 baseScale;

	/// <summary>
	/// If this script has been initialized or not.
	/// </summary>
	private bool initialized;

	void Awake() {
		// Init may already have run from outside, before Awake, so the scale captured then is
		// kept.
		if (!initialized) {
			Init();
		}
	}

	public void Init() {
		initialized = true;
		baseScale = transform.localScale;
	}

	void Start () {
		CameraRig.OnZoomChange += ChangeScale;
		// Applies the current zoom at once instead of waiting for the first change.
		// CameraRig.instance must exist by Start.
		ChangeScale(CameraRig.instance.currentZoom);
	}

	void OnDestroy () {
		// Unsubscribes so the static event never calls into a destroyed object.
		CameraRig.OnZoomChange -= ChangeScale;
	}

	private void ChangeScale(float currentZoom) {
		transform.localScale = baseScale * type.Evaluate(currentZoom);
	}
}
