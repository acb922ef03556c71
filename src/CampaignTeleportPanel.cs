/*
 * Previews a teleport for a fleet to the nearest other node of its race that can build fleets. It
 * draws a line between the two nodes, frames both in the camera, and issues the teleport order on
 * confirmation. While active, it suppresses the move panel; disabling it removes the line and
 * restores the move panel.
 */
using UnityEngine;
using VectorMath = Vectrosity.VectorMath;
using Vectrosity;

public class CampaignTeleportPanel : MonoBehaviour {

  public GameObject sidePanel;
  public GameObject topPanel;
  public float extraSpace;

  private CampaignFleet fleet;
  private MapNode targetNode;
  private VectorLine teleportLine;
  private Bounds worldBounds;

  public void SetupTeleport(CampaignFleet fleet) {
    if (fleet == null) {
      gameObject.SetActive(false);
      return;
    }

    this.fleet = fleet;
    targetNode = FindClosestViableTeleport();

    if (targetNode == null) {
      // With no valid target, it shows a one-second message and closes without suppressing the
      // move panel.
      CampaignOrderManager.instance.phasePanel.ShowPhase("No valid teleport targets", 1f);
      gameObject.SetActive(false);
      return;
    }

    CampaignPlayerManager.instance.movePanel.Suppress(true);

    // Bounds are centred between the two nodes and sized by their x and y gaps times extraSpace,
    // with zero depth. For example, nodes at (0,0) and (4,2) with extraSpace 1.5 give centre (2,1)
    // and size (6,3).
    worldBounds = new Bounds((fleet.currentNode.position + targetNode.position) / 2f, 
      new Vector3(Mathf.Abs(fleet.currentNode.position.x - targetNode.position.x)
      , Mathf.Abs(fleet.currentNode.position.y - targetNode.position.y)) * extraSpace);

    gameObject.SetActive(true);
    SetupAppearance();
  }

  void OnDisable() {
    if (teleportLine != null) {
      VectorLine.Destroy(ref teleportLine);
    }
    CampaignPlayerManager.instance.movePanel.Suppress(false);
  }

  MapNode FindClosestViableTeleport() {
    MapNode closestNode = null;
    float closestDistance = float.MaxValue;
    for (int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i++) {
      // Only nodes owned by the fleet's race that can build fleets count, and the fleet's own node
      // is excluded.
      if (CampaignMapManager.instance.mapNodes[i].owner == fleet.race && CampaignMapManager.instance.mapNodes[i].CanBuildFleets()) {
        if (CampaignMapManager.instance.mapNodes[i] == fleet.currentNode) {
          continue;
        }
        float dist = Vector3.Distance(CampaignMapManager.instance.mapNodes[i].position, fleet.currentNode.position);
        if (dist < closestDistance) {
          closestNode = CampaignMapManager.instance.mapNodes[i];
          closestDistance = dist;
        }
      }
    }
    return closestNode;

  }

  void SetupAppearance() {
    teleportLine = CampaignUiConfig.instance.CreateVectorLine(fleet.currentNode.position, targetNode.position, CampaignUiConfig.instance.campaignTeleportInfo, CampaignUiConfig.instance.lineOffset, Color.cyan);
    CameraRig.instance.SetTarget(worldBounds.center);
    CameraRig.instance.SetZoomTarget(
      UiHelper.CalculateZoomForOrtho(CameraRig.instance.zoomOrthoCurve
        , UiHelper.CalculateOrthoForBounds(worldBounds)));

    // A taller-than-wide span uses the side panel; otherwise the top panel is shown, so exactly
    // one is active.
    sidePanel.SetActive(worldBounds.size.y > worldBounds.size.x);
    topPanel.SetActive(worldBounds.size.y <= worldBounds.size.x);
  }

  public void Teleport() {
    // The panel stays open if the order manager refuses the order.
    if (CampaignOrderManager.instance.UseOrder(CampaignConfig.instance.GetOrder("teleport"), fleet, targetNode)) {
      gameObject.SetActive(false);
    }
  }
}
