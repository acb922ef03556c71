using UnityEngine;

/// <summary>
/// Returns to the main menu when clicked.
/// </summary>
public class SceneStateButton : MonoBehaviour {

	public void OnClick() {
		// SceneStateManager.instance must be set, which means a manager exists in the current
		// scene.
		SceneStateManager.instance.LoadMainMenu();
	}
}
