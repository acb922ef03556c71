/*
 * Hides itself for a null weapon component. Otherwise it shows itself and, if a fire arc display
 * is assigned, initialises that display with the component and color.
 */
using UnityEngine;

public class WeaponComponentDisplay : MonoBehaviour {
	
	public FireArcAndRangeDisplay fireArc;

    public void DisplayWeaponComponent(WeaponComponent weaponComponent, Color fireArcColor) {
        if (weaponComponent == null) {
            gameObject.SetActive(false);
		}
		else {
			gameObject.SetActive(true);
            ShowInfo(weaponComponent, fireArcColor);
        }
    }

    private void ShowInfo(WeaponComponent weaponComponent, Color fireArcColor) {

		if (fireArc != null) {
			fireArc.Init(weaponComponent, fireArcColor);
		}
        
    }
}
