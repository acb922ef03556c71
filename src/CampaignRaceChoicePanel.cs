/*
 * Lets the player step through the races in RaceConfig, starting from a random one each time the
 * panel is enabled. On confirmation it stores the shown race as the player's campaign race and
 * hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class CampaignRaceChoicePanel : MonoBehaviour {

  public bool finishedChoice { get; private set; }

  public Text raceText;
  public Text descriptionText;
  public Text abilityText;
  public Image factionImage;

  private CampaignRaceSelectionButton selection;

  private Race.Type currentRace;

  private void OnEnable() {
    currentRace = (Race.Type)Random.Range(0, 4);

    UpdateAppearance();
  }

  public void SelectRace(int direction) {
    // Uses the enum value of currentRace as its index into races and wraps past either end. For
    // example, with 6 races, index 5 plus 1 becomes 0. All and None entries are skipped by
    // stepping again in the same direction.
    int newDesiredRace = (int)currentRace + direction;
    if (newDesiredRace >= RaceConfig.instance.races.Count) {
      newDesiredRace = 0;
    }
    else if (newDesiredRace < 0) {
      newDesiredRace = RaceConfig.instance.races.Count - 1;
    }

    currentRace = RaceConfig.instance.races[newDesiredRace].type;
    if (currentRace == Race.Type.All || currentRace == Race.Type.None) {
      SelectRace(direction);
    }
    else {
      UpdateAppearance();
    }
  }

  void UpdateAppearance() {
    Race race = RaceConfig.instance.GetRace(currentRace);
    raceText.text = race.raceName;
    descriptionText.text = race.description;
    abilityText.text = race.abilityDescription;
    factionImage.sprite = race.icon;
    factionImage.color = race.color;
  }

  public void ConfirmSelection() {
    Analytics.CustomEvent("campaign_race_chosen", new Dictionary<string,object> {
      {"race_chosen", currentRace.ToString()}
    });
    gameObject.SetActive(false);
    CampaignPlayerManager.instance.playerRace = currentRace;
    finishedChoice = true;
  }
}
