/*
 * Drives the info panel for one selected map node: DisplaySelected stores the node and draws it at
 * once, then starts a coroutine that redraws it every tenth of a second while the panel stays
 * active. ShowSelected reads the node's type, rank, terrain, owner and output from the
 * CampaignConfig and RaceConfig tables, and it toggles status objects by comparing the owner with
 * the player's race. It then passes the node to the special popup. The updating flag keeps a
 * single polling coroutine alive, and OnDisable clears it so that the next selection starts a new
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapNodeSelectionInfoPanel : MonoBehaviour
{
    //ui
    public Image structureImage;
    public Image terrainImage;
    public Image ownerImage;
    public Text structureText;
    public Text terrainText;
    public Text incomeText;
    public Text researchText;
    public Text defenseText;

    public GameObject actionAvailableObject;
    public GameObject actionUnavailableObject;

    public GameObject availableGrid;
    public GameObject[] availableOptions;
    public MapNode.Type[] nodeTypes;

    //orders
    public GameObject buildOrder;
    public GameObject upgradeOrder;
    public GameObject fleetOrder;
    public GameObject orderGrid;
    public GameObject buildActionUnavailable;

    //player state
    public GameObject personalInfoObject;

    public MapNodeSpecialPopup specialPopup;

    private MapNodeObject selectable;
    /// <summary>
    /// True while the refresh coroutine runs; it is set inside the coroutine and cleared in
    /// OnDisable.
    /// </summary>
    private bool updating;

    public void DisplaySelected(MapNodeObject selectable)
    {
        this.selectable = selectable;
        ShowSelected();

        // A repeat selection only swaps the node that the running coroutine reads, so extra
        // coroutines do not pile up.
        if (!updating)
        {
            StartCoroutine(UpdateAfterDelay());
        }
    }

    /// <summary>
    /// Deactivating the GameObject stops its coroutines, so the flag must be reset here or
    /// DisplaySelected would never restart the refresh.
    /// </summary>
    private void OnDisable()
    {
        updating = false;
    }

    private void ShowSelected()
    {
        //structure & terrain info
        structureImage.sprite = CampaignConfig.instance.typeInfo[(int)selectable.mapNode.type].icons[selectable.mapNode.rank];
        // These lookups cast enums to array indices, so each table needs an entry for every type,
        // terrain and rank that a node can have.
        terrainImage.sprite = CampaignConfig.instance.terrainTypeSprites[(int)selectable.mapNode.terrain];

        if (selectable.mapNode.owner == Race.Type.None || selectable.mapNode.terrain == MapNode.TerrainType.Empty)
        {
            ownerImage.gameObject.SetActive(false);
        }
        else
        {
            ownerImage.gameObject.SetActive(true);
            ownerImage.sprite = RaceConfig.instance.races[(int)selectable.mapNode.owner].icon;
            ownerImage.color = RaceConfig.instance.GetRaceColor(selectable.mapNode.owner);
        }

        structureText.text = CampaignConfig.instance.typeInfo[(int)selectable.mapNode.type].structureNames[selectable.mapNode.rank];
        terrainText.text = CampaignConfig.instance.terrainTypeNames[(int)selectable.mapNode.terrain];

        //income/research
        int income = selectable.mapNode.GetIncome();
        incomeText.gameObject.SetActive(income > 0);
        incomeText.text = income.ToString();

        int research = selectable.mapNode.GetResearch();
        researchText.gameObject.SetActive(research > 0);
        researchText.text = research.ToString();

        //structure defense
        defenseText.text = selectable.mapNode.defensiveStrength.ToString();
        // Visibility follows the maximum rather than the current value, so a node with a maximum
        // of 5 and 0 left still shows 0.
        defenseText.gameObject.SetActive(selectable.mapNode.maxDefensiveStrength > 0);

        //action status
        actionAvailableObject.SetActive(selectable.mapNode.owner == CampaignPlayerManager.instance.playerRace && selectable.mapNode.terrain != MapNode.TerrainType.Empty && !selectable.mapNode.hasActed);
        actionUnavailableObject.SetActive(selectable.mapNode.owner == CampaignPlayerManager.instance.playerRace && selectable.mapNode.terrain != MapNode.TerrainType.Empty && selectable.mapNode.hasActed);

        personalInfoObject.SetActive(selectable.mapNode.owner == CampaignPlayerManager.instance.playerRace && selectable.mapNode.terrain != MapNode.TerrainType.Empty);

        specialPopup.UpdateInfo(selectable.mapNode);

        if (selectable.mapNode.owner == CampaignPlayerManager.instance.playerRace && !selectable.mapNode.hasActed)
        {
            UpdateOrders(selectable.mapNode);
        }
        else
        {
            orderGrid.SetActive(false);
        }

        buildActionUnavailable.SetActive(selectable.mapNode.owner == CampaignPlayerManager.instance.playerRace && selectable.mapNode.hasActed && selectable.mapNode.terrain != MapNode.TerrainType.Empty);
    }

    private void UpdateOrders(MapNode mapNode)
    {
        int count = 0;

        fleetOrder.SetActive(mapNode.CanBuildFleets());
        buildOrder.SetActive(mapNode.CanBuildOn());
        upgradeOrder.SetActive(mapNode.CanUpgrade());

        // activeSelf ignores the grid's own state, so the count is correct even while orderGrid is
        // hidden.
        for (int i = 0; i < orderGrid.transform.childCount; i++)
        {
            if (orderGrid.transform.GetChild(i).gameObject.activeSelf)
                count++;
        }

        UiHelper.ResetVerticalGrid(orderGrid);
        orderGrid.SetActive(count > 0);
    }

    private System.Collections.IEnumerator UpdateAfterDelay()
    {
        updating = true;

        while (true)
        {
            yield return new WaitForSeconds(0.1f);

            // When the selection is cleared the panel hides itself, which stops this loop and
            // resets updating through OnDisable.
            if (selectable == null)
            {
                gameObject.SetActive(false);
            }
            else
                ShowSelected();
        }
    }
} 
