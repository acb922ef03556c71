/*
 * Turns campaign events into tutorial hints and alerts. Turn, selection, research and combat code
 * call its public methods. Each method looks up a popup entry by type from CampaignUiConfig and
 * either queues that entry on the UI alert panel, often with an int array note of node ids, fleet
 * ids or counts, or switches on a tutorial GameObject. The suppressed, used and
 * remainsUntilInteraction flags on those entries decide what appears, and several paths run only
 * on the first turn. HandleStartTurn fans out into the per-turn checks. Two coroutines poll the
 * player's fleets and research until a condition holds, then raise AllActionsFinished. Highlight
 * prefabs are spawned at node positions to point out builds, upgrades, enemies and lost systems.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Other campaign classes reach this component through the static instance rather than through a
/// reference of their own.
/// </summary>
public class CampaignEventPopupManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check for an existing value, so the component that awakens last is
    /// the one the static reference holds.
    /// </summary>
    public static CampaignEventPopupManager instance;

    /// <summary>
    /// Stays false only while WatchForFirstTurn is polling; it is true at every other time.
    /// </summary>
    public bool finishedFirstTurn { get; private set; }

    /// <summary>
    /// These scene objects are switched on directly by the Show and Check methods, not queued on
    /// the alert panel, and this class never switches them off.
    /// </summary>
    public GameObject conquerTutorial;
    public GameObject buildFleetTutorial;
    public GameObject moveFleetTutorial;
    public GameObject pirateBaseTutorial;
    public GameObject researchTutorial;
    public GameObject endTurnTutorial;
    public GameObject cruiserTutorial;
    public GameObject capitalTutorial;
    public GameObject buildingAvailableTutorial;
    public GameObject buildingScreenTutorial;
    public GameObject upgradeTutorial;
    public GameObject upgradeResearchTutorial;
    public GameObject mineTutorial;
    public GameObject colonyTutorial;
    public GameObject outpostTutorial;
    public GameObject researchBuildingTutorial;
    public GameObject fleetDamagedTutorial;
    public GameObject buildFleetScreenTutorial;
    public GameObject enemySpottedTutorial;

    void Awake ()
    {
        instance = this;
        // Starting at true means the first turn reads as done unless WatchFirstTurn actually
        // starts the watcher, for example when play begins on a later turn.
        finishedFirstTurn = true;
    }

    public void WatchFirstTurn()
    {
        // Each qualifying call starts a new coroutine, so calling this twice on the first turn
        // runs two watchers, and each raises its own alert.
        if(CampaignTurnManager.instance.turnNumber == CampaignTurnManager.FIRST_TURN)
            StartCoroutine(WatchForFirstTurn());
    }


    IEnumerator WatchForFirstTurn()
    {
        // Cleared before polling so that readers of finishedFirstTurn see the first turn as
        // unfinished for as long as the watcher runs.
        finishedFirstTurn = false;

        while(!finishedFirstTurn)
        {
            // Re-evaluated once per frame. It needs at least one player fleet to exist and
            // research to be in progress; with zero fleets the loop keeps waiting.
            finishedFirstTurn = CampaignPlayerManager.instance.GetPlayerRace().raceAi.GetFleets().Count > 0 && CampaignPlayerManager.instance.GetPlayerRace().research.currentlyResearching;
            yield return null;
        }

        // Raised once, when the loop exits, and the coroutine then ends.
        CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.AllActionsFinished), null);
    }

    IEnumerator WatchForFinishedShipActions()
    {
        // The flag is set on the entry returned for this type, so it also applies to the
        // AllActionsFinished alert raised by WatchForFirstTurn. It is true only when this watcher
        // starts on the first turn.
        CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.AllActionsFinished).remainsUntilInteraction = CampaignTurnManager.instance.turnNumber == CampaignTurnManager.FIRST_TURN;

        bool finished = false;

        while(!finished)
        {
            // Checks happen only during the player's turn; otherwise the watcher waits here one
            // frame at a time.
            while(!CampaignTurnManager.instance.IsPlayersTurn())
            {
                yield return null;
            }

            // Starts true, so an empty fleet list counts as all fleets finished and only research
            // decides the outcome.
            bool allFleetsFinished = true;
            bool researchDone = CampaignPlayerManager.instance.GetPlayerRace().research.currentlyResearching;

            List<CampaignFleet> fleets = CampaignPlayerManager.instance.GetPlayerRace().raceAi.GetFleets();

            for(int i = 0; i < fleets.Count;i ++)
            {
                if(!fleets[i].hasActed)
                    allFleetsFinished = false;
            }

            // Example: three fleets with one not yet acted gives false, so the check repeats 0.1
            // seconds later; with zero fleets and research in progress it gives true.
            finished = allFleetsFinished && researchDone;

            // WaitForSeconds uses scaled game time, so pausing time scale also stalls this check.
            yield return new WaitForSeconds(0.1f);
        }

        // After this alert the coroutine ends, so another watch needs a new StartCoroutine, which
        // RefreshHints provides.
        CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.AllActionsFinished), null);
    }

    public void ShowFinishedResearch()
    {
        // Uses whatever entry the research component reports as current at the moment of the call,
        // so call order relative to advancing research matters.
        ResearchEntry researchEntry = CampaignPlayerManager.instance.GetPlayerRace().research.GetCurrentResearch();

        // The note holds the unlock level followed by the path type as an int. For example, a
        // ship-unlock entry at level 2 gives {2, (int)ShipUnlocks}.
        int[] note = {researchEntry.currentUnlockLevel, (int)researchEntry.researchPath.type};

        CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.ResearchFinished), note);

        // Ship unlocks at level 1 add CruiserUnlocked and at level 2 add CapitalUnlocked; other
        // levels add nothing more. Building-upgrade paths add UpgradeResearchUnlocked.
        if(researchEntry.researchPath.type == ResearchPath.Type.ShipUnlocks)
        {
            if(note[0] == 1)
            {
                CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.CruiserUnlocked), null);
            }else if(note[0] == 2)
            {
                CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.CapitalUnlocked), null);
            }
        }else if(researchEntry.researchPath.IsBuildingUpgrade())
        {
            CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.UpgradeResearchUnlocked), null);
        }
    }

    public void ShowPurchaseBuilding(MapNode mapNode)
    {
        // Only nodes at rank 0 get a structure hint. Node types not listed in the switch fall
        // through with no alert.
        if(mapNode.rank != 0)
            return;

        switch (mapNode.type)
        {
            case MapNode.Type.Base:
                CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.FortressStructure), null);
                break;
            case MapNode.Type.Mine:
                CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.MineStructure), null);
                break;
            case MapNode.Type.Planet:
                CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.ColonyStructure), null);
                break;
            case MapNode.Type.Research:
                CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.ResearchStructure), null);
                break;
        }
    }

    /// <summary>
    /// The lists hold popup types saved as ints, and each is cast back to the enum. Types with no
    /// entry are skipped. Flags are only set to true here, never cleared.
    /// </summary>
    public void LoadSuppressed(List<int> suppressedTutorialHints, List<int> usedTutorialHints)
    {
        for(int i = 0; i < suppressedTutorialHints.Count; i++)
        {
            CampaignEventPopup popup = CampaignUiConfig.instance.GetCampaignPopup((CampaignEventPopup.Type) suppressedTutorialHints[i]);
           
            if(popup != null)
                popup.suppressed = true;
        }

        for(int i = 0; i < usedTutorialHints.Count; i++)
        {
            CampaignEventPopup popup = CampaignUiConfig.instance.GetCampaignPopup((CampaignEventPopup.Type) usedTutorialHints[i]);
           
            if(popup != null)
                popup.used = true;
        }
    }

    public void HandleLostSystems(List<MapNode> lostSystems)
    {
        // One id per lost node, in list order. An empty list still raises the alert, with an empty
        // note.
        int[] notes = new int[lostSystems.Count];

        for(int i = 0; i < lostSystems.Count; i++)
            notes[i] = lostSystems[i].id;

        CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.SystemLost), notes);
    }

    public void ShowOpenedBuildFleetScreen()
    {
        // This only reads the suppressed flag and never sets it, so the tutorial reappears on each
        // opening until something else suppresses the entry.
        if(!CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.BuildFleetScreen).suppressed)
            buildFleetScreenTutorial.SetActive(true);
    }

    public void HandleEnemiesInSight(bool startOfTurn, List<MapNode> enemyNodes)
    {
       // Outside the player's turn nothing is built or raised.
       if(!CampaignTurnManager.instance.IsPlayersTurn())
            return;

        int[] notes = new int[enemyNodes.Count];

        for(int i = 0; i < enemyNodes.Count; i ++)
            notes[i] = enemyNodes[i].id;

        // At the start of a turn the alert is always raised. Mid-turn it is raised only until
        // EnemySpotted is marked used: startOfTurn false with used true adds nothing.
        if(startOfTurn || !CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.EnemySpotted).used)
            CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.EnemySpotted), notes);
    }

    public void ShowEnemiesInSight()
    {
        // The used flag gates only the tutorial object; the highlights below are spawned on every
        // call.
        if(!CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.EnemySpotted).used)
            enemySpottedTutorial.SetActive(true);


        for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i ++)
        {
            // An enemy counts as spotted when a node not owned by the player has occupiers and its
            // sight status is Visible. CheckSeesEnemies uses the same test, so keep the two in
            // step.
            if(CampaignMapManager.instance.mapNodes[i].mapNodeObject.GetSightStatus() == CampaignSightInfo.SightStatus.Visible
                && CampaignMapManager.instance.mapNodes[i].owner != CampaignPlayerManager.instance.playerRace
                && CampaignMapManager.instance.mapNodes[i].occupiers.Count > 0)
            {
                // One highlight per matching node, using the prefab's own rotation. The spawned
                // objects are not tracked here, so any cleanup happens elsewhere.
                Instantiate(CampaignUiConfig.instance.nodLostHighlightPrefab, CampaignMapManager.instance.mapNodes[i].position, CampaignUiConfig.instance.nodLostHighlightPrefab.transform.rotation);
            }
        }
    }

    public void ShowLostSystems(int[] mapNodeIds)
    {
        // The ids are resolved through mapNodeDict, matching the node ids that HandleLostSystems
        // packs into the SystemLost note.
        for(int i = 0; i < mapNodeIds.Length;i ++)
            Instantiate(CampaignUiConfig.instance.nodLostHighlightPrefab, CampaignMapManager.instance.mapNodeDict[mapNodeIds[i]].position, CampaignUiConfig.instance.nodLostHighlightPrefab.transform.rotation);
    }

    public void RefreshHints()
    {
        // Clears suppressed on every popup entry but leaves the used flags as they are.
        for(int i = 0; i < CampaignUiConfig.instance.popups.Length; i ++)
            CampaignUiConfig.instance.popups[i].suppressed = false;

         // Each call starts another watcher, so repeated refreshes can leave several watchers
         // running, each raising AllActionsFinished once.
         StartCoroutine(WatchForFinishedShipActions());
    }

    public void HandleFleetDamaged(CampaignFleet fleet)
    {
        // A single-element note carrying the damaged fleet's id.
        int[] note = {fleet.id};

        CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.FleetDamaged), note);
    }

    public void CloseResearchScreen()
    {
        // On the first turn, closing the screen without choosing research re-raises the research
        // hint after unsuppressing it. Otherwise the hint is taken off the panel.
        if(!CampaignPlayerManager.instance.GetPlayerRace().research.currentlyResearching && CampaignTurnManager.instance.turnNumber == CampaignTurnManager.FIRST_TURN)
        {
            CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.ResearchAvailable).suppressed = false;
            ShowAvailableResearch();
        }else
        {
            CampaignUIManager.instance.eventPopupAlertPanel.RemoveAlert(CampaignEventPopup.Type.ResearchAvailable);
        }
    }

    public void ShowAvailableResearch()
    {       
        // The hint stays until interaction only on the first turn.
        CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.ResearchAvailable).remainsUntilInteraction = CampaignTurnManager.instance.turnNumber == CampaignTurnManager.FIRST_TURN;
        // Raised only after SelectHomeworld is suppressed, which HandleBuildFleet does after the
        // first fleet is built, so the research hint follows the homeworld steps.
        if(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.SelectHomeworld).suppressed)
            CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.ResearchAvailable), null);
    }

    public void ShowIncome(int income)
    {
        // No income alert on the first turn. On later turns the note carries the amount, for
        // example {120}.
        if(CampaignTurnManager.instance.turnNumber != CampaignTurnManager.FIRST_TURN)
        {
            int[] note = {income};

            CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.IncomeEarned), note);
        }
    }

    public void CheckOpenedResearchScreen()
    {
        if(!CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.ResearchScreenOpened).suppressed)
            researchTutorial.SetActive(true);
    }

    public void ShowSelectHomeworld()
    {
        // Also reached from HandleStartTurn and HandleReleaseSelection, but only ever raised on
        // the first turn.
        if(CampaignTurnManager.instance.turnNumber == CampaignTurnManager.FIRST_TURN)
            CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.SelectHomeworld), null);
    }

    public void ShowBuildingScreenTutorial()
    {
        if(!CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.BuildingScreen).suppressed)
            buildingScreenTutorial.SetActive(true);
    }

    public void SnapToNode(MapNode mapNode, bool displayHighlight, bool zoom)
    {
        // A null node is ignored, so callers can pass a fleet's current node without checking it.
        if(mapNode == null)
            return;

        CameraRig.instance.SetTarget(mapNode.position);

        // Zooming resets to the rig's startZoom rather than to the current zoom level.
        if(zoom)
            CameraRig.instance.SetZoomTarget(CameraRig.instance.startZoom);

        if(displayHighlight)
        {
            CampaignUiConfig.instance.HighlightNode(mapNode);
        }
    }

    public void HandleStartTurn()
    {
        // The order is the first-turn watcher, the homeworld hint, the fleet hint, the building
        // hints and then the enemy check; each step adds its own alerts.
        WatchFirstTurn();
        ShowSelectHomeworld();
        ShowAllAvaiableShipsForMove();
        ShowAlertPotentialBuildings();
        CheckSeesEnemies();

    }

    /// <summary>
    /// Uses the same visible, unowned, occupied test as ShowEnemiesInSight, and passes startOfTurn
    /// true so the alert appears even once EnemySpotted is used.
    /// </summary>
    void CheckSeesEnemies()
    {
        List<MapNode> enemyNodes = new List<MapNode>();

        for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i ++)
        {
                if( CampaignMapManager.instance.mapNodes[i].owner != CampaignPlayerManager.instance.playerRace
                    &&  CampaignMapManager.instance.mapNodes[i].mapNodeObject.GetSightStatus() == CampaignSightInfo.SightStatus.Visible
                    && CampaignMapManager.instance.mapNodes[i].occupiers.Count > 0)
                {
                    enemyNodes.Add(CampaignMapManager.instance.mapNodes[i]);
                }
        }

        // When no enemy is visible, no alert is raised.
        if(enemyNodes.Count > 0)
            HandleEnemiesInSight(true, enemyNodes);

    }

    /// <summary>
    /// Counts owned nodes that have not acted. Because of the else-if, a node that can be built on
    /// counts only as a build even if it can also be upgraded. Example: two buildable nodes and one
    /// upgrade-only node give notes {2} and {1}.
    /// </summary>
    void ShowAlertPotentialBuildings()
    {
        int buildCount = 0;
        int upgradeCount = 0;

        for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i ++)
        {
            if(CampaignMapManager.instance.mapNodes[i].owner == CampaignPlayerManager.instance.playerRace)
            {
                if(CampaignMapManager.instance.mapNodes[i].CanBuildOn() && !CampaignMapManager.instance.mapNodes[i].hasActed)
                {
                    buildCount ++;
                }else if(CampaignMapManager.instance.mapNodes[i].CanUpgrade() && !CampaignMapManager.instance.mapNodes[i].hasActed)
                {
                    upgradeCount ++;
                }
            }
        }

        int[] buildNote = {buildCount};
        int[] upgradeNote = {upgradeCount};

        if(buildCount > 0)
            CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.BuildingsAvailable), buildNote);


        if(upgradeCount > 0)
            CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.BuildStructureUpgrade), upgradeNote);
    }

    /// <summary>
    /// Highlights every owned, unacted node that can be built on, using the build highlight prefab.
    /// </summary>
    public void ShowPotentialBuildings()
    {
        for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i ++)
        {
            if(  CampaignMapManager.instance.mapNodes[i].owner == CampaignPlayerManager.instance.playerRace
                && CampaignMapManager.instance.mapNodes[i].CanBuildOn()
                && !CampaignMapManager.instance.mapNodes[i].hasActed)
            {
                Instantiate(CampaignUiConfig.instance.nodeBuildHighlightPrefab, CampaignMapManager.instance.mapNodes[i].position, CampaignUiConfig.instance.nodeBuildHighlightPrefab.transform.rotation);
            }
        }
    }

    /// <summary>
    /// Uses the same prefab as builds. Unlike the count above, a node that is both buildable and
    /// upgradable gets a highlight from each method.
    /// </summary>
    public void ShowPotentialUpgrades()
    {
        for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i ++)
        {
            if(  CampaignMapManager.instance.mapNodes[i].owner == CampaignPlayerManager.instance.playerRace
                && CampaignMapManager.instance.mapNodes[i].CanUpgrade()
                && !CampaignMapManager.instance.mapNodes[i].hasActed)
            {
                Instantiate(CampaignUiConfig.instance.nodeBuildHighlightPrefab, CampaignMapManager.instance.mapNodes[i].position, CampaignUiConfig.instance.nodeBuildHighlightPrefab.transform.rotation);
            }
        }
    }

    public void HandleReleaseSelection()
    {
        if(!CampaignTurnManager.instance.IsPlayersTurn())
            return;

        // On the first turn, deselecting returns the player to the homeworld hint and drops the
        // construct-fleet hint.
        if(CampaignTurnManager.instance.turnNumber == CampaignTurnManager.FIRST_TURN)
        {
            ShowSelectHomeworld();
            CampaignUIManager.instance.eventPopupAlertPanel.RemoveAlert(CampaignEventPopup.Type.ConstructFleet);
        }
    }

    public void HandleSelectedNode(MapNode mapNode)
    {
        if(!CampaignTurnManager.instance.IsPlayersTurn())
            return;

        // The branches are checked in order and only the first match fires. The pirate-base hint
        // appears only after the first turn, and the build hint only for owned, unacted nodes that
        // can be built on.
        if(CampaignPlayerManager.instance.GetPlayerRace().homeworld == mapNode && CampaignTurnManager.instance.turnNumber == CampaignTurnManager.FIRST_TURN)
        {
            CampaignUIManager.instance.eventPopupAlertPanel.RemoveAlert(CampaignEventPopup.Type.SelectHomeworld);
            CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.ConstructFleet), null);
        }else if(mapNode.type == MapNode.Type.Graveyard && CampaignTurnManager.instance.turnNumber != CampaignTurnManager.FIRST_TURN)
        {
            CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.PirateBase), null);
        }else if(mapNode.owner == CampaignPlayerManager.instance.playerRace && mapNode.CanBuildOn() && !mapNode.hasActed)
        {
                CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.BuildStructure), null);
        }
    }

    public void HandleBuildFleet(MapNode mapNode, CampaignFleet campaignFleet)
    {
        // Setting both entries to suppressed makes this block run once, until RefreshHints clears
        // the flags again.
        if(!CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.SelectHomeworld).suppressed)
        {
            CampaignUIManager.instance.eventPopupAlertPanel.RemoveAlert(CampaignEventPopup.Type.SelectHomeworld);
            CampaignUIManager.instance.eventPopupAlertPanel.RemoveAlert(CampaignEventPopup.Type.ConstructFleet);

            CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.SelectHomeworld).suppressed = true;
            CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.ConstructFleet).suppressed = true;

            // The research hint follows immediately only if nothing is being researched yet.
            if(!CampaignPlayerManager.instance.GetPlayerRace().research.currentlyResearching)
            {
                ShowAvailableResearch();
            }
        }
    }

    public void ConqueredSystem(MapNode mapNode)
    {
        int[] note = {mapNode.id};

        CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.ConqueredSystem), note);
    }

    /// <summary>
    /// Raises at most one alert, however many fleets have not acted.
    /// </summary>
    public void ShowAllAvaiableShipsForMove()
    {
        List<CampaignFleet> fleets = CampaignPlayerManager.instance.GetPlayerRace().raceAi.GetFleets();

        for(int i = 0; i < fleets.Count; i ++)
        {
            if(!fleets[i].hasActed)
            {
                CampaignUIManager.instance.eventPopupAlertPanel.AddAlert(CampaignUiConfig.instance.GetCampaignPopup(CampaignEventPopup.Type.FleetAvailableForMove), null);
                break;
            }
        }
    }

    public void ShowAvailableShipMove()
    {
        List<CampaignFleet> fleets = CampaignPlayerManager.instance.GetPlayerRace().raceAi.GetFleets();

        for(int i = 0; i < fleets.Count; i ++)
        {
            if(!fleets[i].hasActed)
            {
                // Targets the first unacted fleet in list order, with a highlight and a zoom
                // reset.
                CampaignEventPopupManager.instance.SnapToNode(fleets[i].currentNode, true, true);
                moveFleetTutorial.SetActive(true);
                break;
            }
        }
    }
}
