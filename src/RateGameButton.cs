/*
 * Shows a store-rating button from the third counted session on, until the player uses it, with
 * both kept in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class RateGameButton : MonoBehaviour {
	private const string COUNT_KEY = "rate_game_activated_key";
	private const string USED_KEY = "rate_game_used_key";
	/// <summary>
	/// Static, so the count rises once per run: counts 0 and 1 hide the button.
	/// </summary>
	private static bool checkedAlready = false;

	public string googleplayId;
	public GameObject thanksFeedback;

	void Awake() {
		if (PlayerPrefs.GetInt(USED_KEY, 0) == 1) {
			Destroy(gameObject);
		} else {
			if (PlayerPrefs.GetInt(COUNT_KEY, 0) < 2) {
				Destroy(gameObject);
				if (!checkedAlready) {
					PlayerPrefs.SetInt(COUNT_KEY, PlayerPrefs.GetInt(COUNT_KEY, 0) + 1);
				}
			}
		}
		checkedAlready = true;
	}

	public void GoToStore() {
		// Saved first, so every later Awake destroys the button at once.
		PlayerPrefs.SetInt(USED_KEY, 1);
		Destroy(gameObject);
		Application.OpenURL(googleplayId);
		thanksFeedback.SetActive(true);
		Analytics.CustomEvent("went to store to rate");
	}
}
