/*
 * Shows the build menu for one map node and handles buying a structure there. DisplayMapNode
 * collects the child entries once. Given null, it hides the panel; otherwise it shows the terrain
 * picture and the structure types legal on that terrain, and tells each entry whether the race can
 * afford it. Clicking an entry calls SelectEntry, then AttemptPurchaseSelected. If the node
 * already holds a different structure, the overwrite popup appears first, and confirming it calls
 * PurchaseSelected. A price is the type's buildCost at the target rank, times the research cost
 * modifier, rounded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildCampaignStructurePanel : MonoBehaviour {

    public GameObject overwritePopup;
    public Image terrainImage;
    public Text overwriteText;

    /// <summary>
    /// types and typeObjects are parallel arrays: typeObjects[i] is shown only when types[i] is
    /// legal on the node's terrain, so typeObjects needs at least as many items as types.
    /// </summary>
    public MapNode.Type[] types;
    public GameObject[] typeObjects;

    CampaignRace campaignRace;
    MapNode mapNode;

    CampaignStructureBuildEntry selectedEntry;

    CampaignStructureBuildEntry[] entries;

    public void DisplayMapNode(MapNode mapNode, Race.Type buyer) {
        if (entries == null) {
            entries = GetComponentsInChildren<CampaignStructureBuildEntry>();
        }

        selectedEntry = null;

        overwritePopup.SetActive(false);

        if (mapNode == null) {
            gameObject.SetActive(false);
            return;
        } else {
            CampaignEventPopupManager.instance.ShowBuildingScreenTutorial();
            gameObject.SetActive(true);
        }

        this.mapNode = mapNode;
        campaignRace = CampaignMapManager.instance.GetCampaignRace(buyer);

        ShowTerrainLimitations();

        for (int i = 0; i < entries.Length; i++) {
            // An entry of the node's own type prices an upgrade to rank + 1; any other type starts
            // at rank 0. For example, on a rank 1 node, an entry of the same type is checked
            // against buildCost[2].
            entries[i].Init(mapNode, CanAfford(entries[i].type, mapNode.type == entries[i].type ? mapNode.rank + 1 : 0), SelectEntry);
        }
    }

    void ShowTerrainLimitations() {
        terrainImage.sprite = CampaignConfig.instance.terrainTypeSprites[(int)mapNode.terrain];
        for (int i= 0; i < types.Length; i++) {
            typeObjects[i].SetActive(CampaignOrder.IsLegal(types[i], mapNode.terrain, mapNode.specialProperty));
        }
    }

    bool CanAfford(MapNode.Type type, int rank) {
        // The rank is clamped to the last buildCost index. With three costs and rank 3,
        // buildCost[2] is used. The race can afford the structure when its credits are at least
        // the rounded, modified cost.
        return campaignRace.raceEconomy.credits >= Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)type].buildCost[Mathf.Min(CampaignConfig.instance.typeInfo[(int)type].buildCost.Length - 1, rank)] * campaignRace.research.GetBuildingCostModifer());
    }

    void SelectEntry(CampaignStructureBuildEntry entry) {
        selectedEntry = entry;
        AttemptPurchaseSelected();
    }

    public void AttemptPurchaseSelected() {
        if (selectedEntry == null) {
            CampaignOrderManager.instance.phasePanel.ShowPhase("Nothing selected...");
            return;
        }

        // Only a node that already holds a different structure type needs the overwrite
        // confirmation. An empty node, or an upgrade of the same type, goes straight to
        // PurchaseSelected.
        if (mapNode.type != MapNode.Type.Empty) {
            if (mapNode.type != selectedEntry.type) {
                overwriteText.text = "Confirm overwrite of " + CampaignConfig.instance.typeInfo[(int)mapNode.type].structureNames[mapNode.rank] + " with " + CampaignConfig.instance.typeInfo[(int)selectedEntry.type].structureNames[0] + "?";
                overwritePopup.gameObject.SetActive(true);
                return;
            }
        }

        PurchaseSelected();
    }

    public void PurchaseSelected() {
        if (selectedEntry == null) {
            return;
        }

        overwritePopup.gameObject.SetActive(false);

        // This uses the same rank rule as DisplayMapNode: the next rank for an upgrade, 0 for a
        // new type.
        int index = selectedEntry.type == mapNode.type ? mapNode.rank + 1 : 0;

        // Credits are charged only when AttemptBuy succeeds. Only then does the node change type,
        // the panel close and the purchase popup appear.
        if (campaignRace.raceEconomy.AttemptBuy(Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)selectedEntry.type].buildCost[index] * campaignRace.research.GetBuildingCostModifer()))) {
            SoundConfig.instance.PlayUiSound(SoundConfig.Type.CampaignBuildingComplete);
            CampaignOrderManager.instance.ChangeNodeType(mapNode, selectedEntry.type);
            gameObject.SetActive(false);
            CampaignEventPopupManager.instance.ShowPurchaseBuilding(mapNode);
        } else {
            CampaignOrderManager.instance.phasePanel.ShowPhase("Insufficient credits...");
        }
    }
}
