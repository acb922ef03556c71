// Command powers in a skirmish: the player picks a power from its button and a ship to use it, the order pool pays,
// timed powers change the ship's rates until they wear off, and each instant effect does what PowerHandler says.
using System.Linq;
using UnityEngine;
using Xunit;

public class PowerTests : CombatTest
{
	static Power PowerOf(string id)
	{
		return PowerConfig.instance.powers.First(p => p.id == id);
	}

	/// <summary>Uses the power as FleetAiHandler does: the target first, then the command.</summary>
	static void Use(Ship ship, string id, Vector3 target = default(Vector3))
	{
		ship.powerHandler.CmdSetInput(target);
		ship.powerHandler.CmdUsePower(PowerConfig.instance.GetIndex(PowerOf(id)));
		Host.Frame();
	}

	static void Tap(Vector3 p)
	{
		Do(string.Format(System.Globalization.CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y));
	}

	[Fact]
	public void PlayerPicksAPowerFromItsButtonThenTapsAShipThatUsesIt()
	{
		Ship frigate = ShipOf(Human, Ship.Class.Frigate);
		Human.orderPool = 3;
		Host.Frame();
		Assert.Contains("Orders 3.0", TextOf("OrderPool"));
		Do("click weapons_to_full");
		Assert.True(PowerManager.instance.overlay.activeSelf);
		Host.Frame();
		Assert.Equal(PowerOf("weapons_to_full").description, TextOf("PowerExplanation"));

		Tap(frigate.transform.position);
		Assert.Equal("weapons_to_full", frigate.powerHandler.activePower.power.id);
		Assert.InRange(Human.orderPool, 1, 1.1f);
		Assert.Equal(2, frigate.GetComponentInChildren<WeaponComponent>().weaponCooldownRate);
		SpriteRenderer icon = frigate.GetComponentInChildren<ActivePowerDisplay>().icon;
		Assert.True(icon.enabled);
		Assert.Equal("weapons_to_full", icon.sprite.name);
		Assert.Null(PowerManager.instance.current);
		Assert.False(PowerManager.instance.overlay.activeSelf);
		Assert.Empty(SelectionManager.instance.selected);
	}

	[Fact]
	public void TimedPowerWearsOffAndAnotherPowerEndsItOnce()
	{
		Ship ship = Spawn(Human, "insurgency_frigate", Spot());
		var vehicle = ship.GetComponent<AISteering_Vehicle>();
		Host.Run(1);
		// Out of combat for a while, a ship moves at strategic speed, three times its speed.
		float speed = vehicle.max_velocity / (ship.pathfinder.outOfCombat ? 3 : 1);
		Human.orderPool = 5;
		Use(ship, "vent_engines");
		Assert.Equal((1.5f, true), (ship.powerHandler.moveRate, ship.powerHandler.overrideCombat));
		Assert.Equal(speed * 4.5f, vehicle.max_velocity, 3);
		Host.Run(5);
		// Used again, it only starts its time over, and costs again.
		Use(ship, "vent_engines");
		Assert.InRange(Human.orderPool, 3, 3.3f);
		Host.Run(5);
		Assert.Equal(1.5f, ship.powerHandler.moveRate);
		Host.Run(3.5f);
		Assert.Null(ship.powerHandler.activePower);
		Assert.Equal((1f, false), (ship.powerHandler.moveRate, ship.powerHandler.overrideCombat));
		Assert.Equal(speed * (ship.pathfinder.outOfCombat ? 3 : 1), vehicle.max_velocity, 3);
		Assert.False(ship.GetComponentInChildren<ActivePowerDisplay>().icon.enabled);

		// Another power ends the timed one; its rates come off once only.
		Human.orderPool = 5;
		Use(ship, "stealth_generator");
		Assert.True(ship.cloaked);
		Use(ship, "vent_engines");
		Assert.False(ship.cloaked);
		Use(ship, "dust_cloud");
		Assert.Null(ship.powerHandler.activePower);
		Host.Run(9);
		Assert.Equal(1f, ship.powerHandler.moveRate);
	}

	[Fact]
	public void OrderPoolRefusesAPowerItCannotPay()
	{
		Ship frigate = ShipOf(Human, Ship.Class.Frigate);
		Human.orderPool = 1.5f;
		Do("click weapons_to_full");
		Assert.Null(PowerManager.instance.current);
		Assert.False(PowerManager.instance.overlay.activeSelf);
		// With no power chosen, the tap selects the ship.
		Tap(frigate.transform.position);
		Assert.Null(frigate.powerHandler.activePower);
		Assert.Single(SelectionManager.instance.selected);

		Use(frigate, "weapons_to_full");
		Assert.Null(frigate.powerHandler.activePower);
		frigate.powerHandler.RpcUsePower(PowerConfig.instance.GetIndex(PowerOf("lay_minefield")));
		Assert.Empty(Object.FindObjectsOfType<Bullet>().Where(b => b.name.StartsWith("Mine")));
		Assert.InRange(Human.orderPool, 1.5f, 1.6f);
	}

	[Fact]
	public void WarpGatesTakeAShipTowardsTheTapOrBesideTheNearestEnemy()
	{
		Vector3 p = Spot();
		Ship ship = Spawn(Human, "commonwealth_frigate", p);
		Ship gate = Spawn(Human, "deism_cruiser", p + new Vector3(0, 8, 0));
		Spawn(Human, "deism_cruiser", p + new Vector3(0, -12, 0));
		Host.Run(1);
		Human.orderPool = 5;
		// The power picked, the ship tapped shows the gates' ranges; then, through the gate nearest the next tap, at
		// most warpgateRange (3) from it.
		PowerManager.instance.AddPower(PowerOf("warp_gate"));
		Do("click warp_gate");
		Tap(ship.transform.position);
		Host.Frame();
		var ranges = Object.FindObjectsOfType<FollowTransform>().Where(f => f.name.StartsWith("WarpGateRange")).ToArray();
		Assert.Equal(2, ranges.Length);
		Assert.All(ranges, r => Assert.Equal(6, r.transform.localScale.x));
		Tap(gate.transform.position + new Vector3(10, 0, 0));
		Host.Run(0.5f);
		Assert.Empty(Object.FindObjectsOfType<FollowTransform>().Where(f => f.name.StartsWith("WarpGateRange")));
		Assert.True(Vector3.Distance(gate.transform.position + new Vector3(3, 0, 0), ship.transform.position) < 0.2f);
		Assert.InRange(Human.orderPool, 4, 4.1f);

		Ship enemy = Spawn(Ai, "deism_frigate", ship.transform.position + new Vector3(0, 6, 0));
		Spawn(Ai, "deism_frigate", ship.transform.position + new Vector3(0, -9, 0));
		Host.Frame();
		Vector3 from = ship.transform.position;
		// Past the nearest enemy by the ship's own size.
		Use(ship, "warp_gate_offensive");
		Assert.True(Vector3.Distance(enemy.transform.position + (enemy.transform.position - from).normalized, ship.transform.position) < 0.2f);
	}

	[Fact]
	public void AreaPowersHitTheEnemiesInRangeOnly()
	{
		Vector3 p = Spot();
		Ship user = Spawn(Human, "commonwealth_frigate", p);
		Ship friend = Spawn(Human, "commonwealth_frigate", p + new Vector3(0, 2.5f, 0));
		Ship near = Spawn(Ai, "deism_frigate", p + new Vector3(3, 0, 0));
		Ship far = Spawn(Ai, "deism_frigate", p + new Vector3(-8, 0, 0));
		Host.Run(1);
		Human.orderPool = 5;

		Use(user, "emp_pulse");
		Assert.Equal((false, true, true), (near.shield.shieldOnline, far.shield.shieldOnline, friend.shield.shieldOnline));
		Assert.NotNull(Find("EmpPulse(Clone)"));

		Use(user, "crystal_web");
		Assert.Equal((true, false, false), (near.statusHandler.HasStatus(Status.Type.Slow), far.statusHandler.HasStatus(Status.Type.Slow), friend.statusHandler.HasStatus(Status.Type.Slow)));

		// The whole fleet is hasted, and every enemy ship, near or far, is hacked.
		Human.orderPool = 5;
		Use(user, "adrenal_glands");
		Assert.All(ShipsOf(Human), s => Assert.True(s.statusHandler.HasStatus(Status.Type.Hasted)));
		Assert.False(near.statusHandler.HasStatus(Status.Type.Hasted));
		Use(user, "hack_attack");
		Assert.All(ShipsOf(Ai), s => Assert.True(s.statusHandler.HasStatus(Status.Type.Disrupted) && s.statusHandler.HasStatus(Status.Type.Blind)));
		Assert.False(user.statusHandler.HasStatus(Status.Type.Blind));
	}

	[Fact]
	public void PowersThatLeaveThingsBehindMinesDronesDustAndSabotage()
	{
		Vector3 p = Spot();
		Ship user = Spawn(Human, "commonwealth_frigate", p);
		Host.Run(1);
		Human.orderPool = 5;

		// Four mines 1.5 around the ship; an enemy that comes onto one takes its damage.
		Use(user, "lay_minefield");
		var mines = Object.FindObjectsOfType<Bullet>().Where(b => b.name.StartsWith("Mine")).ToArray();
		Assert.Equal(4, mines.Length);
		Assert.All(mines, m => Assert.Equal(1.5f, Vector3.Distance(p, m.transform.position), 2));
		Ship enemy = Spawn(Ai, "deism_frigate", p + new Vector3(0, 1.5f, 0));
		Host.Run(0.2f);
		Assert.False(enemy.shield.shieldOnline);
		Assert.Equal(3, mines.Count(m => m.GetComponent<NHNetworkedPoolObject>().isObjectActive));
		enemy.TakeDamage(500, 500, null, p);

		// A drone buds for the ship's side, 1 to 4 units away.
		int fleet = ShipsOf(Human).Length;
		Use(user, "mitosis");
		Ship drone = ShipsOf(Human).Single(s => s.shipId == "drone");
		Assert.Equal(fleet + 1, ShipsOf(Human).Length);
		Assert.InRange(Vector3.Distance(p, drone.transform.position), 0.5f, 5);

		// A dust cloud where the ship is, for dustCloudLength.
		PowerConfig.instance.dustCloudLength = 2;
		Human.orderPool = 5;
		Use(user, "dust_cloud");
		DustCloud dust = Object.FindObjectsOfType<DustCloud>().Single(d => Vector3.Distance(d.transform.position, user.transform.position) < 0.5f);
		Host.Run(4);
		Assert.True(dust == null);

		// Sabotage needs a tap on terrain within sabotageRange of the ship; the blast hits every side.
		Human.orderPool = 5;
		GameObject rock = Object.Instantiate(MapConfig.instance.terrainEntries[TerrainInfo.Type.Asteroid].entries[0], p + new Vector3(-3.5f, 0, 0), Quaternion.identity);
		MapManager.instance.GetMapObjects().Add(rock);
		Use(user, "sabotage", p + new Vector3(-12, 0, 0));
		Assert.True(rock.GetComponent<Collider2D>().enabled);
		Assert.Equal(5, Human.orderPool, 1);
		float hull = user.currentHealth + user.shield.currentHealth;
		Use(user, "sabotage", rock.transform.position);
		Assert.False(rock.GetComponent<Collider2D>().enabled);
		Assert.True(user.currentHealth + user.shield.currentHealth < hull);
		Assert.Equal(3, Human.orderPool, 1);
	}
}
