// The fleet editing UI that the skirmish fleet choice (and the campaign's fleet building) use: the entry prefabs and
// the edit panel with its ship list, chosen ships, class filters and points.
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
	/// chosen ships and their points, and the finish and cancel buttons. Starts hidden.</summary>
	public static EditFleetPanel EditFleetPanel(Transform parent)
	{
		var go = Ui.Object("EditFleetPanel", parent);
		var panel = go.AddComponent<EditFleetPanel>();
		panel.nameInput = Ui.InputField(go.transform, "FleetNameInput");

		var choice = Ui.Object("ChosenShips", go.transform).AddComponent<FleetShipChoicePanel>();
		choice.grid = Grid(choice.transform, "ChosenGrid");
		choice.shipEntryPrefab = ShipEntryPrefab();
		choice.pointsText = Ui.Text(choice.transform, "FleetPoints");
		choice.currentPanel = go;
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
		go.SetActive(false);
		return panel;
	}

	static void ClassFilter(ToggleGroup group, string name, string label, FleetShipSelectionPanel selection, string method, bool on)
	{
		Toggle toggle = Ui.Toggle(group.transform, name, label, on);
		toggle.group = group;
		toggle.onValueChanged.AddPersistentListener(selection, method);
	}
}
