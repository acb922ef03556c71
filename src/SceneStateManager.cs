using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using UnityEngine.Networking;
using Prototype.NetworkLobby;

public class SceneStateManager : MonoBehaviour {

	/// <summary>
	/// The current save slot the user is on.
	/// </summary>
	public static int currentSaveSlot;

	/// <summary>
	/// The instance variable for the SceneStateManager.
	/// </summary>
	public static SceneStateManager instance;

	/// <summary>
	/// If this is the main menu.
	/// </summary>
	public bool isMainMenu;

	/// <summary>
	/// The main menu scene, this is to be set per scene in the inspector
	/// </summary>
	public string mainMenuScene;

	/// <summary>
	/// The lobby scene, this is to be set per scene in the inspector
	/// </summary>
	public string lobbyScene;

	/// <summary>
	/// The game scene, this is to be set per scene in the inspector
	/// </summary>
	public string gameScene;

	/// <summary>
	/// The campaign scene, this is to be set per scene in the inspector
	/// </summary>
	public string campaignScene;

	/// <summary>
	/// The loading screen.
	/// </summary>
	public GameObject loadingScreen;

	/// <summary>
	/// Keep track of when we're loading.
	/// </summary>
	private bool loading;

	void Awake() {
		// The latest manager to wake up becomes the instance.
		instance = this;
		// This flag survives scene loads. A non-menu scene reached while it is set sends the
		// player on to the menu. The menu scene clears it.
		if (returningToMainMenu) {
			if (!isMainMenu) {
				LoadMainMenu(); // Just in case...
			} else {
				returningToMainMenu = false;
			}

			if (SoundConfig.instance != null) {
				SoundConfig.instance.SetInMenu();
			}
		}
	}

	public void LoadMultiplayerMenu() {
		if (GameSetupData.instance != null) {
			GameSetupData.instance.isTutorial = false;
		}
		if (!loading) {
			StartCoroutine(LoadScene(lobbyScene));
		}
	}

	public void LoadSingleplayer() {
		if (GameSetupData.instance != null) {
			GameSetupData.instance.isTutorial = false;
		}
		if (!loading) {
			StartCoroutine(LoadScene(gameScene));
		}
	}

	public void LoadTutorial() {
		// Unlike the other loaders, this one needs GameSetupData.instance to exist.
		GameSetupData.instance.isTutorial = true;
		if (!loading) {
			StartCoroutine(LoadScene(gameScene));
		}
	}

	public void LoadCampaign(bool useSave) {
		// Resets time in case the game was left paused.
		Time.timeScale = 1f;
		if (GameSetupData.instance != null) {
			GameSetupData.instance.isTutorial = false;
		}
		SceneData.Instance.SetLoadingCampaign(useSave);
		if (!loading) {
			if (GameNetworkManager.instance != null && GameNetworkManager.instance.isLocalGame) {
				// A local game's network session is shut down before the scene changes.
				NetworkManager.Shutdown(); // Needed for properly loading references afterwards... bit of a hack but.. PROBABLY worth it.
			}
			StartCoroutine(LoadScene(campaignScene));
		}
	}

	public void LoadMainMenu() {
		Time.timeScale = 1f;
		if (SoundConfig.instance != null) {
			SoundConfig.instance.SetInMenu();
		}

		if (loadingScreen != null) {
			loadingScreen.SetActive(true);
		}

		// Are we plugging into other servers?
		if (NetworkManager.singleton != null) {
			// While the network is still up, the menu load is deferred. ReturnToMenuAfterFrame
			// calls LoadMainMenu again, and once NetworkManager.singleton is gone, that call takes
			// the else branch.
			returningToMainMenu = true;
			if (GameNetworkManager.instance != null && GameNetworkManager.instance.isLocalGame) {
				NetworkManager.Shutdown(); // Needed for properly loading references afterwards... bit of a hack but.. PROBABLY worth it.
				instance.StartCoroutine(instance.ReturnToMenuAfterFrame());
			} else {
				if (LobbyManager.s_Singleton != null) {
					LobbyManager.s_Singleton.Cleanup();
				}
				// In online play, the network object is destroyed before shutdown, so it does not
				// carry over into the menu.
				Destroy(NetworkManager.singleton.gameObject);
				NetworkManager.Shutdown(); // Needed for properly loading references afterwards... bit of a hack but.. PROBABLY worth it.
				instance.StartCoroutine(instance.ReturnToMenuAfterFrame());
			}
		} else {
			SceneData.Instance.ClearData();
			if (CampaignMapManager.instance != null) {
				// The campaign is saved before leaving, to its own slot.
				CampaignSaveHandler.Save(new CampaignSaveData(CampaignMapManager.instance), CampaignMapManager.instance.saveSlot);
			}
			if (!loading) {
				StartCoroutine(LoadScene(mainMenuScene));
			}
		}
	}

	/// <summary>
	/// Loads the scene.
	/// </summary>
	/// <returns>The scene.</returns>
	/// <param name="sceneName">Scene name.</param>
	private IEnumerator LoadScene(string sceneName) {
		if (sceneName == mainMenuScene) {
			SceneData.Instance.ClearData();
		}

		// Blocks repeat loads until the scene change is issued.
		loading = true;
		if (loadingScreen != null) {
			loadingScreen.SetActive(true);
		}

		// Waits one frame so the loading screen draws before the load, which blocks.
		yield return null;
		SceneManager.LoadScene(sceneName);
		loading = false;
	}

	public IEnumerator ReturnToMenuAfterFrame() {
		if (loadingScreen != null) {
			loadingScreen.gameObject.SetActive(true);
		}

		float timePassed = 0;
		// Waits about 0.1 s of real time, so it still runs when timeScale is 0.
		while (timePassed < 0.1f) {
			timePassed += Time.unscaledDeltaTime;
			yield return null;
		}

		LoadMainMenu();
	}

	public static bool returningToMainMenu = false;
}
