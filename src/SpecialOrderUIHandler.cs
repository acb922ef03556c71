/*
 * Keeps the in-game order buttons in step with the selection, the controlling player's AI mode and
 * the game state. Start subscribes handlers to three static events and OnDestroy removes the same
 * three. Update sets the autoplay, multi-select, AI-info and control-group objects every frame,
 * while the deselect, cancel and ship-info buttons change only when UpdateOrders runs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Networking;

public class SpecialOrderUIHandler : MonoBehaviour {
	public GameObject deselectButton;
	public GameObject cancelButton;
	public GameObject shipInfoButton;
	public GameObject autoplayButton;
	public GameObject multiSelectButton;
	public GameObject aiControllingInfo;
	public ShipEditPanel shipDisplayPanel;
	public GameObject controlGroupObj;
	public GameObject[] controlGroups;

	private void Start() {
		SelectionManager.OnChangeSelected += AttemptUpdateOrders;
		PlayerManager.OnAiSwitched += UpdateOrders;
		GameStateManager.OnGameStart += UpdateControlGroups;
		UpdateOrders();
	}

	/// <summary>
	/// Detaching matters because static events keep referencing these handlers after this object is
	/// destroyed.
	/// </summary>
	private void OnDestroy() {
		SelectionManager.OnChangeSelected -= AttemptUpdateOrders;
		PlayerManager.OnAiSwitched -= UpdateOrders;
		GameStateManager.OnGameStart -= UpdateControlGroups;
	}

	private void Update() {
		// Missing managers hide the gameplay controls; with managers present but no controlling
		// player, only autoplay is hidden and the others keep their last state.
		if (PlayerManager.instance == null || GameStateManager.instance == null || GameNetworkManager.instance == null) {
			autoplayButton.SetActive(false);
			multiSelectButton.SetActive(false);
			aiControllingInfo.SetActive(false);
			controlGroupObj.SetActive(false);
		}
		else if (PlayerManager.instance.controllingPlayer != null) {
			autoplayButton.SetActive(GameNetworkManager.instance.isLocalGame && GameStateManager.instance.gameInProgress && !TutorialManager.instance.inTutorial);
			autoplayButton.GetComponent<Image>().color = PlayerManager.instance.controllingPlayer.aiControlled ? Color.white : Color.grey;
			multiSelectButton.SetActive(GameStateManager.instance.gameInProgress);
			aiControllingInfo.SetActive(PlayerManager.instance.controllingPlayer.aiControlled);
			controlGroupObj.SetActive(GameStateManager.instance.gameInProgress && !TutorialManager.instance.inTutorial);
		}
		else {
			autoplayButton.SetActive(false);
		}
	}

	/// <summary>
	/// With a selection present, the refresh waits until the mouse button or touch is released; a
	/// null selection refreshes at once.
	/// </summary>
	private void AttemptUpdateOrders() {
		if (SelectionManager.instance.selected != null) {
			StartCoroutine(ShowAfterFingerRelease());
		}
		else {
			UpdateOrders();
		}
	}

	private void UpdateOrders() {
		deselectButton.SetActive(SelectionManager.instance.selected != null && SelectionManager.instance.selected.Count > 0);
		// Cancel needs at least one selected ship with an order other than None and a player not
		// under AI control.
		cancelButton.SetActive(SelectionManager.instance.selected != null && CheckSelectedHasOrders() && !PlayerManager.instance.controllingPlayer.aiControlled);
		shipInfoButton.SetActive(SelectionManager.instance.selected != null && SelectionManager.instance.selected.Count == 1);
	}

	private IEnumerator ShowAfterFingerRelease() {
		while (Input.GetMouseButton(0)) {
			yield return null;
		}

		UpdateOrders();
	}

	/// <summary>
	/// Returns true at the first non-null entry whose order type is not None; null entries are
	/// skipped and an empty list gives false.
	/// </summary>
	private bool CheckSelectedHasOrders() {
		for (int i = 0; i < SelectionManager.instance.selected.Count; i++) {
			if (SelectionManager.instance.selected[i] != null && SelectionManager.instance.selected[i].GetComponentInParent<ShipBehaviourHandler>().currentOrder.GetOrderType() != Order.Type.None) {
				return true;
			}
		}

		return false;
	}

	public void DisplaySelectedShip() {
		if (SelectionManager.instance.selected.Count != 1) {
			return;
		}
		shipDisplayPanel.SetupInGameShip(SelectionManager.instance.selected[0].ship, PlayerManager.instance.controllingPlayer.GetDamageMod());
	}

	public void SelectControlGroup(int group) {
		SelectionManager.instance.SelectGroup(group);
	}

	private void UpdateControlGroups() {
		for (int i = 0; i < controlGroups.Length; i++) {
			controlGroups[i].gameObject.SetActive(false);
		}

		// Group numbers are one-based: group 3 enables controlGroups[2], and zero or negative
		// numbers show nothing.
		for (int i = 0; i < PlayerManager.instance.controllingPlayer.fleet.controlGroups.Count; i++) {
			int group = PlayerManager.instance.controllingPlayer.fleet.controlGroups[i];
			if (group > 0) {
				controlGroups[group - 1].SetActive(true);
			}
		}
	}
}
