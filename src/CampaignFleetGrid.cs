/*
 * Rebuilds a grid of ship tiles for one fleet. Old tiles are destroyed. Each ship in the fleet
 * gets a tile, marked destroyed when it appears in destroyedShips, and experienceGained is shared
 * equally among the ships. Finally, the grid's height is set from its row count and the grid
 * scrolls to the top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CampaignFleetGrid : MonoBehaviour {

    List<CampaignCustomShipEntry> entries = new List<CampaignCustomShipEntry>();
    public void ShowFleet(Race.Type race, CustomFleet fleet, List<CustomShip> destroyedShips = null, int experienceGained = -1) {
        int experiencePerEntry = 0;

        if (fleet != null && fleet.customShips != null && fleet.customShips.Count > 0) {
            // Integer division drops the remainder: 100 experience over 3 ships gives 33 each.
            // With the default of -1, the share is 0 or -1, and AddEntry treats both as no gain.
            experiencePerEntry = experienceGained / fleet.customShips.Count;
        }
        

        for (int i = 0; i < entries.Count; i++) {
            Destroy(entries[i].gameObject);
        }

        entries.Clear();

        if (destroyedShips == null) {
            if (fleet != null) {
                for (int i = 0; i < fleet.customShips.Count; i++) {
                    AddEntry(fleet.customShips[i], race, false, experiencePerEntry);
                }
            }
        } else {
            // The list is copied so that removing matches leaves the caller's list untouched.
            // Removing each match means a listed ship marks at most one tile.
            List<CustomShip> destroyedList = new List<CustomShip>(destroyedShips);

            if (fleet != null && fleet.customShips != null) {
                for (int i = 0; i < fleet.customShips.Count; i++) {
                    if (destroyedList.Contains(fleet.customShips[i])) {
                        AddEntry(fleet.customShips[i], race, true, experiencePerEntry);
                        destroyedList.Remove(fleet.customShips[i]);
                    } else {
                        AddEntry(fleet.customShips[i], race, false, experiencePerEntry);
                    }
                }
            }
        }

        ResizeGrid();
    }

    void AddEntry(CustomShip customShip, Race.Type race, bool destroyed = false, int experienceGained = -1) {
        // The share is divided by the ship's fleet cost: 60 over a cost of 4 shows 15. A share of
        // zero or less becomes -1, which shows plain experience.
        int displayedExperience = experienceGained <= 0 ? -1 : experienceGained / customShip.GetShip().fleetCost;

        GameObject go = Instantiate(CampaignUiConfig.instance.campaignCustomShipPrefab);
        go.GetComponent<CampaignCustomShipEntry>().Init(customShip, race, destroyed, displayedExperience);
        entries.Add(go.GetComponent<CampaignCustomShipEntry>());

        go.transform.SetParent(transform, false);
    }

    void ResizeGrid() {
        GridLayoutGroup group = GetComponentInChildren<GridLayoutGroup>();
        RectTransform grid = group.GetComponent<RectTransform>();
 
        float width = group.cellSize.x + group.spacing.x;
        int columns = group.constraintCount;
        // The row count is rounded up: 7 tiles in 3 columns need 3 rows. The height is the row
        // count times the cell height plus spacing.
        int rows = Mathf.CeilToInt((float)entries.Count / (float)columns);
        float height = group.cellSize.y + group.spacing.y;

        Vector2 size = grid.sizeDelta;
        size.y = height * rows;
        grid.sizeDelta = size;

        Vector2 pos = grid.anchoredPosition;
        // Only y is reset, so the grid scrolls to its top and its horizontal position is kept.
        pos.y = 0;
        grid.anchoredPosition = pos;
    }
}
