/*
 * Owns the list of active event alerts in the campaign and decides what happens when one is
 * selected. AddAlert drops null or suppressed popups and refreshes a matching entry instead of
 * adding a duplicate. Otherwise it instantiates the alert prefab under the grid and hands it
 * SelectAlert and RemoveAlert as callbacks. Alerts leave the list through that remove callback
 * before their own fade-out ends. At the end of each order phase all alerts are dismissed. Every
 * frame, the swipe hint shows only while there are alerts and none of them must remain until
 * interaction.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventPopupAlertPanel : MonoBehaviour
{
    /// <summary>
    /// Entries are removed through the alerts' remove callback before their GameObjects are
    /// destroyed.
    /// </summary>
    private List<EventPopupAlert> alerts = new List<EventPopupAlert>();
    public GameObject grid;
    public GameObject swipeText;

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy so the static event keeps no reference to a
        // destroyed panel.
        CampaignTurnManager.OnFinishOrderPhase += CleanupAlerts;
    }

    private void OnDestroy()
    {
        CampaignTurnManager.OnFinishOrderPhase -= CleanupAlerts;
    }

    private void Update()
    {
        bool showText = alerts.Count > 0;

        if (showText)
        {
            for (int i = 0; i < alerts.Count; i++)
            {
                // A single alert that must remain until interaction hides the hint for the whole
                // list.
                if (alerts[i] != null && alerts[i].popup != null && alerts[i].popup.remainsUntilInteraction)
                {
                    showText = false;
                }
            }
        }
        

        swipeText.SetActive(showText);
    }

    private void CleanupAlerts(Race.Type race)
    {
        // Iterates over a copy because each RemoveAlert calls back into
        // RemoveAlert(EventPopupAlert), which shrinks alerts during the loop.
        List<EventPopupAlert> alertsCopy = new List<EventPopupAlert>(alerts);

        for (int i = 0; i < alertsCopy.Count; i++)
        {
            alertsCopy[i].RemoveAlert();
        }
    }

    /// <summary>
    /// Destroys alerts at once, without their fade-out or remove callbacks, then empties the list.
    /// </summary>
    public void Clean()
    {
        for(int i = 0; i < alerts.Count; i++)
        {
            Destroy(alerts[i].gameObject);
        }
        alerts.Clear();
        UpdateAppearance();
    }

    public void RemoveAlert(EventPopupAlert alert)
    {
        int index = alerts.IndexOf(alert);
        if(index != -1)
        {
            alerts.RemoveAt(index);
        }

        UpdateAppearance();
    }

    public void AddAlert(CampaignEventPopup popup, int[] values = null)
    {
        if (popup == null)
        {
            Debug.LogError("event not found");
            return;
        }

        if(popup.suppressed)
        {
            return;
        }

        for(int i = 0; i < alerts.Count; i++)
        {
            // values is compared by reference, so a new array with equal contents still creates a
            // separate alert, while two calls with null values match each other.
            if (alerts[i].popup == popup && alerts[i].values == values)
            {
                alerts[i].UpdateAlert();
                return;
            }
        }

        CreateAlert(popup, values);
        UpdateAppearance();
    }

    private void CreateAlert(CampaignEventPopup popup, int[] values)
    {
        GameObject go = Instantiate(CampaignUiConfig.instance.popupAlertPrefab);
        // The alert receives this panel's SelectAlert and RemoveAlert, so its clicks and
        // dismissals come back here.
        go.GetComponent<EventPopupAlert>().Init(popup, values, SelectAlert, RemoveAlert);
        go.transform.SetParent(grid.transform, false);
        alerts.Add(go.GetComponent<EventPopupAlert>());
    }

    /// <summary>
    /// Dismisses only the first alert whose popup has the given type, with its full fade-out.
    /// </summary>
    public void RemoveAlert(CampaignEventPopup.Type type)
    {
        for(int i = 0; i < alerts.Count; i++)
        {
            if(alerts[i].popup.type == type)
            {
                alerts[i].RemoveAlert();
                return;
            }
        }
    }

    private void UpdateAppearance()
    {
    }

    private void SelectAlert(EventPopupAlert alert)
    {
        // Each popup type opens its own panel, tutorial or map view; any type not listed does
        // nothing here apart from the removal step below.
        switch (alert.popup.type)
        {
            case CampaignEventPopup.Type.ResearchAvailable:
                CampaignUIManager.instance.researchPanel.Display();
                break;
            case CampaignEventPopup.Type.ResearchFinished:
                // Relies on values[0] and values[1] being set as for ResearchFinished alerts.
                CampaignUIManager.instance.researchPanel.ShowFinishedResearch(alert.values[0], (ResearchPath.Type)alert.values[1]);
                break;
            case CampaignEventPopup.Type.SelectHomeworld:
                CampaignEventPopupManager.instance.SnapToNode(CampaignPlayerManager.instance.GetPlayerRace().homeworld, true, true);
                CampaignOrderManager.instance.phasePanel.ShowPhase(alert.popup.panelPopupText);
                break;
            case CampaignEventPopup.Type.ConqueredSystem:
                CampaignEventPopupManager.instance.conquerTutorial.SetActive(true);
                CampaignEventPopupManager.instance.SnapToNode(CampaignMapManager.instance.mapNodeDict[alert.values[0]], false, true);
                break;
            case CampaignEventPopup.Type.ConstructFleet:
                CampaignEventPopupManager.instance.buildFleetTutorial.SetActive(true);
                break;
            case CampaignEventPopup.Type.FleetAvailableForMove:
                CampaignEventPopupManager.instance.ShowAvailableShipMove();
                break;
            case CampaignEventPopup.Type.PirateBase:
                CampaignEventPopupManager.instance.pirateBaseTutorial.SetActive(true);
                break;
            case CampaignEventPopup.Type.AllActionsFinished:
                CampaignEventPopupManager.instance.endTurnTutorial.SetActive(true);
                break;
            case CampaignEventPopup.Type.CruiserUnlocked:
                CampaignEventPopupManager.instance.cruiserTutorial.SetActive(true);
                break;
            case CampaignEventPopup.Type.CapitalUnlocked:
                CampaignEventPopupManager.instance.capitalTutorial.SetActive(true);
                break;
            case CampaignEventPopup.Type.BuildingsAvailable:
                CampaignEventPopupManager.instance.ShowPotentialBuildings();
                break;
            case CampaignEventPopup.Type.BuildStructure:
                CampaignEventPopupManager.instance.buildingAvailableTutorial.SetActive(true);
                break;
            case CampaignEventPopup.Type.BuildStructureUpgrade:
                // The upgrade tutorial shows only the first time; later selections just highlight
                // the possible upgrades.
                if(!alert.popup.used)
                {
                    CampaignEventPopupManager.instance.upgradeTutorial.SetActive(true);
                }
                CampaignEventPopupManager.instance.ShowPotentialUpgrades();
                alert.popup.used = true;
                break;
            case CampaignEventPopup.Type.UpgradeResearchUnlocked:
                CampaignEventPopupManager.instance.upgradeResearchTutorial.SetActive(true);
                break;
            case CampaignEventPopup.Type.IncomeEarned:
                CampaignUIManager.instance.raceFinancePanel.ShowEconomyPanel();
                break;
            case CampaignEventPopup.Type.MineStructure:
                CampaignEventPopupManager.instance.mineTutorial.SetActive(true);
                break;
            case CampaignEventPopup.Type.ColonyStructure:
                CampaignEventPopupManager.instance.colonyTutorial.SetActive(true);
                break;
            case CampaignEventPopup.Type.ResearchStructure:
                CampaignEventPopupManager.instance.researchBuildingTutorial.SetActive(true);
                break;
            case CampaignEventPopup.Type.FortressStructure:
                CampaignEventPopupManager.instance.outpostTutorial.SetActive(true);
                break;
            case CampaignEventPopup.Type.SystemLost:
                CampaignEventPopupManager.instance.ShowLostSystems(alert.values);
                break;
            case CampaignEventPopup.Type.FleetDamaged:
                CampaignFleet fleet = CampaignPlayerManager.instance.GetFleetById(alert.values[0]);
                CampaignEventPopupManager.instance.fleetDamagedTutorial.SetActive(true);
                // If the fleet id no longer resolves, only the tutorial shows, with no highlight
                // and no camera snap.
                if(fleet != null)
                {
                    Instantiate(CampaignUiConfig.instance.nodLostHighlightPrefab, fleet.currentNode.position, CampaignUiConfig.instance.nodLostHighlightPrefab.transform.rotation);
                    CampaignEventPopupManager.instance.SnapToNode(fleet.currentNode, false, true);
                }
                break;
            case CampaignEventPopup.Type.EnemySpotted:
                CampaignEventPopupManager.instance.ShowEnemiesInSight();
                break;
        }


        // Alerts that must remain until interaction stay listed after selection; all others are
        // dismissed.
        if(!alert.popup.remainsUntilInteraction)
        {
            alert.RemoveAlert();
        }
    }
}
