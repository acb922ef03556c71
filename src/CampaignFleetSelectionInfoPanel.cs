/*
 * Shows the selected fleet's picture, owner icon, name and strength, and whether the player can
 * still act with it. DisplaySelected stores the fleet, draws it at once, and starts one polling
 * coroutine that redraws every 0.1 seconds or hides the panel once the fleet is gone. The updating
 * flag stops a second coroutine from starting; OnDisable clears it because disabling the object
 * stops its coroutines, so the next DisplaySelected starts a new one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CampaignFleetSelectionInfoPanel : MonoBehaviour {
  public Image fleetImage;
  public Image ownerIcon;
  public Text strengthText;
  public Text fleetNameText;

  public GameObject actionAvailableObject;
  public GameObject actionUnavailableObject;
  public GameObject actionUnavailablePopup;

  CampaignFleet fleet;
  bool updating;

  public void DisplaySelected(CampaignFleet fleet) {
    this.fleet = fleet;
    ShowSelected();
    if (!updating) {
      StartCoroutine(UpdateAfterDelay());
    }
  }

  void OnDisable() {
    updating = false;
  }

  void ShowSelected() {
    fleetImage.sprite = fleet.view.fleetAppearance.sprite;
    // A fleet with no owner gets no icon, and the icon colour is left as it was.
    if (fleet.race == Race.Type.None) {
      ownerIcon.sprite = null;
    }
    else {
      ownerIcon.sprite = RaceConfig.instance.races[(int)fleet.race].icon;
      ownerIcon.color = RaceConfig.instance.GetRaceColor(fleet.race);
    }

    if (fleet.customFleet != null) {
      fleetNameText.text = fleet.customFleet.fleetName;
    }
    else {
      fleetNameText.text = "No Name";
    }
    strengthText.text = fleet.strength.ToString();

    // Only the player's fleets show an action indicator; other races' fleets show neither one.
    actionAvailableObject.SetActive(fleet.race == CampaignPlayerManager.instance.playerRace && !fleet.hasActed);
    actionUnavailableObject.SetActive(fleet.race == CampaignPlayerManager.instance.playerRace && fleet.hasActed);
    actionUnavailablePopup.SetActive(fleet.race == CampaignPlayerManager.instance.playerRace && fleet.hasActed);
  }

  IEnumerator UpdateAfterDelay() {
    updating = true;
    while (true) {
      // sloppy, but works.
      yield return new WaitForSeconds(0.1f);

      if (fleet == null) {
        gameObject.SetActive(false);
      }
      else {
        ShowSelected();
      }
    }
  }
}
