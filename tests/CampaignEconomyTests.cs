/*
 * Drives a new campaign through its menus, map taps and order panels, then checks credits,
 * research, fleets, structures and panel texts. NewCampaign must run first in every test: it loads
 * the scene, picks a race and waits for the first player turn. The helpers after it read and
 * change the shared campaign singletons, such as the map manager's nodes, the config and the
 * player's economy and research. Tap and ClickOrder open a node's order panel. EndTurn returns
 * only when the next player turn has loaded, so turn-based asserts follow it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CampaignEconomyTests : CampaignTest
{
	/// <summary>
	/// Collects the text of every active object with that name, in scene order, so a list of rows
	/// can be compared as a whole.
	/// </summary>
	static List<string> TextsOf(string name) { return Host.Scene().Where(g => g.name == name && g.activeInHierarchy).Select(g => g.GetComponent<Text>().text).ToList(); }

	static List<MapNode> Nodes { get { return CampaignMapManager.instance.mapNodes; } }

	static CampaignConfig Config { get { return CampaignConfig.instance; } }

	/// <summary>
	/// Both must hold: a turn can belong to the player while its loading is still running.
	/// </summary>
	static bool PlayersTurnReady() { return CampaignTurnManager.instance.IsPlayersTurn() && CampaignTurnManager.instance.finishedLoading; }

	/// <summary>A new campaign up to the player's first turn; with a race name, that race is chosen first.</summary>
	static void NewCampaign(string race = null)
	{
		Host.LoadScene(Scenes.Campaign);
		Host.Run(0.1f);
		// With no race name nothing is clicked; otherwise at most six clicks, so a name that never
		// appears ends the loop and the default race is confirmed.
		for (int i = 0; race != null && i < 6 && TextOf("RaceName") != race; i++) Run("click NextRaceButton");
		Run("click ConfirmRaceButton");
		RunUntil(PlayersTurnReady);
	}

	static void Tap(Vector3 world)
	{
		// The invariant culture writes the coordinates with a point as the decimal mark, whatever
		// the machine's locale.
		Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", world.x, world.y));
	}

	/// <summary>Clicks the order of that name on the order panel.</summary>
	static void ClickOrder(string orderName)
	{
		// First throws if no active entry has that order name, so a missing order fails the test
		// at this line.
		CampaignOrderEntry entry = UnityEngine.Object.FindObjectsOfType<CampaignOrderEntry>().First(e => e.gameObject.activeInHierarchy && e.order.orderName == orderName);
		Run("click " + entry.name);
	}

	/// <summary>A fleet of ten random ships bought at the homeworld through its Build Fleet order.</summary>
	static CampaignFleet BuildRandomFleet()
	{
		Tap(Player.homeworld.position);
		ClickOrder("Build Fleet");
		Run("click RandomFleetButton");
		// Relies on the new fleet being the last one that GetFleets returns.
		return Player.raceAi.GetFleets().Last();
	}

	// The hint alert of that type, clicked as its pointer handler takes the click.
	static void ClickAlert(CampaignEventPopup.Type type)
	{
		EventPopupAlert alert = UnityEngine.Object.FindObjectsOfType<EventPopupAlert>().First(a => a.popup.type == type);
		// The handler is called directly with an event that has no event system, and then one
		// frame lets the opened panel draw.
		alert.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
		Host.Frame();
	}

	static void StartFirstResearch()
	{
		ClickAlert(CampaignEventPopup.Type.ResearchAvailable);
		Run("click StartResearchButton");
	}

	static void EndTurn()
	{
		// Waits for the button first, because it is only clickable once the turn's own work is
		// done.
		RunUntil(() => Shown("EndTurnButton"), 10);
		int turn = CampaignTurnManager.instance.turnNumber;
		Run("click EndTurnButton");
		// Waiting for the turn number to go up one keeps this from ending while the old turn still
		// reads as the player's.
		RunUntil(() => PlayersTurnReady() && CampaignTurnManager.instance.turnNumber == turn + 1);
		// The research button shows a little after the turn is ready; tests click it next.
		RunUntil(() => Shown("ResearchButton"), 5);
	}

	/// <summary>An unowned node with one of the terrains, no structure and no special property, made the player's as a
	/// capture leaves it.</summary>
	static MapNode OwnFreeNode(params MapNode.TerrainType[] terrain)
	{
		// Only nodes with no owner, no structure and an empty special property qualify; First
		// throws if the map has none.
		return Own(Nodes.First(n => n.owner == Race.Type.None && n.type == MapNode.Type.Empty && terrain.Contains(n.terrain) && n.specialProperty.empty));
	}

	static MapNode Own(MapNode node)
	{
		// hasActed is cleared so the node can take an order this turn, and sight is worked out
		// again so the nodes around it show as they would after a capture.
		node.ChangeRace(Player.type);
		node.hasActed = false;
		CampaignSightManager.instance.DetermineCurrentSight();
		return node;
	}

	// ---- job 1: economy ----

	[Fact]
	public void EndTurnPaysTheStructuresIncomeLessUpkeepAndTheFinancePanelShowsIt()
	{
		NewCampaign();
		BuildRandomFleet();
		StartFirstResearch();
		int credits = Player.raceEconomy.credits;
		EndTurn();

		int structures = Player.homeworld.GetIncome();
		// The random fleet has ten points, so upkeep is ten times the per-point rate.
		int upkeep = Config.upkeepPerFleetPoint * 10;
		Assert.Equal(credits + structures - upkeep, Player.raceEconomy.credits);
		ClickAlert(CampaignEventPopup.Type.IncomeEarned);
		Assert.Equal(Player.raceEconomy.credits.ToString(), TextOf("CreditsText"));
		Assert.Equal("+" + structures, TextOf("StructureIncomeText"));
		Assert.Equal("-" + upkeep, TextOf("UpkeepText"));
		Assert.Equal("+" + (structures - upkeep), TextOf("NetIncomeText"));
		// The research income shown is the homeworld type's rank 0 value.
		Assert.Equal("+" + Config.typeInfo[(int)MapNode.Type.Homeworld].researchIncome[0], TextOf("ResearchIncomeText"));
		Run("click CloseFinanceButton");
		Assert.False(Shown("FinancePanel"));
	}

	[Fact]
	public void IncomeIsEachOwnedNodesRankIncomeWithItsSpecialPropertyLessRoundedUpkeep()
	{
		NewCampaign();
		int home = Player.raceEconomy.income;
		int homeResearch = Player.raceEconomy.researchIncome;
		MapNode lab = OwnFreeNode(MapNode.TerrainType.Nebula, MapNode.TerrainType.Blackhole, MapNode.TerrainType.Asteroid);
		lab.SetType(MapNode.Type.Research);
		// Strength 7.6 rounds to 8, so the fleet's upkeep is 8, as the assert below expects.
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 8);
		fleet.strength = 7.6f;
		// A rank 1 mine on rich asteroids, as a save restores it.
		int free = Nodes.FindIndex(n => n.owner == Race.Type.None && n.type == MapNode.Type.Empty);
		// The data is copied from a free node with owner, type, rank and property changed, and a
		// new node built from it replaces the old one in the list.
		var saved = new MapNodeData(Nodes[free]) { owner = (int)Player.type, type = (int)MapNode.Type.Mine, rank = 1, specialPropertyId = "rich_asteroids" };
		Nodes[free] = new MapNode(saved);

		Player.raceEconomy.UpdateIncome();
		// The mine's 15 at +50% is 22.5, which rounds to even 22; a lab has no income; upkeep is 1 a point of round(7.6).
		Assert.Equal(home + 22 + 0 - 8, Player.raceEconomy.income);
		Assert.Equal(homeResearch + 0 + 5, Player.raceEconomy.researchIncome);

		// An AI's income is scaled by the campaign difficulty and cut to whole credits.
		int credits = Player.raceEconomy.credits;
		Player.raceEconomy.CalculateIncome(0.75f);
		// The mine's 22 less upkeep 8 is 14. For example, if home were 30, then 44 × 0.75 = 33
		// credits are added; any fraction is cut off by the int cast.
		Assert.Equal(credits + (int)((home + 14) * 0.75f), Player.raceEconomy.credits);

		// Upkeep beyond the income makes it negative, shown red.
		fleet.strength = home + 22 + 8;
		CampaignUIManager.instance.raceFinancePanel.ShowEconomyPanel();
		Assert.Equal("-8", TextOf("NetIncomeText"));
		Assert.Equal(Color.red, Host.Scene().First(g => g.name == "NetIncomeText").GetComponent<Text>().color);
	}

	[Fact]
	public void EnteringAForeignStructureLootsItByRankAndRaceAndRazesIt()
	{
		NewCampaign();
		// The race one step on from the player's, wrapping at four, is never the player's own.
		Race.Type ai = (Race.Type)(((int)Player.type + 1) % 4);
		MapNode mine = OwnFreeNode(MapNode.TerrainType.Asteroid, MapNode.TerrainType.Nebula);
		mine.owner = ai;
		mine.SetType(MapNode.Type.Mine);
		mine.SetRank(2);
		mine.defensiveStrength = 0;
		// The player's race gets 1.5 times loot from mines; with it, the rank 2 mine below yields
		// 60, so 40 before the bonus.
		RaceConfig.instance.GetRace(Player.type).bonusLootMod[(int)MapNode.Type.Mine] = 1.5f;
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		int credits = Player.raceEconomy.credits;

		Assert.True(CampaignOrderManager.instance.UseOrder(Config.GetOrder("move"), fleet, mine));
		RunUntil(() => !CampaignOrderManager.instance.processing, 5);
		// The move loots 60, then takes the node and razes its mine back to Empty.
		Assert.Equal(credits + 60, Player.raceEconomy.credits);
		Assert.Equal(Player.type, mine.owner);
		Assert.Equal(MapNode.Type.Empty, mine.type);

		// A node of one's own gives nothing.
		fleet.SetActionAvailable(true);
		Assert.True(CampaignOrderManager.instance.UseOrder(Config.GetOrder("move"), fleet, Player.homeworld));
		RunUntil(() => !CampaignOrderManager.instance.processing, 5);
		Assert.Equal(credits + 60, Player.raceEconomy.credits);
	}

	// ---- job 2: research ----

	[Fact]
	public void ResearchStartedFromThePanelProgressesEachTurnThenUnlocksAndIsListedAsFinished()
	{
		NewCampaign();
		BuildRandomFleet();
		ClickAlert(CampaignEventPopup.Type.ResearchAvailable);
		List<string> offered = TextsOf("ResearchName");
		Assert.Equal(Config.maxResearchChoices, offered.Count);
		// Fleet Command II leads the offered list, costing 40 over 4 turns, which is 10 a turn.
		Assert.Equal("Fleet Command II", offered[0]);
		Assert.Equal("40", TextOf("ResearchCost"));
		Assert.Equal("4", TextOf("ResearchTurns"));
		Run("click StartResearchButton");
		Assert.True(Player.research.currentlyResearching);
		EndTurn();

		Run("click ResearchButton");
		// One turn of income gives 10 of 40, shown as 0.25 on the slider.
		Assert.Equal("10 of 40", TextOf("ResearchProgressText"));
		Assert.Equal(0.25f, Host.Scene().First(g => g.name == "ResearchProgress").GetComponent<Slider>().value);
		Run("click CloseResearchButton");

		// Two rank 2 labs next to the homeworld bring the rest in one turn.
		foreach (MapNode lab in Nodes.Where(n => n.owner == Race.Type.None && n.type == MapNode.Type.Empty && n.terrain != MapNode.TerrainType.Empty)
			.OrderBy(n => Vector3.Distance(n.position, Player.homeworld.position)).Take(2).ToList())
		{
			Own(lab).SetType(MapNode.Type.Research);
			lab.SetRank(2);
		}
		EndTurn();
		Assert.False(Player.research.currentlyResearching);
		Assert.Equal(1, Player.research.GetEntry(ResearchPath.Type.FleetSize).currentUnlockLevel);
		// Fleet Command at unlock level 1 raises the maximum fleet size from 10 to 15, which the
		// Build Fleet panel then shows.
		Assert.Equal(15, Player.research.GetMaxFleetSize());
		ClickAlert(CampaignEventPopup.Type.ResearchFinished);
		Run("click FinishedResearchButton");
		List<string> finished = TextsOf("ResearchName");
		Assert.Contains("Fleet Command II", finished);
		Assert.Contains("Fleet Command I", finished);
		Assert.DoesNotContain("Planetary Shields I", finished);
		Run("click CloseResearchButton");

		Tap(Player.homeworld.position);
		Run("click SelectWorldButton");
		ClickOrder("Build Fleet");
		Assert.Equal("Max: 15", TextOf("FleetMaxText"));
	}

	[Fact]
	public void UnlocksChangeFleetClassesSightMoveRangeBuildingRanksAndDefences()
	{
		NewCampaign("Insurgency");
		CampaignRaceResearch research = Player.research;
		Race race = RaceConfig.instance.GetRace(Player.type);
		Assert.False(research.CanUseCruisers());
		// With cruisers and capitals not allowed, a 20-point generated fleet has frigates only.
		Assert.All(CustomFleet.GenerateCustomFleet(race, 20, research.CanUseCruisers(), research.CanUseCapital()).customShips, s => Assert.Equal(Ship.Class.Frigate, s.GetShip().shipClass));
		research.GetEntry(ResearchPath.Type.ShipUnlocks).UnlockLevel(1);
		Assert.True(research.CanUseCruisers());
		Assert.False(research.CanUseCapital());

		// The Insurgency sees further than its research alone.
		Assert.Equal(9f * Config.insurgencyBonusVision, research.GetSightRange());
		research.GetEntry(ResearchPath.Type.SightRange).UnlockLevel(2);
		// Sight goes from 9 to 13 at SightRange level 2, and both are multiplied by the
		// Insurgency's bonus.
		Assert.Equal(13f * Config.insurgencyBonusVision, research.GetSightRange());

		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		Assert.Equal(10f, fleet.speed);
		research.GetEntry(ResearchPath.Type.FleetMovement).UnlockLevel(1);
		// FleetMovement level 1 raises the fleet speed from 10 to 12.
		Assert.Equal(12f, fleet.speed);

		Assert.True(research.CanBuildType(MapNode.Type.Mine, 0));
		// With no mine research only rank 0 is allowed; at unlock level 2, ranks up to 2 are
		// allowed, but not 3.
		Assert.False(research.CanBuildType(MapNode.Type.Mine, 1));
		research.GetEntry(ResearchPath.Type.MineImprovement).UnlockLevel(2);
		Assert.True(research.CanBuildType(MapNode.Type.Mine, 2));
		Assert.False(research.CanBuildType(MapNode.Type.Mine, 3));

		// Structure defence research raises the owned structures' maximum at the next turn's start.
		int max = Player.homeworld.maxDefensiveStrength;
		research.GetEntry(ResearchPath.Type.StructureDefense).UnlockLevel(0);
		// The new maximum is applied only when the node's turn starts, here +2.
		Player.homeworld.StartTurn();
		Assert.Equal(max + 2, Player.homeworld.maxDefensiveStrength);
	}

	[Fact]
	public void ChoicesOfferFleetSizeFirstAndUnfinishedPathsOnlyAndRunOutWhenAllIsDone()
	{
		NewCampaign();
		CampaignRaceResearch research = Player.research;
		List<ResearchEntry> choices = research.GetAvailableChoices();
		Assert.Equal(ResearchPath.Type.FleetSize, choices[0].researchPath.type);
		Assert.Equal(choices.Count, choices.Distinct().Count());

		research.StartResearch(ResearchPath.Type.StructureDefense);
		// StructureDefense costs 30 here: 29 is not enough, and 1 more finishes it, unlocks level
		// 0 and resets the amount to 0.
		Assert.False(research.ApplyResearch(29));
		Assert.True(research.ApplyResearch(1));
		Assert.Equal(0, research.GetEntry(ResearchPath.Type.StructureDefense).currentUnlockLevel);
		Assert.Equal(0, research.amountResearched);
		Assert.Equal(ResearchPath.Type.FleetSize, research.GetAvailableChoices()[0].researchPath.type);
		Assert.All(research.GetAvailableChoices(), c => Assert.False(c.IsFinished()));
		// Without a project, research income is not kept.
		Assert.False(research.ApplyResearch(100));
		Assert.Equal(0, research.amountResearched);

		// Each path is unlocked at its last level, so every entry counts as finished.
		foreach (ResearchEntry entry in research.GetAllEntries()) entry.UnlockLevel(entry.researchPath.researchNames.Length - 1);
		research.GetAvailableChoices().Clear();
		Assert.True(research.AllFinished());
		CampaignUIManager.instance.researchPanel.Display();
		Assert.True(Shown("AllUnlockedText"));
		// With everything finished the start button does nothing.
		Run("click StartResearchButton");
		Assert.False(research.currentlyResearching);
	}

	// ---- job 3: building fleets ----

	[Fact]
	public void AHandPickedFleetIsBoughtAtTheHomeworldWithinTheResearchedSize()
	{
		NewCampaign();
		int credits = Player.raceEconomy.credits;
		Tap(Player.homeworld.position);
		ClickOrder("Build Fleet");
		// The default size is the maximum of 10, priced at 10 credits and 1 upkeep a point, so 100
		// and 10; Larger cannot pass the maximum.
		Assert.Equal("Max: 10", TextOf("FleetMaxText"));
		Assert.Equal("10", TextOf("FleetSizeText"));
		Assert.Equal("100", TextOf("FleetCostText"));
		Assert.Equal("10", TextOf("FleetUpkeepText"));
		Run("click LargerFleetButton");
		Assert.Equal("10", TextOf("FleetSizeText"));
		Assert.True(Shown("MaxSizeReached"));

		Run("click ChooseShipsButton");
		Assert.False(Shown("BuildFleetPanel"));
		Assert.Equal("0/10", TextOf("FleetPoints"));
		// Five of the second choice fill the 10 points, so each costs 2.
		for (int i = 0; i < 5; i++) Run("click ShipChoice(Clone)#2");
		Run("click FinishFleetButton");
		Assert.False(Shown("EditFleetPanel"));

		CampaignFleet fleet = Assert.Single(Player.raceAi.GetFleets());
		Assert.Equal(10f, fleet.strength);
		Assert.Equal(5, fleet.customFleet.customShips.Count);
		Assert.Equal(10, fleet.customFleet.cost);
		Assert.Same(Player.homeworld, fleet.currentNode);
		Assert.Equal(credits - 100, Player.raceEconomy.credits);
		Assert.True(Player.homeworld.hasActed);

		// The node's action is used: the order is there but can't be given again this turn.
		Tap(Player.homeworld.position);
		// The entry is found by its id, not its name, to check that it is greyed out.
		CampaignOrderEntry build = UnityEngine.Object.FindObjectsOfType<CampaignOrderEntry>().First(e => e.gameObject.activeInHierarchy && e.order.orderId == "purchase_ships");
		Assert.False(build.GetComponent<Button>().interactable);
	}

	[Fact]
	public void TheFleetSizeIsCappedByCreditsAndARandomFleetFillsIt()
	{
		NewCampaign();
		Player.raceEconomy.credits = 65;
		Tap(Player.homeworld.position);
		ClickOrder("Build Fleet");
		// 65 credits buy at most 6 points (60); one point more costs 70 and disables the random
		// button.
		Assert.Equal("6", TextOf("FleetSizeText"));
		Assert.False(Shown("InsufficientCredits"));
		Run("click LargerFleetButton");
		Assert.Equal("70", TextOf("FleetCostText"));
		Assert.True(Shown("InsufficientCredits"));
		Assert.False(Host.Scene().First(g => g.name == "RandomFleetButton").GetComponent<Button>().interactable);
		Run("click SmallerFleetButton");
		Run("click RandomFleetButton");

		CampaignFleet fleet = Assert.Single(Player.raceAi.GetFleets());
		Assert.Equal(6f, fleet.strength);
		Assert.Equal(6, fleet.customFleet.cost);
		// 65 − 60 leaves 5, and the new fleet itself has not acted.
		Assert.Equal(5, Player.raceEconomy.credits);
		Assert.False(fleet.hasActed);
	}

	// ---- job 4: refit, mitosis and view ----

	[Fact]
	public void ADamagedFleetIsRefitAtAShipyardAndItsShipsAreViewedWithTheirExperience()
	{
		NewCampaign();
		CampaignFleet fleet = BuildRandomFleet();
		fleet.SetCustomFleet(Frigates(5));
		fleet.customFleet.ApplyExperience(50);
		fleet.Damage(4);
		// Strength 10 less 4 damage is 6, so the refit can add at most 4 points, at 10 credits
		// each, which is 40.
		Assert.Equal(6f, fleet.strength);
		int credits = Player.raceEconomy.credits;

		Tap(Player.homeworld.position);
		ClickOrder("Refit");
		Assert.Equal("6", TextOf("RefitStrengthText"));
		Assert.Equal("Max: 4", TextOf("RefitMaxText"));
		Assert.Equal("40", TextOf("RefitCostText"));
		Run("click RefitRandomButton");
		Assert.False(Shown("RefitFleetPanel"));
		// The refit fills the fleet back to strength 10 and uses the fleet's action.
		Assert.Equal(10f, fleet.strength);
		Assert.Equal(10, fleet.customFleet.cost);
		Assert.Equal(credits - 40, Player.raceEconomy.credits);
		Assert.True(fleet.hasActed);

		Tap(Player.homeworld.position);
		Run("click SelectFleetButton");
		Run("click ViewFleetButton");
		Assert.Equal(fleet.customFleet.fleetName, TextOf("ViewFleetName"));
		Assert.Equal("10", TextOf("ViewFleetStrength"));
		List<string> ranks = TextsOf("ShipRank");
		Assert.Equal(fleet.customFleet.customShips.Count, ranks.Count);
		// The three survivors kept the 50 split among five (10 each, over a cost of 2: 5, rank 0); the new ships have none.
		Assert.All(ranks, r => Assert.Equal("0", r));
		Assert.Equal(3, fleet.customFleet.customShips.Count(s => s.experience == 5));
		Run("click FleetShip(Clone)");
		Assert.Equal(fleet.customFleet.customShips[0].GetShip().shipName + " - Small", TextOf("SheetShipName"));
		Run("click BackToFleetButton");
		Run("click CloseViewFleetButton");
		Assert.False(Shown("ViewFleetPanel"));

		// Made again for a new strength, the fleet keeps its experience floor.
		fleet.SetExperienceModifier(30);
		fleet.IncreaseStrength(2);
		// Rebuilding for a strength of 2 more gives every ship experience 30, the modifier set
		// just before.
		Assert.All(fleet.GetCustomFleet().customShips, s => Assert.Equal(30, s.experience));
	}

	[Fact]
	public void TheDrudgeSplitOffANewFleetNoStrongerThanTheSourceForCredits()
	{
		NewCampaign("Drudge");
		CampaignFleet source = BuildRandomFleet();
		source.Damage(4);
		Player.raceEconomy.credits = 500;

		Tap(Player.homeworld.position);
		ClickOrder("Mitosis");
		// The source was damaged to 6, so the split is capped at 6 even with 500 credits.
		Assert.Equal("Max: 6", TextOf("FleetMaxText"));
		Assert.Equal("6", TextOf("FleetSizeText"));
		Run("click LargerFleetButton");
		Assert.Equal("6", TextOf("FleetSizeText"));
		Run("click RandomFleetButton");

		Assert.Equal(2, Player.raceAi.GetFleets().Count);
		CampaignFleet split = Player.raceAi.GetFleets().Last();
		Assert.Equal(6f, split.strength);
		Assert.Equal(6f, source.strength);
		Assert.True(source.hasActed);
		// 6 points at 10 credits each is 60, so 500 becomes 440, and the source keeps its 6.
		Assert.Equal(440, Player.raceEconomy.credits);
	}

	// ---- job 5: structures ----

	[Fact]
	public void AMineIsBuiltOnAnOwnedNodeThenRaisedARankAndOverwrittenWithConfirmation()
	{
		NewCampaign();
		// The free node farthest from the homeworld, with nodes around it that only a structure there would show.
		MapNode node = Own(Nodes.Where(n => n.owner == Race.Type.None && n.type == MapNode.Type.Empty && (n.terrain == MapNode.TerrainType.Asteroid || n.terrain == MapNode.TerrainType.Nebula) && n.specialProperty.empty)
			.OrderBy(n => -Vector3.Distance(n.position, Player.homeworld.position)).First());
		float sight = Player.research.GetSightRange();
		// Nodes in range of this node but not of the homeworld; at least one must start unseen for
		// the later check to mean anything.
		List<MapNode> around = Nodes.Where(n => Vector3.Distance(n.position, node.position) < sight && Vector3.Distance(n.position, Player.homeworld.position) >= sight).ToList();
		Assert.Contains(around, n => CampaignSightManager.instance.GetVisualSightState(n) != CampaignSightInfo.SightStatus.Visible);
		int credits = Player.raceEconomy.credits;
		int income = Player.raceEconomy.income;

		Tap(node.position);
		ClickOrder("Build Structure");
		Assert.True(Shown("BuildMineButton"));
		Assert.True(Shown("BuildBaseButton"));
		Assert.False(Shown("BuildPlanetButton"));
		Assert.True(Shown("MineAllowed"));
		Assert.False(Shown("PlanetAllowed"));
		// A rank 0 mine costs 50 and adds 10 income; once it is built, the whole neighbourhood is
		// visible.
		Assert.Equal("50", TextOf("MineBuildCost"));
		Assert.Equal("10", TextOf("MineBuildIncome"));
		Run("click BuildMineButton");
		RunUntil(() => !CampaignOrderManager.instance.processing, 2);
		Assert.False(Shown("BuildStructurePanel"));
		Assert.Equal(MapNode.Type.Mine, node.type);
		Assert.Equal(0, node.rank);
		Assert.Equal(credits - 50, Player.raceEconomy.credits);
		Assert.Equal(income + 10, Player.raceEconomy.income);
		Assert.True(node.hasActed);
		Assert.All(around, n => Assert.Equal(CampaignSightInfo.SightStatus.Visible, CampaignSightManager.instance.GetVisualSightState(n)));

		// The next rank needs its research; then the same type is raised a rank at the next rank's price.
		node.StartTurn();
		Tap(node.position);
		ClickOrder("Build Structure");
		Assert.False(Shown("BuildMineButton"));
		Run("click CloseStructureButton");
		Player.research.GetEntry(ResearchPath.Type.MineImprovement).UnlockLevel(1);
		Tap(node.position);
		ClickOrder("Build Structure");
		Assert.True(Shown("MineBuilt"));
		Assert.Equal("100", TextOf("MineBuildCost"));
		Run("click BuildMineButton");
		RunUntil(() => !CampaignOrderManager.instance.processing, 2);
		Assert.Equal(MapNode.Type.Mine, node.type);
		Assert.Equal(1, node.rank);
		Assert.Equal(credits - 150, Player.raceEconomy.credits);

		// Another type asks first, and starts again at rank 0.
		node.StartTurn();
		Tap(node.position);
		ClickOrder("Build Structure");
		Run("click BuildBaseButton");
		// Cancelling leaves the mine. Confirming puts a rank 0 Outpost in its place for 60 more,
		// 210 in all.
		Assert.Equal("Confirm overwrite of Deep Mine with Outpost?", TextOf("OverwriteText"));
		Run("click CancelOverwriteButton");
		Assert.Equal(MapNode.Type.Mine, node.type);
		Run("click BuildBaseButton");
		Run("click ConfirmOverwriteButton");
		RunUntil(() => !CampaignOrderManager.instance.processing, 2);
		Assert.Equal(MapNode.Type.Base, node.type);
		Assert.Equal(0, node.rank);
		Assert.Equal(credits - 210, Player.raceEconomy.credits);
	}

	[Fact]
	public void AStructuresPriceFollowsItsRankAndTheRaceAndIsOnlyPaidWhenAffordable()
	{
		NewCampaign();
		RaceConfig.instance.GetRace(Player.type).buildingCostMod = 1.5f;
		Player.research.GetEntry(ResearchPath.Type.BaseImprovement).UnlockLevel(2);
		MapNode node = OwnFreeNode(MapNode.TerrainType.Asteroid, MapNode.TerrainType.Nebula);
		node.SetType(MapNode.Type.Base);
		node.SetRank(1);
		// With the race's 1.5 cost modifier, the rank 2 base costs 270, 180 before it; the rank 0
		// mine shows 75, that is 50 × 1.5.
		Assert.Equal(270, Player.raceEconomy.DetermineCost(MapNode.Type.Base, 2));
		// An Empty type is never affordable.
		Assert.False(Player.raceEconomy.CanAfford(MapNode.Type.Empty, 0));

		// One credit short: the button is disabled, and clicking it neither raises the rank nor
		// takes credits.
		Player.raceEconomy.credits = 269;
		Tap(node.position);
		ClickOrder("Build Structure");
		Assert.Equal("270", TextOf("BaseBuildCost"));
		Assert.Equal("Citadel built", TextOf("BaseBuildName"));
		Assert.Equal("75", TextOf("MineBuildCost"));
		Assert.False(Host.Scene().First(g => g.name == "BuildBaseButton").GetComponent<Button>().interactable);
		Run("click BuildBaseButton");
		Assert.Equal(1, node.rank);
		Assert.Equal(269, Player.raceEconomy.credits);

		Player.raceEconomy.credits = 270;
		ClickOrder("Build Structure");
		Run("click BuildBaseButton");
		RunUntil(() => !CampaignOrderManager.instance.processing, 2);
		Assert.Equal(2, node.rank);
		// With exactly 270 the build goes through and leaves 0.
		Assert.Equal(0, Player.raceEconomy.credits);
	}

	// ---- job 6: order panels ----

	[Fact]
	public void SelectingANodeOrAFleetListsItsLegalOrdersAndInfo()
	{
		NewCampaign("Commonwealth");
		Tap(Player.homeworld.position);
		// With no fleet, the homeworld lists only Build Fleet, plus its structure, income and
		// research of 10.
		Assert.Equal("Build Fleet", TextOf("OrderName"));
		Assert.Single(TextsOf("OrderName"));
		Assert.Equal("Homeworld", TextOf("StructureText"));
		Assert.Equal(Player.homeworld.GetIncome().ToString(), TextOf("IncomeText"));
		Assert.Equal("10", TextOf("ResearchText"));
		Assert.True(Shown("SystemActionAvailable"));

		CampaignFleet fleet = BuildRandomFleet();
		Tap(Player.homeworld.position);
		// With a fleet present, the tap selects the fleet, so its orders are listed;
		// SelectWorldButton switches to the node, whose action Build Fleet has used.
		Assert.Equal(new[] { "Defend", "Refit" }, TextsOf("OrderName"));
		Assert.Equal(fleet.customFleet.fleetName, TextOf("FleetNameText"));
		Assert.Equal("10", TextOf("FleetStrengthText"));
		Run("click SelectWorldButton");
		Assert.True(Shown("SystemActionUsed"));

		MapNode free = OwnFreeNode(MapNode.TerrainType.Asteroid, MapNode.TerrainType.Nebula);
		Tap(free.position);
		Assert.Equal(new[] { "Build Structure" }, TextsOf("OrderName"));
	}

	[Fact]
	public void TheFleetStripListsTheNodesFleetsAndIsRefreshedAfterAnOrder()
	{
		NewCampaign();
		CampaignFleet first = Player.CreateFleet(Player.homeworld, 10);
		CampaignFleet second = Player.CreateFleet(Player.homeworld, 6);
		CampaignOrderAvailablePanel strip = CampaignOrderManager.instance.availablePanel;
		strip.DisplayAvailable(Player.homeworld);
		// Fleets are listed in creation order; two entries make the grid 160 wide.
		Assert.Equal(new[] { "10", "6" }, TextsOf("AvailableFleetStrength"));
		Assert.Equal(160, strip.grid.GetComponent<RectTransform>().sizeDelta.x);
		Assert.Equal(2, TextsOf("AvailableFleetReady").Count);
		Assert.Equal("No Name", TextOf("FleetNameText"));

		// Defend keeps to the node: the strip is drawn again, the defending fleet no longer ready.
		Config.GetOrder("defend").changeSelectionOnUse = false;
		ClickOrder("Defend");
		Host.Frame();
		Assert.True(first.hasActed);
		Assert.Equal(new[] { "10", "6" }, TextsOf("AvailableFleetStrength"));
		// The first fleet defends and so is no longer ready; the info now shows the other fleet,
		// with strength 6.
		Assert.Single(TextsOf("AvailableFleetReady"));
		Assert.Equal("6", TextOf("FleetStrengthText"));
	}
}
