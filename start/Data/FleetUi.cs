// The fleet editing UI that the skirmish fleet choice (and the campaign's fleet building) use: the entry prefabs, the
// edit panel with its ship list, chosen ships, class filters and points, and the ship sheet with its entry prefabs.
using UnityEngine;
using UnityEngine.UI;

public static partial class GameData
{
	/// <summary>A saved fleet in the fleet list (CustomFleetEntry): its name on the choose button, its cost, and a
	/// swipe area that asks to delete it.</summary>
	public static GameObject FleetEntryPrefab()
	{
		GameObject go = null;
		Host.Assets(() =>
		{
			go = Row("FleetEntry", 80);
			var entry = go.AddComponent<CustomFleetEntry>();
			go.AddComponent<Image>();
			go.AddComponent<Button>().onClick.AddPersistentListener(entry, "Choose");
			Transform visuals = Swipe(go.transform, new Vector2(-200, 0), Vector2.zero).transform;
			entry.fleetName = Ui.Text(visuals, "FleetName");
			entry.cost = Ui.Text(visuals, "FleetCost");
			entry.frigateCount = Ui.Text(visuals, "FrigateCount");
			entry.cruiserCount = Ui.Text(visuals, "CruiserCount");
			entry.battleshipCount = Ui.Text(visuals, "BattleshipCount");
		});
		return go;
	}

	/// <summary>A ship of the race that can be added (FleetShipChoiceEntry): the add button shows its name.</summary>
	public static GameObject ShipChoicePrefab()
	{
		GameObject go = null;
		Host.Assets(() =>
		{
			go = Row("ShipChoice", 60);
			var entry = go.AddComponent<FleetShipChoiceEntry>();
			go.AddComponent<Image>();
			entry.addButton = go.AddComponent<Button>();
			entry.addButton.onClick.AddPersistentListener(entry, "AddShip");
			entry.shipName = Ui.Text(go.transform, "ShipName");
			entry.shipFleetCost = Ui.Text(go.transform, "ShipCost");
			entry.shipIcon = Ui.Image(go.transform, "ShipIcon");
		});
		return go;
	}

	/// <summary>A chosen ship (CustomShipEntry): name, cost, description, its control group button, its sheet button
	/// and a swipe area that removes it.</summary>
	public static GameObject ShipEntryPrefab()
	{
		GameObject go = null;
		Host.Assets(() =>
		{
			go = Row("ChosenShip", 60);
			var entry = go.AddComponent<CustomShipEntry>();
			Transform visuals = Swipe(go.transform, new Vector2(-150, 0), new Vector2(150, 0)).transform;
			entry.shipName = Ui.Text(visuals, "ChosenShipName");
			entry.shipFleetCost = Ui.Text(visuals, "ChosenShipCost");
			entry.shortDescription = Ui.Text(visuals, "ChosenShipDescription");
			entry.shipIcon = Ui.Image(visuals, "ChosenShipIcon");
			var group = Ui.Button(visuals, "GroupButton", null, entry, "IncrementGroup");
			group.gameObject.AddComponent<CanvasGroup>();
			entry.groupText = Ui.Text(group.transform, "GroupText");
			Ui.Button(visuals, "ShipSheetButton", "Info", entry, "EditShip");
		});
		return go;
	}

	/// <summary>A row of a grid: its layout height, and a canvas group for when it shrinks away.</summary>
	static GameObject Row(string name, float height)
	{
		var go = Ui.Object(name, null);
		go.AddComponent<LayoutElement>().minHeight = height;
		go.AddComponent<CanvasGroup>();
		return go;
	}

	/// <summary>The row's visuals, which a sideways swipe moves, up to its limits.</summary>
	static UiFollowMouse Swipe(Transform parent, Vector2 min, Vector2 max)
	{
		var swipe = Ui.Object("Swipe", parent).AddComponent<UiFollowMouse>();
		swipe.minMove = min;
		swipe.maxMove = max;
		swipe.snapTime = 10;
		return swipe;
	}

	static GameObject Grid(Transform parent, string name)
	{
		var grid = Ui.Object(name, parent);
		grid.AddComponent<VerticalLayoutGroup>().spacing = 10;
		return grid;
	}

	/// <summary>The fleet editor (EditFleetPanel) under parent: name, the race's ships with the class filters, the
	/// chosen ships and their points, the finish and cancel buttons (and random ships in the campaign), and the ship
	/// sheet over it. Starts hidden.</summary>
	public static EditFleetPanel EditFleetPanel(Transform parent)
	{
		var go = Ui.Object("EditFleetPanel", parent);
		var panel = go.AddComponent<EditFleetPanel>();
		panel.nameInput = Ui.InputField(go.transform, "FleetNameInput");

		var choice = Ui.Object("ChosenShips", go.transform).AddComponent<FleetShipChoicePanel>();
		choice.grid = Grid(choice.transform, "ChosenGrid");
		choice.shipEntryPrefab = ShipEntryPrefab();
		choice.pointsText = Ui.Text(choice.transform, "FleetPoints");
		panel.choicePanel = choice;

		var selection = Ui.Object("AvailableShips", go.transform).AddComponent<FleetShipSelectionPanel>();
		selection.grid = Grid(selection.transform, "ShipGrid");
		selection.shipChoicePrefab = ShipChoicePrefab();
		selection.choicePanel = choice;
		panel.selectionPanel = selection;
		var filters = Ui.Object("ClassFilters", go.transform).AddComponent<ToggleGroup>();
		ClassFilter(filters, "AllToggle", "All", selection, "ShowAll", true);
		ClassFilter(filters, "FrigatesToggle", "Frigates", selection, "ShowFrigates", false);
		ClassFilter(filters, "CruisersToggle", "Cruisers", selection, "ShowCruisers", false);
		ClassFilter(filters, "BattleshipsToggle", "Battleships", selection, "ShowBattleships", false);

		panel.finishButtons = new[] { Ui.Button(go.transform, "FinishFleetButton", "Finish", panel, "SaveFleet") };
		Ui.Button(go.transform, "CancelFleetButton", "Cancel", panel, "Cancel");
		// Random ships for the campaign fleet being built; a skirmish has no campaign fleet to fill.
		if (Host.activeScene == Scenes.Campaign) Ui.Button(go.transform, "RandomizeFleetButton", "Random Ships", panel, "RandomizeCampaignFleet");

		// The ship sheet lies over the editor: EditEntry hides the sheet as the panel currently up and sets it up
		// afresh, and closing it shows the editor again.
		choice.shipEditPanel = ShipSheet(go.transform, choice);
		choice.currentPanel = choice.shipEditPanel.gameObject;
		go.SetActive(false);
		return panel;
	}

	/// <summary>The ship sheet (ShipEditPanel) under parent: name and class, avatar, description, command ability,
	/// traits, stat bars, the weapon slots by side with the selected weapon's stats and fire arc, the carrier's craft,
	/// a swipe area (to the next or previous chosen ship of choice, when given; a tap closes the sheet) and the
	/// return buttons. Starts hidden.</summary>
	public static ShipEditPanel ShipSheet(Transform parent, FleetShipChoicePanel choice)
	{
		var go = Ui.Image(parent, "ShipSheet").gameObject;
		var sheet = go.AddComponent<ShipEditPanel>();
		var swipe = Ui.Image(go.transform, "SheetSwipeArea").gameObject.AddComponent<ShipEditSwipeControls>();
		swipe.editPanel = go;
		swipe.choicePanel = choice;
		swipe.useSwipe = choice != null;

		sheet.grid = Grid(go.transform, "SheetGrid");
		Transform grid = sheet.grid.transform;
		sheet.shipName = Ui.Text(grid, "SheetShipName");
		sheet.shipTypeIcon = Ui.Image(grid, "SheetClassIcon");
		sheet.shipIcon = Ui.Image(grid, "SheetAvatar");
		sheet.shipSizeClassImageSizes = new[] { new Vector2(80, 80), new Vector2(120, 120), new Vector2(160, 160) };
		sheet.descriptionText = Ui.Text(grid, "SheetDescription");

		sheet.powerObject = Ui.Object("CommandAbility", grid);
		sheet.powerIcon = Ui.Image(sheet.powerObject.transform, "CommandAbilityIcon");
		sheet.powerTitleText = Ui.Text(sheet.powerObject.transform, "CommandAbilityName");
		sheet.powerDescription = Ui.Text(sheet.powerObject.transform, "CommandAbilityDescription");

		Transform traits = Ui.Object("Traits", grid).transform;
		sheet.warpgate = Trait(traits, "Warpgate");
		sheet.cloaking = Trait(traits, "Cloaking");
		sheet.camoflauge = Trait(traits, "Camouflage");
		sheet.sporeBomb = Trait(traits, "Spore Bomb");
		sheet.spawned = Trait(traits, "Spawned");
		sheet.regeneration = Trait(traits, "Regeneration");
		sheet.bubbleShield = Trait(traits, "Bubble Shield");
		sheet.empImmunity = Trait(traits, "EMP Immunity");
		sheet.scavenger = Trait(traits, "Scavenger");
		sheet.holofield = Trait(traits, "Holofield");
		sheet.foodsource = Trait(traits, "Food Source");
		sheet.fabricator = Trait(traits, "Fabricator");

		sheet.healthStat = Stat(grid, "HealthStat");
		sheet.shieldStat = Stat(grid, "ShieldStat");
		sheet.sightStat = Stat(grid, "SightStat");
		sheet.speedStat = Stat(grid, "SpeedStat");
		sheet.flakStat = Stat(grid, "FlakStat");

		sheet.weaponChoicePanel = WeaponSlots(grid);
		sheet.individualReturn = Ui.Button(go.transform, "CloseSheetButton", "Close", go, "SetActive", false).gameObject;
		sheet.fleetReturn = Ui.Button(go.transform, "BackToFleetButton", "Back to Fleet", go, "SetActive", false).gameObject;
		go.SetActive(false);
		return sheet;
	}

	/// <summary>A trait's label, shown only when the ship has it.</summary>
	static GameObject Trait(Transform parent, string label)
	{
		return Ui.Text(parent, label.Replace(" ", "") + "Trait", label).gameObject;
	}

	/// <summary>A stat row (StatEntry): its name, value and filled bar.</summary>
	static StatEntry Stat(Transform parent, string name)
	{
		var go = Ui.Object(name, parent);
		go.AddComponent<LayoutElement>().minHeight = 30;
		var stat = go.AddComponent<StatEntry>();
		stat.statNameText = Ui.Text(go.transform, name + "Name");
		stat.statValueText = Ui.Text(go.transform, name + "Value");
		stat.stateValueBar = Ui.Image(go.transform, name + "Bar");
		return stat;
	}

	/// <summary>The weapon slots (ShipWeaponChoicePanel): broadsides above and below, the front weapons, the carrier's
	/// craft with its module, and the selected module's display.</summary>
	static ShipWeaponChoicePanel WeaponSlots(Transform parent)
	{
		var go = Ui.Object("SheetWeapons", parent);
		go.AddComponent<LayoutElement>().minHeight = 300;
		var panel = go.AddComponent<ShipWeaponChoicePanel>();
		panel.weaponChoiceSize = new Vector2(120, 40);
		panel.broadsideLayoutUpper = Ui.Object("BroadsideUpper", go.transform);
		panel.broadsideLayoutUpper.AddComponent<HorizontalLayoutGroup>();
		panel.frontalLayout = Ui.Object("FrontWeapons", go.transform);
		panel.frontalLayout.AddComponent<HorizontalLayoutGroup>();
		panel.broadsideLayoutLower = Ui.Object("BroadsideLower", go.transform);
		panel.broadsideLayoutLower.AddComponent<HorizontalLayoutGroup>();
		panel.carrierObject = Ui.Object("CarrierInfo", go.transform);
		panel.carrierTitleText = Ui.Text(panel.carrierObject.transform, "CarrierName");
		panel.carrierText = Ui.Text(panel.carrierObject.transform, "CarrierCraft");
		GameObject hint = Ui.Text(go.transform, "WeaponHint", "Tap a weapon to see its stats").gameObject;

		var module = Ui.Object("ModuleInfo", go.transform).AddComponent<ShipModuleDisplay>();
		panel.moduleDisplay = module;
		module.weaponDisplay = WeaponStats(module.transform, hint);
		module.weaponComponentDisplay = Ui.Object("WeaponMount", module.transform).AddComponent<WeaponComponentDisplay>();
		var arc = Ui.Object("FireArc", module.weaponComponentDisplay.transform).AddComponent<FireArcAndRangeDisplay>();
		arc.maxRange = 20;
		arc.fireArcImage = Ui.Image(arc.transform, "FireArcImage");
		arc.degreeText = Ui.Text(arc.transform, "FireArcDegrees");
		arc.fireArcSprites = new Sprite[6];
		for (int i = 0; i < arc.fireArcSprites.Length; i++) arc.fireArcSprites[i] = Sprite.Blank("FireArc" + i);
		module.weaponComponentDisplay.fireArc = arc;
		return panel;
	}

	/// <summary>A weapon's stats (WeaponDisplay): name and type, six stat rows, what it is effective against, two
	/// status rows and its special effects.</summary>
	static WeaponDisplay WeaponStats(Transform parent, GameObject hint)
	{
		var go = Ui.Object("WeaponStats", parent);
		var display = go.AddComponent<WeaponDisplay>();
		display.weaponText = Ui.Text(go.transform, "WeaponTitle");
		display.weaponType = Ui.Image(go.transform, "WeaponTypeIcon");
		for (int i = 0; i < 6; i++) Stat(go.transform, "WeaponStat" + i);
		display.effectivenessText = Ui.Text(Ui.Object("Effectiveness", go.transform).transform, "EffectivenessText");
		display.statusImage = Ui.Image(go.transform, "StatusImage");
		display.statusEntries = new GameObject[2];
		display.statusTexts = new Text[2];
		display.statusImages = new Image[2];
		for (int i = 0; i < 2; i++)
		{
			display.statusEntries[i] = Ui.Object("WeaponStatus" + i, go.transform);
			display.statusTexts[i] = Ui.Text(display.statusEntries[i].transform, "WeaponStatus" + i + "Name");
			display.statusImages[i] = Ui.Image(display.statusEntries[i].transform, "WeaponStatus" + i + "Icon");
		}
		display.focusEffect = Ui.Text(go.transform, "FocusEffect", "Focuses: damage ramps up on one target").gameObject;
		display.scattershot = Ui.Text(go.transform, "Scattershot", "Scattershot: several shots at once").gameObject;
		display.tractorBeam = Ui.Text(go.transform, "TractorBeam", "Tractor beam: pulls its target").gameObject;
		display.repulsorBeam = Ui.Text(go.transform, "RepulsorBeam", "Repulsor beam: pushes its target").gameObject;
		display.salvageBeam = Ui.Text(go.transform, "SalvageBeam", "Salvage beam: repairs from the damage it deals").gameObject;
		display.toSuppress = hint;
		return display;
	}

	/// <summary>The ship sheet's entry prefabs that UIConfig hands out: a weapon slot and a carrier module.</summary>
	public static void ShipSheetEntries(UIConfig ui)
	{
		Host.Assets(() =>
		{
			var weapon = Ui.Object("WeaponSlot", null);
			weapon.AddComponent<LayoutElement>().minWidth = 120;
			var weaponEntry = weapon.AddComponent<ShipWeaponEntry>();
			weapon.AddComponent<Image>();
			weapon.AddComponent<Button>().onClick.AddPersistentListener(weaponEntry, "Select");
			Ui.Text(weapon.transform, "WeaponName");
			weaponEntry.weaponImage = Ui.Image(weapon.transform, "WeaponIcon");
			ui.shipWeaponEntryPrefab = weapon;

			var module = Ui.Object("ModuleSlot", null);
			module.AddComponent<LayoutElement>().minWidth = 120;
			var moduleEntry = module.AddComponent<ShipModuleEntry>();
			module.AddComponent<Image>();
			module.AddComponent<Button>().onClick.AddPersistentListener(moduleEntry, "Select");
			Ui.Text(module.transform, "ModuleName");
			ui.shipModuleEntryPrefab = module;
		});
	}

	static void ClassFilter(ToggleGroup group, string name, string label, FleetShipSelectionPanel selection, string method, bool on)
	{
		Toggle toggle = Ui.Toggle(group.transform, name, label, on);
		toggle.group = group;
		toggle.onValueChanged.AddPersistentListener(selection, method);
		var look = toggle.gameObject.AddComponent<ToggleTextAppearance>();
		look.graphicToChange = toggle.GetComponentInChildren<Text>();
		look.enabledColor = Color.white;
		look.disabledColor = Color.grey;
		look.enabledSize = 1.1f;
		look.disabledSize = 1;
		toggle.onValueChanged.AddPersistentListener(look, "UpdateToggleAppearance");
	}
}
