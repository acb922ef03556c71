/*
 * Shows details for the current campaign selection. It activates the node panel for a selected map
 * node and the fleet panel for a selected fleet, and hides itself when nothing is selected.
 */
using UnityEngine;
using VectorMath = Vectrosity.VectorMath;
using Vectrosity;

public class CampaignSelectionInfoPanel : MonoBehaviour {

  public MapNodeSelectionInfoPanel mapNodePanel;
  public CampaignFleetSelectionInfoPanel fleetPanel;
  private ICampaignSelectable selectable;

  public void DisplaySelected(ICampaignSelectable selectable) {
    this.selectable = selectable;

    if (selectable == null) {
      gameObject.SetActive(false);
      return;
    }

    gameObject.SetActive(true);
    // Other selectable types keep the panel active but leave both subpanels as they were.
    if (selectable is MapNodeOrderHandler) {
      mapNodePanel.gameObject.SetActive(true);
      fleetPanel.gameObject.SetActive(false);
      mapNodePanel.DisplaySelected(((MapNodeOrderHandler)selectable).node);
    }
    else if (selectable is CampaignFleetSelection) {
      mapNodePanel.gameObject.SetActive(false);
      fleetPanel.gameObject.SetActive(true);
      fleetPanel.DisplaySelected(((CampaignFleetSelection)selectable).fleet);
    }
  }
  /// <summary>
  /// While the stored selection is null, the panel keeps hiding itself each frame.
  /// </summary>
  void Update() {
    if (selectable == null) {
      gameObject.SetActive(false);
    }
  }
}
