/*
 * Shows the outcome of a resolved conflict and hands the result back when closed. DisplayConflict
 * stores the node, attacker, result and callback, then draws both sides once as the first display.
 * It then lets the ad panel try to offer a reward, which can redraw through RefreshAppearance.
 * UpdateAppearance places each side by whether its race is the player's and turns on the winner
 * banner. Close hides the panel and passes the stored result to the callback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class ConflictResolutionPanel : MonoBehaviour
{
    public ConflictInfoSidePanel playerPanel;
    public ConflictInfoSidePanel enemyPanel;
    public ConflictResolutionAdPanel adPanel;
    public GameObject playerWon;
    public GameObject enemyWon;

    private MapNode node;
    private CampaignFleet attacker;
    private ConflictResult result;
    private System.Action<ConflictResult> callback;

	public void DisplayConflict(MapNode node, CampaignFleet attacker, ConflictResult result, System.Action<ConflictResult> callback)
    {
        this.result = result;
        this.node = node;
        this.attacker = attacker;

        gameObject.SetActive(true);
        transform.parent.gameObject.SetActive(true);
        this.callback = callback;

        // Drawn before the ad attempt so the first display counts experience and sends the
        // analytics event.
        UpdateAppearance(true);

        adPanel.AttemptShowReward(result, RefreshAppearance);
	}

    /// <summary>
    /// A redraw after the ad panel's reward; passing false leaves out experience and skips
    /// analytics.
    /// </summary>
    private void RefreshAppearance()
    {
        UpdateAppearance(false);
    }

    private void UpdateAppearance(bool isFirst = true)
    {
        if (attacker.race == CampaignPlayerManager.instance.playerRace)
        {
            playerPanel.DisplayConflictResults(attacker.race, result, true, isFirst);
            enemyPanel.DisplayConflictResults(node.owner, result, false, isFirst);
            // Any result type other than Lost is a win for the attacker, so the banners swap when
            // the player is the defender.
            playerWon.SetActive(result.type != ConflictResult.Type.Lost);
            enemyWon.SetActive(result.type == ConflictResult.Type.Lost);
        }
        else
        {
            enemyPanel.DisplayConflictResults(attacker.race, result, true, isFirst);
            playerPanel.DisplayConflictResults(node.owner, result, false, isFirst);
            playerWon.SetActive(result.type == ConflictResult.Type.Lost);
            enemyWon.SetActive(result.type != ConflictResult.Type.Lost);
        }


        ////////ANALYTICS!!////////

        string eventName = "campaign_battle_won";

        
        // Reads the banner state set just above, so this must stay after the SetActive calls; it
        // is sent for the first display only, not on a refresh.
        var parameters = new Dictionary<string, object> { { "won", playerWon.gameObject.activeInHierarchy }, { "turn", CampaignTurnManager.instance.turnNumber } };

        if (isFirst)
        {
            Analytics.CustomEvent(eventName, parameters);
        }


        ///////////////////////////

    }

    public void Close()
    {
        gameObject.SetActive(false);
        transform.parent.gameObject.SetActive(false);
        callback(result);

      

    }
}
