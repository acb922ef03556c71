// The Campaign scene's parts for fleet moves: the move panel's contents (the screen-wide catch of taps while it shows,
// the multi-move bar and what it hides), the markers on the nodes in reach, and the teleport panel, wired as the
// scene holds them.
using UnityEngine;

public static class CampaignMovesUi
{
	public static void Build(Transform canvas, CampaignUi ui, CampaignUIManager uiManager, CampaignUiConfig looks)
	{
		MovePanel(ui);
		// The lines to the nodes in reach grow in a fifth of each cycle, then hold; the markers show attacks and distress.
		looks.lineDrawCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 1), new Keyframe(1, 1));
		looks.battlePopup.GetComponent<SpriteRenderer>().sprite = Sprite.Blank("BattleMarker");
		looks.distressPopup.GetComponent<SpriteRenderer>().sprite = Sprite.Blank("DistressMarker");
		uiManager.teleportPanel = TeleportPanel(canvas);
	}

	// A full-screen panel in the game; here it takes the taps over the map, in front of the nodes, while it shows.
	static void MovePanel(CampaignUi ui)
	{
		CampaignFleetMovePanel panel = ui.movePanel;
		panel.transform.localPosition = new Vector3(0, 0, -1);
		panel.gameObject.AddComponent<BoxCollider2D>().size = CampaignScene.MapSize * 1.5f;

		Transform bar = panel.multiMoveUi.transform;
		Ui.Text(bar, "MultiMoveText", "Tap systems to plan the route");
		Ui.Button(bar, "FinishMultiMoveButton", "Go", panel, "FinishMulti");
		Ui.Button(bar, "StepBackButton", "Back", panel, "StepBackMulti");
		Ui.Button(bar, "CancelMultiMoveButton", "Cancel", panel, "CancelMove");
		// The orders wait while a route is planned.
		panel.multiSuppressed = new[] { ui.orderPanel.grid, ui.orderPanel.multiMoveButton };
	}

	static CampaignTeleportPanel TeleportPanel(Transform canvas)
	{
		var go = Ui.Object("TeleportPanel", canvas);
		go.SetActive(false);
		var panel = go.AddComponent<CampaignTeleportPanel>();
		panel.extraSpace = 1.5f;
		panel.sidePanel = Layout(panel, "TeleportSidePanel");
		panel.topPanel = Layout(panel, "TeleportTopPanel");
		return panel;
	}

	// The panel's buttons beside the framed route, or above it when the route is wider than tall.
	static GameObject Layout(CampaignTeleportPanel panel, string name)
	{
		var go = Ui.Image(panel.transform, name).gameObject;
		Ui.Text(go.transform, name + "Text", "Teleport to the nearest system that builds fleets?");
		Ui.Button(go.transform, "TeleportButton", "Teleport", panel, "Teleport");
		Ui.Button(go.transform, "CancelTeleportButton", "Cancel").onClick.AddPersistentListener(panel.gameObject, "SetActive", false);
		go.SetActive(false);
		return go;
	}
}
