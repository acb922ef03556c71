/*
 * Holds the ships chosen for a fleet and keeps their point total. Init clears old rows and reloads
 * saved ships. AddEntry spawns a CustomShipEntry wired to DestroyEntry and EditEntry. Every change
 * to the list passes through UpdatePoints, which refreshes the counter and fires onPointChange.
 * GetChoices returns the ships in the order they were added, and EditNextEntry cycles the edit
 * panel through that same list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A set of chosen ships that will together be a fleet.
/// </summary>
public class FleetShipChoicePanel : MonoBehaviour
{
    public GameObject grid;
    public GameObject shipEntryPrefab;
    public Text pointsText;
    public ShipEditPanel shipEditPanel;
    public GameObject currentPanel;

    public int maxPoints { get; private set; }
    public int currentPoints { get; private set; }

    private System.Action onPointChange;
    private List<CustomShipEntry> entries = new List<CustomShipEntry>();

    public void Init(int maxPoints, System.Action onPointChange, List<CustomShip> existingShips = null)
    {
        // The callback must be stored first, because AddEntry and UpdatePoints below invoke it.
        this.onPointChange = onPointChange;

        for (int i = 0; i < entries.Count; i++)
        {
            Destroy(entries[i].gameObject);
        }
        entries.Clear();
        currentPoints = 0;

        this.maxPoints = maxPoints;

        if (existingShips != null)
        {
            for (int i = 0; i < existingShips.Count; i++)
            {
                // Saved ships skip the point check, so a stored fleet loads in full even if it
                // costs more than maxPoints.
                AddEntry(existingShips[i], true);
            }
        }
        UpdatePoints();
    }

    public void AddEntry(CustomShip customShip, bool overridePointLimit = false, bool addToTop = false)
    {
        Ship ship = customShip.GetShip();

        // A ship is refused when it costs more than the points left: max 100, current 80 and cost
        // 25 give 25 > 20, so nothing is added.
        if (!overridePointLimit && ship.fleetCost > maxPoints - currentPoints)
            return;

        GameObject newEntry = Instantiate(shipEntryPrefab);
        newEntry.GetComponent<CustomShipEntry>().Init(customShip, DestroyEntry, EditEntry);
        newEntry.transform.SetParent(grid.transform, false);
        if (addToTop)
        {
            // Only the on-screen order changes here. The entries list still appends at the end,
            // and GetChoices and EditNextEntry use that list order.
            newEntry.transform.SetAsFirstSibling();
        }

        entries.Add(newEntry.GetComponent<CustomShipEntry>());

        currentPoints += ship.fleetCost;
        UpdateGrid(true);
        UpdatePoints();
    }

    private void UpdateGrid(bool moveToTop = false)
    {
        float rowHeight = shipEntryPrefab.GetComponent<LayoutElement>().minHeight + grid.GetComponent<VerticalLayoutGroup>().spacing;

        Vector2 size = grid.GetComponent<RectTransform>().sizeDelta;
        // The height is one row per entry plus top padding: minHeight 40, spacing 5, three entries
        // and padding 10 give 45 * 3 + 10 = 145.
        size.y = rowHeight * entries.Count + grid.GetComponent<VerticalLayoutGroup>().padding.top;
        grid.GetComponent<RectTransform>().sizeDelta = size;

        if (moveToTop)
        {
            StartCoroutine(MoveToTop());
        }
    }

    private IEnumerator MoveToTop()
    {
        Vector2 targetPos = grid.GetComponent<RectTransform>().anchoredPosition;
        // Only y is reset, so the grid scrolls back to its top while keeping its horizontal
        // position.
        targetPos.y = 0f;

        while (Vector2.Distance(grid.GetComponent<RectTransform>().anchoredPosition, targetPos) > .5f)
        {
            // Each frame covers a fraction deltaTime * 10 of the remaining distance, so the motion
            // eases out. The loop ends once the grid is within half a unit of the target.
            grid.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(grid.GetComponent<RectTransform>().anchoredPosition, targetPos, Time.deltaTime * 10f);
            yield return null;
        }
    }

    /// <summary>
    /// Enacted from the chosen entries, or we'll just make a list in while loop.
    /// </summary>
    /// <param name="entry"></param>
    private void DestroyEntry(CustomShipEntry entry)
    {
        // The ship's cost is refunded before the entry is dropped. The entry tidies up its own
        // visuals instead of being destroyed here.
        currentPoints -= entry.ship.fleetCost;
        entries.Remove(entry);
        entry.VisualCleanup();
        UpdateGrid();
        UpdatePoints();
    }

    private void EditEntry(CustomShipEntry entry)
    {
        currentPanel.SetActive(false);
        shipEditPanel.SetupShip(entry);
    }

    private void UpdatePoints()
    {
        pointsText.text = currentPoints.ToString() + "/" + maxPoints.ToString();
        // The text is white only on an exact match; being under or over the limit both show red.
        pointsText.color = currentPoints == maxPoints ? Color.white : Color.red;
        onPointChange.Invoke();
    }

    public List<CustomShip> GetChoices()
    {
        List<CustomShip> toReturn = new List<CustomShip>();
        for (int i = 0; i < entries.Count; i++)
        {
            toReturn.Add(entries[i].customShip);
        }
        return toReturn;
    }

    public void EditNextEntry(int direction)
    {
        // IndexOf gives -1 when the current ship is not listed. In that case +1 lands on the first
        // entry, and -1 wraps to the last.
        int currentIndex = entries.IndexOf(shipEditPanel.current);
        currentIndex += direction;
        // The index wraps at both ends, which expects at least one entry in the list.
        if (currentIndex >= entries.Count)
        {
            currentIndex = 0;
        }
        else if (currentIndex < 0)
        {
            currentIndex = entries.Count - 1;
        }

        EditEntry(entries[currentIndex]);
    }
}
