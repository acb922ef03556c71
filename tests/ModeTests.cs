// The other game modes from the setup screen (Assault, Ambush, Raid, Escort, Salvage): their mission objects, clock,
// end rules, winners and end reasons; the game event alerts with their off-screen indicators; the respawn and
// warp-in panels. In a skirmish the player (faction 0) defends and the AI (faction 1) attacks.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public abstract class ModeTest : BattleTest
{
	/// <summary>Chooses the mode on the setup screen and starts a match against the easiest AI, which waits 20 s.</summary>
	protected static void StartMode(string mode, bool easiest = true)
	{
		// Steps through the modes at most six times and stops once the label reads the wanted
		// mode. The assertion below fails if the mode was never reached.
		for (int i = 0; i < 6 && TextOf("GameModeText") != mode; i++) Do("click NextGameModeButton");
		Assert.Equal(mode, TextOf("GameModeText"));
		// Without easiest, no difficulty click is made, so the AI keeps the setup screen's default
		// difficulty.
		StartMatch(easiest ? "click PrevDifficultyButton" : null);
		// One frame lets the mode place its objects before the tests look them up.
		Host.Frame();
	}

	/// <summary>
	/// Fails the test unless the running mode is of type T, and returns it as that type.
	/// </summary>
	protected static T Mode<T>() where T : GameMode { return Assert.IsType<T>(GameStateManager.instance.gameMode); }

	protected static void WaitForGameOver(string result, string reason)
	{
		// The end screen can take a few seconds to appear, so up to 6 s of play are run.
		RunUntil(() => Find("GameOverScreen") != null, 6);
		Assert.Equal(result, TextOf("ResultText"));
		Assert.Equal(reason, TextOf("ReasonText"));
	}

	/// <summary>The object keeps a mode's clearance (twice the map's spawn clearing) from both fleets' spawns.</summary>
	protected static void AssertClearOfSpawns(GameObject go)
	{
		MapController map = MapController.instance;
		float clearance = 2 * MapConfig.instance.mapParameters[GameSetupData.instance.mapTypeIndex].spawnZoneClearingSize;
		Assert.True(map.CheckDistanceToSpawns(go.transform.position, clearance), go.name + " at " + go.transform.position);
	}

	/// <summary>Places the side's fleet (not its mothership or turrets) on the point.</summary>
	protected static void MoveFleet(Player player, Vector3 at)
	{
		foreach (Ship ship in ShipsOf(player).Where(s => s.shipClass != Ship.Class.Mothership && s.shipClass != Ship.Class.Turret)) ship.transform.position = at;
	}

	protected static bool AlertShown(string text)
	{
		// Matches the alert text exactly, across all alerts on screen.
		return Object.FindObjectsOfType<GameEventAlert>().Any(a => a.text.text == text);
	}
}

public class AssaultModeTests : ModeTest
{
	[Fact]
	public void DefenderHoldsAStationAndTheTurretsAndLosesWhenTheStationFalls()
	{
		StartMode("Assault");
		AssaultMode mode = Mode<AssaultMode>();
		Ship station = mode.spaceBase.GetComponent<Ship>();
		// The station belongs to the defender, faction 0, and counts as one of its fleet's ships.
		Assert.Equal(("defence_station", 0), (station.shipId, station.faction));
		Assert.Contains(station, Human.fleet.ships);
		Assert.InRange(station.transform.position.y, -42f, -33f);
		// Every capture zone's turret starts on the defender's side.
		Assert.All(ZoneManager.instance.GetCaptureZones(), z => Assert.Equal(0, z.GetTurret().GetComponent<Ship>().faction));
		Assert.Equal("Defend", mode.GetObjectiveDescription(0));
		Assert.Contains(mode.GetObjectives(Human.GetComponent<FleetAiHandler>()), o => o.potentialTarget == mode.spaceBase && o.type == Objective.Type.Defend);
		Assert.Contains(Ai.GetComponent<FleetAiHandler>().objectives, o => o.potentialTarget == mode.spaceBase && o.type == Objective.Type.Attack);
		// The clock starts at five minutes and counts down with play time: 10 s later it reads
		// 4:50.
		Assert.Equal("5:00", TextOf("TimeLeft"));
		Host.Run(10);
		Assert.Equal("4:50", TextOf("TimeLeft"));

		// A single hit destroys the station and ends the game as the attacker's win.
		station.TakeDamage(100000, 100000, null, station.transform.position);
		WaitForGameOver("Defeat", "Failed to Defend Base");
		Assert.Equal(new[] { 1 }, GameStateManager.instance.winningFactions);
		// The clock is removed from the screen once the game is over.
		Assert.Null(Find("TimeLeft"));

		// Played again, the mode starts over with a new station and a full clock.
		Do("click RestartButton");
		// The restart goes back through fleet choice and picks the first listed fleet.
		RunUntil(() => Find("ChooseFleetPanel") != null, 5);
		Do("click FleetEntry(Clone)");
		Do("click FinishFleetButton");
		RunUntil(() => GameStateManager.instance.gameInProgress, 5);
		Host.Frame();
		// A new mode object is made, and only one station exists, so the old station did not
		// survive the restart.
		Assert.NotSame(mode, GameStateManager.instance.gameMode);
		Assert.Single(Object.FindObjectsOfType<Ship>(), s => s.shipId == "defence_station");
		Assert.Equal("5:00", TextOf("TimeLeft"));
	}

	[Fact]
	public void TimeRunningOutWithTheStationStandingIsTheDefendersWin()
	{
		StartMode("Assault");
		AssaultMode mode = Mode<AssaultMode>();
		// TickTime(299) takes 299 of the 300 s off the clock, leaving 0:01. Another 1.1 s runs it
		// out.
		mode.TickTime(299);
		Host.Frame();
		Assert.False(GameStateManager.instance.gameFinished);
		Assert.Equal("0:01", TextOf("TimeLeft"));
		Host.Run(1.1f);
		WaitForGameOver("Victory", "Base Successfully Defended");
		Assert.Equal(new[] { 0 }, GameStateManager.instance.winningFactions);
	}
}

public class AmbushModeTests : ModeTest
{
	[Fact]
	public void AttackersMothershipEscapingThroughTheExitNearTheDefenderWins()
	{
		StartMode("Ambush");
		AmbushMode mode = Mode<AmbushMode>();
		GameObject exit = mode.exitPoint.gameObject;
		Assert.InRange(exit.transform.position.x, -30f, -15f);
		AssertClearOfSpawns(exit);
		// The description depends on the faction viewing it: the defender, 0, sees the enemy's
		// escape point, and the attacker, 1, sees its own.
		Assert.Equal(("Enemy Escape Point", "Your Escape Point"), (mode.GetObjectiveDescription(0), mode.GetObjectiveDescription(1)));
		Assert.Contains(Ai.GetComponent<FleetAiHandler>().objectives, o => o.potentialTarget == exit && o.type == Objective.Type.Attack);

		// Only the attacker's mothership escapes: not the defender's, nor another ship of the attacker.
		Human.fleet.mothership.transform.position = exit.transform.position;
		Ship aiFrigate = ShipsOf(Ai).First(s => s.shipClass != Ship.Class.Mothership);
		// The frigate sits one unit off the exit's centre, to show that a ship other than the
		// mothership does not trigger the escape.
		aiFrigate.transform.position = exit.transform.position + new Vector3(0, 1, 0);
		Host.Run(0.5f);
		Assert.False(mode.exitPoint.escaped);
		// The defender's mothership is moved away first, so that only the attacker's mothership is
		// at the exit on the next frame.
		Human.fleet.mothership.transform.position = Vector3.zero;
		// While nothing has escaped, the defender, 0, leads.
		Assert.Equal(new[] { 0 }, mode.GetWinningDescending());

		Ai.fleet.mothership.transform.position = exit.transform.position;
		Host.Frame();
		Assert.True(mode.exitPoint.escaped);
		WaitForGameOver("Defeat", "Enemy Mothership Escaped");
	}

	[Fact]
	public void AiAttackerDrivesItsMothershipToTheExit()
	{
		// This is not the easiest AI, which would wait 20 s and so stay idle for the whole 18 s
		// run.
		StartMode("Ambush", false);
		GameObject exit = Mode<AmbushMode>().exitPoint.gameObject;
		Vector3 start = Ai.fleet.mothership.transform.position;
		Host.Run(18);
		Assert.Equal(exit.transform.position, Ai.fleet.mothership.GetComponent<ShipBehaviourHandler>().currentOrder.targetPos);
		// The AI must order its mothership to the exit and close at least 3 units on it within 18
		// s.
		Assert.True(Vector3.Distance(Ai.fleet.mothership.transform.position, exit.transform.position) < Vector3.Distance(start, exit.transform.position) - 3);
	}
}

public class RaidModeTests : ModeTest
{
	[Fact]
	public void AttackerTakingBothOfTheDefendersTreasuresWins()
	{
		StartMode("Raid");
		RaidMode mode = Mode<RaidMode>();
		Assert.Equal(2, mode.treasures.Count);
		foreach (GameObject treasure in mode.treasures)
		{
			// Both treasures start out owned by the defender, faction 0, within the x band from
			// -60 to -30.
			Assert.Equal(0, treasure.GetComponent<TreasureZone>().controllingFaction);
			Assert.InRange(treasure.transform.position.x, -60f, -30f);
			AssertClearOfSpawns(treasure);
		}
		GameObject first = mode.treasures[0], second = mode.treasures[1];
		Assert.Equal(2, Ai.GetComponent<FleetAiHandler>().objectives.Count(o => mode.treasures.Contains(o.potentialTarget) && o.type == Objective.Type.Capture));

		// The owner's own ships take nothing; the attacker's build control and take it.
		MoveFleet(Human, first.transform.position);
		Host.Run(2);
		Assert.False(first.GetComponent<TreasureZone>().capturing);
		MoveFleet(Human, Vector3.zero);
		MoveFleet(Ai, first.transform.position);
		// A taken treasure is destroyed, so the wait relies on Unity's null comparison for
		// destroyed objects.
		RunUntil(() => first == null, 8);
		// The alert may wait behind others in the alert queue, so up to 10 s are allowed.
		RunUntil(() => AlertShown("Salvage Lost"), 10);
		// Taking one of the two treasures does not end the game, and the defender still leads.
		Assert.False(mode.CheckEndCondition());
		Assert.Equal(new[] { 0 }, mode.GetWinningDescending());

		MoveFleet(Ai, second.transform.position);
		RunUntil(() => second == null, 8);
		WaitForGameOver("Defeat", "Enemy Captured Mines");
	}
}

public class EscortModeTests : ModeTest
{
	/// <summary>
	/// The defender's convoy is found by its ship id among the human fleet's ships.
	/// </summary>
	static Ship Convoy() { return ShipsOf(Human).First(s => s.shipId == "convoy_freighter"); }

	[Fact]
	public void DefendersConvoyReachingTheExitOnTheFarSideWins()
	{
		StartMode("Escort");
		Ship convoy = Convoy();
		var exit = Object.FindObjectOfType<EscortExitPoint>();
		// The convoy starts on the defender's side and the exit lies on the far side, both clear
		// of spawns. Escort runs with no clock.
		Assert.InRange(convoy.transform.position.x, -60f, -45f);
		Assert.InRange(exit.transform.position.x, 30f, 45f);
		AssertClearOfSpawns(convoy.gameObject);
		AssertClearOfSpawns(exit.gameObject);
		Assert.Null(Find("TimeLeft"));
		Assert.Contains(Ai.GetComponent<FleetAiHandler>().objectives, o => o.potentialTarget == convoy.gameObject && o.type == Objective.Type.Attack);

		// The attacker's mothership at the exit is no escape; the defender's convoy is.
		Ai.fleet.mothership.transform.position = exit.transform.position;
		Host.Run(0.5f);
		Assert.False(exit.escaped);
		convoy.transform.position = exit.transform.position;
		Host.Frame();
		Assert.True(exit.escaped);
		WaitForGameOver("Victory", "Convoy Escaped");
	}

	[Fact]
	public void ConvoyLostIsTheAttackersWin()
	{
		StartMode("Escort");
		Ship convoy = Convoy();
		convoy.TakeDamage(10000, 10000, null, convoy.transform.position);
		// A lost convoy is not queued for rebuilding, so the loss is final.
		Assert.Empty(Human.fleet.respawnOrder);
		WaitForGameOver("Defeat", "Convoy Failed to Escape");
	}
}

public class SalvageModeTests : ModeTest
{
	[Fact]
	public void EachTreasureTakenScoresForItsTakerAndTheHigherScoreWins()
	{
		StartMode("Salvage");
		SalvageMode mode = Mode<SalvageMode>();
		Assert.Equal(2, mode.treasures.Count);
		// Salvage treasures start neutral, with a controlling faction of -1, and the AI aims to
		// capture each one.
		Assert.All(mode.treasures, t => Assert.Equal(-1, t.GetComponent<TreasureZone>().controllingFaction));
		Assert.All(mode.treasures, t => Assert.Contains(Ai.GetComponent<FleetAiHandler>().objectives, o => o.potentialTarget == t && o.type == Objective.Type.Capture));

		GameObject treasure = mode.treasures[0];
		MoveFleet(Human, treasure.transform.position);
		RunUntil(() => treasure == null, 8);
		// The taker scores one point per treasure: the defender has 1, the attacker 0.
		Assert.Equal((1f, 0f), (mode.GetScore(0), mode.GetScore(1)));
		RunUntil(() => AlertShown("Salvage Taken"), 10);
		// Below the cap of three at medium size a new wave comes 30 s after the last.
		Host.Frame();
		Assert.Single(mode.treasures);
		// HandleLogic(25) advances the wave timer by 25 s, still short of 30, so no wave comes
		// yet. The few seconds of play that follow bring a wave of two, which raises one treasure
		// to the cap of three.
		mode.HandleLogic(25);
		Assert.Single(mode.treasures);
		RunUntil(() => mode.treasures.Count == 3, 6);
		// One short of the cap, a wave of two only tops it up.
		Object.Destroy(mode.treasures[0]);
		// Destroy takes effect at the end of a frame, so the count is awaited before the next
		// wave.
		RunUntil(() => mode.treasures.Count == 2, 1);
		// A full 30 s passes at once: the wave adds one treasure to reach three, not two to reach
		// four.
		mode.HandleLogic(30);
		Assert.Equal(3, mode.treasures.Count);

		// Running the clock out ends the game on score, 1 to 0 for the defender.
		mode.TickTime(300);
		WaitForGameOver("Victory", "Captured More Salvage");
	}

	[Fact]
	public void EqualScoresGoToTheDefender()
	{
		StartMode("Salvage");
		SalvageMode mode = Mode<SalvageMode>();
		// At 0 to 0 the defender leads.
		Assert.Equal(new[] { 0 }, mode.GetWinningDescending());
		GameObject treasure = mode.treasures[0];
		treasure.GetComponent<TreasureZone>().controllingFaction = 1;
		// Interact scores the treasure for its controlling faction, so setting that faction to 1
		// gives the attacker the lead.
		mode.Interact(treasure);
		Assert.Equal(new[] { 1 }, mode.GetWinningDescending());
		treasure.GetComponent<TreasureZone>().controllingFaction = 0;
		// Scoring the treasure again for faction 0 makes it 1 to 1, and the tie goes to faction 0.
		mode.Interact(treasure);
		Assert.Equal(new[] { 0 }, mode.GetWinningDescending());
	}
}

public class GameEventAlertTests : BattleTest
{
	/// <summary>
	/// Returns the alerts in their order under their shared parent, which these tests read as
	/// oldest first.
	/// </summary>
	static GameEventAlert[] Alerts() { return Object.FindObjectsOfType<GameEventAlert>().OrderBy(a => a.transform.GetSiblingIndex()).ToArray(); }

	static void Raise(GameEvent.Type type, GameObject target)
	{
		// Builds the event from the UI config at the origin, with empty text, targeting the given
		// object.
		GameEventManager.instance.AddEvent(UIConfig.instance.GetGameEvent(type, Vector3.zero, "", null, target));
	}

	[Fact]
	public void EventsShowOneAlertAtATimeAndRepeatsAreHeldBack()
	{
		var zone = new GameObject("Zone");
		Raise(GameEvent.Type.Capture, zone);
		// The second Capture for the same zone is a repeat.
		Raise(GameEvent.Type.Capture, zone);
		Raise(GameEvent.Type.EnemyCapture, zone);
		Raise(GameEvent.Type.ShipDestroyed, null);
		Host.Frame();
		// Only the first event shows at once; the rest wait their turn.
		Assert.Equal(new[] { "Point Captured" }, Alerts().Select(a => a.text.text));
		Host.Run(1.3f);
		Assert.Single(Alerts());
		Host.Run(0.4f);
		// Between 1.3 and 1.7 s the next alert starts while the first still shows, and the
		// repeated Capture never appears.
		Assert.Equal(new[] { "Point Captured", "Enemy Captured a Point" }, Alerts().Select(a => a.text.text));
		Host.Run(0.5f);
		// By 2.2 s the first alert has gone.
		Assert.Equal(new[] { "Enemy Captured a Point" }, Alerts().Select(a => a.text.text));
		Host.Run(1.0f);
		// The ShipDestroyed alert has followed by 3.2 s, and by 5.2 s all alerts are gone.
		Assert.Equal(new[] { "Enemy Captured a Point", "Ship Destroyed" }, Alerts().Select(a => a.text.text));
		Host.Run(2);
		Assert.Empty(Alerts());

		// Once the suppression time has passed, the same event shows again.
		Raise(GameEvent.Type.Capture, zone);
		Host.Frame();
		Assert.Equal(new[] { "Point Captured" }, Alerts().Select(a => a.text.text));
	}

	[Fact]
	public void AnEventWithNoDelayHoldsNoLaterEventBack()
	{
		GameEvent instant = UIConfig.instance.GetGameEvent(GameEvent.Type.Hacked, Vector3.zero, "", null, null);
		// With zero delay, the ShipDestroyed alert raised next shows within 0.5 s instead of
		// waiting its turn.
		instant.delay = 0;
		GameEventManager.instance.AddEvent(instant);
		Raise(GameEvent.Type.ShipDestroyed, null);
		Host.Run(0.5f);
		Assert.Contains("Ship Destroyed", Alerts().Select(a => a.text.text));
	}

	[Fact]
	public void OffscreenIndicatorPointsAtABeaconFromTheScreensEdgeWhileItIsOutOfView()
	{
		// As the tutorial's scene data holds them.
		var config = new GameObject("TutorialConfig").AddComponent<TutorialConfig>();
		config.beaconPrefab = GameData.beaconPrefab;
		config.beaconIndicatorPrefab = GameData.indicatorPrefab;
		Host.Frame();
		Camera camera = Camera.main;
		Vector3 far = camera.transform.position + new Vector3(200, 0, 10);
		// The beacon is placed 200 units to the camera's right, well out of view, and the Capture
		// event targets it as well.
		GameObject beacon = Object.Instantiate(config.beaconPrefab, far, Quaternion.identity);
		beacon.GetComponent<MoveBeacon>().Init(true);
		Raise(GameEvent.Type.Capture, beacon);
		Host.Frame();

		OffscreenIndicator[] indicators = Object.FindObjectsOfType<OffscreenIndicator>();
		// One indicator comes from the beacon and one from the event.
		Assert.Equal(2, indicators.Length);
		// Both indicators pin to 95% of the screen's width at mid height, with no rotation, since
		// the beacon lies straight to the right.
		Vector3 edge = camera.ViewportToWorldPoint(new Vector3(0.95f, 0.5f, 0));
		foreach (OffscreenIndicator indicator in indicators)
		{
			Assert.Equal(edge.x, indicator.transform.position.x, 2);
			Assert.Equal(edge.y, indicator.transform.position.y, 2);
			Assert.Equal(0f, indicator.transform.eulerAngles.z, 1);
			Assert.True(indicator.transform.Find("IndicatorArrow").gameObject.activeSelf);
		}

		// In view it hides; the event's indicator ends after its display time, the beacon's with the beacon.
		beacon.transform.position = camera.transform.position + new Vector3(1, 1, 10);
		Host.Frame();
		Assert.All(indicators, i => Assert.False(i.transform.Find("IndicatorArrow").gameObject.activeSelf));
		Host.Run(5);
		Assert.Single(Object.FindObjectsOfType<OffscreenIndicator>());
		Object.Destroy(beacon);
		// Destroy takes effect at the end of the frame, so two frames pass before the beacon's
		// indicator is expected to be gone.
		Host.Frame();
		Host.Frame();
		Assert.Empty(Object.FindObjectsOfType<OffscreenIndicator>());
	}
}

public class FleetPanelTests : BattleTest
{
	[Fact]
	public void LostShipsQueueInTheRespawnPanelWithTheRebuildsProgress()
	{
		StartMatch("click PrevDifficultyButton");
		Assert.Null(Find("RespawningShip"));
		Assert.Equal("1x Spawn Rate", TextOf("SpawnRate"));
		Ship[] frigates = ShipsOf(Human).Where(s => s.shipClass == Ship.Class.Frigate).ToArray();
		Ship cruiser = ShipOf(Human, Ship.Class.Cruiser);
		Sprite frigateAvatar = frigates[0].shipGraphics.avatar, cruiserAvatar = cruiser.shipGraphics.avatar;
		// A frigate, the cruiser and another frigate are lost in that order. The first frigate
		// rebuilds while the other two wait in the queue.
		foreach (Ship ship in new[] { frigates[0], cruiser, frigates[1] }) ship.TakeDamage(1000, 1000, null, ship.transform.position);
		// Two frames let the losses register and the panel update.
		Host.Frame();
		Host.Frame();
		Assert.NotNull(Find("RespawningShip"));
		Assert.Equal(frigateAvatar, Find("RespawnIcon").GetComponent<Image>().sprite);
		var queued = Find("RespawnQueue").transform.Cast<Transform>().Select(t => t.GetComponent<Image>().sprite).ToArray();
		Assert.Equal(new[] { cruiserAvatar, frigateAvatar }, queued);
		// The queue grows with its entries: two entries give a height of 80.
		Assert.Equal(80f, Find("RespawnQueue").GetComponent<RectTransform>().sizeDelta.y);

		Host.Run(5);
		Image progress = Find("RespawnProgress").GetComponent<Image>();
		// The fill is the points gathered divided by the frigate's cost of 2, so 0.8 points fill
		// 0.4.
		Assert.Equal(Human.fleet.fleetPoints / 2, progress.fillAmount, 2);
		Assert.InRange(progress.fillAmount, 0.2f, 0.5f);
		// The order still counts the rebuild in progress, so a count of 2 means the first frigate
		// is done and the cruiser is next.
		RunUntil(() => Human.fleet.respawnOrder.Count == 2, 15);
		Host.Frame();
		Assert.Single(Find("RespawnQueue").transform.Cast<Transform>());
		Assert.Equal(cruiserAvatar, Find("RespawnIcon").GetComponent<Image>().sprite);

		// A zone held raises the rate the panel shows.
		ZoneManager.instance.GetCaptureZones()[0].controllingFaction = 0;
		Host.Frame();
		Assert.Equal("1.1x Spawn Rate", TextOf("SpawnRate"));
	}

	[Fact]
	public void ShipsPickedForWarpInCostPointsAndWarpInBringsThemBeside()
	{
		StartMatch("click PrevDifficultyButton");
		Do("click FleetButton");
		Host.Frame();
		// There is one row per ship type the fleet data lists. The first row is the frigate, which
		// costs 2.
		Assert.Equal(GameData.fleet.shipPrefabs.Count, Find("AvailableShips").transform.childCount);
		Assert.Equal("Commonwealth Frigate", TextOf("AvailableShipName"));
		Assert.Equal("2", TextOf("AvailableShipCost"));
		Assert.Equal("Supply: 12", TextOf("Supply"));
		Assert.Equal("Resources: 0", TextOf("FleetPoints"));
		// With 0 points even the cheapest row is disabled.
		Assert.False(Find("AvailableShip(Clone)").GetComponent<Button>().interactable);
		// The panel follows the fleet's points as they change; with nothing picked there is nothing to warp.
		Human.fleet.fleetPoints = 7.6f;
		Host.Frame();
		// Points show truncated, so 7.6 reads 7.
		Assert.Equal("Resources: 7", TextOf("FleetPoints"));
		Assert.True(Find("AvailableShip(Clone)").GetComponent<Button>().interactable);
		Assert.False(Find("WarpInButton").GetComponent<Button>().interactable);

		Do("click AvailableShip(Clone)");
		// The second row, the cruiser, is added by invoking its click, since the command would
		// find the first row of that name. At a cost of 4, 7.6 - 2 - 4 leaves 1.6, shown as 1.
		Find("AvailableShips").transform.GetChild(1).GetComponent<Button>().onClick.Invoke();
		Assert.Equal(2, Find("WarpShips").transform.childCount);
		Assert.Equal("Resources: 1", TextOf("FleetPoints"));
		Assert.Equal(Color.white, Find("FleetPoints").GetComponent<Text>().color);
		Assert.True(Find("WarpInButton").GetComponent<Button>().interactable);
		// A frigate more would pass the points: its row is disabled and adds nothing.
		Assert.False(Find("AvailableShip(Clone)").GetComponent<Button>().interactable);
		Find("AvailableShip(Clone)").GetComponent<AvailableFleetShipEntry>().AddShipToWarp();
		Assert.Equal("Resources: 1", TextOf("FleetPoints"));
		// Removing the frigate from the warp list refunds its 2, giving 3.6, shown as 3. Adding it
		// again puts it after the cruiser.
		Do("click WarpShip(Clone)");
		Assert.Equal("Resources: 3", TextOf("FleetPoints"));
		Do("click AvailableShip(Clone)");
		Assert.Equal(new[] { "Commonwealth Cruiser", "Commonwealth Frigate" }, Find("WarpShips").GetComponentsInChildren<WarpFleetShipEntry>().Select(e => e.ship.shipName));

		int before = ShipsOf(Human).Length;
		// Warping in closes the panel and spawns the picked ships in list order, within 8 units of
		// the mothership, and the 1.6 left over is kept.
		Do("click WarpInButton");
		Assert.Null(Find("FleetManagementPanel"));
		Ship[] arrived = ShipsOf(Human).Skip(before).ToArray();
		Assert.Equal(new[] { "commonwealth_cruiser", "commonwealth_frigate" }, arrived.Select(s => s.shipId));
		Assert.All(arrived, s => Assert.True(Vector3.Distance(s.transform.position, Human.fleet.mothership.transform.position) < 8));
		Assert.Equal(1.6f, Human.fleet.fleetPoints, 3);
	}
}

public class EnemyShipInfoTests : BattleTest
{
	[Fact]
	public void PausingPutsAnInfoButtonByTheEnemyShipInSightThatOpensItsSheet()
	{
		StartMatch("click PrevDifficultyButton");
		Ship enemy = ShipOf(Ai, Ship.Class.Frigate);
		enemy.transform.position = ShipOf(Human, Ship.Class.Cruiser).transform.position + new Vector3(0, 3, 0);
		// The frigate is set 3 units above the human cruiser, and play runs until the human side
		// has exactly one enemy in sight.
		RunUntil(() => SightBlackboard.instance.GetFactionTargets(Human.faction, SightInfo.State.InSight).Count == 1, 3);
		Assert.Null(Find("EnemyShipInfoButton(Clone)"));

		// Only pausing adds the info button; resuming play removes it.
		Do("click PauseButton");
		Assert.Single(Object.FindObjectsOfType<EnemyShipInfoButton>());
		Do("click EnemyShipInfoButton(Clone)");
		// The sheet's heading is the ship's name followed by its size, here Small, and it shows
		// the ship's current health.
		Assert.Equal(enemy.shipName + " - Small", TextOf("SheetShipName"));
		Assert.Equal(enemy.health.ToString(), TextOf("HealthStatValue"));

		Do("click PlayButton");
		Assert.Empty(Object.FindObjectsOfType<EnemyShipInfoButton>());
	}
}
