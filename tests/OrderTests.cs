// Ships under the player's command in a skirmish: selection by tap, box and control group; orders by tap and by a
// drawn path; orders run on the A* stand-in's paths and are replaced when they finish; movement, turning, strategic
// speed and knockback; the idle stance; the camera's pan, zoom, map view and shake.
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class OrderTests : BattleTest
{
	// With seed 1 the player's frigates start at (-14.6, -30.3) and (-14.6, -27.0), facing up, with open space to their
	// left; the nearest capture point lies some 20 away, so the tests on zones take a frigate beside one.
	static Ship Frigate(int i) { return ShipsOf(Human).Where(s => s.shipClass == Ship.Class.Frigate).ElementAt(i); }

	static string F(float v) { return v.ToString(CultureInfo.InvariantCulture); }

	static void Tap(Vector3 p) { Do("tap " + F(p.x) + " " + F(p.y)); }

	static void Tap(Component c) { Tap(c.transform.position); }

	static void Drag(Vector3 from, Vector3 to, int steps, float hold = 0.2f)
	{
		Do("drag " + F(from.x) + " " + F(from.y) + " " + F(to.x) + " " + F(to.y) + " " + steps + " " + F(hold));
	}

	static Order OrderOf(Ship ship) { return ship.GetComponent<ShipBehaviourHandler>().currentOrder; }

	static bool Selected(params Ship[] ships)
	{
		return SelectionManager.instance.selected.Count == ships.Length && ships.All(s => s.IsSelected());
	}

	/// <summary>An enemy ship other than the mothership put at a point near the player's ships, and seen there.</summary>
	static Ship EnemyAt(int i, Vector3 position)
	{
		Ship enemy = ShipsOf(Ai).Where(s => s.shipClass != Ship.Class.Mothership).ElementAt(i);
		enemy.transform.position = position;
		RunUntil(() => enemy.CheckSight(Human.faction) == SightInfo.State.InSight, 1);
		return enemy;
	}

	// ---- selection ----

	[Fact]
	public void TapSelectsAShipItShowsSelectedAndDeselectClearsIt()
	{
		StartMatch();
		Ship frigate = Frigate(0);
		Tap(frigate);
		Assert.True(Selected(frigate));
		Host.Run(0.5f);
		Assert.True(frigate.shipGraphics.normalObject.transform.localScale.x > 1.1f);
		Assert.NotNull(Find("DeselectButton"));
		Assert.NotNull(Find("ShipInfoButton"));

		Do("click ShipInfoButton");
		Assert.Equal("Commonwealth Frigate - Small", TextOf("SheetShipName"));
		Do("click CloseSheetButton");

		Do("click DeselectButton");
		Assert.True(Selected());
		Host.Run(0.5f);
		Assert.Null(Find("DeselectButton"));
		Assert.True(frigate.shipGraphics.normalObject.transform.localScale.x < 1.05f);

		// An enemy ship, even one in sight, takes no taps: it is not selected.
		Tap(EnemyAt(0, frigate.transform.position + new Vector3(-4, 1)));
		Assert.True(Selected());
	}

	[Fact]
	public void HoldAndDragSelectsTheShipsInTheBoxAndATapSendsThemInFormation()
	{
		StartMatch();
		Ship a = Frigate(0), b = Frigate(1);
		Drag(a.transform.position + new Vector3(-1, -1), b.transform.position + new Vector3(1, 1), 3, 1);
		Host.Frame();
		Assert.True(Selected(a, b));

		// Each keeps its distance from the group's centre (clamped to 1..2.5), turned toward the target: going left
		// (180 degrees), the lower ship ends above the target and the upper one below.
		Vector3 centre = (a.transform.position + b.transform.position) / 2, target = centre + new Vector3(-5, 0);
		float spread = Vector3.Distance(a.transform.position, centre);
		Tap(target);
		Assert.Equal("Move", TextOf("OrderText"));
		Assert.True(Selected());
		Vector3 aTarget = OrderOf(a).targetPos, bTarget = OrderOf(b).targetPos;
		Assert.True(Vector3.Distance(target + new Vector3(0, spread), aTarget) < 0.01f);
		Assert.True(Vector3.Distance(target - new Vector3(0, spread), bTarget) < 0.01f);
		Host.Run(3);
		Assert.True(Vector3.Distance(a.transform.position, aTarget) < 1.5f);
		Assert.True(Vector3.Distance(b.transform.position, bTarget) < 1.5f);
	}

	[Fact]
	public void ControlGroupButtonSelectsTheShipsOfThatGroup()
	{
		FinishSetup();
		ChooseNewFleet("click GroupButton", "click GroupButton#3");
		RunUntil(() => GameStateManager.instance.gameInProgress, 5);
		Host.Frame();
		Assert.Null(Find("ControlGroup2Button"));

		Do("click ControlGroup1Button");
		Ship[] group = ShipsOf(Human).Where(s => s.controlGroup == 1).ToArray();
		Assert.Equal(2, group.Length);
		Assert.True(Selected(group));
	}

	// ---- orders ----

	[Fact]
	public void DragFromAShipDrawsAPathThatItFollowsAndTheOtherSelectedShipCopies()
	{
		StartMatch();
		Ship a = Frigate(0), b = Frigate(1);
		Drag(a.transform.position + new Vector3(-1, -1), b.transform.position + new Vector3(1, 1), 3, 1);
		Host.Frame();

		Vector3 end = a.transform.position + new Vector3(-4, -3);
		Drag(a.transform.position, end, 8);
		Host.Frame();
		var leader = Assert.IsType<OrderMove>(OrderOf(a));
		var follower = Assert.IsType<OrderMove>(OrderOf(b));
		Assert.True(leader.path.Count > 3);
		Assert.True(Vector3.Distance(end, leader.targetPos) < 0.01f);
		// The copy keeps the follower 3 units off the leader's line, on its own side.
		Assert.True(Vector3.Distance(follower.targetPos, end) > 2 && follower.targetPos.y > end.y);
		Assert.True(Selected());

		Host.Run(3);
		Assert.True(Vector3.Distance(a.transform.position, end) < 1.5f);
		Assert.True(Vector3.Distance(b.transform.position, follower.targetPos) < 1.5f);
	}

	[Fact]
	public void TapOrdersAttackOnAnEnemyCaptureOnAZoneMoveOnEmptySpaceAndCancelStops()
	{
		StartMatch();
		Ship frigate = Frigate(1);
		CaptureZone zone = ZoneManager.instance.GetCaptureZones().OrderBy(z => Vector3.Distance(z.transform.position, frigate.transform.position)).First();
		frigate.transform.position = zone.transform.position + new Vector3(-5, -3);
		// An enemy on a capture point: the tap is on both, and the ship, centred nearer, is attacked.
		Ship enemy = EnemyAt(0, zone.transform.position + new Vector3(0.5f, 0));
		Tap(frigate);
		Tap(enemy);
		var attack = Assert.IsType<OrderAttack>(OrderOf(frigate));
		Assert.Equal(enemy.gameObject, attack.target);
		Assert.Equal(enemy.gameObject, frigate.GetComponent<TargetingHandler>().currentTarget);
		Assert.Equal("Attack", TextOf("OrderText"));

		Tap(frigate);
		Tap(zone.transform.position + new Vector3(-1.5f, 0));
		Assert.Equal(zone.gameObject, Assert.IsType<OrderCapture>(OrderOf(frigate)).target);

		Tap(frigate);
		Host.Run(0.2f);
		Do("click CancelOrderButton");
		Assert.IsType<OrderNone>(OrderOf(frigate));
		Assert.True(Selected());

		// A zone the player holds gives no capture: a tap on it moves there.
		zone.controllingFaction = Human.faction;
		Tap(frigate);
		Tap(zone.transform.position + new Vector3(-1.5f, 0));
		Assert.Equal(zone.transform.position + new Vector3(-1.5f, 0), Assert.IsType<OrderMove>(OrderOf(frigate)).targetPos);
	}

	[Fact]
	public void AMoveOrderGoesAroundAnAsteroidOnTheSeekersPath()
	{
		StartMatch();
		Ship frigate = Frigate(1);
		Vector3 start = frigate.transform.position, rock = start + new Vector3(-3.5f, 0), target = start + new Vector3(-7, 0);
		Object.Instantiate(GameData.terrain[0].entries[0], rock, Quaternion.identity);
		AstarPath.active.Scan();

		Tap(frigate);
		Tap(target);
		// The path comes back from the seeker a frame later, bent round the rock (radius 1.5).
		var order = Assert.IsType<OrderMove>(OrderOf(frigate));
		Assert.Contains(order.path, p => Mathf.Abs(p.y - start.y) > 1.5f);
		float closest = float.MaxValue;
		for (float t = 0; t < 2.5f; t += Time.deltaTime)
		{
			Host.Frame();
			closest = Mathf.Min(closest, Vector3.Distance(frigate.transform.position, rock));
		}
		Assert.True(closest > 1.5f, "came within " + closest + " of the rock");
		Assert.True(Vector3.Distance(frigate.transform.position, target) < 1.5f);
	}

	[Fact]
	public void AMoveOrderIntoADustCloudEndsInsideIt()
	{
		StartMatch();
		Ship frigate = Frigate(1);
		Vector3 cloud = frigate.transform.position + new Vector3(-7, 0);
		Object.Instantiate(GameData.terrain[1].entries[0], cloud, Quaternion.identity);
		AstarPath.active.Scan();

		Tap(frigate);
		Tap(cloud);
		Host.Run(4);
		Assert.True(Vector3.Distance(frigate.transform.position, cloud) < 1.5f);
	}

	[Fact]
	public void AFinishedAttackIsReplacedByTheNearestEnemyThenByANearbyCapturePoint()
	{
		StartMatch();
		Ship frigate = Frigate(1);
		frigate.transform.position = ZoneManager.instance.GetCaptureZones().OrderBy(z => Vector3.Distance(z.transform.position, frigate.transform.position)).First().transform.position + new Vector3(4, -4);
		Ship first = EnemyAt(0, frigate.transform.position + new Vector3(-3, 0));
		Ship second = EnemyAt(1, frigate.transform.position + new Vector3(-3, -2.5f));
		Tap(frigate);
		Tap(first);
		Assert.Equal(first.gameObject, OrderOf(frigate).target);

		first.TakeDamage(10000, 10000, null, first.transform.position);
		Host.Run(0.5f);
		Assert.Equal(second.gameObject, Assert.IsType<OrderAttack>(OrderOf(frigate)).target);

		second.TakeDamage(10000, 10000, null, second.transform.position);
		Host.Run(0.5f);
		var capture = Assert.IsType<OrderCapture>(OrderOf(frigate));
		Assert.True(Vector3.Distance(capture.target.transform.position, frigate.transform.position) < 7 + 2.5f);
	}

	// ---- movement ----

	[Fact]
	public void AShipTurnsOnTheSpotToATargetBehindItThenMoves()
	{
		StartMatch();
		Ship frigate = Frigate(0);
		Vector3 start = frigate.transform.position, target = start + new Vector3(0, -6);
		Tap(frigate);
		Tap(target);
		RunUntil(() => frigate.pathfinder.rotating, 0.5f);
		Assert.False(frigate.GetComponent<AISteering_Vehicle>().enabled);
		RunUntil(() => !frigate.pathfinder.rotating, 2.5f);
		Assert.True(Vector3.Distance(start, frigate.transform.position) < 0.5f);
		Assert.True(frigate.pathfinder.CheckFacing(Vector3.down) < 5);
		RunUntil(() => Vector3.Distance(frigate.transform.position, target) < 1.5f, 2);
	}

	[Fact]
	public void StrategicMoveTriplesSpeedUntilDisruptedAndComesBackAfterItsTime()
	{
		StartMatch();
		Ship frigate = Frigate(0);
		var vehicle = frigate.GetComponent<AISteering_Vehicle>();
		Host.Frame();
		// Out of combat the speed is (1 + stratMod 2) times the frigate's 3.
		Assert.True(frigate.pathfinder.outOfCombat);
		Assert.Equal(9, vehicle.max_velocity, 3);

		frigate.TakeDamage(1, 1, null, frigate.transform.position);
		Host.Frame();
		Assert.False(frigate.pathfinder.outOfCombat);
		Assert.Equal(3, vehicle.max_velocity, 3);
		Host.Run(3.5f);
		Assert.False(frigate.pathfinder.outOfCombat);
		Host.Run(0.6f);
		Assert.True(frigate.pathfinder.outOfCombat);
	}

	[Fact]
	public void KnockbackPushesTheShipAwayByTheDistance()
	{
		StartMatch();
		Ship frigate = Frigate(0);
		Vector3 start = frigate.transform.position;
		frigate.ApplyMovement(start + new Vector3(0, -1), 2);
		Host.Run(3);
		Assert.True(Vector3.Distance(start + new Vector3(0, 2), frigate.transform.position) < 0.2f);
	}

	// ---- stance ----

	[Fact]
	public void AnIdleShipTurnsItsWeaponsToTheNearestEnemyInRange()
	{
		StartMatch();
		Ship frigate = Frigate(1);
		Ship enemy = EnemyAt(0, frigate.transform.position + new Vector3(-4, 0));
		RunUntil(() => frigate.pathfinder.CheckFacing(enemy.transform.position - frigate.transform.position) < 5, 3);
		Assert.IsType<OrderNone>(OrderOf(frigate));
	}

	[Fact]
	public void AShipPreferringItsSideTurnsItToAnEnemyBothItsSidesReach()
	{
		StartMatch();
		Ship cruiser = ShipOf(Human, Ship.Class.Cruiser);
		var handler = cruiser.GetComponent<WeaponComponentHandler>();
		handler.preferredDirection = WeaponComponent.Direction.Broadside;
		cruiser.GetComponentsInChildren<WeaponComponent>()[1].direction = WeaponComponent.Direction.Broadside;
		typeof(WeaponComponentHandler).GetMethod("FindMaxRange", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(handler, null);
		// Both guns reach 5; the enemy ahead at 4 is turned to the side.
		Ship enemy = EnemyAt(0, cruiser.transform.position + new Vector3(0, 4));
		RunUntil(() => Mathf.Abs(cruiser.pathfinder.CheckFacing(enemy.transform.position - cruiser.transform.position) - 90) < 5, 3);
	}

	[Fact]
	public void ASideWeaponsStanceTurnsAcrossTheLineToTheTarget()
	{
		StartMatch();
		Ship frigate = Frigate(1);
		Vector3 target = frigate.transform.position + new Vector3(-3, 4);
		Vector3 direction = frigate.GetComponent<StanceHandler>().DetermineRotationDirection(WeaponComponent.Direction.Broadside, target);
		Assert.Equal(90, Vector3.Angle(direction, target - frigate.transform.position), 2);
		// The side nearer the ship's facing (up) is chosen.
		Assert.True(frigate.pathfinder.CheckFacing(direction) < 90);
	}

	// ---- camera ----

	[Fact]
	public void DraggingTheBackgroundPansTheWheelZoomsIntoMapViewAndADeathShakes()
	{
		StartMatch();
		Transform rig = CameraRig.instance.transform;
		Vector3 before = rig.position;
		Drag(new Vector3(5, 0), new Vector3(0, 0), 5);
		Host.Run(1);
		Assert.True(rig.position.x < before.x - 2, "camera at " + rig.position);

		// The mothership swaps its sprite for its map icon in map view.
		GameObject sprite = ShipOf(Human, Ship.Class.Mothership).shipGraphics.normalObject;
		Assert.True(sprite.activeSelf);
		Do("scroll 1");
		Host.Run(1.5f);
		Assert.True(CameraRig.instance.inMapView);
		Assert.True(Camera.main.orthographicSize > 30);
		Assert.False(sprite.activeSelf);

		Do("scroll -1");
		Host.Run(1.5f);
		Assert.False(CameraRig.instance.inMapView);
		Assert.True(sprite.activeSelf);

		// A ship's death shakes the camera about its place in the rig for a moment.
		Vector3 rest = Camera.main.transform.localPosition;
		Ship enemy = ShipOf(Ai, Ship.Class.Frigate);
		enemy.TakeDamage(10000, 10000, null, enemy.transform.position);
		Host.Frame();
		Assert.NotEqual(rest, Camera.main.transform.localPosition);
		Host.Run(1);
		Assert.Equal(rest, Camera.main.transform.localPosition);
	}
}
