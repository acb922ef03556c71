// Combat in a skirmish: weapons aim and fire, projectiles hit, shields then hulls fall and ships die, point defence,
// regeneration and drain, statuses, ship looks and the passive traits. Each test starts a match at the easiest level
// (the AI waits 20 s) and sets its ships up in a quiet corner of the map, away from the fleets and capture points.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base class for every combat test class. Its constructor starts the match, removes the map's
/// terrain and steps one frame, so each test spawns its ships on an open map.
/// </summary>
public abstract class CombatTest : BattleTest
{
	protected CombatTest()
	{
		StartMatch("click PrevDifficultyButton");
		// With terrain gone, line of sight and movement are unblocked unless a test places terrain
		// itself.
		foreach (GameObject terrain in MapManager.instance.GetMapObjects()) Object.Destroy(terrain);
		// Object.Destroy takes effect at the end of a frame, so one frame runs before any test
		// spawns ships.
		Host.Frame();
	}

	/// <summary>The point of the map's sides farthest from the capture points.</summary>
	protected static Vector3 Spot()
	{
		var zones = ZoneManager.instance.GetCaptureZones();
		var spots = new[] { new Vector3(-22, 0, 0), new Vector3(22, 0, 0), new Vector3(-22, 4, 0), new Vector3(22, -4, 0) };
		// Each candidate is scored by its distance to its nearest capture zone, and the highest
		// score wins. For example, with a single zone at (20,0,0), (22,0,0) scores 2 and loses to
		// (-22,0,0), which scores 42. An empty zone list makes Min throw.
		return spots.OrderByDescending(s => zones.Min(z => Vector3.Distance(s, z.transform.position))).First();
	}

	/// <summary>Brings a ship of the given id into the battle for a side, as the tutorial does.</summary>
	protected static Ship Spawn(Player player, string shipId, Vector3 position)
	{
		// Searches every race's available ships for the first prefab with this shipId; First
		// throws if none matches.
		GameObject prefab = RaceConfig.instance.races.SelectMany(r => r.availableShips).First(s => s.GetComponent<Ship>().shipId == shipId);
		return player.fleet.SpawnShipAtLocation(position, prefab).GetComponent<Ship>();
	}

	protected static WeaponComponent WeaponOf(Ship ship, string weaponId)
	{
		// Searches the ship and its children for the first weapon with this weaponId; First throws
		// if none matches.
		return ship.GetComponentsInChildren<WeaponComponent>().First(w => w.weapon.weaponId == weaponId);
	}

	/// <summary>
	/// Tests pass clone names here to check that an effect or UI prefab has been spawned.
	/// </summary>
	protected static bool Shown(string name) { return Find(name) != null; }

	/// <summary>The hull bar, then the shield bar, shown over a ship.</summary>
	protected static DisplayBar[] BarsOf(Ship ship)
	{
		// Picks any enabled bar within 1.5 of the ship and sorts by name to get hull before
		// shield; a second ship closer than 1.5 would add its bars too.
		return Object.FindObjectsOfType<DisplayBar>().Where(b => b.GetComponent<SpriteRenderer>().enabled && Vector3.Distance(b.transform.position, ship.transform.position) < 1.5f).OrderBy(b => b.name).ToArray();
	}
}

public class WeaponFireTests : CombatTest
{
	[Fact]
	public void GunAimsAtTheEnemyInRangeFiresAndRechargesWithPooledShots()
	{
		Vector3 p = Spot();
		Ship gunner = Spawn(Human, "commonwealth_frigate", p);
		// The target sits 4 up, inside range, and the second frigate 7 to the left.
		Ship target = Spawn(Ai, "deism_frigate", p + new Vector3(0, 4, 0));
		// Out of the mass driver's range of 5.
		Spawn(Ai, "deism_frigate", p + new Vector3(-7, 0, 0));
		WeaponComponent gun = gunner.GetComponentInChildren<WeaponComponent>();

		var shots = new System.Collections.Generic.List<float>();
		bool was = false;
		// The loop runs on game time for 5 s. Each rise of shooting from false to true is logged
		// as one shot.
		for (float t = 0; t < 5; t += Time.deltaTime)
		{
			Host.Frame();
			if (gun.shooting && !was) shots.Add(Time.time);
			was = gun.shooting;
		}
		Assert.Same(target.gameObject, gun.GetFireTarget());
		Assert.True(Vector3.Angle(gun.GetFireDirection(), Vector3.up) < 10);
		Assert.True(shots.Count >= 3);
		// Zip pairs each shot with the next one, so every gap between consecutive shots must be 1
		// to 1.1 s.
		Assert.All(shots.Zip(shots.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, 1f, 1.1f));
		// At least three hits must together take more than 20 off the shield.
		Assert.True(target.shield.currentHealth < target.shield.shieldHealth - 20);
		// Each mass driver shot comes from the pool and goes back to it.
		Assert.InRange(Object.FindObjectsOfType<Bullet>().Length, 1, 2);

		// A selected ship shows its weapons' fire arcs.
		Assert.False(Shown("FireArc(Clone)"));
		// FormattableString.Invariant keeps a decimal point in the coordinates whatever the
		// machine's locale.
		Do(System.FormattableString.Invariant($"tap {p.x} {p.y}"));
		Host.Frame();
		Assert.True(Shown("FireArc(Clone)"));
	}

	[Fact]
	public void TerrainBetweenBlocksTheLineOfSight()
	{
		Vector3 p = Spot();
		Ship gunner = Spawn(Human, "commonwealth_frigate", p);
		Ship target = Spawn(Ai, "deism_frigate", p + new Vector3(4.5f, 0, 0));
		// A piece from the first terrain set sits at 2.25, midway between the gunner and a target
		// 4.5 away.
		Object.Instantiate(MapConfig.instance.terrainData[0].entries[0], p + new Vector3(2.25f, 0, 0), Quaternion.identity);
		WeaponComponent gun = gunner.GetComponentInChildren<WeaponComponent>();
		Host.Run(2);
		Assert.Null(gun.GetFireTarget());
		Assert.False(gun.shooting);
		Assert.Null(gunner.GetComponent<TargetingHandler>().GetTargetInRange(gunner.transform.position, 5));
		// A full shield shows no shot got through.
		Assert.Equal(target.shield.shieldHealth, target.shield.currentHealth);

		// At 4 up the target is clear of the terrain and should be acquired within a second.
		target.transform.position = p + new Vector3(0, 4, 0);
		Host.Run(1);
		Assert.Same(target.gameObject, gun.GetFireTarget());
		Assert.Same(target, gunner.GetComponent<TargetingHandler>().GetTargetInRange(gunner.transform.position, 5));
	}
}

public class ProjectileTests : CombatTest
{
	[Fact]
	public void LaserHitsByRaycastWithItsRampAndSetsADownedHullOnFire()
	{
		Vector3 p = Spot();
		Ship gunner = Spawn(Human, "commonwealth_cruiser", p);
		Ship target = Spawn(Ai, "deism_frigate", p + new Vector3(0, 3, 0));
		// Taking the shield down first lets the lance's damage reach the hull, and Fire only takes
		// hold on a downed shield.
		target.shield.SufferEmp();
		// Only the lance fires here.
		WeaponOf(gunner, "mass_driver").enabled = false;
		WeaponComponent lance = WeaponOf(gunner, "heat_lance");
		RunUntil(() => lance.shooting, 3);
		// Single fails if more than one Laser exists, so exactly one beam must be live.
		Laser beam = Object.FindObjectsOfType<Laser>().Single();
		// The beam takes its ramp from the weapon: half damage at its start.
		Assert.Equal(0.5f, beam.damageRampMod, 2);
		float hull = target.currentHealth;
		RunUntil(() => !beam.enabled, 1.5f);
		Assert.True(beam.damageRampMod > 1.2f);
		// About the lance's 20, and a second of fire.
		Assert.InRange(target.currentHealth, hull - 23, hull - 15);
		// The beam ends 0.5 below the target's centre, to one decimal place.
		Assert.Equal(target.transform.position.y - 0.5f, beam.endPoint.y, 1);
		Assert.True(target.statusHandler.HasStatus(Status.Type.Fire));
		Assert.Equal("Fire", Find("StatusPopup(Clone)").GetComponent<Text>().text);
		// The beam's look goes back to its pool once the beam ends.
		Host.Run(0.5f);
		Assert.False(Shown("HeatLanceBeam(Clone)"));
	}

	[Fact]
	public void RepairBeamMendsADamagedAllyBesideItThenUnderAHealOrderButNotAnEnemyInItsLine()
	{
		Vector3 p = Spot();
		GameObject prefab = GameData.fleet.shipPrefabs.First(s => s.GetComponent<Ship>().shipId == "commonwealth_repair_ship");
		Ship repair = Human.fleet.SpawnShipAtLocation(p, prefab).GetComponent<Ship>();
		// Builds a ship for the given side with every gun disabled and its shield knocked out, so
		// it never fires and all damage goes straight to its hull.
		System.Func<Player, Vector3, Ship> silent = (player, offset) =>
		{
			Ship s = Spawn(player, player == Human ? "commonwealth_frigate" : "deism_frigate", p + offset);
			foreach (WeaponComponent gun in s.GetComponentsInChildren<WeaponComponent>()) gun.enabled = false;
			s.shield.SufferEmp();
			return s;
		};
		// The nearest ally, unharmed, holds the repair ship facing it; the damaged one beside it turns the gun sideways.
		silent(Human, new Vector3(2, 0, 0));
		Ship ally = silent(Human, new Vector3(0, 4, 0));
		// 30 hull damage leaves room for the repair to show.
		ally.TakeDamage(30, 30, null, ally.transform.position);
		RunUntil(() => Object.FindObjectsOfType<HealLaser>().Length > 0, 3);
		HealLaser beam = Object.FindObjectsOfType<HealLaser>().Single();
		float hull = ally.currentHealth;
		RunUntil(() => !beam.enabled, 1.5f);
		// The repair beam's 20 over its second.
		Assert.InRange(ally.currentHealth, hull + 15, hull + 20.1f);
		// Like the laser, the repair beam ends 0.5 below the ship it mends.
		Assert.Equal(ally.transform.position.y - 0.5f, beam.endPoint.y, 1);

		// The enemy at (0,2) sits between the repair ship and the ally at (0,4), on the beam's
		// line.
		Ship enemy = silent(Ai, new Vector3(0, 2, 0));
		enemy.TakeDamage(30, 30, null, enemy.transform.position);
		float enemyHull = enemy.currentHealth;
		Do(System.FormattableString.Invariant($"tap {p.x} {p.y}"));
		// The first command names the repair ship's position and the second the ally's; after them
		// the repair ship must hold a Heal order.
		Do(System.FormattableString.Invariant($"tap {p.x} {p.y + 4}"));
		Assert.Equal(Order.Type.Heal, repair.GetComponent<ShipBehaviourHandler>().currentOrder.GetOrderType());
		RunUntil(() => ally.currentHealth == ally.health, 4);
		// Healing runs until the ally is full, and the enemy in the line must end with exactly its
		// hull from before.
		Assert.Equal(enemyHull, enemy.currentHealth);
	}

	[Fact]
	public void RocketSeeksItsTargetAndBurstsOverTheShipsAround()
	{
		Vector3 p = Spot();
		Ship gunner = Spawn(Human, "drudge_cruiser", p);
		Ship a = Spawn(Ai, "deism_frigate", p + new Vector3(0.55f, 5.5f, 0));
		// Two frigates 1.1 apart and 5.5 up, so a single rocket's burst covers both.
		Ship b = Spawn(Ai, "deism_frigate", p + new Vector3(-0.55f, 5.5f, 0));
		RunUntil(() => Object.FindObjectsOfType<Rocket>().Length > 0, 3);
		Rocket rocket = Object.FindObjectsOfType<Rocket>().Single();
		var pool = rocket.GetComponent<NHNetworkedPoolObject>();
		// The rocket must arm within 0.5 s; its pooled object then goes inactive once it has
		// burst.
		RunUntil(() => rocket.armed, 0.5f);
		RunUntil(() => !pool.isObjectActive, 3);
		Assert.Single(Object.FindObjectsOfType<Explosion>());
		Assert.Equal(20f, a.shield.currentHealth, 0);
		Assert.Equal(20f, b.shield.currentHealth, 0);
		// Both shields end at 20, to whole units, and both hulls stay full, so the burst stopped
		// at the shields.
		Assert.Equal((a.health, b.health), (a.currentHealth, b.currentHealth));
		// Spores need the shield down.
		Assert.False(a.statusHandler.HasStatus(Status.Type.Infected));
	}

	[Fact]
	public void RocketWhoseTargetDiesTurnsToTheNextOne()
	{
		Vector3 p = Spot();
		Ship gunner = Spawn(Human, "drudge_cruiser", p);
		Ship[] targets = { Spawn(Ai, "deism_frigate", p + new Vector3(0, 5.5f, 0)), Spawn(Ai, "deism_frigate", p + new Vector3(3.9f, 3.9f, 0)) };
		RunUntil(() => Object.FindObjectsOfType<Rocket>().Length > 0, 3);
		var pool = Object.FindObjectsOfType<Rocket>().Single().GetComponent<NHNetworkedPoolObject>();
		GameObject first = WeaponOf(gunner, "spore_launcher").GetFireTarget();
		Ship next = targets.Single(t => t.gameObject != first);
		// Whichever frigate the launcher chose is destroyed outright while the rocket flies; the
		// rocket must then reach the other, whose shield ends at 20.
		first.GetComponent<Ship>().TakeDamage(1000, 1000, null, first.transform.position);
		RunUntil(() => !pool.isObjectActive, 3);
		Assert.Equal(20f, next.shield.currentHealth, 0);
	}

	[Fact]
	public void IonShotDisruptsWeaponsThroughShieldsButNotAnEmpImmuneShip()
	{
		Vector3 p = Spot();
		Ship gunner = Spawn(Human, "deism_cruiser", p);
		Ship target = Spawn(Ai, "commonwealth_frigate", p + new Vector3(0, 4, 0));
		RunUntil(() => target.statusHandler.HasStatus(Status.Type.Disrupted), 4);
		Assert.True(target.shield.shieldOnline);
		// Disruption halves the target weapon's cooldown rate, from 1 to 0.5.
		Assert.Equal(0.5f, target.GetComponentInChildren<WeaponComponent>().weaponCooldownRate);

		Ship immune = Spawn(Ai, "commonwealth_frigate", p + new Vector3(0, -4, 0));
		immune.traits.Add(Ship.Trait.EmpImmunity);
		immune.ApplyStatuses(new[] { Status.Type.Disrupted });
		// With EmpImmunity, applying Disrupted directly is refused, and the rate stays at 1.
		Assert.False(immune.statusHandler.HasStatus(Status.Type.Disrupted));
		Assert.Equal(1f, immune.GetComponentInChildren<WeaponComponent>().weaponCooldownRate);
	}
}

public class DamageTests : CombatTest
{
	[Fact]
	public void ShieldTakesTheHitFirstThenTheHullAndRechargesBeforeComingBack()
	{
		Ship ship = Spawn(Human, "commonwealth_frigate", Spot());
		ShieldComponent shield = ship.shield;
		// A fresh frigate starts with a shield of 30 and a hull of 60.
		Assert.Equal((30f, 60f), (shield.currentHealth, ship.currentHealth));
		ship.TakeDamage(20, 20, null, ship.transform.position);
		// The shield absorbs all 20: 30 becomes 10.
		Assert.Equal((10f, 60f), (shield.currentHealth, ship.currentHealth));
		// The shield breaks on half of the next hit; the other half reaches the hull.
		ship.TakeDamage(20, 20, null, ship.transform.position);
		Assert.Equal((0f, 50f), (shield.currentHealth, ship.currentHealth));
		Assert.False(shield.shieldOnline);
		ship.TakeDamage(20, 20, null, ship.transform.position);
		// With the shield offline, the whole 20 hits the hull: 50 becomes 30.
		Assert.Equal(30f, ship.currentHealth);
		Host.Frame();
		Assert.True(Shown("HullHit(Clone)"));
		GameObject bubble = ship.transform.Find("ShieldBubble(Clone)").gameObject;
		Assert.False(bubble.activeSelf);
		Assert.True(Shown("ShieldPop(Clone)"));

		// 1.5 a second: still offline when half full, online again when full.
		Host.Run(10);
		Assert.False(shield.shieldOnline);
		// Recharging from 0 at 1.5 a second reaches 30 after 20 s; 10 s have passed, so up to 11
		// more are allowed.
		RunUntil(() => shield.shieldOnline, 11);
		Assert.Equal(30f, shield.currentHealth);
		Host.Frame();
		Assert.True(bubble.activeSelf);
		ship.TakeDamage(5, 5, null, ship.transform.position);
		// Back online, the shield takes the hit first again: 30 becomes 25 and the hull stays at
		// 30.
		Assert.Equal((25f, 30f), (shield.currentHealth, ship.currentHealth));
	}

	[Fact]
	public void HitsLowerTheShieldBarThenTheHullBar()
	{
		Ship ship = Spawn(Human, "commonwealth_frigate", Spot());
		DisplayBar[] bars = BarsOf(ship);
		ship.TakeDamage(15, 15, null, ship.transform.position);
		// 15 on a 30 shield leaves the shield bar at 0.5 and the hull bar at 1.
		Assert.Equal((1f, 0.5f), (bars[0].transform.localScale.x, bars[1].transform.localScale.x));
		// The breaking hit lets half through to the hull; the empty shield's bar turns to the recharging colour.
		ship.TakeDamage(30, 30, null, ship.transform.position);
		// Half of the 30, that is 15, reaches the 60 hull: 45/60 gives 0.75.
		Assert.Equal((0.75f, 0f), (bars[0].transform.localScale.x, bars[1].transform.localScale.x));
		Assert.Equal(Color.blue, bars[1].GetComponent<SpriteRenderer>().color);
	}

	[Fact]
	public void ShipAtZeroHullDiesWithItsEffectsAndIsQueuedToRespawn()
	{
		Vector3 p = Spot();
		Ship ship = Spawn(Human, "commonwealth_frigate", p);
		// The fleet index is read before death, so it can be found in the respawn queue
		// afterwards.
		int index = Human.fleet.fleet.GetIndexOfShip(ship);
		Ship seen = null;
		ship.deathCallbacks += s => seen = s;
		Vector3 camera = Camera.main.transform.localPosition;

		// 100 is more than shield and hull together.
		ship.TakeDamage(100, 100, null, p);
		Assert.Same(ship, seen);
		// The ship leaves faction 0's list and joins the respawn queue during the TakeDamage call
		// itself.
		Assert.DoesNotContain(ship.gameObject, FactionManager.instance.GetFactionShips(0));
		Assert.Contains(index, Human.fleet.respawnOrder);
		Host.Frame();
		// ship == null uses Unity's overloaded equality, which is true once the object has been
		// destroyed.
		Assert.True(ship == null);
		Assert.True(Shown("ShipExplosion(Clone)"));
		Assert.Equal("Ship Destroyed", TextOf("AlertText"));
		// The sprite and the map icon stay behind to break up, then go.
		Assert.Equal(new[] { "Commonwealth Frigate", "Commonwealth Frigate Icon" }, Object.FindObjectsOfType<DeathEffect>().Select(d => d.name).OrderBy(n => n));
		// The camera's local position must have changed from what it was before the death.
		Assert.NotEqual(camera, Camera.main.transform.localPosition);
		Host.Run(2.1f);
		Assert.Empty(Object.FindObjectsOfType<DeathEffect>());
	}

	[Fact]
	public void AVeteranIsRebuiltWithItsRankBonusOnHullShieldAndDamage()
	{
		Ship ship = Spawn(Human, "commonwealth_frigate", Spot());
		ship.experience = 30;
		ship.TakeDamage(1000, 1000, null, ship.transform.position);
		Host.Frame();
		// Two respawn points let the queued frigate be rebuilt on the next frame; the side's last
		// ship is then taken as the rebuilt one.
		Human.fleet.AddRespawnPoints(2);
		Host.Frame();
		Ship veteran = ShipsOf(Human).Last();
		Assert.Equal(30, veteran.experience);
		// Rank 2 of 10, 30, 60 and 100: a tenth more a rank.
		Assert.Equal((72f, 36f, 1.2f), (veteran.health, veteran.shield.shieldHealth, veteran.GetComponentInChildren<WeaponComponent>().weaponDamageValue));
	}

	[Fact]
	public void PointDefenceShootsDownARocket()
	{
		Vector3 p = Spot();
		Spawn(Human, "drudge_cruiser", p);
		Ship target = Spawn(Ai, "commonwealth_cruiser", p + new Vector3(0, 5.7f, 0));
		RunUntil(() => Object.FindObjectsOfType<Rocket>().Length > 0, 3);
		var pool = Object.FindObjectsOfType<Rocket>().Single().GetComponent<NHNetworkedPoolObject>();
		RunUntil(() => !pool.isObjectActive, 3);
		Assert.Equal(target.shield.shieldHealth, target.shield.currentHealth);
		// A full shield together with a SporeBurst means the rocket burst before it reached the
		// cruiser 5.7 up.
		Assert.True(Shown("SporeBurst(Clone)"));
	}

	[Fact]
	public void DrudgeHullsRegenerateAndADroneDrainsAway()
	{
		Vector3 p = Spot();
		Ship drudge = Spawn(Human, "drudge_frigate", p);
		Ship drone = Human.fleet.SpawnDrone(p + new Vector3(0, -6, 0)).GetComponent<Ship>();
		drudge.shield.SufferEmp();
		drudge.TakeDamage(10, 10, null, p);
		// With the shield down, all 10 reaches the hull: 60 becomes 50.
		Assert.Equal(50f, drudge.currentHealth);
		// 1% of 60 a second for the Drudge, less 5% of 30 a second for the drone.
		Host.Run(5);
		Assert.Equal(53f, drudge.currentHealth, 1);
		// Over 5 s: 0.6 a second gives 50 + 3 = 53, and the drone's 1.5 a second gives 30 − 7.5 =
		// 22.5.
		Assert.Equal(22.5f, drone.currentHealth, 1);
		Host.Run(12);
		// Twelve more seconds would add 7.2, but the hull stops at its full 60.
		Assert.Equal(60f, drudge.currentHealth);
		// At 1.5 a second the drone's 30 lasts 20 s; 17 have passed, so it must be gone within 4
		// more.
		RunUntil(() => drone == null, 4);
	}
}

public class StatusTests : CombatTest
{
	[Fact]
	public void FireBurnsADownedHullEachSecondThenExpires()
	{
		Ship ship = Spawn(Human, "commonwealth_frigate", Spot());
		ship.ApplyStatuses(new[] { Status.Type.Fire });
		// With the shield up, Fire is not applied.
		Assert.False(ship.statusHandler.HasStatus(Status.Type.Fire));

		ship.shield.SufferEmp();
		ship.ApplyStatuses(new[] { Status.Type.Fire });
		Assert.True(ship.statusHandler.HasStatus(Status.Type.Fire));
		Host.Frame();
		Assert.Equal("Fire", Find("StatusPopup(Clone)").GetComponent<Text>().text);
		Assert.True(Shown("DebuffEffect(Clone)"));
		Host.Run(3.5f);
		// Three ticks of 1.2 by 3.5 s: 60 − 3.6 = 56.4.
		Assert.Equal(60 - 3 * 1.2f, ship.currentHealth, 1);
		Host.Run(1.6f);
		Assert.False(ship.statusHandler.HasStatus(Status.Type.Fire));
		Assert.Empty(ship.statusHandler.currentStatuses);
		float burnt = ship.currentHealth;
		Host.Run(2);
		// Once the fire has expired, the hull loses nothing more.
		Assert.Equal(burnt, ship.currentHealth);
	}

	[Fact]
	public void SlowHalvesTheSpeedUntilItExpires()
	{
		Ship ship = Spawn(Human, "commonwealth_frigate", Spot());
		var vehicle = ship.GetComponent<AISteering_Vehicle>();
		Host.Run(5);
		float speed = vehicle.max_velocity;
		ship.ApplyStatuses(new[] { Status.Type.Slow });
		Host.Frame();
		// Slow halves max_velocity from the next frame; within 6 s it expires and the exact
		// earlier value comes back.
		Assert.Equal(speed / 2, vehicle.max_velocity);
		Host.Run(6);
		Assert.False(ship.statusHandler.HasStatus(Status.Type.Slow));
		Assert.Equal(speed, vehicle.max_velocity);
	}

	[Fact]
	public void AShipThatDiesInfectedLeavesADroneToTheOtherSide()
	{
		Vector3 p = Spot();
		Ship ship = Spawn(Ai, "deism_frigate", p);
		// Infected needs a downed shield, as the rocket test shows.
		ship.shield.SufferEmp();
		ship.ApplyStatuses(new[] { Status.Type.Infected });
		int before = ShipsOf(Human).Length;
		ship.TakeDamage(100, 100, null, p);
		Host.Frame();
		Ship drone = ShipsOf(Human).Single(s => s.shipId == "drone");
		Assert.Equal(before + 1, ShipsOf(Human).Length);
		Assert.True(Vector3.Distance(p, drone.transform.position) < 3);
		// The new drone belongs to the human side: one more ship, within 3 of the death spot, on
		// layer Ship0.
		Assert.Equal(LayerMask.NameToLayer("Ship0"), drone.gameObject.layer);
	}
}

public class ShipLookTests : CombatTest
{
	[Fact]
	public void ShipsWearTheirFactionColourSortByClassTrailAndFadeOutOfSight()
	{
		Vector3 p = Spot();
		Ship frigate = Spawn(Human, "commonwealth_frigate", p);
		Ship cruiser = Spawn(Human, "commonwealth_cruiser", p + new Vector3(0, -3, 0));
		Ship enemy = Spawn(Ai, "deism_frigate", p + new Vector3(0, 15, 0));
		ShipGraphics looks = frigate.shipGraphics;
		// A new ship warps in.
		Assert.NotNull(looks.normalObject.GetComponent<_2dxFX_Teleportation>());
		Host.Run(1);
		Color faction = FactionManager.instance.GetFactionColor(0);
		Color icon = looks.mapObject.GetComponent<SpriteRenderer>().color;
		// The map icon's red is the faction's red times 0.7, at full alpha.
		Assert.Equal(faction.r * 0.7f, icon.r, 3);
		Assert.Equal(1f, icon.a);
		Assert.Equal(10, looks.normalObject.GetComponent<SpriteRenderer>().sortingOrder);
		// Frigates sort at 10 and cruisers at 9, so frigates draw over cruisers.
		Assert.Equal(9, cruiser.shipGraphics.normalObject.GetComponent<SpriteRenderer>().sortingOrder);
		TrailRenderer trail = looks.normalObject.GetComponentInChildren<TrailRenderer>();
		Assert.Equal(faction, trail.startColor);
		// The trail starts in the faction colour and fades to transparent.
		Assert.Equal(0f, trail.endColor.a);

		// Out of sight an enemy fades away; in sight it comes back.
		RunUntil(() => !enemy.shipGraphics.normalObject.GetComponent<SpriteRenderer>().enabled, 5);
		enemy.transform.position = p + new Vector3(0, 4, 0);
		RunUntil(() => enemy.shipGraphics.normalObject.GetComponent<SpriteRenderer>().enabled, 3);
		// By this point the warp-in effect has been removed from the frigate.
		Assert.Null(looks.normalObject.GetComponent<_2dxFX_Teleportation>());
	}
}

public class PassiveTraitTests : CombatTest
{
	[Fact]
	public void SalvagersEarnFromNearbyLossesAndScavengersFocusNearTerrain()
	{
		Vector3 p = Spot();
		Ship salvager = Spawn(Human, "insurgency_cruiser", p);
		Ship near = Spawn(Human, "insurgency_frigate", p + new Vector3(2, 0, 0));
		Ship far = Spawn(Human, "insurgency_frigate", p + new Vector3(0, 12, 0));
		Ship farther = Spawn(Human, "insurgency_frigate", p + new Vector3(0, 14, 0));
		Host.Run(1.5f);
		// Points are salvaged toward the ship being rebuilt, so one loss starts the queue first.
		farther.TakeDamage(1000, 1000, null, farther.transform.position);
		Host.Frame();
		float points = Human.fleet.fleetPoints;
		far.TakeDamage(1000, 1000, null, far.transform.position);
		Host.Frame();
		// A loss 12 away earns at most 0.05 points.
		Assert.InRange(Human.fleet.fleetPoints - points, 0, 0.05f);
		points = Human.fleet.fleetPoints;
		near.TakeDamage(1000, 1000, null, near.transform.position);
		Host.Frame();
		// Half its cost of 2.
		Assert.InRange(Human.fleet.fleetPoints - points, 1, 1.05f);
		Assert.True(Shown("Salvaged(Clone)"));

		Ship scavenger = Spawn(Human, "insurgency_frigate", p + new Vector3(0, -8, 0));
		Host.Run(1.5f);
		// With no terrain nearby, the scavenger is not Focused.
		Assert.False(scavenger.statusHandler.HasStatus(Status.Type.Focused));
		Object.Instantiate(MapConfig.instance.terrainData[0].entries[0], scavenger.transform.position + new Vector3(3, 0, 0), Quaternion.identity);
		Host.Run(1.5f);
		Assert.True(scavenger.statusHandler.HasStatus(Status.Type.Focused));
		// A terrain piece 3 to its side makes it Focused and raises its cooldown rate to 1.25.
		Assert.Equal(1.25f, scavenger.GetComponentInChildren<WeaponComponent>().weaponCooldownRate);
	}
}
