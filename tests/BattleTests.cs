// A skirmish from its setup: the setup choices, the map, the fleet choice with its saved fleets, and the AI's own
// fleet. BattleTest is the base of the battle tests: the Game scene loaded, and the steps a player takes to a match.
using System;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public abstract class BattleTest : EngineTest
{
	protected BattleTest()
	{
		LoadGame();
	}

	/// <summary>Starts in that scene instead, as the program does: no setup panel has run.</summary>
	protected BattleTest(string scene)
	{
		Host.LoadScene(scene);
		Host.Frame();
	}

	/// <summary>Loads the Game scene, as the menu's skirmish button does, and waits for the setup panel.</summary>
	protected static void LoadGame()
	{
		Host.LoadScene(Scenes.Game);
		RunUntil(() => Find("SetupPanel") != null, 1);
	}

	/// <summary>Leaves the battle for the menu and starts a new skirmish there.</summary>
	protected static void BackToMenuAndSkirmish()
	{
		Do("click MenuButton");
		RunUntil(() => Host.activeScene == Scenes.MainMenu, 2);
		Do("click SingleplayerButton");
		RunUntil(() => Find("SetupPanel") != null, 2);
	}

	protected static void Do(string line) { ConsoleScreen.Execute(line); }

	protected static string TextOf(string name) { return Find(name).GetComponent<Text>().text; }

	protected static Player Human { get { return PlayerManager.instance.GetPlayer(0); } }

	protected static Player Ai { get { return PlayerManager.instance.GetPlayer(1); } }

	internal static void RunUntil(Func<bool> done, float maxSeconds)
	{
		for (float t = 0; t < maxSeconds && !done(); t += Time.deltaTime > 0 ? Time.deltaTime : Host.frameTime) Host.Frame();
		Assert.True(done(), "not reached in " + maxSeconds + " s");
	}

	/// <summary>Starts the battle with the setup as it stands and waits for the fleet choice.</summary>
	protected static void FinishSetup()
	{
		Do("click StartBattleButton");
		RunUntil(() => Find("ChooseFleetPanel") != null, 5);
	}

	/// <summary>A new fleet of two frigates and two cruisers (12 points), chosen with the class filters; the lines
	/// given run before it is finished.</summary>
	internal static void ChooseNewFleet(params string[] beforeFinishing)
	{
		Do("click NewFleetButton");
		Do("set FrigatesToggle on");
		Do("click ShipChoice(Clone)#2");
		Do("click ShipChoice(Clone)#2");
		Do("set CruisersToggle on");
		Do("click ShipChoice(Clone)");
		Do("click ShipChoice(Clone)");
		foreach (string line in beforeFinishing) Do(line);
		Do("click FinishFleetButton");
	}

	protected static void StartMatch(string setupLine = null)
	{
		if (setupLine != null) Do(setupLine);
		FinishSetup();
		ChooseNewFleet();
		RunUntil(() => GameStateManager.instance.gameInProgress, 5);
		// A frame more: the order buttons show autoplay once they see the match in progress.
		Host.Frame();
	}

	protected static Ship[] ShipsOf(Player player)
	{
		return player.fleet.ships.Where(s => s != null).ToArray();
	}

	protected static Ship ShipOf(Player player, Ship.Class shipClass)
	{
		return ShipsOf(player).First(s => s.shipClass == shipClass);
	}
}

public class BattleSetupTests : BattleTest
{
	[Fact]
	public void SetupChoicesGoIntoGameSetupDataAndStartTheBattle()
	{
		Assert.Equal("Battle", TextOf("GameModeText"));
		Assert.Equal("12 Fleet Points", TextOf("GameSizeText"));
		Do("click NextMapTypeButton");
		Do("click PrevConflictSizeButton");
		Do("click NextGameSizeButton");
		Do("click NextDifficultyButton");
		Assert.Equal("Dust Nebula", TextOf("MapTypeText"));
		Assert.Equal("Small", TextOf("ConflictSizeText"));
		Assert.Equal("18 Fleet Points", TextOf("GameSizeText"));
		Assert.Equal("Hard", TextOf("DifficultyText"));
		Assert.False(GameSetupData.instance.finishedSetup);
		Assert.Null(GameStateManager.instance.gameMode);

		FinishSetup();
		var data = GameSetupData.instance;
		Assert.True(data.finishedSetup);
		Assert.Equal((1, 0, 18, 2), (data.mapTypeIndex, data.conflictSize, data.gameSize, data.difficulty));
		Assert.IsType<BattleMode>(GameStateManager.instance.gameMode);
		Assert.Null(Find("SetupPanel"));
		Assert.Equal(new Vector3(0.9f, 0.9f, 1), MapController.instance.levelBounds.transform.localScale);
		Assert.All(PlayerManager.instance.players, p => Assert.Equal(18, p.fleet.maxFleetSize));
		Assert.Equal("18", TextOf("FleetSize"));
	}

	[Fact]
	public void MapIsLaidOutWithSpawnsCapturePointsTerrainAndItsGraph()
	{
		Assert.All(AstarPath.active.graph.nodes, n => Assert.True(n.Walkable));
		FinishSetup();
		MapController map = MapController.instance;
		Vector3 spawn0 = map.GetSpawnPoint(0).transform.position, spawn1 = map.GetSpawnPoint(1).transform.position;
		Assert.True(Vector3.Distance(spawn0, spawn1) > 0.3f * 150);
		Assert.True(spawn0.y < 0 && spawn1.y > 0);
		Assert.Equal((90f, 270f), (map.GetSpawnPoint(0).facingAngle, map.GetSpawnPoint(1).facingAngle));

		var zones = ZoneManager.instance.GetCaptureZones();
		Assert.Contains(zones.Count, new[] { 3, 6 });
		Assert.All(zones, z => Assert.True(map.CheckDistanceToSpawns(z.transform.position, 4)));
		Assert.All(zones, z => Assert.Equal(-1, z.controllingFaction));

		var terrain = MapManager.instance.GetMapObjects();
		Assert.NotEmpty(terrain);
		Assert.All(terrain, t => Assert.Equal(LayerMask.NameToLayer(t.GetComponent<Asteroid>() != null ? "Terrain" : "Cloud"), t.layer));
		Assert.All(terrain, t => Assert.True(map.CheckDistanceToSpawns(t.transform.position, 4 + t.GetComponent<ITerrain>().GetRadius())));
		Assert.Contains(AstarPath.active.graph.nodes, n => !n.Walkable);
	}

	[Fact]
	public void CapturePointCountReachesTheMapsMaximum()
	{
		// 1 to 2 points per player, at 1.5 times for Battle: 3 or 6 points, with room for all of them.
		FinishSetup();
		MapParameters open = ScriptableObject.CreateInstance<MapParameters>();
		open.mapName = "Open";
		open.minCapturePointsPerPlayer = 1;
		open.maxCapturePointsPerPlayer = 2;
		open.minMapPercentBetweenCapture = 0.01f;
		open.minMapPercentBetweenSpawns = 0.3f;
		open.spawnZoneClearingSize = 0.1f;
		open.terrainInfo = new System.Collections.Generic.List<TerrainInfo>();
		var counts = new System.Collections.Generic.HashSet<int>();
		for (int i = 0; i < 10 && counts.Count < 2; i++)
		{
			MapManager.instance.GenerateNewMap(open, 1);
			RunUntil(() => !MapManager.instance.generating, 5);
			Host.Frame();
			counts.Add(ZoneManager.instance.GetCaptureZones().Count);
		}
		Assert.Equal(new[] { 3, 6 }, counts.OrderBy(c => c));
	}

	/// <summary>Each size's first map starts from the scene's spawn points, its restart from where that map put them. A
	/// search with no try limit that finds no place spins within a frame, so the run is given a time to finish in.</summary>
	[Theory]
	[InlineData(GameMode.Type.Battle)]
	[InlineData(GameMode.Type.Assault)]
	[InlineData(GameMode.Type.Ambush)]
	[InlineData(GameMode.Type.Raid)]
	[InlineData(GameMode.Type.Escort)]
	[InlineData(GameMode.Type.Salvage)]
	[InlineData(GameMode.Type.Tutorial)]
	public void EachModesMapIsMadeOnEverySizeForTheFirstMatchAndARestart(GameMode.Type mode)
	{
		bool tutorial = mode == GameMode.Type.Tutorial;
		Task run = Task.Run(() =>
		{
			for (int size = 0; size < 3; size++)
			{
				Do("click MenuButton");
				RunUntil(() => Host.activeScene == Scenes.MainMenu, 2);
				GameSetupData data = GameSetupData.instance;
				data.conflictSize = size;
				Do(tutorial ? "click TutorialButton" : "click SingleplayerButton");
				RunUntil(() => Find(tutorial ? "ContinueButton" : "SetupPanel") != null, 5);
				if (!tutorial)
				{
					// Open Space: the fewest terrain pieces to place, one a frame.
					(data.gameModeType, data.conflictSize, data.mapTypeIndex) = (mode, size, 2);
					FinishSetup();
				}
				// As a restart makes it again, from where this map put the spawn points.
				MapManager.instance.GenerateNewMap(MapConfig.instance.mapParameters[tutorial ? 3 : 2], size);
				RunUntil(() => !MapManager.instance.generating, 5);
			}
		});
		Assert.True(run.Wait(TimeSpan.FromSeconds(90)), mode + ": a map generation never finished");
		run.GetAwaiter().GetResult();
	}
}

public class BattleFleetTests : BattleTest
{
	[Fact]
	public void FleetChoiceFinishesOnlyAtExactlyTheMaximum()
	{
		FinishSetup();
		Do("click NewFleetButton");
		var finish = Find("FinishFleetButton").GetComponent<Button>();
		Assert.Equal("0/12", TextOf("FleetPoints"));
		Do("set CruisersToggle on");
		Do("click ShipChoice(Clone)");
		Do("click ShipChoice(Clone)");
		Do("set FrigatesToggle on");
		Do("click ShipChoice(Clone)#2");
		Assert.Equal("10/12", TextOf("FleetPoints"));
		Assert.False(finish.interactable);
		Do("click FinishFleetButton");
		Assert.False(Human.finishedSetup);
		Assert.Empty(Human.fleet.fleetChoices);

		Do("set CruisersToggle on");
		Assert.False(Find("ShipChoice(Clone)").GetComponent<Button>().interactable);
		Do("click ShipChoice(Clone)");
		Assert.Equal("10/12", TextOf("FleetPoints"));

		Do("set FrigatesToggle on");
		Do("click ShipChoice(Clone)#2");
		Assert.Equal("12/12", TextOf("FleetPoints"));
		Assert.True(finish.interactable);
		Do("click FinishFleetButton");
		Host.Frame();
		Assert.True(Human.finishedSetup);
		Assert.Equal(12, Human.fleet.fleetChoices.Sum(i => Human.fleet.fleet.GetShipFromIndex(i).fleetCost));
		Assert.Single(FleetManager.instance.customFleets[0]);
	}

	[Fact]
	public void SavedFleetComesBackNextTimeAndCanBeDeleted()
	{
		FinishSetup();
		Do("click NextRaceButton");
		Assert.Equal("Deism", TextOf("RaceName"));
		ChooseNewFleet();
		string savedName = FleetManager.instance.customFleets[1][0].fleetName;

		BackToMenuAndSkirmish();
		FinishSetup();
		Assert.Equal("Deism", TextOf("RaceName"));
		var fleet = Assert.Single(FleetManager.instance.customFleets[1]);
		Assert.Equal(savedName, fleet.fleetName);
		Assert.Equal(new[] { "deism_cruiser", "deism_cruiser", "deism_frigate", "deism_frigate" }, fleet.customShips.Select(s => s.shipId).OrderBy(s => s));
		Assert.Equal(savedName, TextOf("FleetName"));
		Assert.Equal("12", TextOf("FleetCost"));

		// A sideways swipe of the entry asks to delete it.
		var swipe = Find("FleetEntry(Clone)").GetComponentInChildren<UiFollowMouse>();
		var drag = new PointerEventData(EventSystem.current) { pressPosition = new Vector2(500, 300), position = new Vector2(200, 300) };
		swipe.OnBeginDrag(drag);
		swipe.OnDrag(drag);
		swipe.OnEndDrag(drag);
		Assert.Equal("Delete " + savedName + "?", TextOf("DeleteFleetText"));
		Do("click ConfirmDeleteButton");
		Assert.Empty(FleetManager.instance.customFleets[1]);
		Assert.Null(Find("DeleteFleetPopup"));

		BackToMenuAndSkirmish();
		FinishSetup();
		Assert.Empty(FleetManager.instance.customFleets[1]);
		Assert.Null(Find("FleetEntry(Clone)"));
	}

	[Fact]
	public void AiBuildsItsOwnFleetToTheGameSize()
	{
		Do("click PrevGameSizeButton");
		FinishSetup();
		Assert.True(Ai.finishedSetup);
		Assert.InRange(Ai.fleet.raceId, 0, 3);
		Assert.Equal(6, Ai.fleet.fleetChoices.Sum(i => Ai.fleet.fleet.GetShipFromIndex(i).fleetCost));
		Assert.All(Ai.fleet.fleetChoices, i => Assert.Contains(Ai.fleet.fleet.shipPrefabs[i], RaceConfig.instance.races[Ai.fleet.raceId].availableShips));
	}
}
