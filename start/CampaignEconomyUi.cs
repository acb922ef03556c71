// The Campaign scene's economy panels: finances, research and finished research, fleet building (random or hand-picked
// in the fleet editor), refit, fleet view with its ships' experience and their sheets, structure building with the
// overwrite confirmation, and the strip of fleets at the selected node with its entry prefab, wired as the scene holds
// them.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the economy panels on a given canvas and keeps them, so the scene builder can hand them
/// on through Wire. Build must run first, because every panel method parents its objects to canvas,
/// and only Build sets canvas.
/// </summary>
public class CampaignEconomyUi
{
	// MapNode.Type values a player can build, in the order the structure panel lists them.
	static readonly MapNode.Type[] buildable = { MapNode.Type.Base, MapNode.Type.Planet, MapNode.Type.Mine, MapNode.Type.Research };

	/// <summary>
	/// These are the built panels, filled in by Build. Wire copies most of them into
	/// CampaignUIManager and copies the available strip into CampaignOrderManager.
	/// </summary>
	public RaceFinancePanel financePanel;
	/// <summary>
	/// Wire does not pass on researchPanel or buildFleetPanel. CampaignUi reads both straight from
	/// here to wire its own buttons.
	/// </summary>
	public CampaignResearchPanel researchPanel;
	public BuildCampaignFleetPanel buildFleetPanel;
	public EditFleetPanel editFleetPanel;
	public RefitCampaignFleetPanel refitPanel;
	public ViewFleetPanel viewFleetPanel;
	public ShipEditPanel shipSheet;
	public BuildCampaignStructurePanel buildStructurePanel;
	public CampaignOrderAvailablePanel availablePanel;
	/// <summary>
	/// This is the parent of every panel. It is set only in Build, through the object initializer,
	/// before any panel method runs.
	/// </summary>
	Transform canvas;

	public static CampaignEconomyUi Build(Transform canvas)
	{
		// The canvas is set in the initializer, so it is already in place when the panel methods
		// below read it.
		var ui = new CampaignEconomyUi { canvas = canvas };
		// The strip is made first, so it is the first of these panels under the canvas.
		ui.availablePanel = ui.AvailablePanel();
		ui.financePanel = ui.FinancePanel();
		ui.researchPanel = ui.ResearchPanel();
		// The fleet editor must exist before BuildFleetPanel runs, because that panel stores
		// editFleetPanel. If the order were swapped, the build panel would keep null.
		ui.editFleetPanel = GameData.EditFleetPanel(canvas);
		ui.buildFleetPanel = ui.BuildFleetPanel();
		ui.refitPanel = ui.RefitPanel();
		ui.viewFleetPanel = ui.ViewFleetPanel();
		// A viewed fleet's ship opens its sheet.
		ui.shipSheet = GameData.ShipSheet(canvas, null);
		// The structure panel is made last. Its own method ends by showing it for no node, which
		// needs all its entries to exist already.
		ui.buildStructurePanel = ui.BuildStructurePanel();
		return ui;
	}

	/// <summary>The managers' panel references, and the end-turn bar's button to the finances.</summary>
	public void Wire(CampaignUIManager uiManager, CampaignOrderManager orders)
	{
		// Each line only hands a manager a reference; no panel is shown here.
		uiManager.raceFinancePanel = financePanel;
		uiManager.editFleetPanel = editFleetPanel;
		uiManager.refitFleetPanel = refitPanel;
		uiManager.fleetViewPanel = viewFleetPanel;
		uiManager.shipDisplayPanel = shipSheet;
		uiManager.buildStructurePanel = buildStructurePanel;
		orders.availablePanel = availablePanel;
		// uiManager.turnPanel must already be set, or reading its transform throws. The new button
		// sits on that bar and calls ShowEconomyPanel on the finance panel.
		Ui.Button(uiManager.turnPanel.transform, "FinanceButton", "Finances", financePanel, "ShowEconomyPanel");
	}

	/// <summary>The entry prefabs that CampaignUiConfig hands the panels.</summary>
	public static void Prefabs(CampaignUiConfig config)
	{
		// Both prefabs are built inside Host.Assets with no parent, and the config keeps them as
		// the entry prefabs for its panels.
		config.OrderAvailableEntryPrefab = OrderAvailableEntryPrefab();
		config.campaignCustomShipPrefab = CustomShipPrefab();
	}

	// ---- helpers ----

	GameObject Panel(string name)
	{
		// The finance, research, build-fleet, refit and view-fleet panels are made here: an image
		// under the canvas, set inactive at once so it stays hidden until something turns it on.
		var go = Ui.Image(canvas, name).gameObject;
		go.SetActive(false);
		return go;
	}

	static Button Close(Button button, GameObject panel)
	{
		// This binds SetActive with the argument false by method name, so a click hides the panel.
		// The same button is returned so calls can nest.
		button.onClick.AddPersistentListener(panel, "SetActive", false);
		return button;
	}

	// ---- panels ----

	RaceFinancePanel FinancePanel()
	{
		var go = Panel("FinancePanel");
		// The panel fills the five texts below. It closes through its own Close method, so the
		// Close helper is not used here.
		var panel = go.AddComponent<RaceFinancePanel>();
		panel.creditsText = Ui.Text(go.transform, "CreditsText");
		panel.structureIncomeText = Ui.Text(go.transform, "StructureIncomeText");
		panel.upkeepText = Ui.Text(go.transform, "UpkeepText");
		panel.incomeText = Ui.Text(go.transform, "NetIncomeText");
		panel.researchIncomeText = Ui.Text(go.transform, "ResearchIncomeText");
		Ui.Button(go.transform, "CloseFinanceButton", "Close", panel, "Close");
		return panel;
	}

	CampaignResearchPanel ResearchPanel()
	{
		// One panel holds three parts: the chooser, the research under way, and the finished list.
		// The close button at the end hides all three together.
		var go = Panel("ResearchPanel");
		var panel = go.AddComponent<CampaignResearchPanel>();
		panel.choseResearchPanel = Ui.Object("ChooseResearch", go.transform);
		var choose = panel.choseResearchPanel.transform;
		// The option grid starts empty, and its vertical layout stacks whatever is put into it.
		panel.grid = Ui.Object("ResearchGrid", choose);
		panel.grid.AddComponent<VerticalLayoutGroup>();
		// The panel keeps the GameObject, not the Text, so it can only switch the message on or
		// off.
		panel.allUnlockedText = Ui.Text(choose, "AllUnlockedText", "All research unlocked").gameObject;
		panel.descriptionTitleText = Ui.Text(choose, "ResearchTitle");
		panel.description = Ui.Text(choose, "ResearchDescription");
		panel.descriptionCostText = Ui.Text(choose, "ResearchCost");
		panel.descriptionTimeText = Ui.Text(choose, "ResearchTurns");
		panel.currentResearchIncome = Ui.Text(choose, "ResearchIncome");
		panel.buySelectedButton = Ui.Button(choose, "StartResearchButton", "Start Research", panel, "StartSelected");

		panel.currentResearchPanel = Ui.Object("CurrentResearch", go.transform);
		var current = panel.currentResearchPanel.transform;
		panel.currentResearch = Ui.Text(current, "CurrentResearchName");
		panel.currentResearchDescription = Ui.Text(current, "CurrentResearchDescription");
		// The slider runs from 0 to 1 and starts at 0. Making it non-interactable on the next line
		// means it only shows progress and cannot be dragged.
		panel.currentProgress = Ui.Slider(current, "ResearchProgress", 0, 1, 0);
		panel.currentProgress.interactable = false;
		panel.currentProgressText = Ui.Text(current, "ResearchProgressText");
		Ui.Button(current, "CancelResearchButton", "Cancel Research", panel, "CancelCurrent");

		// The finished list has its own component, with a grid and a description but no turns
		// text. The research panel reaches it through finishedPanel, and the DisplayFinished
		// button opens it.
		var finished = Ui.Object("FinishedResearch", go.transform).AddComponent<CampaignFinishedResearchPanel>();
		finished.grid = Ui.Object("FinishedGrid", finished.transform);
		finished.grid.AddComponent<VerticalLayoutGroup>();
		finished.descriptionTitleText = Ui.Text(finished.transform, "FinishedTitle");
		finished.description = Ui.Text(finished.transform, "FinishedDescription");
		finished.descriptionCostText = Ui.Text(finished.transform, "FinishedCost");
		panel.finishedPanel = finished;
		Ui.Button(go.transform, "FinishedResearchButton", "Finished Research", panel, "DisplayFinished");
		// go is the whole research panel, so this button hides the chooser, the current research
		// and the finished list at once.
		Close(Ui.Button(go.transform, "CloseResearchButton", "Close"), go);
		return panel;
	}

	/// <summary>New fleets at a node (and the Drudge's split of a fleet): size, cost, upkeep, then random ships or the
	/// fleet editor.</summary>
	BuildCampaignFleetPanel BuildFleetPanel()
	{
		var go = Panel("BuildFleetPanel");
		var panel = go.AddComponent<BuildCampaignFleetPanel>();
		panel.sizeText = Ui.Text(go.transform, "FleetSizeText");
		panel.costText = Ui.Text(go.transform, "FleetCostText");
		panel.maxText = Ui.Text(go.transform, "FleetMaxText");
		panel.upkeepText = Ui.Text(go.transform, "FleetUpkeepText");
		panel.maxSizeReached = Ui.Text(go.transform, "MaxSizeReached", "Maximum fleet size reached").gameObject;
		panel.insufficientCredits = Ui.Text(go.transform, "InsufficientCredits", "Not enough credits").gameObject;
		// One method serves both buttons: ChangeSize gets -1 from the minus button and 1 from the
		// plus button.
		Ui.Button(go.transform, "SmallerFleetButton", "-", panel, "ChangeSize", -1);
		Ui.Button(go.transform, "LargerFleetButton", "+", panel, "ChangeSize", 1);
		// Both ways to buy go into one array on the panel: RandomizeFleet builds a random fleet,
		// and CreateFleet moves on to picking ships.
		panel.purchaseButtons = new[]
		{
			Ui.Button(go.transform, "RandomFleetButton", "Build Random Fleet", panel, "RandomizeFleet"),
			Ui.Button(go.transform, "ChooseShipsButton", "Choose Ships", panel, "CreateFleet"),
		};
		// This links the editor that Build made before this method. The Choose Ships path
		// therefore reaches a real panel, not null.
		panel.editFleetPanel = editFleetPanel;
		Close(Ui.Button(go.transform, "CloseBuildFleetButton", "Close"), go);
		return panel;
	}

	RefitCampaignFleetPanel RefitPanel()
	{
		// The layout matches the build-fleet panel, plus a strength text. There is no Close
		// helper: leaving goes through the panel's own Cancel method.
		var go = Panel("RefitFleetPanel");
		var panel = go.AddComponent<RefitCampaignFleetPanel>();
		panel.strengthText = Ui.Text(go.transform, "RefitStrengthText");
		panel.sizeText = Ui.Text(go.transform, "RefitSizeText");
		panel.costText = Ui.Text(go.transform, "RefitCostText");
		panel.maxText = Ui.Text(go.transform, "RefitMaxText");
		panel.cannotRepairObject = Ui.Text(go.transform, "CannotRepairText", "No reinforcements here").gameObject;
		// As in the build panel, one ChangeSize method takes the step, -1 or 1, as its argument.
		Ui.Button(go.transform, "FewerShipsButton", "-", panel, "ChangeSize", -1);
		Ui.Button(go.transform, "MoreShipsButton", "+", panel, "ChangeSize", 1);
		// The two ways to refit are kept together: RandomizeFleet, or EditFleet for picking ships.
		panel.purchaseButtons = new[]
		{
			Ui.Button(go.transform, "RefitRandomButton", "Refit Randomly", panel, "RandomizeFleet"),
			Ui.Button(go.transform, "RefitChooseButton", "Choose Ships", panel, "EditFleet"),
		};
		Ui.Button(go.transform, "CancelRefitButton", "Cancel", panel, "Cancel");
		return panel;
	}

	ViewFleetPanel ViewFleetPanel()
	{
		var go = Panel("ViewFleetPanel");
		var panel = go.AddComponent<ViewFleetPanel>();
		panel.fleetNameText = Ui.Text(go.transform, "ViewFleetName");
		panel.strengthText = Ui.Text(go.transform, "ViewFleetStrength");
		panel.raceIcon = Ui.Image(go.transform, "ViewFleetRace");
		var grid = Ui.Object("FleetShips", go.transform);
		var layout = grid.AddComponent<GridLayoutGroup>();
		// Each cell is 80 by 80 with 5 between cells, so a row of four spans 4 × 80 + 3 × 5 = 335
		// units.
		layout.cellSize = new Vector2(80, 80);
		layout.spacing = new Vector2(5, 5);
		layout.constraintCount = 4;
		// The panel reaches its ship cells through this component, which shares its object with
		// the grid layout.
		panel.fleetGrid = grid.AddComponent<CampaignFleetGrid>();
		Ui.Button(go.transform, "CloseViewFleetButton", "Close", panel, "Close");
		return panel;
	}

	/// <summary>One entry per buildable type (hidden where the terrain or research forbids it), the terrain's
	/// allowances, and the confirmation to overwrite another structure. The panel starts shown, and its call for no node
	/// gathers its entries and hides it.</summary>
	BuildCampaignStructurePanel BuildStructurePanel()
	{
		// This panel is not made through Panel, so nothing here sets it inactive before
		// DisplayMapNode runs at the end.
		var go = Ui.Image(canvas, "BuildStructurePanel").gameObject;
		var panel = go.AddComponent<BuildCampaignStructurePanel>();
		panel.terrainImage = Ui.Image(go.transform, "StructureTerrainImage");
		// types and typeObjects line up by index. For example, buildable[2] is Mine, and
		// typeObjects[2] is the text object named "MineAllowed".
		panel.types = buildable;
		panel.typeObjects = new GameObject[buildable.Length];
		var allowed = Ui.Object("TerrainAllows", go.transform);
		for (int i = 0; i < buildable.Length; i++)
			panel.typeObjects[i] = Ui.Text(allowed.transform, buildable[i] + "Allowed", buildable[i] + " allowed").gameObject;
		// One build entry is made per type, in the same order as the allowance texts. This method
		// keeps no reference to the entries.
		foreach (MapNode.Type type in buildable) StructureEntry(go.transform, type);
		// The popup is a child of the structure panel, so hiding the panel hides it too. Confirm
		// buys through PurchaseSelected, and Cancel only hides the popup.
		panel.overwritePopup = Ui.Image(go.transform, "OverwritePopup").gameObject;
		panel.overwriteText = Ui.Text(panel.overwritePopup.transform, "OverwriteText");
		Ui.Button(panel.overwritePopup.transform, "ConfirmOverwriteButton", "Confirm", panel, "PurchaseSelected");
		Close(Ui.Button(panel.overwritePopup.transform, "CancelOverwriteButton", "Cancel"), panel.overwritePopup);
		// The popup is hidden only after its buttons exist, so it starts closed and still holds
		// both buttons.
		panel.overwritePopup.SetActive(false);
		Close(Ui.Button(go.transform, "CloseStructureButton", "Close"), go);
		// This call comes last, so the entries and the popup all exist when the panel handles the
		// empty node.
		panel.DisplayMapNode(null, Race.Type.None);
		return panel;
	}

	static void StructureEntry(Transform parent, MapNode.Type type)
	{
		// Every child name carries the type, so Mine gives "BuildMineButton", "MineBuildCost" and
		// "MineBuilt", and the four entries never share names.
		string n = type.ToString();
		// The label is null because the entry's own texts, added below, fill the button.
		var button = Ui.Button(parent, "Build" + n + "Button", null);
		var entry = button.gameObject.AddComponent<CampaignStructureBuildEntry>();
		entry.type = type;
		// The entry tints the button's own Image. Two colors are set for it: white when the type
		// is available and cyan when one is already owned.
		entry.backgroundImage = button.GetComponent<Image>();
		entry.nameText = Ui.Text(button.transform, n + "BuildName");
		entry.costText = Ui.Text(button.transform, n + "BuildCost");
		entry.incomeText = Ui.Text(button.transform, n + "BuildIncome");
		entry.researchText = Ui.Text(button.transform, n + "BuildResearch");
		entry.defenseText = Ui.Text(button.transform, n + "BuildDefense");
		entry.descriptionText = Ui.Text(button.transform, n + "BuildDescription");
		entry.iconImage = Ui.Image(button.transform, n + "BuildIcon");
		entry.builtIcon = Ui.Text(button.transform, n + "Built", "Built here").gameObject;
		entry.availableColor = Color.white;
		entry.alreadyOwnedColor = Color.cyan;
		// A click goes to the entry's Select, not to the panel, so each button acts for its own
		// type.
		button.onClick.AddPersistentListener(entry, "Select");
	}

	/// <summary>The strip of fleets at a node: an entry per fleet, and the node itself. It opens through its
	/// DisplayAvailable, which nothing in the game calls.</summary>
	CampaignOrderAvailablePanel AvailablePanel()
	{
		// This is made with Ui.Object, not Panel, so this method leaves it active.
		var go = Ui.Object("OrderAvailablePanel", canvas);
		var panel = go.AddComponent<CampaignOrderAvailablePanel>();
		panel.grid = Ui.Object("AvailableFleetGrid", go.transform);
		// Entries line up side by side, and the LayoutElement in the entry prefab gives each one
		// at least 80 of width.
		panel.grid.AddComponent<HorizontalLayoutGroup>();
		Ui.Button(go.transform, "ShowSystemButton", "System", panel, "ShowWorld");
		return panel;
	}

	// ---- prefabs ----

	static GameObject OrderAvailableEntryPrefab()
	{
		// go is assigned inside the lambda and returned afterwards. It holds the button only if
		// Host.Assets runs the lambda before it returns.
		GameObject go = null;
		Host.Assets(() =>
		{
			// The parent is null, so the prefab sits outside any canvas.
			var button = Ui.Button(null, "AvailableFleet", null);
			go = button.gameObject;
			go.AddComponent<LayoutElement>().minWidth = 80;
			var entry = go.AddComponent<OrderAvailableEntry>();
			// The entry's icon reuses the button's own Image instead of a child image.
			entry.icon = button.GetComponent<Image>();
			entry.strengthText = Ui.Text(go.transform, "AvailableFleetStrength");
			entry.selectedObject = Ui.Object("AvailableFleetSelected", go.transform);
			// The Ready text is kept as a GameObject, like selectedObject, so the entry only
			// switches it on or off.
			entry.actionAvailableObject = Ui.Text(go.transform, "AvailableFleetReady", "Ready").gameObject;
		});
		return go;
	}

	/// <summary>A ship of a viewed fleet (CampaignCustomShipEntry): its icon, a destroyed mark and its experience bar.</summary>
	static GameObject CustomShipPrefab()
	{
		// As with the other prefab, go is filled inside Host.Assets and read after the call.
		GameObject go = null;
		Host.Assets(() =>
		{
			go = Ui.Object("FleetShip", null);
			var entry = go.AddComponent<CampaignCustomShipEntry>();
			entry.shipIcon = Ui.Image(go.transform, "FleetShipIcon");
			entry.destroyedIcon = Ui.Image(go.transform, "FleetShipDestroyed").gameObject;
			// The bar has two fills, the total and the part just gained, plus a rank text, and the
			// entry reaches all of them through experienceBar.
			var bar = Ui.Object("ExperienceBar", go.transform).AddComponent<ExperienceBar>();
			bar.experienceFill = Ui.Image(bar.transform, "ExperienceFill");
			bar.gainedFill = Ui.Image(bar.transform, "ExperienceGained");
			bar.rankText = Ui.Text(bar.transform, "ShipRank");
			entry.experienceBar = bar;
		});
		return go;
	}
}
