// The Campaign scene's conflict panels: the conflict with both fleets, the win chance and Autoresolve / Battle /
// Retreat; the results with each side's losses and the ad reward's offer; and the distress signal's choice and its
// outcome, wired as the scene holds them.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the three panels under the given canvas and hands them to the CampaignUIManager's fields.
/// The method-name strings given with each button must match the panels' methods, since nothing
/// checks them at compile time.
/// </summary>
public static class CampaignConflictUi
{
	/// <summary>
	/// There are four names, so every PerRace array has four entries, indexed 0 to 3.
	/// </summary>
	static readonly string[] raceNames = { "Commonwealth", "Deism", "Drudge", "Insurgency" };

	public static void Build(Transform canvas, CampaignUIManager uiManager)
	{
		uiManager.conflictInfoPanel = InfoPanel(canvas);
		uiManager.conflictResolutionPanel = ResolutionPanel(canvas);
		uiManager.distressPanel = DistressPanel(canvas);
	}

	// ---- helpers ----

	// The panels open and close their backdrop (the panel's parent) with them.
	static GameObject Screen(Transform canvas, string name)
	{
		// The screen is not stored anywhere, and the panel built under it reaches it only as its
		// parent.
		var screen = Ui.Image(canvas, name).gameObject;
		screen.SetActive(false);
		return screen;
	}

	static ConflictInfoSidePanel Side(Transform parent, string name)
	{
		// Each side gets a race icon, a strength text, a losses text and a ship grid, and both the
		// conflict screen and the result screen use this layout.
		var side = Ui.Object(name, parent).AddComponent<ConflictInfoSidePanel>();
		side.raceIcon = Ui.Image(side.transform, name + "Race");
		side.strengthText = Ui.Text(side.transform, name + "Strength");
		side.damageText = Ui.Text(side.transform, name + "Losses");
		var grid = Ui.Object(name + "Ships", side.transform);
		var layout = grid.AddComponent<GridLayoutGroup>();
		// Ship cells are 60 by 60, with a gap of 5 each way.
		layout.cellSize = new Vector2(60, 60);
		layout.spacing = new Vector2(5, 5);
		layout.constraintCount = 5;
		side.fleetGrid = grid.AddComponent<CampaignFleetGrid>();
		return side;
	}

	static GameObject Panel(Transform parent, string name, string text)
	{
		var go = Ui.Object(name, parent);
		// A null text adds no caption, as the distress groups use it.
		if (text != null) Ui.Text(go.transform, name + "Text", text);
		go.SetActive(false);
		return go;
	}

	// One text a race, in Race.Type order.
	static string[] PerRace(string format)
	{
		// For example, "The {0} fleet" becomes "The Commonwealth fleet" at index 0.
		var texts = new string[raceNames.Length];
		for (int i = 0; i < texts.Length; i++) texts[i] = string.Format(format, raceNames[i]);
		return texts;
	}

	// ---- panels ----

	static ConflictInfoPanel InfoPanel(Transform canvas)
	{
		var go = Ui.Object("ConflictInfoPanel", Screen(canvas, "ConflictScreen").transform);
		var panel = go.AddComponent<ConflictInfoPanel>();
		Ui.Text(go.transform, "ConflictTitle", "Conflict!");
		panel.playerPanel = Side(go.transform, "ConflictPlayer");
		panel.enemyPanel = Side(go.transform, "ConflictEnemy");
		Ui.Text(go.transform, "WinChanceLabel", "Chance of victory");
		panel.chanceSlider = Ui.Slider(go.transform, "WinChance", 0, 1, 0.5f);
		// The slider starts at an even 0.5 on a 0 to 1 range, and it is not interactable, so the
		// player cannot drag it.
		panel.chanceSlider.interactable = false;
		Ui.Button(go.transform, "AutoresolveButton", "Autoresolve", panel, "UseAutoresolve");
		Ui.Button(go.transform, "BattleButton", "Battle", panel, "GoIntoBattleMode");
		// Only the retreat button is kept on the panel; the other two are reached only through
		// their listeners.
		panel.retreatButton = Ui.Button(go.transform, "RetreatButton", "Retreat", panel, "Retreat");
		return panel;
	}

	static ConflictResolutionPanel ResolutionPanel(Transform canvas)
	{
		var go = Ui.Object("ConflictResolutionPanel", Screen(canvas, "ConflictResultScreen").transform);
		var panel = go.AddComponent<ConflictResolutionPanel>();
		// Both outcome texts are built and stored as GameObjects rather than as Text.
		panel.playerWon = Ui.Text(go.transform, "PlayerWonText", "Victory!").gameObject;
		panel.enemyWon = Ui.Text(go.transform, "EnemyWonText", "Defeat!").gameObject;
		panel.playerPanel = Side(go.transform, "ResultPlayer");
		panel.enemyPanel = Side(go.transform, "ResultEnemy");
		panel.adPanel = AdPanel(go.transform);
		Ui.Button(go.transform, "CloseResultsButton", "Continue", panel, "Close");
		return panel;
	}

	/// <summary>The offer (credits for the enemy's losses, half the lost ships repaired, or half the enemy's survivors
	/// destroyed) and, beside it on the results, what was granted.</summary>
	static ConflictResolutionAdPanel AdPanel(Transform results)
	{
		var go = Ui.Object("AdPanel", results);
		var panel = go.AddComponent<ConflictResolutionAdPanel>();
		panel.adChance = 0.3f;
		panel.minutesBetweenAds = 10;
		panel.goldPanel = Panel(go.transform, "GoldOffer", "Watch an ad for credits:");
		panel.goldPotentialRewardText = Ui.Text(panel.goldPanel.transform, "GoldOfferAmount");
		panel.repairPanel = Panel(go.transform, "RepairOffer", "Watch an ad to repair ships:");
		panel.repairPotentialRewardText = Ui.Text(panel.repairPanel.transform, "RepairOfferAmount");
		panel.vengeancePanel = Panel(go.transform, "VengeanceOffer", "Watch an ad to destroy enemy ships:");
		panel.vengeancePotentialRewardText = Ui.Text(panel.vengeancePanel.transform, "VengeanceOfferAmount");
		// One watch button per offer, named after it (GoldOfferWatchButton and so on), and all of
		// them call the same ShowRewardedAd.
		foreach (var offer in new[] { panel.goldPanel, panel.repairPanel, panel.vengeancePanel })
			Ui.Button(offer.transform, offer.name + "WatchButton", "Watch Ad", panel, "ShowRewardedAd");
		// Declining deactivates only the AdPanel object, passing the bool false as the listener's
		// argument.
		Ui.Button(go.transform, "DeclineAdButton", "No Thanks").onClick.AddPersistentListener(go, "SetActive", false);

		// The reward panels are children of the results, not of the AdPanel, so hiding the
		// AdPanel, at start or on declining, does not hide them.
		panel.goldRewardPanel = Panel(results, "GoldReward", "Credits gained:");
		panel.goldRewardPanelText = Ui.Text(panel.goldRewardPanel.transform, "GoldRewardAmount");
		panel.repairRewardPanel = Panel(results, "RepairReward", "Ships repaired:");
		panel.repairRewardPanelText = Ui.Text(panel.repairRewardPanel.transform, "RepairRewardAmount");
		panel.vengeanceRewardPanel = Panel(results, "VengeanceReward", "Enemy ships destroyed:");
		panel.vengeanceRewardPanelText = Ui.Text(panel.vengeanceRewardPanel.transform, "VengeanceRewardAmount");
		// The whole offer starts hidden, and its three offer groups are also hidden inside it by
		// Panel.
		go.SetActive(false);
		return panel;
	}

	/// <summary>The signal's choice (an ambush to fight, or for the Insurgency's sharper sensors to fight or bypass;
	/// research to take; a convoy to help or ignore) and the outcome of the fight.</summary>
	static CampaignDistressPanel DistressPanel(Transform canvas)
	{
		// The distress panel sits directly on the canvas with no backdrop of its own, and stays
		// hidden until used.
		var go = Ui.Image(canvas, "DistressPanel").gameObject;
		go.SetActive(false);
		var panel = go.AddComponent<CampaignDistressPanel>();
		panel.enterDistressObject = Ui.Object("DistressChoice", go.transform);
		panel.title = Ui.Text(panel.enterDistressObject.transform, "DistressTitle");
		panel.description = Ui.Text(panel.enterDistressObject.transform, "DistressDescription");
		// The four choice groups share enterDistressObject with the title and description, and
		// like every Panel they start hidden.
		panel.ambushUi = Panel(panel.enterDistressObject.transform, "AmbushUi", null);
		Ui.Button(panel.ambushUi.transform, "FightAmbushButton", "Fight", panel, "FightAmbush");
		panel.insurgencyAmbushUi = Panel(panel.enterDistressObject.transform, "InsurgencyAmbushUi", null);
		Ui.Button(panel.insurgencyAmbushUi.transform, "FightAmbushButton", "Fight", panel, "FightAmbush");
		// Both ambush groups have a button named FightAmbushButton that calls FightAmbush; only
		// the Insurgency group adds Bypass.
		Ui.Button(panel.insurgencyAmbushUi.transform, "BypassAmbushButton", "Bypass", panel, "BypassAmbush");
		panel.researchUi = Panel(panel.enterDistressObject.transform, "ResearchUi", null);
		// This string must match CampaignDistressPanel's method name letter for letter.
		Ui.Button(panel.researchUi.transform, "ReceiveResearchButton", "Take the Data", panel, "RecieveResearch");
		panel.convoyUi = Panel(panel.enterDistressObject.transform, "ConvoyUi", null);
		Ui.Button(panel.convoyUi.transform, "HelpConvoyButton", "Help", panel, "HelpConvoy");
		Ui.Button(panel.convoyUi.transform, "IgnoreConvoyButton", "Ignore", panel, "IgnoreConvoy");

		// The outcome is a sibling of the choice rather than a child of it, so one can be shown
		// while the other is hidden.
		panel.finishDistressObject = Panel(go.transform, "DistressResult", null);
		panel.finishTitle = Ui.Text(panel.finishDistressObject.transform, "DistressResultTitle");
		panel.finishDescription = Ui.Text(panel.finishDistressObject.transform, "DistressResultDescription");
		Ui.Button(panel.finishDistressObject.transform, "CloseDistressButton", "Continue", panel, "CloseResults");

		// Titles are single strings, while each description set holds one line per race name.
		panel.ambushTitle = "Ambush!";
		panel.researchTitle = "Derelict Research Vessel";
		panel.convoyTitle = "Convoy Under Attack";
		panel.finishAmbushTitleWon = "Ambush Defeated";
		panel.finishAmbushTitleLost = "Fleet Lost";
		panel.finishConvoyTitleWon = "Convoy Saved";
		panel.finishConvoyTitleLost = "Convoy Lost";
		panel.ambushDescriptions = PerRace("The distress call was a trap: raiders close in on the {0} fleet.");
		panel.researchDescriptions = PerRace("A drifting research vessel hands its data to the {0} fleet.");
		panel.convoyDescriptions = PerRace("Pirates attack a convoy that calls the {0} fleet for help.");
		panel.finishAmbushDescriptionsWon = PerRace("The {0} fleet broke the ambush and holds the system.");
		panel.finishAmbushDescriptionsLost = PerRace("The {0} fleet was destroyed in the ambush.");
		panel.finishConvoyDescriptionsWon = PerRace("The convoy pays the {0} fleet for its rescue.");
		panel.finishConvoyDescriptionsLost = PerRace("The convoy is lost; the {0} fleet holds the system.");
		// The enemy's strength from the fleet's: an ambush at 0.8 of it, the convoy's attackers at 0.6.
		panel.ambushFightStrength = AnimationCurve.Linear(0, 0, 20, 16);
		// Worked example: a fleet of strength 10 meets an ambush of 8 and convoy attackers of 6.
		panel.convoyFightStrength = AnimationCurve.Linear(0, 0, 20, 12);
		return panel;
	}
}
