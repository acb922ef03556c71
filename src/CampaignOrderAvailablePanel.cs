/*
 * Lists the fleets on a selected map node and chooses which one the order panel shows.
 * DisplayAvailable rebuilds the entries for a new node, sizes the grid to fit them and selects the
 * first fleet with orders, or shows the node itself if there is none. SelectEntry highlights an
 * entry and updates the order panel and the selection info panel. After a player order, the panel
 * rebuilds for the same node unless the order changes the selection, and Update hides the panel
 * whenever it has no entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CampaignOrderAvailablePanel : MonoBehaviour {
  public GameObject grid;

  OrderAvailableEntry selected;
  MapNode selectedMapNode;
  List<OrderAvailableEntry> entries = new List<OrderAvailableEntry>();

  void Awake() {
    gameObject.SetActive(false);
    CampaignOrderManager.OnPlayerOrderUsed += UsedOrder;
  }

  void OnDestroy() {
    CampaignOrderManager.OnPlayerOrderUsed -= UsedOrder;
  }

  /// <summary>
  /// selectedMapNode is cleared first, since DisplayAvailable returns early for the same node.
  /// </summary>
  void UsedOrder(CampaignOrder order) {
    if (!order.changeSelectionOnUse) {
      // this is sloppy but works
      MapNode mapNode = selectedMapNode;
      selectedMapNode = null;
      DisplayAvailable(mapNode);
    }
  }

  void Update() {
    if (entries.Count == 0) {
      gameObject.SetActive(false);
    }
  }

  public void DisplayAvailable(MapNode mapNode) {
    // Selecting the same node again does nothing, so the current choice of entry is kept.
    if (selectedMapNode == mapNode) {
      return;
    }

    selected = null;
    selectedMapNode = mapNode;
    ClearOld();

    if (selectedMapNode != null) {
      AddEntries(selectedMapNode);
    }
    ResizeGrid();

    SelectFirstAvailable(false);
  }


  void ClearOld() {
    for (int i = 0; i < entries.Count; i++) {
      Destroy(entries[i].gameObject);
    }
    entries.Clear();
    selected = null;
  }

  void ResizeGrid() {
    Vector2 size = grid.GetComponent<RectTransform>().sizeDelta;
    // Runs after AddEntries, so the width fits the new entries.
    size.x = entries.Count * CampaignUiConfig.instance.OrderAvailableEntryPrefab.GetComponent<LayoutElement>().minWidth;
    grid.GetComponent<RectTransform>().sizeDelta = size;
  }

  void SelectFirstAvailable(bool alwaysSelectFleet = false) {
    if (selectedMapNode == null) {
      SelectEntry(null, null);
      return;
    }

    // A node with no occupiers goes straight to the node view.
    if (selectedMapNode.occupiers.Count == 0) {
      ShowWorld();
      return;
    }

    var couldSelectFleets = AttemptSelectFleets(alwaysSelectFleet);

    // if we didn't select a fleet, show the node instead
    if (!couldSelectFleets) {
      ShowWorld();
    }
  }

  /// <summary>
  /// The first entry with orders wins; when no entry has orders and alwaysSelect is set, the first
  /// entry is used anyway.
  /// </summary>
  bool AttemptSelectFleets(bool alwaysSelect) {
    for (int i = 0; i < entries.Count; i++) {
      if (entries[i].HasOrders()) {
        SelectEntry(entries[i].entry, entries[i]);
        return true;
      }
    }

    if (entries.Count > 0 && alwaysSelect) {
      SelectEntry(entries[0].entry, entries[0]);
      return true;
    }
    return false;
  }

  void AddEntries(MapNode mapNode) {
    for (int i = 0; i < mapNode.occupiers.Count; i++) {
      AddEntry(mapNode.occupiers[i].GetComponentInChildren<CampaignFleetSelection>());
    }
  }

  void AddEntry(ICampaignSelectable selectable) {
    var newEntry = Instantiate(CampaignUiConfig.instance.OrderAvailableEntryPrefab);
    newEntry.transform.SetParent(grid.transform, false);
    var entry = newEntry.GetComponent<OrderAvailableEntry>();
    entry.Init(selectable, selectedMapNode, SelectEntry);
    entries.Add(entry);
  }

  /// <summary>
  /// A null entry leaves nothing highlighted and clears the order panel. Fleets of another race are
  /// shown in the info panel, but the order panel gets no orders for them.
  /// </summary>
  void SelectEntry(ICampaignSelectable selectable, OrderAvailableEntry entry) {
    if (selected != null) {
      selected.SetSelected(false);
    }

    selected = entry;
    if (selected != null) {
      gameObject.SetActive(true);
      if (selectable.GetRace() == CampaignPlayerManager.instance.playerRace) {
        CampaignOrderManager.instance.orderPanel.DisplayOrders(selectable.GetOrders(selectable.GetRace()), selectable);
      }
      else {
        CampaignOrderManager.instance.orderPanel.DisplayOrders(null, null);
      }
      entry.SetSelected(true);
    }

    if (selected == null || selectable == null) {
      CampaignOrderManager.instance.orderPanel.DisplayOrders(null, null);
    }

    CampaignUIManager.instance.selectionInfoPanel.DisplaySelected(selectable);
  }

  /// <summary>
  /// Hides the list and passes the node on to the UI manager as the selection.
  /// </summary>
  public void ShowWorld() {
    gameObject.SetActive(false);
    selected = null;
    CampaignUIManager.instance.SelectNode(selectedMapNode);
  }

  /// <summary>
  /// Forces a fleet to be selected even when none has orders.
  /// </summary>
  public void ShowFleets() {
    gameObject.SetActive(entries.Count > 0);
    SelectFirstAvailable(true);
  }
}
