using UnityEngine;
using UnityEngine.UI;

public class CheckMatchmakingToggle : MonoBehaviour {

	public Text stateText;

	void OnEnable() {
		UpdateAppearance();
	}

	/// <summary>
	/// Updates the button's text and color
	/// </summary>
	private void UpdateAppearance() {
		// Reads the static state each time, so the view stays correct after a toggle made
		// somewhere else.
		stateText.text = CheckMatchmakingManager.searchingForMatch ? "On" : "Off";
		stateText.color = CheckMatchmakingManager.searchingForMatch ? Color.green : Color.red;
	}

	/// <summary>
	/// Toggles checking for matchmaking
	/// </summary>
	public void ToggleState() {
		CheckMatchmakingManager.ToggleState();
		UpdateAppearance();
	}
}
