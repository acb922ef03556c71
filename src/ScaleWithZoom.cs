/*
 * Rescales an object from its starting local scale by a UIConfig curve chosen by type, evaluated
 * at the camera rig's zoom and reapplied on each zoom change while enabled.
 */
using UnityEngine;

public class ScaleWithZoom : MonoBehaviour {
	public enum Type {
		Ship,
		WorldUIButton,
		WorldUI,
		SelectionBox,
		ShipDisplay,
	}
	public Type type;
	private Vector3 baseScale;
	private bool initialized;

	void OnEnable() {
		// The base scale is captured once, so re-enabling does not multiply the zoom factor
		// already applied.
		if (!initialized) {
			Init();
		}
		CameraRig.OnZoomChange += ChangeScale;
		ChangeScale(CameraRig.instance.currentZoom);
	}

	public void Init() {
		initialized = true;
		baseScale = transform.localScale;
	}

	void OnDisable () {
		CameraRig.OnZoomChange -= ChangeScale;
	}

	private void ChangeScale(float currentZoom) {
		AnimationCurve curve = DetermineCurve();
		transform.localScale = baseScale * curve.Evaluate(currentZoom);
	}

	private AnimationCurve DetermineCurve() {
		switch (type) {
			case Type.Ship:
				return UIConfig.instance.shipTouchScaleCurve;
			case Type.SelectionBox:
				return UIConfig.instance.selectionBoxCurve;
			case Type.ShipDisplay:
				return UIConfig.instance.shipDisplayCurve;
			default:
				// WorldUIButton, WorldUI and any other value share this curve.
				return UIConfig.instance.shipUITouchScaleCurve;
		}
	}
}
