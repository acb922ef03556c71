// The Game scene: a battle's managers and configs, the map, the local network session with its two players, the
// camera rig, and the battle UI: skirmish setup, fleet choice, time controls, autoplay and the game over screen.
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
	public static void Build()
	{
		Persistent.Build();
		GameData.Build();
		// The main menu passes true here and keeps the result; this scene passes false and
		// discards it.
		Make.SceneState(false);
		GameData.Configs();
		// Order matters: MissionConfigs takes the MapConfig made in Managers, CameraRig finds
		// Map/LevelBounds, so Map comes first, and BattleInput and Tutorial need the canvas and
		// the managers built by Ui.
		GameObject managers = Managers();
		GameData.MissionConfigs(managers.GetComponent<MapConfig>());
		Map();
		CameraRig();
		Ui(managers);
		GameData.BattleInput(managers);
		GameData.Tutorial();
	}

	static GameObject Managers()
	{
		// All battle managers share one GameManagers object, which Build hands on to
		// MissionConfigs, Ui and BattleInput so they can fetch components from it.
		var go = Make.Object("GameManagers");
		go.AddComponent<FleetManager>();
		go.AddComponent<PlayerManager>();
		go.AddComponent<ZoneManager>();
		go.AddComponent<TimeManager>();
		go.AddComponent<RadarManager>().radarBlipPrefab = GameData.RadarBlip();
		go.AddComponent<SelectionManager>().cancelSelectionRange = 1;

		var sight = go.AddComponent<SightBlackboard>();
		sight.flushFrequency = 1;
		sight.flushTimeout = 1;

		var players = go.AddComponent<PlayerConfig>();
		players.fleetPointsPerCapturePoint = 0.1f;
		players.orderPoolRate = 0.05f;
		players.maxOrderPool = 5;

		var gameConfig = go.AddComponent<GameConfig>();
		gameConfig.gameModeData = GameData.gameModeData;
		gameConfig.afterGameTime = 3;
		GameData.CombatPopups(gameConfig);

		var mapConfig = go.AddComponent<MapConfig>();
		mapConfig.terrainData = GameData.terrain;
		mapConfig.mapParameters = GameData.mapParameters;
		// There is one modifier per conflict size, and the setup panel names three sizes; only the
		// last differs, at 1.25, the same factor as the largest map scale.
		mapConfig.capturePointConflictSizeMod = new[] { 1f, 1f, 1.25f };
		mapConfig.capturePointPrefab = GameData.capturePointPrefab;

		Make.Component<PoolManager>("PoolManager");
		// Created here so that GameData.Tutorial can find it with FindObjectOfType.
		Make.Component<TutorialManager>("TutorialManager");

		var vocals = Make.Object("Vocals");
		vocals.AddComponent<VocalManager>();
		// One child per LineName value, named after it: a value X gets a VocalEntry of type X with
		// a delay of 5, an emitter for "event:/Vocals/X", and an event length of 2 recorded under
		// that same path.
		foreach (VocalEntry.LineName line in System.Enum.GetValues(typeof(VocalEntry.LineName)))
		{
			var entry = Make.Object(line.ToString(), vocals.transform);
			entry.AddComponent<VocalEntry>().type = line;
			entry.GetComponent<VocalEntry>().delayBetweenCalls = 5;
			entry.AddComponent<StudioEventEmitter>().Event = "event:/Vocals/" + line;
			RuntimeManager.eventLengths["event:/Vocals/" + line] = 2;
		}

		// The pathfinding grid of 190 by 130 one-unit nodes is larger than the level bounds at
		// every scale: 150 by 100 at scale 1 and 187.5 by 125 at 1.25. Obstacles come only from
		// the Terrain layer.
		var astar = Make.Component<AstarPath>("A*");
		astar.width = 190;
		astar.depth = 130;
		astar.nodeSize = 1;
		astar.obstacleLayers = LayerMask.GetMask("Terrain");

		var network = Make.Component<GameNetworkManager>("GameNetworkManager");
		network.gamePlayerPrefab = GameData.playerPrefab;
		return go;
	}

	/// <summary>The map: level bounds 150 by 100 at medium size, scaled by conflict size, and the two spawn points. The
	/// first map's mission objects are placed clear of the spawn points where they stand here, at every size.</summary>
	static void Map()
	{
		var map = Make.Object("Map");
		var controller = map.AddComponent<MapController>();
		// The bounds are a trigger on the MapGraphics layer; CameraRig later takes their collider
		// as the camera's limits.
		controller.levelBounds = Make.Object("LevelBounds", map.transform);
		controller.levelBounds.layer = LayerMask.NameToLayer("MapGraphics");
		var bounds = controller.levelBounds.AddComponent<BoxCollider2D>();
		bounds.size = new Vector2(150, 100);
		bounds.isTrigger = true;
		// One scale per conflict size, 0.9, 1 and 1.25, with z left at 1.
		controller.conflictScales = new[] { new Vector3(0.9f, 0.9f, 1), new Vector3(1, 1, 1), new Vector3(1.25f, 1.25f, 1) };
		// The spawn points sit 25 units below and above the centre, inside the bounds' half height
		// of 50, which is still 45 at the 0.9 scale.
		controller.spawnPoints = new[]
		{
			Make.Object("Spawnpoint0", map.transform, new Vector3(0, -25, 0)).AddComponent<Spawnpoint>(),
			Make.Object("Spawnpoint1", map.transform, new Vector3(0, 25, 0)).AddComponent<Spawnpoint>(),
		};
		var manager = Make.Component<MapManager>("MapManager");
		manager.map = controller;
	}

	static void CameraRig()
	{
		var go = Make.Object("CameraRig");
		var rig = go.AddComponent<global::CameraRig>();
		Camera camera = Make.MainCamera(15);
		// Passing false keeps the camera's local position and rotation under the rig rather than
		// its world pose.
		camera.transform.SetParent(go.transform, false);
		var shake = camera.gameObject.AddComponent<CameraShake>();
		shake.reduceSpeed = 10;
		// Shake amount grows linearly from 0 at 0 to 0.5 at 12; the zoom intensity curve stays at
		// 1 from 0 to 10.
		shake.shakeAmountCurve = AnimationCurve.Linear(0, 0, 12, 0.5f);
		shake.zoomIntensityCurve = AnimationCurve.Linear(0, 1, 10, 1);
		// The effects' volume and reach follow the zoom; the contrast stretch flickers on its call.
		camera.gameObject.AddComponent<CameraAudioProbe>().zoomTo3DVolume = AnimationCurve.Linear(1, 1, 10, 0.3f);
		camera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.ContrastEnhance>();
		var flicker = camera.gameObject.AddComponent<FlickerContrastStretch>();
		// The stretch limit rises from 0 to 1 at the curve's midpoint and falls back to 0 at 1; a
		// flicker lasts 0.5.
		flicker.limitMaximumCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
		flicker.timeToFlicker = 0.5f;
		// Zoom runs from 1 to 10; play starts at 3, zooms above 7 count as map view, and map view
		// sits at 10.
		rig.minZoom = 1;
		rig.maxZoom = 10;
		rig.inGameZoom = 3;
		rig.cutOffForMapView = 7;
		rig.mapViewZoom = 10;
		rig.currentZoom = 3;
		// Zoom maps linearly to orthographic size: zoom 1 gives 5, zoom 10 gives 50, and the
		// starting zoom of 3 gives 5 + 2 × 5 = 15.
		rig.zoomOrthoCurve = AnimationCurve.Linear(1, 5, 10, 50);
		// The drag modifier is keyed on that size and stays at 3.56 times it (17.8 at 5, 178 at
		// 50), so at size 15 it is 53.4.
		rig.zoomDragMod = AnimationCurve.Linear(5, 17.8f, 50, 178);
		rig.cameraSpeed = 10;
		rig.zoomedCameraSpeed = 5;
		rig.zoomSpeed = 5;
		rig.dragMod = 1;
		rig.zoomMod = 1;
		rig.screenDragPer = new Vector2(0.05f, 0.05f);
		rig.cameraSnapBounds = new Vector2(0.15f, 0.15f);
		// Needs Map built first: if LevelBounds is missing, Find returns null and calling
		// GetComponent on it throws.
		rig.cameraBounds = GameObject.Find("Map/LevelBounds").GetComponent<Collider2D>();
	}

	static void Ui(GameObject managers)
	{
		// Inside GameScene the name Ui refers to this method, so the UI helper class has to be
		// reached as global::Ui.
		Canvas canvas = global::Ui.Canvas("BattleCanvas");
		Transform root = canvas.transform;

		var loading = global::Ui.Image(root, "LoadingScreen");
		var state = Make.Component<GameStateManager>("GameStateManager");
		state.loadingScreen = loading.gameObject;
		state.showGameObjectivesDelay = 1.5f;

		var hud = global::Ui.Object("Hud", root);
		var time = managers.GetComponent<TimeManager>();
		// The three time buttons pass 0, 1 and 2 to TimeManager.SetTime; the loop below finds them
		// again by these names to add the order-select sound.
		global::Ui.Button(hud.transform, "PauseButton", "Pause", time, "SetTime", 0f);
		global::Ui.Button(hud.transform, "PlayButton", "Play", time, "SetTime", 1f);
		global::Ui.Button(hud.transform, "FastButton", "Fast", time, "SetTime", 2f);
		foreach (string button in new[] { "PauseButton", "PlayButton", "FastButton" })
			hud.transform.Find(button).gameObject.AddComponent<PlaySoundOnClick>().type = SoundConfig.Type.OrderSelect;
		global::Ui.Button(hud.transform, "AutoplayButton", "Autoplay", managers.GetComponent<PlayerManager>(), "SwitchAiControl");
		// The HUD's menu button must keep the name MenuButton, because TutorialManager finds it at
		// Hud/MenuButton.
		MenuButton(hud.transform, "MenuButton");
		GameData.ModePanels(root, hud.transform);
		GameData.CarrierPanel(root, hud.transform);

		var powers = Make.Component<PowerManager>("PowerManager");
		// The power manager starts with an empty power list; its overlay, which the tutorial finds
		// as PowerOverlay, and its explanation text start hidden.
		powers.currentPowers = new System.Collections.Generic.List<Power>();
		powers.overlay = global::Ui.Object("PowerOverlay", root);
		powers.overlay.SetActive(false);
		powers.explainationText = global::Ui.Text(root, "PowerExplanation");
		powers.explainationText.gameObject.SetActive(false);
		GameData.CommandPanel(root);

		// Alerts is the parent object for the event manager's event objects.
		var alerts = global::Ui.Object("Alerts", root);
		Make.Component<GameEventManager>("GameEventManager").eventObjectParent = alerts;

		SetupPanel(root);
		FleetChoice(root, managers.GetComponent<PlayerManager>());
		GameOver(root);
	}

	static void SetupPanel(Transform root)
	{
		var go = global::Ui.Object("SetupPanel", root);
		var panel = go.AddComponent<GameSetupPanel>();
		// Each of the five settings gets a previous and a next button that call the panel's change
		// method with -1 or 1; there are three conflict sizes, as there are three map scales and
		// three capture point modifiers.
		panel.gameModes = new[] { GameMode.Type.Battle, GameMode.Type.Assault, GameMode.Type.Ambush, GameMode.Type.Raid, GameMode.Type.Escort, GameMode.Type.Salvage };
		panel.mapTypes = new[] { 0, 1, 2 };
		panel.conflictSizeNames = new[] { "Small", "Medium", "Large" };
		panel.gameSizes = new[] { 6, 12, 18 };
		panel.gameModeText = Choice(go.transform, panel, "GameMode", "ChangeGameMode");
		panel.mapTypeText = Choice(go.transform, panel, "MapType", "ChangeMapType");
		panel.conflictSizeText = Choice(go.transform, panel, "ConflictSize", "ChangeConflictSize");
		panel.gameSizeText = Choice(go.transform, panel, "GameSize", "ChangeGameSize");
		panel.difficultyText = Choice(go.transform, panel, "Difficulty", "ChangeDifficulty");
		global::Ui.Button(go.transform, "StartBattleButton", "Start Battle", panel, "FinishSetup");
	}

	/// <summary>A setting's text between its previous and next buttons.</summary>
	static Text Choice(Transform parent, GameSetupPanel panel, string name, string method)
	{
		// The order of creation puts the buttons on either side of the text: previous, text, next.
		global::Ui.Button(parent, "Prev" + name + "Button", "<", panel, method, -1);
		Text text = global::Ui.Text(parent, name + "Text");
		global::Ui.Button(parent, "Next" + name + "Button", ">", panel, method, 1);
		return text;
	}

	static void FleetChoice(Transform root, PlayerManager players)
	{
		var go = global::Ui.Object("ChooseFleetPanel", root);
		var panel = go.AddComponent<ChooseFleetPanel>();
		panel.raceText = global::Ui.Text(go.transform, "RaceName");
		// The race buttons have empty labels; their Text children are kept so the panel can write
		// into them.
		panel.lastRaceText = global::Ui.Button(go.transform, "LastRaceButton", "", panel, "ChangeRace", -1).GetComponentInChildren<Text>();
		panel.nextRaceText = global::Ui.Button(go.transform, "NextRaceButton", "", panel, "ChangeRace", 1).GetComponentInChildren<Text>();
		panel.raceImages = new[] { global::Ui.Image(go.transform, "RaceImage") };
		panel.raceImageOpacity = 0.3f;
		panel.pointTotalText = global::Ui.Text(go.transform, "FleetSize");
		global::Ui.Button(go.transform, "RaceInfoButton", "Race Info", panel, "ToggleShowRaceDescription");
		global::Ui.Button(go.transform, "NewFleetButton", "New Fleet", panel, "AddNewFleet");

		var info = global::Ui.Object("RaceInfoPanel", go.transform).AddComponent<RaceInfoPanel>();
		info.raceIcon = global::Ui.Image(info.transform, "RaceIcon");
		info.descriptionText = global::Ui.Text(info.transform, "RaceDescription");
		info.playDescriptionText = global::Ui.Text(info.transform, "RacePlayDescription");
		info.ability1Image = global::Ui.Image(info.transform, "Ability1Icon");
		info.ability1Title = global::Ui.Text(info.transform, "Ability1Name");
		info.ability1Text = global::Ui.Text(info.transform, "Ability1Description");
		info.ability2Image = global::Ui.Image(info.transform, "Ability2Icon");
		info.ability2Title = global::Ui.Text(info.transform, "Ability2Name");
		info.ability2Text = global::Ui.Text(info.transform, "Ability2Description");
		panel.raceInfoPanel = info;

		var grid = global::Ui.Object("SavedFleets", go.transform).AddComponent<FleetSelectionGrid>();
		grid.grid = global::Ui.Object("FleetGrid", grid.transform);
		grid.grid.AddComponent<VerticalLayoutGroup>().spacing = 10;
		grid.fleetChoicePrefab = GameData.FleetEntryPrefab();
		grid.deletePopup = global::Ui.Object("DeleteFleetPopup", grid.transform);
		grid.deleteText = global::Ui.Text(grid.deletePopup.transform, "DeleteFleetText");
		// Confirm calls DeleteSelectedFleet and then hides the popup, as persistent listeners run
		// in the order they were added; Keep only hides it.
		global::Ui.Button(grid.deletePopup.transform, "ConfirmDeleteButton", "Delete", grid, "DeleteSelectedFleet")
			.onClick.AddPersistentListener(grid.deletePopup, "SetActive", false);
		global::Ui.Button(grid.deletePopup.transform, "KeepFleetButton", "Keep", grid.deletePopup, "SetActive", false);
		grid.deletePopup.SetActive(false);
		panel.fleetSelectionGrid = grid;

		// The edit panel is built under the canvas root, beside the fleet choice panel rather than
		// inside it.
		panel.fleetPanel = GameData.EditFleetPanel(root);
		// Cancelling an edit goes back to the fleet list.
		panel.fleetPanel.transform.Find("CancelFleetButton").GetComponent<Button>().onClick.AddPersistentListener(go, "SetActive", true);

		// The PlayerManager holds the panel, which starts hidden.
		players.chooseFleetPanel = panel;
		go.SetActive(false);
	}

	static Button MenuButton(Transform parent, string name)
	{
		// The three-argument Ui.Button gives a button with no listener; a SceneStateButton on the
		// same object takes the click. Both the HUD and the game over screen use this.
		var menu = global::Ui.Button(parent, name, "Main Menu");
		menu.onClick.AddPersistentListener(menu.gameObject.AddComponent<SceneStateButton>(), "OnClick");
		return menu;
	}

	static void GameOver(Transform root)
	{
		var fade = global::Ui.Image(root, "GameOverFade");
		var won = global::Ui.Text(fade.transform, "WonText", "Victory!");
		var lost = global::Ui.Text(fade.transform, "LostText", "Defeated");
		// Over the ended battle the background only moves the camera; the fade flashes in.
		var fadeInput = fade.gameObject.AddComponent<CameraOnlyInput>();
		fadeInput.moveRate = 1;
		fadeInput.doubleClickTime = 0.3f;
		var flash = fade.gameObject.AddComponent<FlashImageEffect>();
		// Over 0.3 the opacity eases from 1 to 0.6 and the size shrinks from 1.2 to 1.
		flash.opacityFlash = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.3f, 0.6f));
		flash.sizeFlash = new AnimationCurve(new Keyframe(0, 1.2f), new Keyframe(0.3f, 1));
		fade.gameObject.SetActive(false);

		var go = global::Ui.Object("GameOverScreen", root);
		var screen = go.AddComponent<GameOverScreen>();
		screen.resultText = global::Ui.Text(go.transform, "ResultText");
		screen.reasonText = global::Ui.Text(go.transform, "ReasonText");
		screen.restartButton = global::Ui.Button(go.transform, "RestartButton", "Play Again", screen, "Restart").gameObject;
		screen.returnToCampaignButton = global::Ui.Button(go.transform, "ReturnToCampaignButton", "Return to Campaign", screen, "ReturnToCampaign").gameObject;
		screen.mainMenuButton = MenuButton(go.transform, "MainMenuButton").gameObject;
		go.SetActive(false);

		// ScoreManager holds the screen, the fade and both result texts; the texts are children of
		// the fade, so they start hidden along with it.
		var score = Make.Component<ScoreManager>("ScoreManager");
		score.gameOverScreen = screen;
		score.gameOverFade = fade.gameObject;
		score.wonText = won.gameObject;
		score.lostText = lost.gameObject;
	}
}
