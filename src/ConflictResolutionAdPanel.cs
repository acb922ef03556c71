/*
 * After a battle, it may offer an optional rewarded ad, depending on a cooldown and a random roll.
 * A win offers gold, or, if the player lost ships, a 50% chance of repair instead. A loss offers
 * vengeance when enough enemy ships survived. A finished ad, or no ad at all when ads are off or
 * not ready, grants the offered reward by changing credits or by editing the conflict result's
 * destroyed lists. It then calls the refresh callback for the battle results.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class ConflictResolutionAdPanel : MonoBehaviour {

  /// <summary>
  /// Probability checked against Random.value, so 0 never offers and 1 always offers once the
  /// cooldown has passed.
  /// </summary>
  public float adChance;
  public double minutesBetweenAds; 

  public GameObject goldPanel;
  public GameObject repairPanel;
  public GameObject vengeancePanel;

  public Text goldPotentialRewardText;
  public Text repairPotentialRewardText;
  public Text vengeancePotentialRewardText;

  public Text goldRewardPanelText;
  public Text repairRewardPanelText;
  public Text vengeanceRewardPanelText;

  public GameObject goldRewardPanel;
  public GameObject repairRewardPanel;
  public GameObject vengeanceRewardPanel;

  private ConflictResult result;
  private System.Action refreshCallback;

  /// <summary>
  /// All offer and reward panels are hidden first, so at most one offer is active afterwards.
  /// </summary>
  public void AttemptShowReward(ConflictResult result, System.Action refreshCallback) {
    this.result = result;
    this.refreshCallback = refreshCallback;

    goldPanel.SetActive(false);
    repairPanel.SetActive(false);
    vengeancePanel.SetActive(false);
    goldRewardPanel.SetActive(false);
    repairRewardPanel.SetActive(false);
    vengeanceRewardPanel.SetActive(false);

    if (SufficientTimePassed()) {
      gameObject.SetActive(true);
      if (WonAttack(result)) {
        // roll to display gold or repair potential reward
        bool tookCasualties = TookCasualties(result);
        if (tookCasualties && Random.value >= 0.5f) {
          ShowPotentialRepairReward();
        }
        else {
          ShowPotentialGoldReward();
        }
      }
      else {
        // display vengeance potential reward if there's anything to kill
        if (DetermineEnemyShipsDestroyed() > 0) {
          ShowPotentialVengeanceReward();
        }
        else {
          gameObject.SetActive(false);
        }
      }
    }
    else {
      gameObject.SetActive(false);
    }
  }

  bool WonAttack(ConflictResult result) {
    // A Lost result counts as a player win when the player was the defender; any other result type
    // counts as a win for the attacker.
    if (result.type == ConflictResult.Type.Lost) {
      return CampaignPlayerManager.instance.playerRace != result.attackingFleet.race;
    }
    else {
      return CampaignPlayerManager.instance.playerRace == result.attackingFleet.race;
    }
  }

  /// <summary>
  /// Casualties are always counted on the player's own side.
  /// </summary>
  bool TookCasualties(ConflictResult result) {
    if (CampaignPlayerManager.instance.playerRace == result.attackingFleet.race) {
      return result.attackerDestroyed.Count > 0;
    }
    else {
      return result.defenderDestroyed.Count > 0;
    }
  }

  bool SufficientTimePassed() {
    // With no stored time, only the random roll applies.
    string lastTimeWatched = PlayerPrefs.GetString("LastAd", string.Empty);
    if (lastTimeWatched == string.Empty) {
      return Random.value < adChance;
    }

    System.DateTime oldDate;
    // The same format is used when storing the time after an ad. If parsing fails, oldDate stays
    // at DateTime.MinValue, so the cooldown counts as passed.
    System.DateTime.TryParseExact(lastTimeWatched, "MM/dd/yy H:mm:ss",
                                  null,
                                  System.Globalization.DateTimeStyles.None, out oldDate);
    if (System.DateTime.Compare(oldDate.AddMinutes(minutesBetweenAds), System.DateTime.Now) < 0) {
      return Random.value < adChance;
    }

    return false;
  }

  public void ShowRewardedAd() {
    // When ads are off or none is ready, the reward is granted as if the ad had finished.
    if (StoreManager.instance.adsOn && Advertisement.IsReady("rewardedVideo")) {
      var options = new ShowOptions { resultCallback = HandleShowResult };
      Advertisement.Show("rewardedVideo", options);

    }
    else {
      HandleShowResult(ShowResult.Finished);
    }
  }

  private void HandleShowResult(ShowResult result) {
    // Only a finished ad stores the time and grants a reward; every outcome closes the panel.
    switch (result) {
      case ShowResult.Failed:
        Debug.LogError("The ad failed to be shown.");
        break;
      case ShowResult.Finished:
        PlayerPrefs.SetString("LastAd", System.DateTime.Now.ToString("MM/dd/yy H:mm:ss"));
        // The reward type is taken from whichever offer panel AttemptShowReward left active.
        if (goldPanel.activeSelf) {
          ShowGoldReward();
        }
        else if (repairPanel.activeSelf) {
          ShowRepairReward();
        }
        else if (vengeancePanel.activeSelf) {
          ShowVengeanceReward();
        }
        break;
      case ShowResult.Skipped:
        Debug.Log("The ad was skipped before reaching the end.");
        break;
      default:
        break;
    }
    gameObject.SetActive(false);
    goldPanel.SetActive(false);
    repairPanel.SetActive(false);
    vengeancePanel.SetActive(false);
  }

  void ShowPotentialGoldReward() {
    Analytics.CustomEvent("ad_incentivized_shown", new Dictionary<string, object> {
      {"type", "gold"}
    });
    goldPotentialRewardText.text = DetermineGoldReward().ToString();
    goldPanel.SetActive(true);
  }

  void ShowPotentialRepairReward() {
    Analytics.CustomEvent("ad_incentivized_shown", new Dictionary<string, object> {
      {"type", "repair"}
    });
    repairPotentialRewardText.text = DetermineShipsRepaired().ToString();
    repairPanel.SetActive(true);
  }

  void ShowPotentialVengeanceReward() {
    Analytics.CustomEvent("ad_incentivized_shown", new Dictionary<string, object> {
      {"type", "vengeance"}
    });
    vengeancePotentialRewardText.text = DetermineEnemyShipsDestroyed().ToString();
    vengeancePanel.SetActive(true);
  }

  void ShowGoldReward() {
    // Usage analytics are sent only when ads are on, so rewards granted through the fallback path
    // are not logged.
    if (StoreManager.instance.adsOn) {
      Analytics.CustomEvent("ad_incentivized_used", new Dictionary<string, object> {
        {"type", "gold"}
      });
    }
    goldRewardPanelText.text = DetermineGoldReward().ToString();
    CampaignPlayerManager.instance.GetPlayerRace().raceEconomy.ChangeCredits(DetermineGoldReward());
    goldRewardPanel.SetActive(true);
  }

  void ShowRepairReward() {
    if (StoreManager.instance.adsOn) {
      Analytics.CustomEvent("ad_incentivized_used", new Dictionary<string, object> {
        {"type", "repair"}
      });
    }
    int repairedShips = DetermineShipsRepaired();
    // shipsLost refers to the result's own list of the player's losses, so removing random entries
    // restores those ships in the result. UpdateDamageDone and the callback then refresh what
    // depends on it.
    List<CustomShip> shipsLost = CampaignPlayerManager.instance.playerRace == result.attackingFleet.race ? result.attackerDestroyed : result.defenderDestroyed;
    repairRewardPanelText.text = repairedShips.ToString();
    while (repairedShips > 0 && shipsLost.Count > 0) {
      shipsLost.RemoveAt(Random.Range(0, shipsLost.Count));
      repairedShips--;
    }
    result.UpdateDamageDone();
    repairRewardPanel.SetActive(true);
    refreshCallback();
  }

  void ShowVengeanceReward() {
    if (StoreManager.instance.adsOn) {
      Analytics.CustomEvent("ad_incentivized_used", new Dictionary<string, object> {
        {"type", "vengeance"}
      });
    }
    int shipsDestroyed = DetermineEnemyShipsDestroyed();
    vengeanceRewardPanelText.text = shipsDestroyed.ToString();
    List<CustomShip> shipsLost = CampaignPlayerManager.instance.playerRace == result.attackingFleet.race ? result.defenderDestroyed : result.attackerDestroyed;
    // Enemy ships still alive are the starting fleet minus those already destroyed; the copy keeps
    // the starting fleet itself unchanged.
    List<CustomShip> availableShips = new List<CustomShip>(
                                        CampaignPlayerManager.instance.playerRace == result.attackingFleet.race ? result.startingDefenderFleet.customShips : result.startingAttackerFleet.customShips);
    for (int i = 0; i < shipsLost.Count; i++) {
      availableShips.Remove(shipsLost[i]);
    }
    // Random survivors are added to the enemy's destroyed list, but at least one is always left.
    // For example, 7 starting with 2 destroyed leaves 5; the reward of 2 kills 2 and 3 remain.
    while (availableShips.Count > 1 && shipsDestroyed > 0) {
      int index = Random.Range(0, availableShips.Count);
      shipsLost.Add(availableShips[index]);
      availableShips.RemoveAt(index);
      shipsDestroyed--;
    }
    result.UpdateDamageDone();
    vengeanceRewardPanel.SetActive(true);
    refreshCallback();
  }

  /// <summary>
  /// Sums the fleet cost of every enemy ship destroyed and converts it to credits. For example,
  /// ships costing 3 and 5 at 10 per fleet point give 80.
  /// </summary>
  int DetermineGoldReward() {
    int goldReward = 0;
    if (CampaignPlayerManager.instance.playerRace == result.attackingFleet.race) {
      for (int i = 0; i < result.defenderDestroyed.Count; i++) {
        goldReward += result.defenderDestroyed[i].GetShip().fleetCost;
      }
    }
    else {
      for (int i = 0; i < result.attackerDestroyed.Count; i++) {
        goldReward += result.attackerDestroyed[i].GetShip().fleetCost;
      }
    }
    return goldReward * CampaignConfig.instance.costPerFleetPoint;
  }

  /// <summary>
  /// Half the surviving enemy ships, rounded down. For example, 7 starting with 2 destroyed gives
  /// 2, and a single survivor gives 0.
  /// </summary>
  int DetermineEnemyShipsDestroyed() {
    if (CampaignPlayerManager.instance.playerRace == result.attackingFleet.race) {
      return Mathf.FloorToInt((result.startingDefenderFleet.customShips.Count - result.defenderDestroyed.Count) / 2f);
    }
    else {
      return Mathf.FloorToInt((result.startingAttackerFleet.customShips.Count - result.attackerDestroyed.Count) / 2f);
    }
  }

  /// <summary>
  /// Half the player's losses, rounded up. For example, 3 lost gives 2 repaired and 1 lost gives 1.
  /// </summary>
  int DetermineShipsRepaired() {
    if (CampaignPlayerManager.instance.playerRace == result.attackingFleet.race) {
      return Mathf.CeilToInt(result.attackerDestroyed.Count / 2f);
    }
    else {
      return Mathf.CeilToInt(result.defenderDestroyed.Count / 2f);
    }
  }
}
