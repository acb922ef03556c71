/*
 * Shows the pre-battle panel for a conflict at a map node and routes the player's choice back
 * through callbacks supplied by the caller. DisplayConflict stores the three callbacks and fills
 * the player-side and enemy-side panels. Each fleet goes on a side by whether its race is the
 * player's, not by its attacker or defender role. It also sets the win-chance slider from the
 * player's point of view and starts a coroutine that holds the camera still. UseAutoresolve,
 * GoIntoBattleMode and Retreat each log an analytics event and invoke their stored callback, so
 * DisplayConflict must run before any of them.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Analytics;


public class ConflictInfoPanel : MonoBehaviour
{
    public Button retreatButton;
    public ConflictInfoSidePanel playerPanel;
    public ConflictInfoSidePanel enemyPanel;
    public Slider chanceSlider;

    private System.Action autoCallback;
    private System.Action battleCallback;
    private System.Action retreatCallback;

    public void DisplayConflict(MapNode node, CampaignFleet attacker, System.Action autoCallback, System.Action battleCallback, System.Action retreatCallback)
    {
        gameObject.SetActive(true);
        transform.parent.gameObject.SetActive(true);
        this.autoCallback = autoCallback;
        this.battleCallback = battleCallback;
        this.retreatCallback = retreatCallback;

        // When no defending fleet is returned, the node's own current fleet is shown as the
        // defender.
        CampaignFleet defendingFleet = CampaignConflictManager.instance.GetDefendingFleet(node);

        if (attacker.race == CampaignPlayerManager.instance.playerRace)
        {
            playerPanel.DisplayConflict(attacker.race, attacker.GetCustomFleet());

            if (defendingFleet != null)
            {
                enemyPanel.DisplayConflict(node.owner, defendingFleet.GetCustomFleet());
            }
            else
            {
                enemyPanel.DisplayConflict(node.owner, node.GetCurrentFleet());
            }
        }
        else
        {
            enemyPanel.DisplayConflict(attacker.race, attacker.GetCustomFleet());

            if (defendingFleet != null)
            {
                playerPanel.DisplayConflict(node.owner, defendingFleet.GetCustomFleet());
            }
            else
            {
                playerPanel.DisplayConflict(node.owner, node.GetCurrentFleet());
            }
                   
        }

        // The manager gives the attacker's chance, and it is flipped when the player defends so
        // the slider always shows the player's odds; for example, 0.7 for an enemy attacker
        // displays 0.3.
        float winChance = CampaignConflictManager.instance.DetermineChanceOfAttackerWin(attacker, node);
        if (attacker.race == CampaignPlayerManager.instance.playerRace)
        {
            chanceSlider.value = winChance;
        }
        else
        {
            chanceSlider.value = 1 - winChance;
        }
        

        // Retreat is offered only when the player attacks a node it doesn't own and the conflict
        // is not an ambush.
        retreatButton.interactable = (node.owner != CampaignPlayerManager.instance.playerRace && !node.isAmbush);

        

        // Captures the camera target and zoom as they are now and reapplies them every frame. The
        // view stays on the conflict until this object is deactivated, which stops the coroutine.
        StartCoroutine(ZoomOntoConflict(CameraRig.instance.target, CameraRig.instance.zoomTarget));

    }

    private IEnumerator ZoomOntoConflict(Vector3 target, float zoom)
    {
        while (true)
        {
            CameraRig.instance.SetTarget(target);
            CameraRig.instance.SetZoomTarget(zoom);

            yield return null;
        }
    }

    public void UseAutoresolve()
    {
        ////////ANALYTICS!!////////

        string eventName = "campaign_battle_option";
        var parameters = new Dictionary<string, object> { { "type_used", "autoresolve" } };
        Analytics.CustomEvent(eventName, parameters);

        ///////////////////////////

        gameObject.SetActive(false);
        transform.parent.gameObject.SetActive(false);
        


        autoCallback();
    }

    /// <summary>
    /// Unlike the other two choices, this one does not hide the panel before invoking its callback.
    /// </summary>
    public void GoIntoBattleMode()
    {
        ////////ANALYTICS!!////////

        string eventName = "campaign_battle_option";
        var parameters = new Dictionary<string, object> { { "type_used", "battle" } };
        Analytics.CustomEvent(eventName, parameters);

        ///////////////////////////

        battleCallback();
    }

    public void Retreat()
    {
        ////////ANALYTICS!!////////

        string eventName = "campaign_battle_option";
        var parameters = new Dictionary<string, object> { { "type_used", "retreat" } };
        Analytics.CustomEvent(eventName, parameters);

        ///////////////////////////

        gameObject.SetActive(false);
        transform.parent.gameObject.SetActive(false);
        retreatCallback();
    }

    private void Update()
    {

    }
}
