// The Campaign scene's canvas: loading cover, phase banner, end-turn bar, race choice, selection info and orders,
// the economy panels (CampaignEconomyUi), hint alerts and tutorials, the menu with difficulty and victory conditions,
// the victory and defeat screens and the save popup, wired as the scene holds them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the rest of the campaign canvas in two steps. Build makes every panel, and Wire adds the
/// buttons that call the managers once they exist. Wire depends on the panels from Build, including
/// the research panel that comes from economy.
/// </summary>
public class CampaignUi
{
	/// <summary>
	/// These are plain GameObjects that buttons and managers show or hide with SetActive. Every one
	/// except turnPanel and loadingPanel is made inactive.
	/// </summary>
	public GameObject loadingPanel, turnPanel, noResearchWarningPanel, playerLostScreen, playerWonScreen, menuPanel;
	public CampaignPhasePanel phasePanel;
	public CampaignRaceChoicePanel raceChoicePanel;
	public CampaignOrderPanel orderPanel;
	public CampaignSelectionInfoPanel selectionInfoPanel;
	/// <summary>
	/// researchPanel and buildFleetPanel are copies of the economy's own panels, set in Panels once
	/// the economy exists.
	/// </summary>
	public CampaignResearchPanel researchPanel;
	public BuildCampaignFleetPanel buildFleetPanel;
	public CampaignFleetMovePanel movePanel;
	public EventPopupAlertPanel alertPanel;
	public CampaignRaceLostScreen raceLostScreen;
	public CampaignEconomyUi economy;
	Transform canvas;
	/// <summary>
	/// router is the scene loader that every Main Menu button calls with LoadMainMenu.
	/// </summary>
	SceneStateManager router;

	public static CampaignUi Build(Transform canvas, SceneStateManager router)
	{
		// Build makes panels only. The caller must call Wire once the managers exist, or no
		// manager button will be present.
		var ui = new CampaignUi { canvas = canvas, router = router };
		ui.Panels();
		return ui;
	}

	void Panels()
	{
		alertPanel = AlertPanel();
		// turnPanel has to exist here, because Wire and the economy's Wire both hang buttons on
		// it.
		turnPanel = Ui.Object("TurnPanel", canvas);
		phasePanel = PhasePanel();
		movePanel = MovePanel();
		orderPanel = OrderPanel();
		selectionInfoPanel = SelectionInfoPanel();
		raceChoicePanel = RaceChoicePanel();
		economy = CampaignEconomyUi.Build(canvas);
		// These two copies are read after economy is built. Reading them any earlier would copy
		// null.
		researchPanel = economy.researchPanel;
		buildFleetPanel = economy.buildFleetPanel;
		// This is the question shown before a turn ends with no research under way. Its buttons
		// are added in Wire.
		noResearchWarningPanel = Panel("NoResearchWarning", "No research is under way. End the turn anyway?");
		// The race-lost screen gets no fixed caption. Its component holds the text that names the
		// race.
		raceLostScreen = Panel("RaceLostScreen", null).AddComponent<CampaignRaceLostScreen>();
		raceLostScreen.raceText = Ui.Text(raceLostScreen.transform, "RaceLostText");
		playerLostScreen = Panel("PlayerLostScreen", "Defeat! The campaign is lost.");
		playerWonScreen = Panel("PlayerWonScreen", "Victory! You control the galaxy.");
		menuPanel = Panel("MenuPanel", null);
		// The loading cover is not made through Panel, so this method leaves it active.
		loadingPanel = Ui.Image(canvas, "LoadingPanel").gameObject;
		Ui.Text(loadingPanel.transform, "LoadingText", "Loading...");
		// The save popup gets a fade time of 1.5 and is also left active by this method.
		var savePopup = Ui.Object("SavePopup", canvas).AddComponent<SavePopup>();
		savePopup.timeToFade = 1.5f;
		Ui.Text(savePopup.transform, "SavedText", "Game saved");
	}

	/// <summary>The buttons that call the managers, made once the managers exist.</summary>
	public void Wire(CampaignPlayerManager player, CampaignVictoryManager victory)
	{
		// The bar calls FinishTurn with false, while the warning's button below passes true. That
		// flag is the only difference between the two calls.
		Ui.Button(turnPanel.transform, "EndTurnButton", "End Turn", player, "FinishTurn", false);
		Ui.Button(turnPanel.transform, "ResearchButton", "Research", researchPanel, "Display");
		// The menu stays at hand on every turn, the first included.
		Open(Ui.Button(Ui.Object("TopBar", canvas).transform, "CampaignMenuButton", "Menu"), menuPanel);

		// Both warning buttons hide the warning. One ends the turn anyway, and the other opens the
		// research panel instead.
		var anyway = Ui.Button(noResearchWarningPanel.transform, "EndTurnAnywayButton", "End Turn", player, "FinishTurn", true);
		Close(anyway, noResearchWarningPanel);
		Close(Ui.Button(noResearchWarningPanel.transform, "ChooseResearchButton", "Choose Research", researchPanel, "Display"), noResearchWarningPanel);

		// All three screens get a Main Menu button to router, and only their Continue button
		// differs.
		foreach (var screen in new[] { raceLostScreen.gameObject, playerLostScreen, playerWonScreen })
		{
			// A fallen AI race's screen only closes and lets the turns run on; the player's own end screens stop the checks.
			if (screen == raceLostScreen.gameObject)
				Close(Ui.Button(screen.transform, "ContinueButton", "Continue", victory.GetComponent<CampaignTurnManager>(), "SetPause", false), screen);
			else
				Ui.Button(screen.transform, "ContinueButton", "Continue", victory, "RestartGame");
			Ui.Button(screen.transform, "MainMenuButton", "Main Menu", router, "LoadMainMenu");
		}

		// The difficulty and victory-condition panels are made here, not in Panels, so they exist
		// only after Wire. Both come from Panel and start hidden.
		var difficulty = AiPanel();
		var conditions = VictoryConditionPanel();
		// Open and Close bind SetActive with true or false. Opening one of these panels does not
		// hide the menu.
		Open(Ui.Button(menuPanel.transform, "DifficultyButton", "Difficulty"), difficulty);
		Open(Ui.Button(menuPanel.transform, "VictoryConditionsButton", "Victory Conditions"), conditions);
		Ui.Button(menuPanel.transform, "MainMenuButton", "Main Menu", router, "LoadMainMenu");
		Close(Ui.Button(menuPanel.transform, "CloseMenuButton", "Close"), menuPanel);
	}

	// ---- helpers ----

	GameObject Panel(string name, string text, Transform parent = null)
	{
		// The panel is an image under parent, or under the canvas when parent is null. A null text
		// skips the caption, whose object would be named name + "Text". The panel is always
		// returned inactive.
		var panel = Ui.Image(parent ?? canvas, name).gameObject;
		if (text != null) Ui.Text(panel.transform, name + "Text", text);
		panel.SetActive(false);
		return panel;
	}

	static Button Open(Button button, GameObject panel)
	{
		// This is the counterpart of Close: SetActive is bound by name with true, so a click shows
		// the panel. The button is returned for nesting.
		button.onClick.AddPersistentListener(panel, "SetActive", true);
		return button;
	}

	static Button Close(Button button, GameObject panel)
	{
		button.onClick.AddPersistentListener(panel, "SetActive", false);
		return button;
	}

	/// <summary>A tutorial panel of the hint chain, closed by its button.</summary>
	public GameObject Tutorial(string name)
	{
		// name must have at least one character, or name[0] throws. Only the first letter is
		// raised; "buildFleet" becomes "BuildFleet".
		string title = char.ToUpperInvariant(name[0]) + name.Substring(1);
		// Every capital after the first becomes a space and its lower-case letter. "BuildFleet"
		// has F at index 5, so it becomes "Build fleet".
		string words = string.Concat(title.Select((c, i) => i > 0 && char.IsUpper(c) ? " " + char.ToLowerInvariant(c) : c.ToString()));
		// The panel object is named after the title, shows the spaced words, and starts hidden
		// like every panel from Panel.
		var panel = Panel(title, words);
		Close(Ui.Button(panel.transform, title + "CloseButton", "Close"), panel);
		return panel;
	}

	// ---- panels ----

	EventPopupAlertPanel AlertPanel()
	{
		// Alerts stack in a vertical grid. This object is left active.
		var panel = Ui.Object("EventAlerts", canvas).AddComponent<EventPopupAlertPanel>();
		panel.grid = Ui.Object("AlertGrid", panel.transform);
		panel.grid.AddComponent<VerticalLayoutGroup>();
		panel.swipeText = Ui.Text(panel.transform, "SwipeText", "Swipe to dismiss").gameObject;
		return panel;
	}

	CampaignPhasePanel PhasePanel()
	{
		var panel = Ui.Object("PhasePanel", canvas).AddComponent<CampaignPhasePanel>();
		panel.displayObject = Ui.Image(panel.transform, "PhaseBanner").gameObject;
		panel.phaseText = Ui.Text(panel.displayObject.transform, "PhaseText");
		// Only the banner is hidden. The PhasePanel object stays active, so its component can
		// still run while nothing is shown.
		panel.displayObject.SetActive(false);
		return panel;
	}

	CampaignFleetMovePanel MovePanel()
	{
		var panel = Ui.Object("MovePanel", canvas).AddComponent<CampaignFleetMovePanel>();
		panel.moveRate = 1;
		// The curve has the single key (0, 1), so it evaluates to 1 at any time.
		panel.forgivenessRate = new AnimationCurve(new Keyframe(0, 1));
		panel.multiMoveUi = Ui.Object("MultiMoveUi", panel.transform);
		panel.multiMoveUi.SetActive(false);
		// Both the multi-move UI and the move panel itself start inactive.
		panel.gameObject.SetActive(false);
		return panel;
	}

	CampaignOrderPanel OrderPanel()
	{
		var panel = Ui.Object("OrderPanel", canvas).AddComponent<CampaignOrderPanel>();
		panel.panelDescription = Ui.Text(panel.transform, "OrderDescription");
		panel.grid = Ui.Object("OrderGrid", panel.transform);
		panel.grid.AddComponent<HorizontalLayoutGroup>().spacing = 10;
		panel.entries = new List<CampaignOrderEntry>();
		// There are exactly three order slots, OrderEntry1 to OrderEntry3, each at least 120 wide
		// and 10 apart in the horizontal grid.
		for (int i = 1; i <= 3; i++)
		{
			var button = Ui.Button(panel.grid.transform, "OrderEntry" + i, null);
			var entry = button.gameObject.AddComponent<CampaignOrderEntry>();
			button.gameObject.AddComponent<LayoutElement>().minWidth = 120;
			entry.orderName = Ui.Text(button.transform, "OrderName");
			entry.icon = Ui.Image(button.transform, "OrderIcon");
			entry.availableColor = Color.white;
			entry.unavailableColor = Color.grey;
			entry.pointingArrow = Ui.Object("OrderArrow", button.transform);
			// The pointing arrow carries a DisableOnDelay with delay 3 and starts hidden.
			entry.pointingArrow.AddComponent<DisableOnDelay>().delay = 3;
			entry.pointingArrow.SetActive(false);
			// A click calls the entry's UseOrder. The entries list keeps the slots in order, 1 to
			// 3.
			button.onClick.AddPersistentListener(entry, "UseOrder");
			panel.entries.Add(entry);
		}
		// These five buttons call the order panel's own methods, and the panel keeps them as
		// GameObjects.
		panel.selectWorldButton = Ui.Button(panel.transform, "SelectWorldButton", "Select System", panel, "SelectWorld").gameObject;
		panel.selectFleetButton = Ui.Button(panel.transform, "SelectFleetButton", "Select Fleet", panel, "SelectFleet").gameObject;
		panel.selectNextFleetButton = Ui.Button(panel.transform, "SelectNextFleetButton", "Next Fleet", panel, "SelectNextFleet").gameObject;
		panel.viewFleetButton = Ui.Button(panel.transform, "ViewFleetButton", "View Fleet", panel, "ViewFleet").gameObject;
		panel.multiMoveButton = Ui.Button(panel.transform, "MultiMoveButton", "Multi-Move", panel, "HandleMultiMove").gameObject;
		return panel;
	}

	CampaignSelectionInfoPanel SelectionInfoPanel()
	{
		var panel = Ui.Object("SelectionInfo", canvas).AddComponent<CampaignSelectionInfoPanel>();

		// The node sub-panel and the fleet sub-panel share one parent, which is hidden at the end
		// of this method.
		var node = Ui.Object("SystemInfo", panel.transform).AddComponent<MapNodeSelectionInfoPanel>();
		node.structureImage = Ui.Image(node.transform, "StructureImage");
		node.terrainImage = Ui.Image(node.transform, "TerrainImage");
		node.ownerImage = Ui.Image(node.transform, "OwnerImage");
		node.structureText = Ui.Text(node.transform, "StructureText");
		node.terrainText = Ui.Text(node.transform, "TerrainText");
		node.incomeText = Ui.Text(node.transform, "IncomeText");
		node.researchText = Ui.Text(node.transform, "ResearchText");
		node.defenseText = Ui.Text(node.transform, "DefenseText");
		node.personalInfoObject = Ui.Text(node.transform, "OwnedText", "Your system").gameObject;
		node.actionAvailableObject = Ui.Text(node.transform, "SystemActionAvailable", "Action available").gameObject;
		node.actionUnavailableObject = Ui.Text(node.transform, "SystemActionUsed", "Action used").gameObject;
		node.buildActionUnavailable = Ui.Object("BuildActionUnavailable", node.transform);
		node.availableGrid = Ui.Object("AvailableGrid", node.transform);
		node.orderGrid = Ui.Object("SystemOrderGrid", node.transform);
		node.orderGrid.AddComponent<VerticalLayoutGroup>();
		// The three order hints go through Hint, so each keeps a minimum height of 20 in the
		// vertical grid.
		node.fleetOrder = Hint(node.orderGrid.transform, "CanBuildFleetText", "Fleets can be built here");
		node.buildOrder = Hint(node.orderGrid.transform, "CanBuildText", "A structure can be built here");
		node.upgradeOrder = Hint(node.orderGrid.transform, "CanUpgradeText", "The structure can be upgraded");
		var special = Ui.Object("SpecialProperty", node.transform).AddComponent<MapNodeSpecialPopup>();
		special.icon = Ui.Image(special.transform, "SpecialIcon");
		special.descriptionText = Ui.Text(special.transform, "SpecialText");
		// The details panel is a child of the node panel and starts hidden through Panel. It opens
		// from the popup's Details button and closes with its own button.
		var specialPanel = Panel("SpecialPanel", null, node.transform).AddComponent<MapNodeSpecialPanel>();
		specialPanel.specialTitle = Ui.Text(specialPanel.transform, "SpecialTitle");
		specialPanel.description = Ui.Text(specialPanel.transform, "SpecialDescription");
		specialPanel.effectDescription = Ui.Text(specialPanel.transform, "SpecialEffect");
		Close(Ui.Button(specialPanel.transform, "CloseSpecialButton", "Close"), specialPanel.gameObject);
		special.panel = specialPanel;
		node.specialPopup = special;
		// The Details button calls ShowPanel on the popup, which reaches the details panel through
		// special.panel, set above.
		Ui.Button(special.transform, "SpecialButton", "Details", special, "ShowPanel");
		panel.mapNodePanel = node;

		var fleet = Ui.Object("FleetInfo", panel.transform).AddComponent<CampaignFleetSelectionInfoPanel>();
		fleet.fleetImage = Ui.Image(fleet.transform, "FleetImage");
		fleet.ownerIcon = Ui.Image(fleet.transform, "FleetOwnerIcon");
		fleet.fleetNameText = Ui.Text(fleet.transform, "FleetNameText");
		fleet.strengthText = Ui.Text(fleet.transform, "FleetStrengthText");
		fleet.actionAvailableObject = Ui.Text(fleet.transform, "FleetActionAvailable", "Action available").gameObject;
		fleet.actionUnavailableObject = Ui.Text(fleet.transform, "FleetActionUsed", "Action used").gameObject;
		fleet.actionUnavailablePopup = Ui.Object("FleetActedPopup", fleet.transform);
		panel.fleetPanel = fleet;
		panel.gameObject.SetActive(false);
		return panel;
	}

	static GameObject Hint(Transform grid, string name, string text)
	{
		// The hint is a text object with a minimum height of 20, so the vertical layout never
		// squeezes it below that.
		var hint = Ui.Text(grid, name, text).gameObject;
		hint.AddComponent<LayoutElement>().minHeight = 20;
		return hint;
	}

	CampaignRaceChoicePanel RaceChoicePanel()
	{
		var go = Ui.Image(canvas, "RaceChoicePanel").gameObject;
		// Inactive first, so the panel's OnEnable picks its race when the map manager opens it.
		go.SetActive(false);
		var panel = go.AddComponent<CampaignRaceChoicePanel>();
		panel.raceText = Ui.Text(go.transform, "RaceName");
		panel.descriptionText = Ui.Text(go.transform, "RaceDescription");
		panel.abilityText = Ui.Text(go.transform, "RaceAbility");
		panel.factionImage = Ui.Image(go.transform, "FactionImage");
		// One SelectRace method serves both arrows, stepping -1 or 1.
		Ui.Button(go.transform, "PreviousRaceButton", "<", panel, "SelectRace", -1);
		Ui.Button(go.transform, "NextRaceButton", ">", panel, "SelectRace", 1);
		Ui.Button(go.transform, "ConfirmRaceButton", "Confirm", panel, "ConfirmSelection");
		return panel;
	}

	GameObject AiPanel()
	{
		var go = Panel("DifficultyPanel", null);
		var panel = go.AddComponent<CampaignAiPanel>();
		// The panel gets three campaign difficulty levels and four battle ones to step through
		// with its minus and plus buttons.
		panel.numCampaignOptions = 3;
		panel.numBattleOptions = 4;
		Ui.Text(go.transform, "CampaignDifficultyLabel", "Campaign AI");
		panel.campaignDifficultyText = Ui.Text(go.transform, "CampaignDifficultyText");
		Ui.Button(go.transform, "EasierCampaignButton", "-", panel, "ChangeCampaignDifficulty", -1);
		Ui.Button(go.transform, "HarderCampaignButton", "+", panel, "ChangeCampaignDifficulty", 1);
		Ui.Text(go.transform, "BattleDifficultyLabel", "Battle AI");
		panel.battleDifficultyText = Ui.Text(go.transform, "BattleDifficultyText");
		Ui.Button(go.transform, "EasierBattleButton", "-", panel, "ChangeBattle", -1);
		Ui.Button(go.transform, "HarderBattleButton", "+", panel, "ChangeBattle", 1);
		// The Confirm button both calls ConfirmChanges and, through the added listener, hides the
		// panel.
		Close(Ui.Button(go.transform, "ConfirmDifficultyButton", "Confirm", panel, "ConfirmChanges"), go);
		return go;
	}

	GameObject VictoryConditionPanel()
	{
		var go = Panel("VictoryConditionsPanel", null);
		var panel = go.AddComponent<CampaignVictoryConditionPanel>();
		// Each pair of texts below follows its "held / needed" label, one text for the held count
		// and one for the needed count.
		Ui.Text(go.transform, "HomeworldsLabel", "Homeworlds held / needed");
		panel.homeworldOwnedText = Ui.Text(go.transform, "HomeworldsOwnedText");
		panel.homeworldNeededText = Ui.Text(go.transform, "HomeworldsNeededText");
		Ui.Text(go.transform, "SystemsLabel", "Systems held / needed");
		panel.systemOwnedText = Ui.Text(go.transform, "SystemsOwnedText");
		panel.systemNeededText = Ui.Text(go.transform, "SystemsNeededText");
		Close(Ui.Button(go.transform, "CloseVictoryConditionsButton", "Close"), go);
		return go;
	}
}
