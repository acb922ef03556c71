// The Campaign scene: the camera rig over the map, the campaign's configs and managers, the map with its background
// input, and the UI canvas with the panels the campaign's jobs use, wired as the scene holds them.
using UnityEngine;

public static class CampaignScene
{
	// The map's extent in world units, centred on the origin; the nodes are placed inside it.
	public static readonly Vector2 MapSize = new Vector2(40, 30);

	public static void Build()
	{
		Persistent.Build();
		var router = Make.SceneState(false);
		// The races, ships, weapons, layers and UI looks that battle and campaign share.
		GameData.Configs();

		var configs = Make.Object("CampaignConfig");
		CampaignData.Config(configs);
		CampaignData.AiConfig(configs);
		CampaignData.UiConfig(configs);

		// Behind the nodes, it takes the taps between them; on the Background layer, out of the touch layer's overlaps.
		var map = Make.Object("CampaignMap", null, new Vector3(0, 0, 20));
		map.layer = LayerMask.NameToLayer("Background");
		var bounds = map.AddComponent<BoxCollider2D>();
		bounds.size = MapSize;
		bounds.isTrigger = true;
		var mapHandler = map.AddComponent<CampaignMapHandler>();
		var mapManager = map.AddComponent<CampaignMapManager>();
		mapManager.mapHandler = mapHandler;
		mapManager.startPositions = new System.Collections.Generic.List<Vector3> { new Vector3(0.2f, 0.2f), new Vector3(0.8f, 0.8f), new Vector3(0.8f, 0.2f), new Vector3(0.2f, 0.8f) };
		mapManager.maxStepsBetweenSpawns = 6;

		// With the map handler, where the move panel hands on the taps it does not take.
		var backgroundInput = map.AddComponent<BackgroundMapInput>();
		backgroundInput.moveRate = 1;
		backgroundInput.doubleClickTime = 0.1f;
		backgroundInput.forgivenessSize = 1;
		backgroundInput.selectShipOverOrderRange = 1;
		Make.Component<TouchManager>("TouchManager").zoomSpeed = 1;

		CameraRig(bounds);

		var canvas = Ui.Canvas("CampaignCanvas");
		canvas.gameObject.AddComponent<PrimaryCanvas>();
		canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		var ui = CampaignUi.Build(canvas.transform, router);

		var managers = Make.Object("CampaignManagers");
		managers.AddComponent<CampaignTurnManager>();
		var player = managers.AddComponent<CampaignPlayerManager>();
		player.startingStrength = 10;
		player.movePanel = ui.movePanel;
		player.buildFleetPanel = ui.buildFleetPanel;
		var orders = managers.AddComponent<CampaignOrderManager>();
		orders.orderPanel = ui.orderPanel;
		orders.phasePanel = ui.phasePanel;
		orders.minimumResolveTime = 1;
		orders.buildTime = 1;
		var conflicts = managers.AddComponent<CampaignConflictManager>();
		conflicts.combatZoomLevel = 0.2f;
		conflicts.combatZoomOffset = new Vector3(0, -2);
		managers.AddComponent<CampaignSightManager>().visualHandler = managers.AddComponent<CampaignSightVisualHandler>();
		var victory = managers.AddComponent<CampaignVictoryManager>();
		victory.raceLostScreen = ui.raceLostScreen;
		victory.playerLostScreen = ui.playerLostScreen;
		victory.playerWonScreen = ui.playerWonScreen;
		victory.numHomeworldsControlledToWin = 4;
		victory.percentMapControlled = 0.6f;
		var hints = managers.AddComponent<CampaignEventPopupManager>();
		foreach (var field in typeof(CampaignEventPopupManager).GetFields())
			if (field.FieldType == typeof(GameObject)) field.SetValue(hints, ui.Tutorial(field.Name));
		hints.buildFleetTutorial.AddComponent<FlashCampaignOrderOnEnable>().orderId = "purchase_ships";
		hints.buildingAvailableTutorial.AddComponent<FlashCampaignOrderOnEnable>().orderId = "purchase_building";
		Ui.Button(ui.menuPanel.transform, "ShowHintsButton", "Show Hints Again", hints, "RefreshHints");
		var uiManager = managers.AddComponent<CampaignUIManager>();
		uiManager.loadingPanel = ui.loadingPanel;
		uiManager.turnPanel = ui.turnPanel;
		uiManager.orderPanel = ui.orderPanel;
		uiManager.raceChoicePanel = ui.raceChoicePanel;
		uiManager.researchPanel = ui.researchPanel;
		uiManager.noResearchWarningPanel = ui.noResearchWarningPanel;
		uiManager.eventPopupAlertPanel = ui.alertPanel;
		uiManager.selectionInfoPanel = ui.selectionInfoPanel;
		ui.Wire(player, victory);
		CampaignMovesUi.Build(canvas.transform, ui, uiManager, configs.GetComponent<CampaignUiConfig>());
		CampaignConflictUi.Build(canvas.transform, uiManager);
		ui.economy.Wire(uiManager, orders);
	}

	// The camera on a rig that eases to its target and zoom, kept inside the map.
	static void CameraRig(Collider2D bounds)
	{
		var rig = Make.Object("CameraRig").AddComponent<CameraRig>();
		Make.MainCamera(15).transform.SetParent(rig.transform, false);
		rig.minZoom = 0;
		rig.maxZoom = 1;
		rig.currentZoom = 0.5f;
		rig.inGameZoom = 0.3f;
		rig.mapViewZoom = 1;
		rig.cutOffForMapView = 0.8f;
		rig.zoomOrthoCurve = AnimationCurve.Linear(0, 5, 1, 20);
		rig.zoomDragMod = AnimationCurve.Linear(5, 1, 20, 4);
		rig.dragMod = 1;
		rig.zoomMod = 1;
		rig.cameraSpeed = 5;
		rig.zoomedCameraSpeed = 5;
		rig.zoomSpeed = 5;
		rig.cameraBounds = bounds;
		rig.cameraSnapBounds = new Vector2(0.2f, 0.2f);
	}
}
