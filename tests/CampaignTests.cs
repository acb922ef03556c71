/*
 * Drives the Campaign scene end to end through the test host and its text console, covering
 * new-campaign setup, map generation, pathfinding, turn order, fog of war, victory and defeat,
 * saving and reloading, and difficulty. The static helpers build on each other. NewCampaign loads
 * the scene and confirms a race. PlayFirstTurn then orders a fleet and starts research so the End
 * Turn button appears. EndTurn waits for that button and for the turn number to rise by one. Tests
 * read the live manager singletons directly after driving the UI, several set node ownership by
 * hand to force an outcome, and CampaignSaveHandler.Load(0) reads back what each saving step
 * wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CampaignTests : CampaignTest
{
	/// <summary>
	/// Returns the map manager's own list, not a copy, so adding to it, as the fog test does,
	/// changes the live map.
	/// </summary>
	internal static List<MapNode> Nodes { get { return CampaignMapManager.instance.mapNodes; } }

	/// <summary>
	/// Checks loading as well as the turn owner, so a test acts only once the turn manager reports
	/// that it has finished loading.
	/// </summary>
	internal static bool PlayersTurnReady() { return CampaignTurnManager.instance.IsPlayersTurn() && CampaignTurnManager.instance.finishedLoading; }

	/// <summary>The Campaign scene with no save: the race choice, confirmed, until the player's first turn.</summary>
	internal static void NewCampaign()
	{
		Host.LoadScene(Scenes.Campaign);
		// A tenth of a second of play lets the scene start before the console clicks its button.
		Host.Run(0.1f);
		Run("click ConfirmRaceButton");
		RunUntil(PlayersTurnReady);
	}

	/// <summary>The first turn as a player plays it: the homeworld builds a random fleet and research starts, which
	/// brings up the End Turn button.</summary>
	static void PlayFirstTurn()
	{
		// The homeworld's world position is sent as a console tap, and the order list is then used
		// from that tap.
		Vector3 home = Player.homeworld.position;
		PointerConsoleTap(home);
		Run("click OrderEntry1");
		Run("click RandomFleetButton");
		// The random fleet exists at once: the player has exactly one fleet right after the click.
		Assert.Single(Player.raceAi.GetFleets());
		// Half a second of play comes before the research hint alert is looked up.
		Host.Run(0.5f);
		ClickAlert(CampaignEventPopup.Type.ResearchAvailable);
		Assert.True(Shown("ResearchPanel"));
		Run("click StartResearchButton");
		Assert.True(Player.research.currentlyResearching);
		// Waits at most 5 seconds for the End Turn button now that research is running.
		RunUntil(() => Shown("EndTurnButton"), 5);
	}

	// The hint alert of that type, clicked as its pointer handler takes the click.
	static void ClickAlert(CampaignEventPopup.Type type)
	{
		// First throws when no alert of that type exists, which fails the test instead of clicking
		// nothing.
		EventPopupAlert alert = UnityEngine.Object.FindObjectsOfType<EventPopupAlert>().First(a => a.popup.type == type);
		// Calls the click handler directly with an event that has no event system, so no raycast
		// is involved; the frame after it lets the popup open.
		alert.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
		Host.Frame();
	}

	static void PointerConsoleTap(Vector3 world)
	{
		// Invariant culture writes the coordinates with a dot as decimal separator on any machine;
		// only x and y are sent.
		Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", world.x, world.y));
	}

	static void EndTurn()
	{
		// Waits up to 10 seconds for the button, then notes the turn so that the wait below ends
		// only once the number has risen by one. PlayersTurnReady alone would already be true
		// before the click takes effect.
		RunUntil(() => Shown("EndTurnButton"), 10);
		int turn = CampaignTurnManager.instance.turnNumber;
		Run("click EndTurnButton");
		RunUntil(() => PlayersTurnReady() && CampaignTurnManager.instance.turnNumber == turn + 1);
	}

	[Fact]
	public void NewCampaignChoosesARaceMakesTheMapAndStartsAtTheFirstTurnSaved()
	{
		// Runs the race choice by hand instead of through NewCampaign, so the panel and the empty
		// map can be checked before confirming.
		Host.LoadScene(Scenes.Campaign);
		Host.Run(0.1f);
		Assert.True(Shown("RaceChoicePanel"));
		string first = TextOf("RaceName");
		Run("click NextRaceButton");
		string chosen = TextOf("RaceName");
		Assert.NotEqual(first, chosen);
		// No nodes exist before the race is confirmed, so the map is made on confirmation.
		Assert.Empty(Nodes);
		Run("click ConfirmRaceButton");
		Assert.False(Shown("RaceChoicePanel"));
		RunUntil(PlayersTurnReady);

		Assert.Equal(chosen, RaceConfig.instance.GetRace(CampaignPlayerManager.instance.playerRace).raceName);
		Assert.Equal(4, CampaignMapManager.instance.races.Count);
		Assert.Equal(CampaignConfig.instance.numSystems, Nodes.Count);
		Assert.Equal(1, CampaignTurnManager.instance.turnNumber);
		// The first player-owned node in the list is the homeworld, so the player starts owning no
		// node listed before it.
		Assert.Equal(Player.homeworld, Nodes.First(n => n.owner == Player.type));
		// The player starts with no fleet, while each of the other three races starts with exactly
		// one.
		Assert.Empty(Player.raceAi.GetFleets());
		Assert.All(CampaignMapManager.instance.races.Where(r => r != Player), r => Assert.Single(r.raceAi.GetFleets()));

		// The campaign is already saved to slot 0 at turn 1, with the race stored as its enum
		// value and one entry per node.
		CampaignSaveData save = CampaignSaveHandler.Load(0);
		Assert.Equal((int)Player.type, save.raceId);
		Assert.Equal(1, save.turnNumber);
		Assert.Equal(Nodes.Count, save.mapNodes.Count);
	}

	[Fact]
	public void MapKeepsItsDistancesLinksItsSpawnsAndPlacesHomeworldsPiratesAndDistress()
	{
		var log = new List<string>();
		Action<string> output = Debug.output;
		// Each debug line is added to the log and still passed to the old output; the finally
		// block restores the old output even when setup throws.
		Debug.output = s => { log.Add(s); output(s); };
		// A seed whose first maps fail the spawn links, so the map is made again.
		Seed(8);
		try { NewCampaign(); }
		finally { Debug.output = output; }
		// More than one "generating nodes" line shows that the map was made again after a rejected
		// attempt.
		Assert.True(log.Count(l => l.StartsWith("generating nodes")) > 1);

		CampaignConfig config = CampaignConfig.instance;
		// Node ids must match list positions, and the first five nodes are exempt from the spacing
		// rules. A pair is held to minNodeDistance only when at least one of the two has index 5
		// or more. Each node from index 5 on must lie within maxNodeDistance of some earlier node,
		// so the map is connected in list order.
		for (int i = 0; i < Nodes.Count; i++)
		{
			Assert.Equal(i, Nodes[i].id);
			for (int j = 0; j < Nodes.Count; j++)
				if (j != i && (i >= 5 || j >= 5)) Assert.True(Vector3.Distance(Nodes[i].position, Nodes[j].position) >= config.minNodeDistance);
			if (i >= 5) Assert.Contains(Nodes.Take(i), n => Vector3.Distance(n.position, Nodes[i].position) <= config.maxNodeDistance);
		}
		// Each pair names two of the first five nodes: 0 to 3 form a ring, and each of them also
		// links to node 4.
		int[,] links = { { 0, 1 }, { 0, 4 }, { 1, 2 }, { 1, 4 }, { 2, 3 }, { 2, 4 }, { 3, 0 }, { 3, 4 } };
		for (int i = 0; i < links.GetLength(0); i++)
		{
			List<MapNode> path = CampaignPathfinding.FindPath(Nodes[links[i, 0]], Nodes[links[i, 1]], config.maxNodeDistance);
			// A path includes both ends, so 2 is a direct hop. An empty, unreachable path fails
			// the lower bound, and no pair may take more nodes than maxStepsBetweenSpawns.
			Assert.InRange(path.Count, 2, CampaignMapManager.instance.maxStepsBetweenSpawns);
		}

		List<MapNode> homeworlds = Nodes.Where(n => n.type == MapNode.Type.Homeworld).ToList();
		Assert.Equal(4, homeworlds.Count);
		Assert.Equal(4, homeworlds.Select(h => h.owner).Distinct().Count());
		Assert.All(homeworlds, h => Assert.NotEqual(MapNode.TerrainType.Empty, h.terrain));
		Assert.All(homeworlds, h => Assert.Equal(config.GetMaxDefensiveStrength(MapNode.Type.Homeworld, h.owner), h.defensiveStrength));
		// Graveyard nodes are unowned, have a defence within the pirate range, and lie further
		// than one hop distance from every homeworld.
		foreach (MapNode pirate in Nodes.Where(n => n.type == MapNode.Type.Graveyard))
		{
			Assert.Equal(Race.Type.None, pirate.owner);
			Assert.InRange(pirate.defensiveStrength, config.pirateMin, config.pirateMax);
			Assert.All(homeworlds, h => Assert.True(Vector3.Distance(h.position, pirate.position) > config.maxNodeDistance));
		}
		// Distress signals sit only on empty terrain and every ambush carries one; scoringNodes
		// counts exactly the non-empty nodes.
		Assert.All(Nodes.Where(n => n.hasDistressSignal), n => Assert.Equal(MapNode.TerrainType.Empty, n.terrain));
		Assert.All(Nodes.Where(n => n.isAmbush), n => Assert.True(n.hasDistressSignal));
		Assert.All(Nodes.Where(n => n.terrain == MapNode.TerrainType.Empty), n => Assert.True(n.specialProperty.empty));
		Assert.Equal(Nodes.Count(n => n.terrain != MapNode.TerrainType.Empty), CampaignMapManager.instance.scoringNodes);
	}

	[Fact]
	public void PathsTakeTheFewestHopsWithinTheHopDistanceOrNone()
	{
		// The scene is loaded to get a map manager, whose generated nodes are then replaced by
		// five placed by hand.
		Host.LoadScene(Scenes.Campaign);
		Host.Run(0.1f);
		var a = new MapNode(0, new Vector3(0, 0));
		var b = new MapNode(1, new Vector3(5, 0));
		var c = new MapNode(2, new Vector3(10, 0));
		var d = new MapNode(3, new Vector3(9, 1));
		var far = new MapNode(4, new Vector3(30, 0));
		CampaignMapManager.instance.mapNodes = new List<MapNode> { a, b, c, d, far };

		// With a hop of 6, a-b and b-c are 5 apart but a-c is 10, so the path goes through b.
		// a-b-d-c also reaches c, since b-d is about 4.1 and d-c about 1.4, but it takes more
		// hops. A hop of 10 reaches c directly, so a distance equal to the hop counts. A path from
		// a node to itself is just that node. far is 20 beyond c, and a hop of 4 is shorter than
		// a-b, so both of those give an empty list.
		Assert.Equal(new[] { a, b, c }, CampaignPathfinding.FindPath(a, c, 6));
		Assert.Equal(new[] { a, c }, CampaignPathfinding.FindPath(a, c, 10));
		Assert.Equal(new[] { a }, CampaignPathfinding.FindPath(a, a, 6));
		Assert.Empty(CampaignPathfinding.FindPath(a, far, 6));
		Assert.Empty(CampaignPathfinding.FindPath(a, c, 4));
	}

	[Fact]
	public void EndTurnLetsEachAiRaceTakeItsTurnInOrder()
	{
		NewCampaign();
		// The End Turn button stays hidden on a fresh campaign until the first turn has been
		// played.
		Assert.False(Shown("EndTurnButton"));
		PlayFirstTurn();

		var order = new List<Race.Type>();
		// Records each race as its order phase starts.
		CampaignTurnManager.OnStartOrderPhase += order.Add;
		EndTurn();

		Race.Type p = Player.type;
		// The other races follow the player in enum order, wrapping at 4, and the player's own new
		// phase comes last: for player 2 the recorded order is 3, 0, 1, 2.
		var expected = Enumerable.Range(1, 4).Select(i => (Race.Type)(((int)p + i) % 4)).ToList();
		Assert.Equal(expected, order);
		Assert.Equal(2, CampaignTurnManager.instance.turnNumber);
		Assert.All(CampaignMapManager.instance.races.Where(r => r != Player), r => Assert.True(r.finishedOrders));
		Assert.False(Player.raceAi.GetFleets()[0].hasActed);
		// Ending the turn also saves, so slot 0 now holds turn 2.
		Assert.Equal(2, CampaignSaveHandler.Load(0).turnNumber);
	}

	[Fact]
	public void EndTurnWithNoResearchWarnsFirst()
	{
		NewCampaign();
		PlayFirstTurn();
		EndTurn();
		RunUntil(() => Shown("ResearchButton"), 5);
		Run("click ResearchButton");
		// Research is cancelled on turn 2 so that nothing is being researched when the turn is
		// ended.
		Run("click CancelResearchButton");
		Assert.False(Player.research.currentlyResearching);
		Run("click CloseResearchButton");

		// The first click only raises the warning and the player's orders stay unfinished; only
		// End Turn Anyway moves the game on to turn 3.
		Run("click EndTurnButton");
		Assert.True(Shown("NoResearchWarning"));
		Assert.False(Player.finishedOrders);
		Run("click EndTurnAnywayButton");
		Assert.False(Shown("NoResearchWarning"));
		RunUntil(() => PlayersTurnReady() && CampaignTurnManager.instance.turnNumber == 3);
	}

	[Fact]
	public void TheTurnOrderSkipsALostRace()
	{
		NewCampaign();
		// Marks the race right after the player as lost and sets the player's orders finished
		// directly, so the round runs without the UI. With player 1, the recorded order is 3, 0,
		// 1, and race 2 is skipped.
		Race.Type next = (Race.Type)(((int)Player.type + 1) % 4);
		RaceOf(next).SetLost(true);
		var order = new List<Race.Type>();
		CampaignTurnManager.OnStartOrderPhase += order.Add;
		Player.finishedOrders = true;
		RunUntil(() => PlayersTurnReady() && CampaignTurnManager.instance.turnNumber == 2);
		Race.Type p = Player.type;
		Assert.Equal(new[] { (Race.Type)(((int)p + 2) % 4), (Race.Type)(((int)p + 3) % 4), p }, order);
	}

	[Fact]
	public void OnlyThePlayersViewIsDrawnAndFogFollowsSightRange()
	{
		NewCampaign();
		float sight = Player.research.GetSightRange();
		// Only the player's area-controlling nodes give sight, and a node counts as within range
		// only when it is strictly closer than the range.
		List<MapNode> structures = Nodes.Where(n => n.owner == Player.type && n.ControlsArea()).ToList();
		Func<MapNode, float, bool> within = (n, range) => structures.Any(s => Vector3.Distance(s.position, n.position) < range);
		int undiscovered = 0;
		foreach (MapNode node in Nodes)
		{
			CampaignSightInfo.SightStatus status = CampaignSightManager.instance.GetVisualSightState(node);
			// Owned nodes with terrain are always Visible. Any other node is Visible inside sight
			// range and Hidden inside sight times hiddenSensorRange. Beyond that it is
			// Undiscovered, with no type sprite and not marked discovered.
			bool visible = (node.owner == Player.type && node.terrain != MapNode.TerrainType.Empty) || within(node, sight);
			if (visible) Assert.Equal(CampaignSightInfo.SightStatus.Visible, status);
			else if (within(node, sight * CampaignConfig.instance.hiddenSensorRange)) Assert.Equal(CampaignSightInfo.SightStatus.Hidden, status);
			else
			{
				undiscovered++;
				Assert.Equal(CampaignSightInfo.SightStatus.Undiscovered, status);
				Assert.Null(node.mapNodeObject.typeSpriteRenderers[0].sprite);
				Assert.False(node.discovered);
			}
		}
		// At least one node must lie beyond the hidden range, or the Undiscovered branch would
		// check nothing.
		Assert.True(undiscovered > 0);
		// An enemy fleet's appearance is enabled exactly when its node is visible to the player.
		foreach (CampaignRace race in CampaignMapManager.instance.races.Where(r => r != Player))
			foreach (CampaignFleet fleet in race.raceAi.GetFleets())
				Assert.Equal(CampaignSightManager.instance.GetVisualSightState(fleet.currentNode) == CampaignSightInfo.SightStatus.Visible, fleet.view.fleetAppearance.enabled);

		// A node added to the map after setup is seen from the next sight pass on.
		var added = new MapNode(Nodes.Count, Player.homeworld.position + Vector3.right);
		Nodes.Add(added);
		// The new node lies one unit right of the homeworld; DetermineCurrentSight is run again so
		// that it gets a sight state.
		CampaignSightManager.instance.DetermineCurrentSight();
		Assert.Equal(CampaignSightInfo.SightStatus.Visible, CampaignSightManager.instance.GetVisualSightState(added));
	}

	[Fact]
	public void HoldingEveryHomeworldWinsAndContinueClosesTheWinScreen()
	{
		NewCampaign();
		// Hands every homeworld to the player and finishes the turn directly. One frame later the
		// win screen is up and turns are paused until Continue, after which gameWon stays set.
		foreach (MapNode home in Nodes.Where(n => n.type == MapNode.Type.Homeworld)) home.owner = Player.type;
		CampaignPlayerManager.instance.FinishTurn();
		Host.Frame();
		Assert.True(Shown("PlayerWonScreen"));
		Assert.False(Shown("PlayerLostScreen"));
		Assert.True(CampaignTurnManager.instance.paused);
		Run("click ContinueButton");
		Assert.False(Shown("PlayerWonScreen"));
		Assert.True(CampaignVictoryManager.instance.gameWon);
		Assert.False(CampaignTurnManager.instance.paused);
	}

	[Fact]
	public void AnAiRaceHoldingTheMapWinsAndThePlayerSeesDefeat()
	{
		NewCampaign();
		Race.Type ai = (Race.Type)(((int)Player.type + 1) % 4);
		// Takes just enough non-homeworld scoring nodes to reach the control fraction, rounded up:
		// 25 scoring nodes at a fraction of 0.5 give 13 nodes to the AI race.
		foreach (MapNode node in Nodes.Where(n => n.terrain != MapNode.TerrainType.Empty && n.type != MapNode.Type.Homeworld).Take(Mathf.CeilToInt(CampaignMapManager.instance.scoringNodes * CampaignVictoryManager.instance.percentMapControlled)))
			node.owner = ai;
		CampaignPlayerManager.instance.FinishTurn();
		// The AI's win is found during the round, so the test waits for the pause rather than a
		// single frame; the player sees the defeat screen, not the race-lost one.
		RunUntil(() => CampaignTurnManager.instance.paused);
		Assert.True(Shown("PlayerLostScreen"));
		Assert.False(Shown("RaceLostScreen"));
		Assert.False(Shown("PlayerWonScreen"));
	}

	[Fact]
	public void ARaceWithNoWorldAndNoFleetIsLostButAPlanetOrAFleetKeepsItAliveAndTheChecksGoOnPastItsScreen()
	{
		NewCampaign();
		Race.Type ai = (Race.Type)(((int)Player.type + 1) % 4);
		CampaignRace aiRace = RaceOf(ai);
		// The race loses its homeworld and all of its fleets but gains a Planet, which must keep
		// it alive through the round.
		aiRace.homeworld.owner = Player.type;
		MapNode colony = Nodes.First(n => n.owner == Race.Type.None && n.terrain != MapNode.TerrainType.Empty);
		colony.owner = ai;
		colony.SetType(MapNode.Type.Planet);
		foreach (CampaignFleet fleet in aiRace.raceAi.GetFleets().ToArray()) UnityEngine.Object.Destroy(fleet.gameObject);
		Player.finishedOrders = true;
		RunUntil(() => PlayersTurnReady() && CampaignTurnManager.instance.turnNumber == 2);
		Assert.False(aiRace.lost);

		// As a Mine the same node no longer keeps the race alive; its fleets are destroyed again
		// because the race has had a turn in between.
		colony.SetType(MapNode.Type.Mine);
		foreach (CampaignFleet fleet in aiRace.raceAi.GetFleets().ToArray()) UnityEngine.Object.Destroy(fleet.gameObject);
		Player.finishedOrders = true;
		RunUntil(() => CampaignTurnManager.instance.paused);
		Assert.True(aiRace.lost);
		// The race-lost text uses the enum name of the race.
		Assert.Equal(ai + " Defeated!", TextOf("RaceLostText"));
		Assert.False(Shown("PlayerLostScreen"));
		Run("click ContinueButton");
		Assert.False(Shown("RaceLostScreen"));
		// Continue unpauses the turns, and a later win by the player must still bring up its
		// screen.
		Assert.False(CampaignTurnManager.instance.paused);

		// A later victory of the player still shows.
		RunUntil(PlayersTurnReady);
		foreach (MapNode home in Nodes.Where(n => n.type == MapNode.Type.Homeworld)) home.owner = Player.type;
		CampaignPlayerManager.instance.FinishTurn();
		RunUntil(() => Shown("PlayerWonScreen"));
	}

	[Fact]
	public void ThePlayerWithNoWorldAndNoFleetLoses()
	{
		NewCampaign();
		// Giving away the homeworld leaves the player with no world and no fleet, because a new
		// campaign gives the player no fleet.
		Player.homeworld.owner = (Race.Type)(((int)Player.type + 1) % 4);
		CampaignPlayerManager.instance.FinishTurn();
		Host.Frame();
		Assert.True(Shown("PlayerLostScreen"));
		Assert.True(Player.lost);
	}

	[Fact]
	public void ASavedCampaignContinuesFromTheMenuAsItWasAndItsSlotCanBeDeleted()
	{
		NewCampaign();
		PlayFirstTurn();
		EndTurn();
		// Builds a save from the live map before leaving; it is compared as XML with one built
		// after reloading.
		var before = new CampaignSaveData(CampaignMapManager.instance);
		string beforeXml = Xml(before);
		string raceName = RaceConfig.instance.GetRace(Player.type).raceName;

		Run("click CampaignMenuButton");
		Run("click MainMenuButton");
		RunUntil(() => Host.activeScene == Scenes.MainMenu, 2);
		Run("click CampaignButton");
		Assert.Equal(raceName, TextOf("Faction"));
		Assert.Equal("2", TextOf("Turn"));
		// The Slot1 button stands for save index 0, as the delete check at the end shows.
		Run("click Slot1");
		RunUntil(() => Host.activeScene == Scenes.Campaign && PlayersTurnReady(), 10);

		Assert.Equal(beforeXml, Xml(new CampaignSaveData(CampaignMapManager.instance)));
		Assert.Equal(2, CampaignTurnManager.instance.turnNumber);
		Assert.Single(Player.raceAi.GetFleets());
		Assert.Equal(before.races.First(r => r.race == (int)Player.type).credits, Player.raceEconomy.credits);
		// A restored node takes race strengths and is owned by the strongest.
		Player.homeworld.SetStrength(Player.type, 100);
		Player.homeworld.DetermineRace();
		Assert.Equal(Player.type, Player.homeworld.owner);

		Run("click CampaignMenuButton");
		Run("click MainMenuButton");
		RunUntil(() => Host.activeScene == Scenes.MainMenu, 2);
		Run("click CampaignButton");
		// Calls the delete request directly on the slot's button; the prompt names slot 1 while
		// HasSave checks index 0.
		Host.Scene().First(g => g.name == "Slot1").GetComponent<LoadCampaignButton>().AttemptDeleteSave();
		Assert.Equal("Delete Slot 1?", TextOf("DeleteText"));
		Run("click ConfirmDeleteButton");
		Assert.False(CampaignSaveHandler.HasSave(0));
	}

	// The save as XML, with the parts that a save draws anew each time left out: the garrison fleets of nodes.
	static string Xml(CampaignSaveData save)
	{
		// Clears the fleet data on the node objects themselves, so the save passed in, such as
		// before, loses it too.
		foreach (MapNodeData node in save.mapNodes) node.customFleetData = null;
		var serializer = new System.Xml.Serialization.XmlSerializer(typeof(CampaignSaveData));
		var writer = new System.IO.StringWriter();
		serializer.Serialize(writer, save);
		return writer.ToString();
	}

	[Fact]
	public void DifficultyStepsWithinItsRangeIsSavedAndTheBattleOneReachesTheBattle()
	{
		NewCampaign();
		Run("click CampaignMenuButton");
		Run("click DifficultyButton");
		Assert.Equal("Normal", TextOf("CampaignDifficultyText"));
		Assert.Equal("Hard", TextOf("BattleDifficultyText"));
		Run("click EasierCampaignButton");
		Run("click EasierCampaignButton");
		Run("click HarderBattleButton");
		Run("click HarderBattleButton");
		Assert.Equal("Easy", TextOf("CampaignDifficultyText"));
		Assert.Equal("Brutal", TextOf("BattleDifficultyText"));
		Run("click ConfirmDifficultyButton");
		Assert.False(Shown("DifficultyPanel"));
		CampaignSaveData save = CampaignSaveHandler.Load(0);
		// The difficulties are saved as indices: Easy as 0 and Brutal as 3.
		Assert.Equal(0, save.aiCampaignDifficulty);
		Assert.Equal(3, save.aiDifficulty);

		// A player fleet attacking a neighbouring node goes to battle with the battle difficulty, not the campaign one.
		CampaignFleet fleet = Player.CreateFleet(Player.homeworld, 10);
		MapNode target = Nodes.First(n => n.owner != Player.type && n.terrain != MapNode.TerrainType.Empty);
		target.defensiveStrength = 5;
		SceneData.Instance.PrimeForBattle(target, fleet);
		// The battle data takes the battle difficulty, 3, and not the campaign one, 0.
		Assert.Equal(3, SceneData.Instance.aiDifficulty);
	}
}
