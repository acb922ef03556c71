using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Responsible for adjusting and populating a grid from available fleets of a certain race.
/// </summary>
public class FleetSelectionGrid : MonoBehaviour
{
    public GameObject grid;
    public GameObject fleetChoicePrefab;

    public GameObject deletePopup;
    public Text deleteText;

    private Race currentRace;
    private List<CustomFleetEntry> entries = new List<CustomFleetEntry>();

    //used to open up the right panel from wherever we are
    private System.Action<CustomFleet> editCallback;
    private int target;
    private CustomFleet fleetUpForDeletion;

    /// <summary>
    /// Rebuilds the grid from scratch on every call, so calling it again with another race or
    /// target drops any pending deletion and the old entries.
    /// </summary>
    public void Init(Race race, int targetPoints, System.Action<CustomFleet> editCallback)
    {
        fleetUpForDeletion = null;
        this.editCallback = editCallback;
        target = targetPoints;

        for (int i = 0; i < entries.Count; i++)
        {
            // Destroy only takes effect at the end of the frame, but the list is cleared now so
            // the entries no longer count toward the grid height.
            Destroy(entries[i].gameObject);
        }
        entries.Clear();

        currentRace = race;
        // Assumes FleetManager already holds a list for this raceId; a race with no entry there
        // throws here.
        List<CustomFleet> fleets = FleetManager.instance.customFleets[race.raceId];
        for (int i = 0; i < fleets.Count; i++)
        {
            AddEntry(fleets[i]);
        }
        UpdateGrid();
    }

    private void AddEntry(CustomFleet fleet)
    {
        GameObject newEntry = Instantiate(fleetChoicePrefab);
        newEntry.GetComponent<CustomFleetEntry>().Init(fleet, target, CheckDeleteFleet, ChooseFleet);
        newEntry.transform.SetParent(grid.transform, false);
        entries.Add(newEntry.GetComponent<CustomFleetEntry>());
    }

    private void UpdateGrid()
    {
        // Height of one row: for example a minHeight of 80 and spacing of 10 gives 90 per entry,
        // so 5 entries and 20 of vertical padding give 470.
        float rowHeight = fleetChoicePrefab.GetComponent<LayoutElement>().minHeight + grid.GetComponent<VerticalLayoutGroup>().spacing;

        Vector2 size = grid.GetComponent<RectTransform>().sizeDelta;
        size.y = rowHeight * entries.Count + grid.GetComponent<VerticalLayoutGroup>().padding.vertical;
        grid.GetComponent<RectTransform>().sizeDelta = size;
    }

    /// <summary>
    /// Gives the player a chance to go back.
    /// </summary>
    /// <param name="toDelete"></param>
    private void CheckDeleteFleet(CustomFleet toDelete)
    {
        // A null fleet opens no popup, so fleetUpForDeletion keeps whatever was pending before.
        if (toDelete != null)
        {
            fleetUpForDeletion = toDelete;
            deletePopup.SetActive(true);
            deleteText.text = "Delete " + toDelete.fleetName + "?";
        }
    }

    /// <summary>
    /// Called from the menu when details are confirmed.
    /// </summary>
    public void DeleteSelectedFleet()
    {
        // Does nothing unless CheckDeleteFleet set a fleet first, so a stray confirm from the menu
        // is ignored.
        if (fleetUpForDeletion != null)
        {
            //try to remove the specific fleet. if not... well something's wrong.
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].fleet == fleetUpForDeletion)
                {
                    // The entry is left to animate its own removal over .4 seconds instead of
                    // being destroyed here.
                    entries[i].gameObject.AddComponent<DetachAndShrinkLayoutElement>().Init(.4f);
                    entries.RemoveAt(i);
                    // The fleet leaves FleetManager only when a matching entry was found; with no
                    // match the stored fleet is kept and only the pending choice is cleared.
                    FleetManager.instance.RemoveFleet(currentRace.raceId, fleetUpForDeletion);
                    UpdateGrid();
                    break;
                }
            }
            fleetUpForDeletion = null;
        }
    }

    private void ChooseFleet(CustomFleet toChoose)
    {
        editCallback.Invoke(toChoose);
    }
}
