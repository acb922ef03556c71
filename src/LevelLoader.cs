using UnityEngine;

/// <summary>
/// Level loader.
/// </summary>
public class LevelLoader : MonoBehaviour {

	/// <summary>
	/// The level to load.
	/// </summary>
	public string levelToLoad;

	/// <summary>
	/// Loads the level.
	/// </summary>
	public void LoadLevel() {
		// Loads by scene name. The name must be in the build settings.
		Application.LoadLevel(levelToLoad);
	}
}
