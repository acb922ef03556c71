/*
 * Eases this object's scale toward startScale times the configured selected factor while the
 * parent ship is selected, and back to startScale otherwise, using unscaled time.
 */
using UnityEngine;

public class PulseOnShipSelected : MonoBehaviour {

    Ship ship;

    Vector3 startScale;

    Vector3 selectedScale;

    Transform _transform;

	// Use this for initialization
	void Awake () {
        _transform = transform;
        ship = GetComponentInParent<Ship>();
        startScale = _transform.localScale;
        selectedScale = startScale * ShipConfig.instance.selectedScale;
	}
	
	// Update is called once per frame
	void Update () {
	    if (ship.IsSelected()) {
            // Lerping from the current scale each frame gives an exponential ease whose rate
            // depends on selectedScaleSpeed.
            _transform.localScale = Vector3.Lerp(_transform.localScale, selectedScale, Time.unscaledDeltaTime * ShipConfig.instance.selectedScaleSpeed);
        } else {
            _transform.localScale = Vector3.Lerp(_transform.localScale, startScale, Time.unscaledDeltaTime * ShipConfig.instance.selectedScaleSpeed);
        }
	}
}
