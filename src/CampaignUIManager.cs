/*
 * Owns the campaign's single current selection and the HUD panels tied to it. Each frame, on the
 * player's turn, it shows the turn panel only when no fleet moves, order processing, first-turn
 * popups or order and move panels are pending; otherwise it hides the turn and order panels. Every
 * selection goes through SelectSelectable, which swaps the highlight and refreshes the info panel
 * and order list. The selection is released at the start of every order phase.
 */
using System;
using UnityEngine;
using Vectrosity;

public class CampaignUIManager : MonoBehaviour
{
    public static CampaignUIManager instance;

    //General UI Controls
    public GameObject loadingPanel;
    public GameObject turnPanel;

    //Panels
    public CampaignOrderPanel orderPanel;
    public ConflictInfoPanel conflictInfoPanel;
    public ConflictResolutionPanel conflictResolutionPanel;
    public EditFleetPanel editFleetPanel;
    public RefitCampaignFleetPanel refitFleetPanel;
    public CampaignRaceChoicePanel raceChoicePanel;
    public BuildCampaignStructurePanel buildStructurePanel;
    public CampaignTeleportPanel teleportPanel;
    public CampaignResearchPanel researchPanel;
    public GameObject noResearchWarningPanel;

    public EventPopupAlertPanel eventPopupAlertPanel;
    public RaceFinancePanel raceFinancePanel;
    public CampaignSelectionInfoPanel selectionInfoPanel;
    public ShipEditPanel shipDisplayPanel;
    public ViewFleetPanel fleetViewPanel;
    public CampaignDistressPanel distressPanel;

    /// <summary>
    /// Changed only by SelectSelectable and ReleaseSelection.
    /// </summary>
    public ICampaignSelectable selected {get; private set;}

    void Awake()
    {
        instance = this;
        // Releasing at every race's phase start clears any selection left from the previous phase.
        CampaignTurnManager.OnStartOrderPhase += Release;
        loadingPanel.SetActive(true);
    }

    void OnDestroy()
    {
        CampaignTurnManager.OnStartOrderPhase -= Release;
    }

    void Update()
    {
        if (CampaignTurnManager.instance.playing && CampaignTurnManager.instance.turn == CampaignPlayerManager.instance.playerRace)
        {
            HandleTurnUi();
        }
        else
        {
            HandleEnemyTurnUi();
        }
    }

    void HandleTurnUi()
    {
        turnPanel.SetActive(!CampaignPlayerManager.instance.handlingFleetMoves && !CampaignOrderManager.instance.processing && CampaignEventPopupManager.instance.finishedFirstTurn && !CampaignOrderManager.instance.orderPanel.gameObject.activeSelf && !CampaignPlayerManager.instance.movePanel.gameObject.activeSelf);
    }
    
    void HandleEnemyTurnUi()
    {
        turnPanel.SetActive(false);
        orderPanel.gameObject.SetActive(false);
    }

    public void RemoveLoadingPanel()
    {
        loadingPanel.AddComponent<FadeGraphicEffect>().Init(1, 0, .2f);
    }


    void Release(Race.Type race)
    {
        ReleaseSelection();
    }

    /// <summary>
    /// Decides what a click on a node selects. Null, unowned or unoccupied nodes select the node
    /// itself. Otherwise the first fleet that hasn't acted is chosen. If every fleet has acted, the
    /// first fleet is chosen on Empty terrain and the node elsewhere.
    /// </summary>
    public void SelectBestAvailable(MapNode mapNode)
    {
        if(mapNode == null || mapNode.owner != CampaignPlayerManager.instance.playerRace || mapNode.occupiers.Count == 0)
        {
            SelectNode(mapNode);
            return;
        }

        for(int i = 0; i < mapNode.occupiers.Count; i ++)
        {
            if (!mapNode.occupiers[i].hasActed)
            {
                SelectFleet(mapNode.occupiers[i]);
                return;
            }
        }

        if(mapNode.terrain == MapNode.TerrainType.Empty)
        {
            SelectFleet(mapNode.occupiers[0]);
            return;
        }
        else
        {
            SelectNode(mapNode);
            return;
        }
    }

    public void SelectNode(MapNode mapNode)
    {        
        if (mapNode == null)
        {
            SelectSelectable(null);
        }
        else
        {
            SelectSelectable(mapNode.mapNodeObject.GetComponentInChildren<ICampaignSelectable>());
        }        
    }

    public void SelectFleet(CampaignFleet fleet)
    {        
        if(fleet == null)
        {
            SelectSelectable(null);
        }
        else
        {
            SelectSelectable(fleet.GetComponentInChildren<ICampaignSelectable>());
        }
    }

    /// <summary>
    /// During another race's turn a non-null selection is ignored, but null still clears the
    /// current one. The old selection is deselected first, so only one is ever highlighted.
    /// </summary>
    public void SelectSelectable(ICampaignSelectable selectable)
    {
        if (CampaignTurnManager.instance.turn != CampaignPlayerManager.instance.playerRace && selectable != null)
        {
            return;
        }

        if (selected != null)
        {
            selected.SetSelected(false);
        }        

        selected = selectable;

        if (selected != null)
        {
            selected.SetSelected(true);

            SoundConfig.instance.PlayUiSound(SoundConfig.Type.CampaignSelectWorld);
        }

        selectionInfoPanel.DisplaySelected(selectable);

        if (selected != null)
        {
            // Orders are requested for the selectable's own race.
            CampaignOrderManager.instance.orderPanel.DisplayOrders(selectable.GetOrders(selectable.GetRace()), selectable);
        }
        else
        {
            CampaignOrderManager.instance.orderPanel.DisplayOrders(null, null);
        }
    }

    /// <summary>
    /// Unlike clearing through SelectSelectable, this also notifies the event popup manager. The
    /// cancel sound plays only when something was selected and playSound is true.
    /// </summary>
    public void ReleaseSelection(bool playSound = false)
    {
        if(selected != null)
        {
            selected.SetSelected(false);
            if (playSound)
            {
                SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderCancel);
            }
        }

        selected = null;
        selectionInfoPanel.DisplaySelected(null);
        CampaignOrderManager.instance.orderPanel.DisplayOrders(null, null);
        CampaignEventPopupManager.instance.HandleReleaseSelection();
    }
}
