/*
 * Lists every research level the player's race has unlocked. ShowExisting destroys the previous
 * tiles and adds one tile per unlocked level of each research path. It then selects the first tile
 * and scrolls the grid to the top. Selecting a tile clears the old highlight and fills the
 * description, title and cost from the path's arrays at that tile's level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CampaignFinishedResearchPanel : MonoBehaviour {

    public GameObject grid;
    public Text description;
    public Text descriptionTitleText;
    public Text descriptionCostText;

    CampaignResearchEntry selected;

    List<CampaignResearchEntry> researchEntries = new List<CampaignResearchEntry>();

    public void ShowExisting() {
        gameObject.SetActive(true);
        for (int i = 0; i < researchEntries.Count; i++) {
            Destroy(researchEntries[i].gameObject);
        }

        researchEntries.Clear();
        // Cleared together with the destroyed tiles, so SelectEntry never calls SetSelected on a
        // destroyed object.
        selected = null;

        List<ResearchEntry> entries = CampaignPlayerManager.instance.GetPlayerRace().research.GetAllEntries();

        for (int e = 0; e < entries.Count; e++) {
            // The bound is inclusive: a currentUnlockLevel of 2 adds levels 0, 1 and 2, which
            // makes three tiles.
            for (int i = 0; i <= entries[e].currentUnlockLevel; i++) {
                AddEntry(i, entries[e]);
            }
        }

        if (researchEntries.Count > 0) {
            SelectEntry(researchEntries[0]);
        }

        UiHelper.ResetVerticalGrid(grid);
        // Resetting the anchored position brings a long list back to its top.
        grid.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    void AddEntry(int level, ResearchEntry entry) {
        GameObject go = Instantiate(CampaignUiConfig.instance.campaignResearchEntryPrefab);
        go.GetComponent<CampaignResearchEntry>().Init(level, entry, SelectEntry, true);
        researchEntries.Add(go.GetComponent<CampaignResearchEntry>());

        // Passing false keeps the prefab's layout values instead of its world position, so the
        // grid's layout group places the tile.
        go.transform.SetParent(grid.transform, false);
    }

    void SelectEntry(CampaignResearchEntry entry) {
        if (selected != null) {
            selected.SetSelected(false);
        }

        selected = entry;

        if (selected != null) {
            selected.SetSelected(true);
        }

        ShowDescription(selected);
    }

    void ShowDescription(CampaignResearchEntry entry) {

        // A null entry hides all three texts; their contents are set only when an entry exists.
        description.gameObject.SetActive(entry != null);
        descriptionTitleText.gameObject.SetActive(entry != null);
        descriptionCostText.gameObject.SetActive(entry != null);

        if (entry != null) {
            description.text = entry.entry.researchPath.researchDescriptions[entry.number];
            descriptionTitleText.text = entry.entry.researchPath.researchNames[entry.number];
            descriptionCostText.text = entry.entry.researchPath.researchCosts[entry.number].ToString();
        }
    }
}
