using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end of battle panel: the result and its reason, and the ways on from there.
/// </summary>
public class GameOverScreen : MonoBehaviour {
	public Text resultText;
	public Text reasonText;
	public GameObject restartButton;
	public GameObject returnToCampaignButton;
	public GameObject mainMenuButton;

	public void Hide() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// A campaign battle can only go back to the campaign; only a local skirmish can be played again.
	/// </summary>
	public void DisplayEndGame(bool won, bool isLocalGame, bool campaignBattle, string reason) {
		gameObject.SetActive(true);
		resultText.text = won ? "Victory" : "Defeat";
		reasonText.text = reason;
		returnToCampaignButton.SetActive(campaignBattle);
		restartButton.SetActive(isLocalGame && !campaignBattle);
		mainMenuButton.SetActive(!campaignBattle);
	}

	public void Restart() {
		GameStateManager.instance.RpcRestartGame();
	}

	public void ReturnToCampaign() {
		GameStateManager.instance.ReturnToCampaign();
	}
}
