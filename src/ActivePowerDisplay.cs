using UnityEngine;

/// <summary>
/// Shows the icon of the ship's active timed power, and nothing while none is active.
/// </summary>
public class ActivePowerDisplay : MonoBehaviour {
	public SpriteRenderer icon;

	public void UpdatePowerDisplay(PowerInstance activePower) {
		if (icon == null) {
			return;
		}
		icon.enabled = activePower != null;
		if (activePower != null) {
			icon.sprite = activePower.power.icon;
		}
	}
}
