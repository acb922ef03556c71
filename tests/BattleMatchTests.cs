// A skirmish match: deployment and respawn, capture points and Battle mode's end, the game over screen with restart
// and the way back to the menu, time controls, and autoplay.
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleDeploymentTests : BattleTest
{
	/// <summary>
	/// Both sides are checked the same way: mothership at the spawn, escorts in a ring around it,
	/// and every ship on its faction's layer and in its faction's list.
	/// </summary>
	[Fact]
	public void EachSideDeploysItsMothershipAtItsSpawnAndItsShipsAroundIt()
	{
		StartMatch();
		foreach (Player player in new[] { Human, Ai })
		{
			Spawnpoint spawn = MapController.instance.GetSpawnPoint(player.playerNum);
			GameObject mothership = player.fleet.mothership;
			Assert.Equal(Ship.Class.Mothership, mothership.GetComponent<Ship>().shipClass);
			// The mothership is placed within one unit of its player's spawn point.
			Assert.True(Vector3.Distance(spawn.transform.position, mothership.transform.position) < 1);
			Ship[] ships = ShipsOf(player);
			// The escorts' fleet costs must add up to exactly 12; the mothership is not counted.
			Assert.Equal(12, ships.Where(s => s.shipClass != Ship.Class.Mothership).Sum(s => s.fleetCost));
			Assert.All(ships, s => Assert.Equal(LayerMask.NameToLayer("Ship" + player.faction), s.gameObject.layer));
			Assert.All(ships, s => Assert.Contains(s.gameObject, FactionManager.instance.GetFactionShips(player.faction)));
			// Every escort sits between 2 and 8 units from its mothership.
			Assert.All(ships.Where(s => s.shipClass != Ship.Class.Mothership), s => Assert.InRange(Vector3.Distance(s.transform.position, mothership.transform.position), 2, 8));
		}
		Assert.Equal(5, ShipsOf(Human).Count(s => s.shipId.StartsWith("commonwealth_")));
		// The human mothership's z rotation must be 90, compared to one decimal place.
		Assert.Equal(0f, ShipOf(Human, Ship.Class.Mothership).transform.eulerAngles.z - 90, 1);
	}

	[Fact]
	public void LostShipIsQueuedAndRebuiltAsFleetPointsGrow()
	{
		// At the easiest level the AI waits 20 s before it moves.
		StartMatch("click PrevDifficultyButton");
		Ship frigate = ShipOf(Human, Ship.Class.Frigate);
		int index = Human.fleet.fleet.GetIndexOfShip(frigate);
		// 1000 damage destroys the frigate; the frame lets the destroy finish, so Unity's equality
		// then reports it as null.
		frigate.TakeDamage(1000, 1000, null, frigate.transform.position);
		Host.Frame();
		Assert.True(frigate == null);
		Assert.Equal(4, ShipsOf(Human).Length);
		// The respawn queue holds the lost ship's index in the fleet, not the ship itself.
		Assert.Equal(new[] { index }, Human.fleet.respawnOrder.ToArray());

		Host.Run(5);
		// After 5 s the fleet has between 0.5 and 1 point, not enough to rebuild yet.
		Assert.InRange(Human.fleet.fleetPoints, 0.5f, 1f);
		Assert.Equal(4, ShipsOf(Human).Length);
		RunUntil(() => ShipsOf(Human).Length == 5, 12);
		Assert.Empty(Human.fleet.respawnOrder);
		// The rebuild spends the points back to zero and empties the queue; the new ship has the
		// lost one's id and appears near the mothership.
		Assert.Equal(0f, Human.fleet.fleetPoints);
		Ship rebuilt = ShipsOf(Human).Last();
		Assert.Equal(frigate.shipId, rebuilt.shipId);
		Assert.True(Vector3.Distance(rebuilt.transform.position, Human.fleet.mothership.transform.position) < 8);

		// Turrets and motherships are not rebuilt.
		Ship mothership = ShipOf(Human, Ship.Class.Mothership);
		// A destroyed mothership is never queued.
		mothership.TakeDamage(10000, 10000, null, mothership.transform.position);
		Host.Frame();
		Assert.Empty(Human.fleet.respawnOrder);
	}

	[Fact]
	public void AResetFleetRebuildsItsNextLostShipWithThatShipsGroup()
	{
		StartMatch("click PrevDifficultyButton");
		Ship[] frigates = ShipsOf(Human).Where(s => s.shipClass == Ship.Class.Frigate).ToArray();
		// The first frigate is lost while in group 3 and stays queued through the Reset.
		frigates[0].controlGroup = 3;
		frigates[0].TakeDamage(1000, 1000, null, frigates[0].transform.position);
		Host.Frame();
		// As a new match does, while that ship still waits to be rebuilt.
		Human.fleet.Reset();
		frigates[1].controlGroup = 1;
		frigates[1].TakeDamage(1000, 1000, null, frigates[1].transform.position);
		Host.Frame();
		RunUntil(() => ShipsOf(Human).Length == 4, 20);
		// The ship rebuilt after the Reset has group 1, the group of the second frigate lost.
		Assert.Equal(1, ShipsOf(Human).Last().controlGroup);
	}
}

public class BattleModeTests : BattleTest
{
	[Fact]
	public void ShipsInsideAZoneTakeItAndItsOwnerGetsATurret()
	{
		StartMatch("click PrevDifficultyButton");
		CaptureZone zone = ZoneManager.instance.GetCaptureZones()[0];
		Ship[] frigates = ShipsOf(Human).Where(s => s.shipClass == Ship.Class.Frigate).ToArray();
		// All frigates are put half a unit from the zone's centre.
		foreach (Ship frigate in frigates) frigate.transform.position = zone.transform.position + new Vector3(0.5f, 0, 0);
		Host.Run(1);
		Assert.True(zone.capturing);
		Assert.Equal(0, zone.capturingFaction);
		// One second in, the human side is capturing with 1.5 to 2.5 control, and the zone is
		// still unowned (−1).
		Assert.InRange(zone.currentControl, 1.5f, 2.5f);
		Assert.Equal(-1, zone.controllingFaction);
		RunUntil(() => zone.controllingFaction == 0, 5);
		Assert.False(zone.capturing);
		// On capture the zone's capture sound plays, a human-faction turret stands at its centre
		// and the owner's spawn percentage becomes 1.1.
		Assert.True(Find("ObjectiveCaptured").GetComponent<StudioEventEmitter>().IsPlaying());
		Ship turret = zone.GetTurret().GetComponent<Ship>();
		Assert.Equal((Ship.Class.Turret, 0), (turret.shipClass, turret.faction));
		Assert.Equal(zone.transform.position, turret.transform.position);
		Assert.Equal(1, ZoneManager.instance.GetZonesOwned(0));
		Assert.Equal(1.1f, Human.fleet.GetZoneSpawnPercentage(), 3);
		// The alert text appears only after another frame.
		Host.Frame();
		Assert.Equal("Point Captured", TextOf("AlertText"));
	}

	[Fact]
	public void BattleEndsWhenOneSideHoldsEveryZoneOrOnlyOneMothershipIsLeft()
	{
		StartMatch("click PrevDifficultyButton");
		GameMode mode = GameStateManager.instance.gameMode;
		var zones = ZoneManager.instance.GetCaptureZones();
		Assert.False(mode.CheckEndCondition());

		// Faction 1 holds all zones but the first: not enough to end the match.
		foreach (CaptureZone zone in zones.Skip(1)) zone.controllingFaction = 1;
		Assert.False(ZoneManager.instance.capturedAll);
		Assert.False(mode.CheckEndCondition());
		Assert.Equal(1, mode.GetScore(1));
		zones[0].controllingFaction = 1;
		Assert.True(ZoneManager.instance.capturedAll);
		Assert.True(mode.CheckEndCondition());
		// Once faction 1 holds every zone, the match ends with faction 1 ahead of 0 and win type
		// 1.
		Assert.Equal(new[] { 1, 0 }, mode.GetWinningDescending());
		Assert.Equal(1, mode.GetWinningType());

		foreach (CaptureZone zone in zones) zone.controllingFaction = -1;
		Assert.False(mode.CheckEndCondition());
		// With zones reset, destroying the AI mothership ends the match after a frame, with only
		// faction 0 ranked and win type 0.
		Object.Destroy(Ai.fleet.mothership);
		Host.Frame();
		Assert.True(mode.CheckEndCondition());
		Assert.Equal(new[] { 0 }, mode.GetWinningDescending());
		Assert.Equal(0, mode.GetWinningType());
	}
}

public class BattleEndTests : BattleTest
{
	[Fact]
	public void MatchEndShowsTheWinnerAndReasonThenPlaysAgain()
	{
		StartMatch();
		Ship enemyMothership = Ai.fleet.mothership.GetComponent<Ship>();
		enemyMothership.TakeDamage(10000, 10000, null, enemyMothership.transform.position);
		// The fade and its Victory text come within 1 s; the full screen comes within 5 s, by
		// which time every ship is gone.
		RunUntil(() => Find("GameOverFade") != null, 1);
		Assert.Equal("Victory!", TextOf("WonText"));
		Assert.Null(Find("LostText"));
		RunUntil(() => Find("GameOverScreen") != null, 5);
		Assert.Equal("Victory", TextOf("ResultText"));
		Assert.Equal("Enemy Mothership Destroyed", TextOf("ReasonText"));
		Assert.Null(Find("ReturnToCampaignButton"));
		Assert.Empty(Object.FindObjectsOfType<Ship>());

		// Restart removes both overlays and goes to fleet choice, skipping setup.
		Do("click RestartButton");
		Assert.Null(Find("GameOverScreen"));
		Assert.Null(Find("GameOverFade"));
		RunUntil(() => Find("ChooseFleetPanel") != null, 5);
		Assert.Null(Find("SetupPanel"));
		Do("click FleetEntry(Clone)");
		Do("click FinishFleetButton");
		RunUntil(() => GameStateManager.instance.gameInProgress, 5);
		Assert.Equal(5, ShipsOf(Human).Length);
		Assert.NotNull(Ai.fleet.mothership);
	}

	[Fact]
	public void LosingShowsDefeatAndMainMenuGoesBackToTheMenu()
	{
		StartMatch();
		Ship mothership = Human.fleet.mothership.GetComponent<Ship>();
		mothership.TakeDamage(10000, 10000, null, mothership.transform.position);
		RunUntil(() => Find("GameOverScreen") != null, 5);
		Assert.Equal("Defeat", TextOf("ResultText"));
		Assert.Equal("Mothership Lost", TextOf("ReasonText"));
		Do("click MainMenuButton");
		// The main menu's single-player flow starts setup again, because finishedSetup is false.
		RunUntil(() => Host.activeScene == Scenes.MainMenu, 2);
		Do("click SingleplayerButton");
		RunUntil(() => Find("SetupPanel") != null, 2);
		Assert.False(GameSetupData.instance.finishedSetup);
	}

	[Fact]
	public void TimeControlsPauseAndSpeedUpTheBattle()
	{
		StartMatch();
		Ship cruiser = ShipsOf(Human).First(s => s.shipClass == Ship.Class.Cruiser);
		// A 10-unit move keeps the cruiser moving through the pause checks.
		cruiser.GetComponent<ShipBehaviourHandler>().GiveOrder(new OrderMove(cruiser, cruiser.transform.position + new Vector3(10, 0, 0)));
		Host.Run(1);
		Do("click PauseButton");
		// Pausing sets both the engine time scale and the game speed to 0, so neither position nor
		// Time.time changes.
		Assert.Equal((0f, 0f), (Time.timeScale, TimeManager.gameSpeed));
		Vector3 paused = cruiser.transform.position;
		float pausedTime = Time.time;
		Host.Run(2);
		Assert.Equal(paused, cruiser.transform.position);
		Assert.Equal(pausedTime, Time.time);
		Do("click FastButton");
		// Fast sets both speeds to 2, and the cruiser moves again.
		Assert.Equal((2f, 2f), (Time.timeScale, TimeManager.gameSpeed));
		Host.Run(1);
		Assert.NotEqual(paused, cruiser.transform.position);
		Do("click PlayButton");
		// Play puts the time scale back to 1.
		Assert.Equal(1f, Time.timeScale);
	}
}
