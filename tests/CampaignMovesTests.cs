/*
 * Exercises campaign movement, orders, teleporting and the race AI by driving a scripted host:
 * each test loads a fresh Campaign scene through NewCampaign, then taps world positions, clicks
 * named UI objects or calls the managers directly, and asserts on game state and on the drawing
 * lines that the host's screen command prints. The static helpers share one view of the map's
 * nodes, the order manager's processing flag and the turn manager. Orders finish over several
 * frames, so nearly every action is followed by RunUntil on Processing turning false before
 * anything is checked. AI tests take the race after the player's, NextAi, and step its fleets or
 * its race AI one decision at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RAIN.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CampaignMovesTests : CampaignTest
{
	/// <summary>
	/// The race whose value follows the player's, wrapping modulo 4: a player at 3 gives 0, and a
	/// player at 1 gives 2.
	/// </summary>
	internal static Race.Type NextAi { get { return (Race.Type)(((int)Player.type + 1) % 4); } }

	static List<MapNode> Nodes { get { return CampaignMapManager.instance.mapNodes; } }

	/// <summary>
	/// True while an order is being carried out; tests wait for it to turn false before reading the
	/// order's outcome.
	/// </summary>
	internal static bool Processing { get { return CampaignOrderManager.instance.processing; } }

	/// <summary>
	/// The turn passing to the player is not enough on its own; the test also waits for loading to
	/// finish so that taps land on a ready map.
	/// </summary>
	internal static bool PlayersTurnReady() { return CampaignTurnManager.instance.IsPlayersTurn() && CampaignTurnManager.instance.finishedLoading; }

	/// <summary>The Campaign scene with no save: the race chosen (the one the panel starts on, or the one asked
	/// for), confirmed, until the player's first turn.</summary>
	internal static void NewCampaign(Race.Type? race = null)
	{
		Host.LoadScene(Scenes.Campaign);
		Host.Run(0.1f);
		// With no race asked for, the loop never runs and the panel's starting race is confirmed.
		// Otherwise it clicks NextRaceButton until RaceName shows that race, at most 6 times, and
		// then confirms whatever is shown.
		for (int i = 0; race != null && i < 6 && TextOf("RaceName") != RaceConfig.instance.GetRace(race.Value).raceName; i++)
			Run("click NextRaceButton");
		Run("click ConfirmRaceButton");
		RunUntil(PlayersTurnReady);
	}

	internal static void Tap(Vector3 world)
	{
		// Invariant culture keeps the decimal point a dot, so the tap command reads the same
		// coordinates on every machine.
		Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", world.x, world.y));
	}

	// What `screen` prints.
	static string[] Screen()
	{
		// Console.Out is swapped for a StringWriter while the screen command runs, and the finally
		// block restores it even if Run throws.
		TextWriter console = Console.Out;
		var output = new StringWriter();
		Console.SetOut(output);
		try { Run("screen"); }
		finally { Console.SetOut(console); }
		// Splitting on newlines gives one entry per printed item, so callers can count drawn lines
		// by their prefix.
		return output.ToString().Split('\n');
	}

	/// <summary>
	/// Selection state is read from the CampaignFleetSelection component on a child object, not
	/// from the fleet itself.
	/// </summary>
	static bool Selected(CampaignFleet fleet) { return fleet.GetComponentInChildren<CampaignFleetSelection>().selected; }

	// A node the fleet can enter without a fight or a distress call.
	internal static bool Free(MapNode node)
	{
		return node.owner == Race.Type.None && node.type != MapNode.Type.Graveyard && !node.hasDistressSignal && node.defensiveStrength == 0 && node.occupiers.Count == 0;
	}

	internal static List<MapNode> InReach(MapNode from, float speed)
	{
		// Reach is straight-line distance of at most the given speed, leaving out the start node
		// and any node still Undiscovered; tests use this count as the expected number of move
		// lines.
		return Nodes.Where(n => n != from && Vector3.Distance(n.position, from.position) <= speed
			&& CampaignSightManager.instance.GetVisualSightState(n) != CampaignSightInfo.SightStatus.Undiscovered).ToList();
	}

	[Fact]
	public void SelectingAFleetShowsTheNodesInReachGreenToMoveRedToAttackAndATapMovesItThere()
	{
		NewCampaign();
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		List<MapNode> reach = InReach(Player.homeworld, fleet.speed);
		// Both picks come from free nodes in reach, and the second must differ from the first, so
		// the map needs two such nodes or First throws.
		MapNode free = reach.First(Free);
		MapNode enemy = reach.First(n => n != free && Free(n));
		enemy.owner = NextAi;
		enemy.defensiveStrength = 5;

		// Red where the node's owner would fight: foreign and defended or occupied.
		int attacks = reach.Count(n => n.owner != Player.type && (n.defensiveStrength > 0 || n.occupiers.Count > 0));

		Tap(Player.homeworld.position);
		Assert.True(Selected(fleet));
		Host.Run(0.7f);
		string[] screen = Screen();
		// Green plus red lines must add up to every node in reach, so each reachable node gets
		// exactly one line.
		Assert.Equal(reach.Count - attacks, screen.Count(l => l.StartsWith("line movePath (green)")));
		Assert.Equal(attacks, screen.Count(l => l.StartsWith("line movePath (red)")));
		// The defended enemy node must also show an active battle marker at its exact position.
		Assert.Contains(Host.Scene(), g => g.name == "BattleMarker(Clone)" && g.activeInHierarchy && g.transform.position == enemy.position);

		Tap(free.position);
		// Waits at most 5 seconds for the move order to finish.
		RunUntil(() => !Processing, 5);
		Assert.Equal(free, fleet.currentNode);
		Assert.True(fleet.hasActed);
		// Entering the free node captures it for the player and clears the move panel and all of
		// its lines.
		Assert.Equal(Player.type, free.owner);
		Assert.False(Shown("MovePanel"));
		Assert.DoesNotContain(Screen(), l => l.StartsWith("line "));
	}

	[Fact]
	public void OnlyNodesWithinTheFleetsSpeedAreOfferedAndATapBeyondDropsTheMove()
	{
		NewCampaign();
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		// Taking the nearest undiscovered-excluded node beyond the fleet's speed puts the tap just
		// out of reach rather than far across the map.
		MapNode beyond = Nodes.OrderBy(n => Vector3.Distance(n.position, Player.homeworld.position))
			.First(n => Vector3.Distance(n.position, Player.homeworld.position) > fleet.speed && CampaignSightManager.instance.GetVisualSightState(n) != CampaignSightInfo.SightStatus.Undiscovered);
		Tap(Player.homeworld.position);
		Assert.True(Selected(fleet));
		// One movePath line is drawn for every node that InReach finds.
		Assert.Equal(InReach(Player.homeworld, fleet.speed).Count, Screen().Count(l => l.StartsWith("line movePath")));

		Tap(beyond.position);
		Host.Run(0.5f);
		// A tap out of reach drops the move entirely: the fleet stays, keeps its action and is
		// deselected.
		Assert.Equal(Player.homeworld, fleet.currentNode);
		Assert.False(fleet.hasActed);
		Assert.False(Selected(fleet));
		Assert.False(Shown("MovePanel"));
	}

	[Fact]
	public void AMultiMoveTakesItsFirstStepAndRunsTheRestOfItsPlanAtTheEndOfTheNextTurn()
	{
		NewCampaign();
		// The AI races sit these turns out, so nothing crosses the route.
		foreach (CampaignRace race in CampaignMapManager.instance.races.Where(r => r != Player)) race.SetLost(true);
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		// The first hop needs more than one free onward node other than the homeworld, so that
		// after stepping back a different second node, the last one, can be chosen.
		MapNode first = InReach(Player.homeworld, fleet.speed).First(n => Free(n) && InReach(n, fleet.speed).Count(m => m != Player.homeworld && Free(m)) > 1);
		List<MapNode> seconds = InReach(first, fleet.speed).Where(m => m != Player.homeworld && Free(m)).ToList();

		Tap(Player.homeworld.position);
		Run("click MultiMoveButton");
		Assert.True(Shown("FinishMultiMoveButton"));
		Assert.False(Shown("OrderGrid"));
		Tap(first.position);
		Tap(seconds[0].position);
		// Each tapped hop adds a usedPath line, and StepBack removes only the latest one.
		Assert.Equal(2, Screen().Count(l => l.StartsWith("line usedPath")));
		Run("click StepBackButton");
		Assert.Equal(1, Screen().Count(l => l.StartsWith("line usedPath")));
		MapNode second = seconds.Last();
		Tap(second.position);
		Run("click FinishMultiMoveButton");
		RunUntil(() => !Processing, 5);
		// Finishing takes the first step at once; the rest of the plan stays on the fleet as a
		// single remaining node.
		Assert.Equal(first, fleet.currentNode);
		Assert.Equal(new[] { second }, fleet.movePlans);
		Assert.False(Shown("MultiMoveUi"));

		// As the End Turn button does (the first turn shows it once its hints are done).
		CampaignPlayerManager.instance.FinishTurn();
		// At the start of turn 2 the fleet has not moved yet, and its pending plan is drawn as one
		// movePath line.
		RunUntil(() => PlayersTurnReady() && CampaignTurnManager.instance.turnNumber == 2);
		Assert.Equal(first, fleet.currentNode);
		Assert.Single(Screen(), l => l.StartsWith("line movePath"));
		CampaignPlayerManager.instance.FinishTurn();
		// Ending turn 2 carries out the stored step before turn 3 begins, and the plan is then
		// empty.
		RunUntil(() => fleet.currentNode == second, 5);
		RunUntil(() => PlayersTurnReady() && CampaignTurnManager.instance.turnNumber == 3);
		Assert.Empty(fleet.movePlans);
	}

	[Fact]
	public void EnteringANodeLootsAndCapturesItDestroyingItsStructureAndAnAiFleetClearsADistressSignal()
	{
		NewCampaign();
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		MapNode mine = InReach(Player.homeworld, fleet.speed).First(Free);
		mine.owner = NextAi;
		mine.SetType(MapNode.Type.Mine);
		mine.defensiveStrength = 0;
		int credits = Player.raceEconomy.credits;
		// The expected loot is the Mine's rank-0 loot amount times the player race's Mine bonus,
		// rounded; the positivity check keeps the credit assertion from passing trivially.
		int loot = Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)MapNode.Type.Mine].lootAmount[0] * RaceConfig.instance.GetRace(Player.type).bonusLootMod[(int)MapNode.Type.Mine]);
		Assert.True(loot > 0);

		Tap(Player.homeworld.position);
		Tap(mine.position);
		RunUntil(() => !Processing, 5);
		Assert.Equal(fleet, mine.occupiers.Single());
		Assert.Equal(Player.type, mine.owner);
		// Capture knocks the node's structure down to Empty.
		Assert.Equal(MapNode.Type.Empty, mine.type);
		Assert.Equal(credits + loot, Player.raceEconomy.credits);

		// An AI fleet answers no distress call: it enters, takes the node and clears the signal.
		CampaignFleet aiFleet = RaceOf(NextAi).raceAi.GetFleets()[0];
		// The distress node must be unowned, of Empty terrain and unoccupied.
		MapNode distress = Nodes.First(n => n.owner == Race.Type.None && n.terrain == MapNode.TerrainType.Empty && n.occupiers.Count == 0);
		distress.hasDistressSignal = true;
		distress.defensiveStrength = 0;
		// Setting the turn to the AI makes the move order count as that race's own.
		CampaignTurnManager.instance.turn = NextAi;
		// UseOrder returns true when the order is accepted.
		Assert.True(CampaignOrderManager.instance.UseOrder(CampaignConfig.instance.GetOrder("move"), aiFleet, distress));
		RunUntil(() => !Processing, 5);
		Assert.Equal(distress, aiFleet.currentNode);
		Assert.Equal(NextAi, distress.owner);
		Assert.False(distress.hasDistressSignal);
	}

	[Fact]
	public void AnAiAttackOnAnotherAiResolvesWithoutUi()
	{
		NewCampaign();
		// The defender is the race after the attacker in the same modulo-4 cycle, so neither is
		// the player.
		Race.Type attacker = NextAi, defender = (Race.Type)(((int)attacker + 1) % 4);
		CampaignFleet fleet = RaceOf(attacker).raceAi.GetFleets()[0];
		MapNode target = Nodes.First(n => n.owner == Race.Type.None && n.terrain != MapNode.TerrainType.Empty && n.occupiers.Count == 0);
		target.owner = defender;
		target.SetType(MapNode.Type.Base);
		target.defensiveStrength = 4;
		float strength = fleet.strength;
		// As on the attacker's turn: the conflict shows no panel to the player.
		CampaignTurnManager.instance.turn = attacker;
		Assert.True(CampaignOrderManager.instance.UseOrder(CampaignConfig.instance.GetOrder("move"), fleet, target));
		RunUntil(() => !Processing, 5);
		// The attacking fleet may be destroyed; Unity's equality then compares a destroyed object
		// as null.
		Assert.True(fleet == null || fleet.hasActed);
		// Either outcome is accepted: a capture puts the fleet on the target, and otherwise at
		// least one side must have lost strength.
		Assert.True(target.owner == attacker ? fleet.currentNode == target : target.defensiveStrength < 4 || fleet.strength < strength);
		// No conflict info or resolution panel may be active for a fight between two AI races.
		Assert.DoesNotContain(Host.Scene(), g => g.activeInHierarchy && (g.GetComponent<ConflictInfoPanel>() != null || g.GetComponent<ConflictResolutionPanel>() != null));
	}

	[Fact]
	public void ADeismFleetTeleportsToTheNearestOwnFleetBuildingSystemAndDefendStaysPut()
	{
		NewCampaign(Race.Type.Deism);
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		// A system it took: its fleet is selected by a tap there.
		MapNode start = InReach(Player.homeworld, fleet.speed).First(Free);
		start.owner = Player.type;
		// SetStartNode places the fleet on the claimed node, so a tap there selects it rather than
		// the homeworld.
		fleet.SetStartNode(start);
		Tap(start.position);
		Assert.True(Selected(fleet));
		// The third order entry is labelled Teleport for this race.
		Assert.Equal("Teleport", Host.Scene().First(g => g.name == "OrderEntry3" && g.activeInHierarchy).GetComponentInChildren<Text>().text);

		// The homeworld is nearer than a planet of the player's: it is the target.
		MapNode planet = Nodes.Where(n => n.owner == Race.Type.None && n != start && n.terrain == MapNode.TerrainType.Planetary && n.occupiers.Count == 0)
			.OrderByDescending(n => Vector3.Distance(n.position, start.position)).First();
		planet.owner = Player.type;
		planet.SetType(MapNode.Type.Planet);
		Assert.True(Vector3.Distance(planet.position, start.position) > Vector3.Distance(Player.homeworld.position, start.position));
		Run("click OrderEntry3");
		Assert.True(Shown("TeleportButton"));
		// While the teleport panel is open, the move lines give way to a single vectorLine toward
		// the target.
		Assert.DoesNotContain(Screen(), l => l.StartsWith("line movePath"));
		Assert.Single(Screen(), l => l.StartsWith("line vectorLine"));
		Run("click CancelTeleportButton");
		Assert.False(Shown("TeleportPanel"));
		// After cancelling, one frame passes before the move lines are drawn again.
		Host.Frame();
		Assert.Contains(Screen(), l => l.StartsWith("line movePath"));

		// A planned move is set first to show that teleporting clears it; movePlans ends up null.
		fleet.SetPlannedMoves(new List<MapNode> { planet });
		Run("click OrderEntry3");
		Run("click TeleportButton");
		Host.Frame();
		Assert.Equal(Player.homeworld, fleet.currentNode);
		// The fleet sits at the node's position plus the configured fleet offset.
		Assert.Equal(Player.homeworld.position + CampaignUiConfig.instance.fleetOffset, fleet.transform.position);
		Assert.Null(fleet.movePlans);
		RunUntil(() => !Processing, 5);
		Assert.True(fleet.hasActed);
		Assert.False(Shown("TeleportPanel"));

		// Defend uses a fleet's action where it stands.
		CampaignFleet second = Player.CreateFleet(planet, 10);
		Tap(planet.position);
		// OrderEntry1 is the Defend order used on the second fleet.
		Run("click OrderEntry1");
		RunUntil(() => !Processing, 5);
		Assert.Equal(planet, second.currentNode);
		Assert.True(second.hasActed);
	}

	[Fact]
	public void ATeleportWithNoOtherFleetBuildingSystemIsRefused()
	{
		NewCampaign(Race.Type.Deism);
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		Tap(Player.homeworld.position);
		Run("click OrderEntry3");
		// With only the homeworld able to build fleets, there is no target: no panel opens, the
		// phase text explains why, and the move lines stay.
		Assert.False(Shown("TeleportPanel"));
		Assert.Equal("No valid teleport targets", TextOf("PhaseText"));
		Assert.False(fleet.hasActed);
		Assert.Contains(Screen(), l => l.StartsWith("line movePath"));
	}

	[Fact]
	public void EachAiRacePicksResearchBuildsChoosesTargetsAndMovesEveryFleetBeforeThePlayersNextTurn()
	{
		NewCampaign();
		CampaignRace rich = RaceOf(NextAi);
		// The extra 1000 credits let this race afford a build, which the later assertions look
		// for.
		rich.raceEconomy.ChangeCredits(1000);
		int credits = rich.raceEconomy.credits;
		// Homeworlds are recorded before the turn so the test can check that some fleet of each
		// race left home.
		var homes = CampaignMapManager.instance.races.ToDictionary(r => r, r => r.homeworld);
		// Counts nodes owned by any race other than the player.
		Func<int> aiNodes = () => Nodes.Count(n => n.owner != Player.type && n.owner != Race.Type.None);
		int owned = aiNodes();
		CampaignPlayerManager.instance.FinishTurn();
		RunUntil(() => PlayersTurnReady() && CampaignTurnManager.instance.turnNumber == 2);

		foreach (CampaignRace race in CampaignMapManager.instance.races.Where(r => r != Player))
		{
			Assert.True(race.finishedOrders);
			Assert.True(race.research.currentlyResearching);
			Assert.NotEmpty(race.raceAi.GetFleets());
			Assert.All(race.raceAi.GetFleets(), f => Assert.True(f.hasActed));
			Assert.Contains(race.raceAi.GetFleets(), f => f.currentNode != homes[race]);
		}
		Assert.True(aiNodes() > owned);
		// The rich race either raised another fleet or put a structure on a node other than its
		// homeworld.
		Assert.True(rich.raceAi.GetFleets().Count > 1 || Nodes.Any(n => n.owner == rich.type && n.type != MapNode.Type.Empty && n.type != MapNode.Type.Homeworld));
		// Its credits end below the starting amount plus one turn's income, so it spent something.
		Assert.True(rich.raceEconomy.credits < credits + rich.raceEconomy.income);
	}

	// The AI's own fleet on a node of its choosing, its rig's working memory, and one think of it, as HandleTurn gives.
	static CampaignFleet AiFleetAt(MapNode node, float strength)
	{
		// Always reuses the AI race's first fleet, moving it and overwriting its strength, so
		// successive steps in a test act on the same fleet.
		CampaignFleet fleet = RaceOf(NextAi).raceAi.GetFleets()[0];
		fleet.SetStartNode(node);
		fleet.strength = strength;
		return fleet;
	}

	static WorkingMemory Memory(CampaignFleet fleet)
	{
		// Finds the AIRig whose body is this fleet's game object; First throws if there is none.
		return UnityEngine.Object.FindObjectsOfType<AIRig>().First(r => r.AI.Body == fleet.gameObject).AI.WorkingMemory;
	}

	static void Think(CampaignFleet fleet)
	{
		// The action must be unused before and used after the think, so every branch tested has to
		// end by spending it.
		Assert.False(fleet.hasActed);
		fleet.GetComponent<CampaignFleetAi>().HandleLogic();
		RunUntil(() => !Processing, 5);
		Assert.True(fleet.hasActed);
	}

	[Fact]
	public void EveryBranchOfTheFleetTreeEndsInAnOrderOrAUsedAction()
	{
		NewCampaign();
		CampaignRace ai = RaceOf(NextAi);
		float speed = ai.research.GetMoveRange();
		// A free node whose path at the AI's move range has exactly three nodes, start, middle and
		// end, with a free middle node.
		Func<MapNode, MapNode> twoHopsOff = from => Nodes.FirstOrDefault(n =>
		{
			List<MapNode> hops = CampaignPathfinding.FindPath(from, n, speed);
			return Free(n) && hops.Count == 3 && Free(hops[1]);
		});
		// The starting node is free, cannot repair, and has such a two-hop node.
		MapNode empty = Nodes.First(n => Free(n) && !CampaignOrder.CanRepair(n) && twoHopsOff(n) != null);
		MapNode far = twoHopsOff(empty);

		// Weak at a repair node: reinforced to full size, paid for.
		CampaignFleet fleet = AiFleetAt(ai.homeworld, 3);
		// Resetting the action keeps Think's precondition true for each step.
		fleet.SetActionAvailable(true);
		ai.raceEconomy.ChangeCredits(1000);
		int credits = ai.raceEconomy.credits;
		Think(fleet);
		Assert.Equal(ai.research.GetMaxFleetSize(), fleet.strength);
		// The charge is 7 fleet points, the gap from strength 3 to the full size that the test
		// expects.
		Assert.Equal(credits - 7 * CampaignConfig.instance.costPerFleetPoint, ai.raceEconomy.credits);
		Assert.Equal(ai.homeworld, fleet.currentNode);

		// Too weak to be greedy, at its target: the target is dropped and it defends there; the working memory
		// holds its own race, not the node owner's.
		fleet = AiFleetAt(empty, 1);
		fleet.SetActionAvailable(true);
		CampaignFleetAi brain = fleet.GetComponent<CampaignFleetAi>();
		brain.SetTarget(empty);
		Think(fleet);
		Assert.Null(brain.target);
		Assert.Equal(empty, fleet.currentNode);
		Assert.Equal((int)ai.type, Memory(fleet).GetItem<int>("fleetRace"));

		// No target and nothing to take: it garrisons where it stands.
		fleet.SetActionAvailable(true);
		Think(fleet);
		Assert.Equal(empty, fleet.currentNode);
		// No near target remains after garrisoning.
		Assert.Empty(brain.GetNearTarget());

		// A target two hops off: one hop along the path.
		List<MapNode> path = CampaignPathfinding.FindPath(empty, far, fleet.speed);
		brain.SetTarget(far);
		fleet.SetActionAvailable(true);
		Think(fleet);
		// The target is kept, since the fleet has only taken the first hop.
		Assert.Equal(far, brain.target);
		Assert.Equal(path[1], fleet.currentNode);
	}

	[Fact]
	public void AnAiBuildingANewStructurePaysItsFirstRankAndAnUpgradeTheNextRank()
	{
		NewCampaign();
		CampaignRace ai = RaceOf(NextAi);
		// An asteroid node that does not allow ship building, made the AI's own with no structure.
		MapNode node = Nodes.First(n => Free(n) && n.terrain == MapNode.TerrainType.Asteroid && !n.specialProperty.allowsBuildingShips);
		node.owner = ai.type;
		node.SetType(MapNode.Type.Empty);
		// The homeworld is marked as having acted, so the build is checked on the new node.
		ai.homeworld.hasActed = true;
		// Adding the difference sets credits to exactly 150, whatever the race held.
		ai.raceEconomy.ChangeCredits(150 - ai.raceEconomy.credits);
		ai.raceAi.SetupTurn();
		Assert.True(ai.raceAi.HandleBuild());
		Host.Frame();
		Assert.NotEqual(MapNode.Type.Empty, node.type);
		Assert.Equal(0, node.rank);
		// The price paid is the rank-0 build cost times the race's building cost modifier,
		// rounded.
		int paid = Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)node.type].buildCost[0] * ai.research.GetBuildingCostModifer());
		Assert.Equal(150 - paid, ai.raceEconomy.credits);

		// The node is freed to act again and both improvement paths are raised to level 1 before
		// the second build, which pays the rank-1 cost out of exactly 500.
		node.hasActed = false;
		ai.research.GetResearchEntry(ResearchPath.Type.MineImprovement).currentUnlockLevel = 1;
		ai.research.GetResearchEntry(ResearchPath.Type.BaseImprovement).currentUnlockLevel = 1;
		ai.raceEconomy.ChangeCredits(500 - ai.raceEconomy.credits);
		ai.raceAi.SetupTurn();
		Assert.True(ai.raceAi.HandleBuild());
		Host.Frame();
		Assert.Equal(1, node.rank);
		paid = Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)node.type].buildCost[1] * ai.research.GetBuildingCostModifer());
		Assert.Equal(500 - paid, ai.raceEconomy.credits);
	}

	[Fact]
	public void AnAiTakesItsFirstResearchChoiceOnlyWhenItsNextRankIsAtMostTheAverage()
	{
		NewCampaign();
		CampaignRaceResearch research = RaceOf(NextAi).research;
		ResearchEntry size = research.GetResearchEntry(ResearchPath.Type.FleetSize);
		ResearchEntry ships = research.GetResearchEntry(ResearchPath.Type.ShipUnlocks);
		// The returned list is cleared and refilled in place with just these two entries, so the
		// AI chooses between them.
		List<ResearchEntry> choices = research.GetAvailableChoices();

		// Next ranks 3 and 2: the first is above the average of 2.5, and the ship unlocks, at or below it, are taken.
		size.currentUnlockLevel = 1;
		ships.currentUnlockLevel = 0;
		choices.Clear();
		choices.AddRange(new[] { size, ships });
		RaceOf(NextAi).raceAi.ChooseBestResearch();
		Assert.Equal(ResearchPath.Type.ShipUnlocks, research.currentResearchType);

		// Next ranks 2 and 3: the first is below the average and taken.
		size.currentUnlockLevel = 0;
		ships.currentUnlockLevel = 1;
		RaceOf(NextAi).raceAi.ChooseBestResearch();
		Assert.Equal(ResearchPath.Type.FleetSize, research.currentResearchType);
	}

	[Fact]
	public void AFleetRetreatsToTheNearestRepairSystemAndAttacksTheBestUntargetedNode()
	{
		NewCampaign();
		CampaignFleet fleet = RaceOf(NextAi).raceAi.GetFleets()[0];
		Race.Type race = fleet.race;
		// Builds bare planetary nodes on the x axis with their special properties cleared, so only
		// distance, owner and type matter.
		Func<int, float, Race.Type, MapNode.Type, MapNode> node = (id, x, owner, type) =>
		{
			var n = new MapNode(id, new Vector3(x, 0));
			n.ClearSpecialProperties();
			n.terrain = MapNode.TerrainType.Planetary;
			n.owner = owner;
			n.type = type;
			return n;
		};
		MapNode start = node(0, 0, Race.Type.None, MapNode.Type.Empty);
		MapNode mine = node(1, 8, race, MapNode.Type.Mine);
		MapNode planet = node(2, 16, race, MapNode.Type.Planet);
		MapNode neutral = node(3, -5, Race.Type.None, MapNode.Type.Empty);
		MapNode fortress = node(4, -12, Player.type, MapNode.Type.Base);
		fortress.defensiveStrength = 30;
		MapNode far = node(5, 60, Race.Type.None, MapNode.Type.Empty);
		// The map is replaced by these six nodes. At speed 10, the mine at 8 and the neutral node
		// at -5 are in reach; the planet at 16 and the fortress at -12 lie two hops away; the node
		// at 60 is out of reach.
		CampaignMapManager.instance.mapNodes = new List<MapNode> { start, mine, planet, neutral, fortress, far };
		fleet.SetStartNode(start);
		Assert.Equal(10, fleet.speed);

		// Retreat: the repair system two hops off over the nearer mine; with none, the nearest owned; with nothing
		// owned in reach, where it is.
		Assert.Equal(planet, CampaignPathfinding.FindIdealRetreatLocation(fleet, new List<MapNode> { mine, planet }));
		Assert.Equal(mine, CampaignPathfinding.FindIdealRetreatLocation(fleet, new List<MapNode> { mine }));
		Assert.Equal(start, CampaignPathfinding.FindIdealRetreatLocation(fleet, new List<MapNode> { far }));

		// Attack: the near neutral node over the strong fortress; a node another fleet of the race has taken goes last.
		Assert.Equal(neutral, CampaignPathfinding.FindIdealAttackLocation(fleet, new List<CampaignFleet> { fleet }));
		// A second fleet on the mine claims the neutral node as its target, so the first fleet
		// turns to the fortress.
		CampaignFleet other = RaceOf(NextAi).CreateFleet(false, mine, null, 10, true, false, -1);
		other.GetComponent<CampaignFleetAi>().SetTarget(neutral);
		Assert.Equal(fortress, CampaignPathfinding.FindIdealAttackLocation(fleet, new List<CampaignFleet> { fleet, other }));
		// Nodes the race owns are no longer attack candidates; once none is left, the result is
		// null.
		fortress.owner = race;
		Assert.Equal(neutral, CampaignPathfinding.FindIdealAttackLocation(fleet, new List<CampaignFleet> { fleet, other }));
		neutral.owner = race;
		Assert.Null(CampaignPathfinding.FindIdealAttackLocation(fleet, new List<CampaignFleet> { fleet, other }));
	}

	[Fact]
	public void FleetIconsScaleWithTheCampaignZoom()
	{
		NewCampaign();
		Transform icon = UnityEngine.Object.FindObjectOfType<CampaignFleet>().transform.Find("Fleet");
		// The icon scale is 0.6 plus 0.9 times the zoom: a zoom of 1 gives 1.5.
		Assert.Equal(0.6f + 0.9f * CameraRig.instance.currentZoom, icon.localScale.x, 3);
		Run("scroll 1");
		Host.Run(1);
		Assert.True(CameraRig.instance.currentZoom > 0.8f);
		Assert.Equal(0.6f + 0.9f * CameraRig.instance.currentZoom, icon.localScale.x, 3);
	}

	[Fact]
	public void TheCameraShiftsOnlyOnTheAxisWhereASystemIsInTheEdgeBandAndATeleportFrameFitsItsHeight()
	{
		// Only the scene is loaded; no race is confirmed, so the camera is tested on its own.
		Host.LoadScene(Scenes.Campaign);
		Host.Run(0.1f);
		CameraRig.instance.SetStartingPosition(Vector3.zero);
		// 5% across, in the edge band; 62% up, outside it.
		CameraRig.instance.SnapToTargetIfOutsideViewingBox(new Vector3(-20, 3));
		// The target moves left on x, while y, outside the edge band, stays at 0 after a second of
		// movement.
		Assert.True(CameraRig.instance.target.x < -1);
		Host.Run(1);
		Assert.Equal(0f, Camera.main.transform.position.y, 1);

		// A frame a little wider than tall on the 16:9 screen.
		Assert.Equal(4.5f, UiHelper.CalculateOrthoForBounds(new Bounds(Vector3.zero, new Vector3(10, 9))), 3);
	}
}
