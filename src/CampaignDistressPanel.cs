/*
 * Runs a distress encounter in two stages. ShowDistress opens the ambush view on ambush nodes;
 * elsewhere it opens research with probability distressResearchChance, and convoy otherwise. The
 * choice buttons may set the node's defensiveStrength from a strength curve, or finish the current
 * research, before Cleanup hides the panel and raises finishedDeciding. HandleFinishedDistress
 * starts ShowResults, which waits for CloseResults. A lost ambush then destroys the fleet; every
 * other outcome hands the node to the fleet's race and moves the fleet in, and a won convoy also
 * pays credits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CampaignDistressPanel : MonoBehaviour {

    public GameObject enterDistressObject;
    public GameObject finishDistressObject;

    public Text title;
    public Text description;

    public Text finishTitle;
    public Text finishDescription;

    public GameObject ambushUi;
    public GameObject researchUi;
    public GameObject convoyUi;
    public GameObject insurgencyAmbushUi;

    public string convoyTitle;
    public string ambushTitle;
    public string finishConvoyTitleWon;
    public string finishConvoyTitleLost;
    public string finishAmbushTitleWon;
    public string finishAmbushTitleLost;
    public string researchTitle;

    public string[] convoyDescriptions;
    public string[] ambushDescriptions;
    public string[] researchDescriptions;
    public string[] finishConvoyDescriptionsWon;
    public string[] finishConvoyDescriptionsLost;
    public string[] finishAmbushDescriptionsWon;
    public string[] finishAmbushDescriptionsLost;

    public AnimationCurve convoyFightStrength;
    public AnimationCurve ambushFightStrength;

    /// <summary>
    /// Other code reads this flag. It stays false while a choice screen or result screen is waiting
    /// for the player.
    /// </summary>
    public bool finishedDeciding { get; private set; }

    bool isResearch;

    MapNode mapNode;
    CampaignFleet campaignFleet;

    public void ShowDistress(MapNode mapNode, CampaignFleet campaignFleet) {
        enterDistressObject.SetActive(true);
        finishDistressObject.SetActive(false);

        this.campaignFleet = campaignFleet;
        this.mapNode = mapNode;

        gameObject.SetActive(true);
        finishedDeciding = false;

        // Ambush nodes always give the ambush choice; research versus convoy is rolled only on the
        // other nodes.
        if (mapNode.isAmbush) {
            ShowAmbush();

        } else {
            // Random.value lies in [0, 1], so a chance of 0.25 picks research about one time in
            // four.
            if (Random.value < CampaignConfig.instance.distressResearchChance) {
                ShowResearch();
            } else {
                ShowConvoy();
            }
        }

      
    }

    public void HandleFinishedDistress(MapNode targetNode, CampaignFleet attacker, bool playerVictory) {
        gameObject.SetActive(true);
        campaignFleet = attacker;
        mapNode = targetNode;

        attacker.ShowMoveToNode(targetNode, true);

        StartCoroutine(ShowResults(playerVictory));
    }

    void ShowAmbush() {
        title.text = ambushTitle;
        // Every description array is indexed by the race enum's integer value, so it needs an item
        // for each race that can reach it.
        description.text = ambushDescriptions[(int)campaignFleet.race];

        // Insurgency fleets get their own ambush controls; every other race shares ambushUi.
        ambushUi.SetActive(campaignFleet.race != Race.Type.Insurgency);
        insurgencyAmbushUi.SetActive(campaignFleet.race == Race.Type.Insurgency);
        researchUi.SetActive(false);
        convoyUi.SetActive(false);
    }
    void ShowResearch() {
        title.text = researchTitle;
        description.text = researchDescriptions[(int)campaignFleet.race];

        ambushUi.SetActive(false);
        insurgencyAmbushUi.SetActive(false);
        researchUi.SetActive(true);
        convoyUi.SetActive(false);
    }

    void ShowConvoy() {
        title.text = convoyTitle;
        description.text = convoyDescriptions[(int)campaignFleet.race];
        
        ambushUi.SetActive(false);
        insurgencyAmbushUi.SetActive(false);
        researchUi.SetActive(false);
        convoyUi.SetActive(true);
    }

    public void FightAmbush() {
        // The curve maps fleet strength to the fight's defensive strength, rounded to a whole
        // number. A curve value of 12.6 becomes 13.
        mapNode.defensiveStrength = Mathf.RoundToInt(ambushFightStrength.Evaluate(campaignFleet.strength));

        Cleanup();
    }

    public void BypassAmbush() {
        Cleanup();
    }

    public void IgnoreConvoy() {
        Cleanup();
    }

    public void HelpConvoy() {
        mapNode.defensiveStrength = Mathf.RoundToInt(convoyFightStrength.Evaluate(campaignFleet.strength));
        Cleanup();
    }

    public void RecieveResearch() {
        // The reward goes to the player's race, whichever race the fleet belongs to.
        CampaignPlayerManager.instance.GetPlayerRace().research.FinishCurrent();
        Cleanup();
    }

    void Cleanup() {
        gameObject.SetActive(false);
        finishedDeciding = true;
    }

    public void CloseResults() {
        finishedDeciding = true;
    }

    IEnumerator ShowResults(bool won) {
        // This is reset here so the wait loop below blocks until CloseResults sets it again.
        finishedDeciding = false;
        enterDistressObject.SetActive(false);
        finishDistressObject.SetActive(true);
        bool isConvoy = !mapNode.isAmbush;
        // Only a lost ambush destroys the fleet. A lost convoy still continues into the capture
        // branch below.
        bool destroyingFleet = !isConvoy && !won;

        if (won) {
            finishTitle.text = isConvoy ? finishConvoyTitleWon : finishAmbushTitleWon;
            finishDescription.text = isConvoy ? finishConvoyDescriptionsWon[(int)campaignFleet.race] : finishAmbushDescriptionsWon[(int)campaignFleet.race];
            SoundConfig.instance.PlayUiSound(SoundConfig.Type.GameStart);
        } else {
            finishTitle.text = isConvoy ? finishConvoyTitleLost : finishAmbushTitleLost;
            finishDescription.text = isConvoy ?  finishConvoyDescriptionsLost[(int)campaignFleet.race] : finishAmbushDescriptionsLost[(int)campaignFleet.race];
            SoundConfig.instance.PlayUiSound(SoundConfig.Type.GameOverLoser);
        }

        // Waits one frame per pass until the player closes the results.
        while (!finishedDeciding) {
            yield return null;
        }

        if (destroyingFleet) {
            Destroy(campaignFleet.gameObject);
        } else {
            // The node's defence is cleared, the node is given to the fleet's race, its distress
            // is cleared and the fleet moves onto it.
            mapNode.defensiveStrength = 0;
            mapNode.ChangeRace(campaignFleet.race);
            mapNode.ClearDistress();
            campaignFleet.MoveToNode(mapNode, true);
        }


        if (isConvoy && won) {
            // The strength is truncated before multiplying. At 10 credits per point, a strength of
            // 7.8 gives 7 × 10 = 70 credits.
            int credits = CampaignConfig.instance.distressCreditsPerFleetPoint * (int)campaignFleet.strength;
            CampaignMapManager.instance.GetCampaignRace(campaignFleet.race).raceEconomy.ChangeCredits(credits);
            CampaignMapAlert.CreateAlert(CampaignUiConfig.instance.lootAlertPrefab, mapNode, "+" + credits.ToString());
        }
        CampaignConflictManager.instance.ReturnCameraToStart();
        gameObject.SetActive(false);
    }
}
