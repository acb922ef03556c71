using UnityEngine;

/// <summary>
/// The player's choice to look for online matches, kept between sessions.
/// </summary>
public static class CheckMatchmakingManager {
	const string SEARCHING_KEY = "check_matchmaking";

	public static bool searchingForMatch {
		get { return PlayerPrefs.GetInt(SEARCHING_KEY, 0) == 1; }
	}

	public static void ToggleState() {
		PlayerPrefs.SetInt(SEARCHING_KEY, searchingForMatch ? 0 : 1);
	}
}
