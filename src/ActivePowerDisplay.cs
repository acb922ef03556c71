using UnityEngine;

/// <summary>
/// Shows the icon of the ship's active timed power, and nothing while none is active.
/// </summary>
public class ActivePowerDisplay : MonoBehaviour {
	public SpriteRenderer icon;

	private bool showing;

	public void UpdatePowerDisplay(PowerInstance activePower) {
		if (icon == null) {
			return;
		}
		showing = activePower != null;
		icon.enabled = showing;
		if (activePower != null) {
			icon.sprite = activePower.power.icon;
		}
	}

	// The ship's fades turn on every sprite under it; an empty display stays hidden.
	void LateUpdate() {
		if (icon != null && !showing) {
			icon.enabled = false;
		}
	}
}
