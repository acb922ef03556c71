using UnityEngine;

/// <summary>
/// Battle settings: the game modes' data, the end-of-game wait and shared battle prefabs.
/// </summary>
public class GameConfig : MonoBehaviour {
	public static GameConfig instance;

	public GameModeData[] gameModeData;

	/// <summary>
	/// Seconds between the end of a match and the game over screen.
	/// </summary>
	public float afterGameTime;

	public GameObject tempOrderPrefab;
	public GameObject statusPopup;
	/// <summary>
	/// Shown where a wreck is salvaged for fleet points.
	/// </summary>
	public GameObject salvagedPrefab;

	void Awake() {
		instance = this;
	}

	public GameModeData GetGameModeData(GameMode.Type type) {
		for (int i = 0; i < gameModeData.Length; i++) {
			if (gameModeData[i].type == type) {
				return gameModeData[i];
			}
		}
		Debug.LogError("no game mode data for " + type);
		return null;
	}

	public void ShowSalvaged(Vector3 position) {
		if (salvagedPrefab != null) {
			PoolManager.instance.SpawnPrefab(salvagedPrefab, position, Quaternion.identity);
		}
	}
}
