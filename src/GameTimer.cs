using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match clock of a mode that shows one (GameMode.HasTime): the time left in minutes and seconds while a match
/// is in progress; hidden otherwise.
/// </summary>
public class GameTimer : MonoBehaviour {
	public Text timeText;

	void Update() {
		GameStateManager state = GameStateManager.instance;
		bool show = state != null && state.gameInProgress && state.gameMode != null && state.gameMode.HasTime();
		if (timeText.gameObject.activeSelf != show) {
			timeText.gameObject.SetActive(show);
		}
		if (show) {
			int seconds = Mathf.CeilToInt(Mathf.Max(0f, state.gameMode.timeLeft));
			timeText.text = (seconds / 60) + ":" + (seconds % 60).ToString("00");
		}
	}
}
