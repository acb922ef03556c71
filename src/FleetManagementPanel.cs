using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Panel for choosing which fleet ships to warp in: the player picks entries from a grid of
/// available ships into a warp grid, limited by the floored fleet points.
/// </summary>
public class FleetManagementPanel : MonoBehaviour
{
	/// <summary>
	/// Padding added below the rows of a grid, and the whole height of a grid that has no entries.
	/// </summary>
	public const float GRID_EXTRA_SPACE = 20.0f;

    public GameObject warpGrid;
    public GameObject availableGrid;
    public GameObject availableEntryPrefab;
    public GameObject warpEntryPrefab;

    /// <summary>
    /// Starts as an empty delegate so the panel can invoke it even when no listener has subscribed.
    /// </summary>
    public Action OnChangeValues = () => {};
    /// <summary>
    /// Total fleetCost of the ships in the warp grid; set to zero on enable and recomputed by
    /// UpdateWarp.
    /// </summary>
    public int currentFleetCost;

    private int currentMaxSize;
    private int currentFleetSize;
    private int currentFleetPoints;


    private static Action aml;

    /// <summary>
    /// Subscribed here and removed in OnDestroy so the event never calls back into a destroyed
    /// panel.
    /// </summary>
    private void Awake()
    {
        GameStateManager.OnGameStart += ClosePanel;
    }

    // Use this for initialization
    void Start()
    {
        UpdateGridSize(availableGrid);
    }


    private void OnDestroy()
    {
        GameStateManager.OnGameStart -= ClosePanel;
    }



    private void ClosePanel()
    {
        this.gameObject.SetActive(false);
    }


    /// <summary>
    /// Each time the panel opens, the available grid is rebuilt from the fleet's ship prefabs and
    /// the warp grid starts empty with zero cost.
    /// </summary>
    void OnEnable()
    {
        SetFleetSizeValues();
        PopulateGrid(availableGrid, PlayerManager.instance.controllingPlayer.fleet.fleet.shipPrefabs, availableEntryPrefab);
        PopulateGrid(warpGrid, new List<GameObject>(), warpEntryPrefab);
        currentFleetCost = 0;
        OnChangeValues();
    }

    // Update is called once per frame
    void Update()
    {
        // Polls the fleet every frame and notifies listeners only when max size or floored points
        // differ from the cached values.
        if (SetFleetSizeValues())
        {
            OnChangeValues();
        }
    }

    bool SetFleetSizeValues()
    {
        bool changed = false;

        // The change check must run before the cache is overwritten below; otherwise it would
        // compare the fleet with itself and always report no change.
        if (CheckChanged())
        {
            changed = true;
        }


		currentMaxSize = PlayerManager.instance.controllingPlayer.fleet.maxFleetSize;
		currentFleetPoints = Mathf.FloorToInt(PlayerManager.instance.controllingPlayer.fleet.fleetPoints);

        return changed;
    }

    bool CheckChanged()
    {
        PlayerFleetController fleet = PlayerManager.instance.controllingPlayer.fleet;
        return currentMaxSize != fleet.maxFleetSize || currentFleetPoints != Mathf.FloorToInt(fleet.fleetPoints);
    }

    /// <summary>
    /// Available entries are usable only while their ship still fits the budget; entries of any
    /// other kind, such as those in the warp grid, are always usable.
    /// </summary>
    public bool AvailableForInteraction(FleetShipEntry shipEntry)
    {
        if (shipEntry is AvailableFleetShipEntry)
        {
            return CanAddToWarp(shipEntry.ship);
        }

        return true;
    }

    public bool CanAddToWarp(Ship ship)
    {
        // With a cost of 5 and 8 points (for example, 8.9 floored), a ship costing 3 fits because
        // 8 <= 8, but a ship costing 4 does not.
        return currentFleetCost + ship.fleetCost <= currentFleetPoints;
    }

    public void AddToWarp(Ship ship)
    {
        AddEntry(warpGrid, ship.gameObject, warpEntryPrefab);
        UpdateWarp();
    }

    public void UpdateWarp()
    {
        currentFleetCost = WarpFleetCost();

        UpdateGridSize(warpGrid);

        OnChangeValues();
    }

    /// <summary>
    /// Sizes the grid as the first child's minHeight times the child count, plus padding, so it
    /// assumes equal row heights: 3 rows of 40 give 140.
    /// </summary>
    void UpdateGridSize(GameObject gridObject)
    {
        Vector2 sizeDelta = gridObject.GetComponent<RectTransform>().sizeDelta;

        if (gridObject.transform.childCount == 0)
        {
            gridObject.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeDelta.x, GRID_EXTRA_SPACE);
            return;
        }

        float child_height = gridObject.transform.GetChild(0).GetComponent<LayoutElement>().minHeight;
        gridObject.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeDelta.x, child_height * gridObject.transform.childCount + GRID_EXTRA_SPACE);
    }

    void PopulateGrid(GameObject gridObject, List<GameObject> entries, GameObject prefab)
    {
        ClearChildren(gridObject);

        foreach (GameObject entry in entries)
        {
            AddEntry(gridObject, entry, prefab);
        }

        UpdateGridSize(gridObject);
    }

    void AddEntry(GameObject gridObject, GameObject entry, GameObject prefab)
    {

        GameObject entryObject = Instantiate(prefab);
        // Passing false keeps the prefab's local layout values under the grid, rather than its
        // world position.
        entryObject.transform.SetParent(gridObject.transform, false);
        entryObject.GetComponent<FleetShipEntry>().Init(entry.GetComponent<Ship>());
    }

    /// <summary>
    /// Spends points equal to the cached cost without checking CanWarpShips itself.
    /// </summary>
    public void WarpIn()
    {
        PlayerManager.instance.controllingPlayer.fleet.SpawnShips(GetWarpInShips());
        PlayerManager.instance.controllingPlayer.fleet.fleetPoints -= currentFleetCost;

        this.gameObject.SetActive(false);
    }

    void ClearChildren(GameObject parent)
    {
        List<GameObject> clearObjects = new List<GameObject>();

        // Children are collected first, because unparenting inside this loop would shift the
        // indices; unparenting also takes them out of childCount at once, while Destroy only acts
        // at the end of the frame.
        for (int i = 0; i < parent.transform.childCount; i++)
        {
            clearObjects.Add(parent.transform.GetChild(i).gameObject);
        }

        foreach (GameObject clearObject in clearObjects)
        {
            clearObject.transform.parent = null;
            Destroy(clearObject);
        }
    }

    public int WarpFleetCost()
    {
        List<Ship> warpPrefabs = GetWarpInShips();

        int cost = 0;

        foreach (Ship shipPrefab in warpPrefabs)
        {
            cost += shipPrefab.fleetCost;
        }

        return cost;
    }

    /// <summary>
    /// The warp grid's entries are the only record of the chosen ships, and the cost is derived
    /// from them.
    /// </summary>
    List<Ship> GetWarpInShips()
    {
        List<Ship> warpShips = new List<Ship>();

        foreach (FleetShipEntry shipEntry in warpGrid.GetComponentsInChildren<FleetShipEntry>())
        {
            warpShips.Add(shipEntry.ship);
        }

        return warpShips;
    }

    public bool CanWarpShips()
    {
        // Warping needs at least one costed ship and a total within the points.
        return currentFleetCost > 0 && currentFleetCost <= currentFleetPoints;
    }
}
