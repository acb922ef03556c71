/*
 * Shows itself and writes the given race's display name followed by " Defeated!".
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignRaceLostScreen : MonoBehaviour {

  public Text raceText;

  public void DisplayRaceDestroyed(Race.Type race) {
    gameObject.SetActive(true);
    raceText.text = RaceConfig.instance.GetRace(race).raceName + " Defeated!";
  }
}
