// Sight and fog in a skirmish: each side sees the enemies in sight and has those beyond on radar, stealth and cloak
// shrink the ranges, what is not in sight cannot be targeted, and a holofield throws off the enemy's aim.
using System.Linq;
using FMODUnity;
using UnityEngine;
using Xunit;

public class SightTests : CombatTest
{
	static bool Visible(Ship ship) { return ship.shipGraphics.normalObject.GetComponent<SpriteRenderer>().enabled; }

	Vector3 p;
	Ship mine, enemy;

	/// <summary>A ship of the player's at a quiet spot and an enemy at offset from it, whose gun stays silent; gives the player's gun.</summary>
	WeaponComponent Face(string mineId, string enemyId, Vector3 offset)
	{
		p = Spot();
		mine = Spawn(Human, mineId, p);
		enemy = Spawn(Ai, enemyId, p + offset);
		WeaponOf(enemy, "mass_driver").enabled = false;
		return mine.GetComponentInChildren<WeaponComponent>();
	}

	static bool BlipOn(Ship ship) { return Object.FindObjectsOfType<SpriteRenderer>().Any(r => r.name == "RadarBlip(Clone)" && r.transform.position == ship.transform.position); }

	[Fact]
	public void EachSideSeesTheEnemiesInSightAndMarksThoseBeyondOnRadar()
	{
		// Beyond the sight range of 7 but within the radar's 10.5.
		WeaponComponent gun = Face("commonwealth_frigate", "deism_frigate", new Vector3(0, 9, 0));
		RunUntil(() => !Visible(enemy), 5);
		Assert.Equal(SightInfo.State.InRadar, enemy.sightState);
		Assert.Equal(SightInfo.State.InRadar, mine.CheckSight(Ai.faction));
		Assert.True(BlipOn(enemy));
		Assert.Null(gun.GetFireTarget());

		enemy.transform.position = p + new Vector3(0, 4, 0);
		RunUntil(() => Visible(enemy), 3);
		// Fading in, the ship shows its sprites but not the empty power bar.
		Assert.False(enemy.GetComponentInChildren<ActivePowerDisplay>().icon.enabled);
		Assert.Equal(SightInfo.State.InSight, enemy.sightState);
		Assert.Equal(SightInfo.State.InSight, mine.CheckSight(Ai.faction));
		Host.Frame();
		Assert.False(BlipOn(enemy));
		Assert.Contains(enemy.gameObject, SightBlackboard.instance.GetFactionTargets(Human.faction, SightInfo.State.InSight));
		RunUntil(() => enemy.GetComponent<SightHandler>().enemy.Contains(mine.gameObject), 0.5f);
		RunUntil(() => gun.GetFireTarget() == enemy.gameObject, 1);

		// The light of sight, a little short of the range, shrinks away when its ship dies.
		GameObject light = mine.GetComponent<SightHandler>().lightObject;
		Assert.Equal(6.8f, light.transform.localScale.x, 3);
		mine.TakeDamage(1000, 1000, null, p);
		Host.Run(0.75f);
		Assert.InRange(light.transform.localScale.x, 3, 4);
		RunUntil(() => light == null, 1);
	}

	[Fact]
	public void AnEnemyLeavingTheSightOfTwoShipsFallsBackToRadar()
	{
		// The second ship reports out of step with the first, so reports come more often than the update time.
		Face("commonwealth_frigate", "deism_frigate", new Vector3(0, 4, 0));
		Host.Run(0.1f);
		Spawn(Human, "commonwealth_frigate", p + new Vector3(1, 0, 0));
		RunUntil(() => enemy.sightState == SightInfo.State.InSight, 2);
		enemy.transform.position = p + new Vector3(0, 9, 0);
		RunUntil(() => enemy.sightState == SightInfo.State.InRadar, 2);
	}

	[Fact]
	public void AShipsBarsShowOnlyWhileTheShipIsInSight()
	{
		Face("commonwealth_frigate", "deism_frigate", new Vector3(0, 9, 0));
		RunUntil(() => !Visible(enemy), 5);
		enemy.TakeDamage(40, 40, null, enemy.transform.position);
		Host.Run(0.5f);
		Assert.Empty(BarsOf(enemy));

		enemy.transform.position = p + new Vector3(0, 4, 0);
		RunUntil(() => Visible(enemy), 3);
		Host.Frame();
		Assert.Equal(new[] { "HullBar", "ShieldBar" }, BarsOf(enemy).Select(b => b.name));
	}

	[Fact]
	public void StealthShrinksTheRangesItIsSeenAtAndSeesAt()
	{
		foreach (StudioEventEmitter emitter in Object.FindObjectsOfType<StudioEventEmitter>()) emitter.Stop();
		Face("insurgency_infiltrator", "deism_frigate", new Vector3(0, 5, 0));
		Host.Run(1.5f);
		// Its own sight falls to 0.8 of 7, still enough; the enemy's counts it twice as far: radar only.
		Assert.Equal(5.6f, mine.GetComponent<SightHandler>().GetVisionRange(), 3);
		Assert.Equal(SightInfo.State.InSight, enemy.sightState);
		Assert.Equal(SightInfo.State.InRadar, mine.CheckSight(Ai.faction));
		Assert.DoesNotContain(mine.gameObject, enemy.GetComponent<SightHandler>().enemy);
		Assert.Null(enemy.GetComponent<TargetingHandler>().GetTargetInRange(enemy.transform.position, 6));
		// The player sees the enemy, which has the player only on radar: the contact line plays.
		RunUntil(() => Find("EnemyContact").GetComponent<StudioEventEmitter>().IsPlaying(), 5);
		Assert.Equal(5.4f, mine.GetComponent<SightHandler>().lightObject.transform.localScale.x, 3);

		Ship raider = Spawn(Human, "insurgency_raider", p + new Vector3(0, -8, 0));
		Host.Run(1);
		Assert.False(raider.stealthed);
		Object.Instantiate(MapConfig.instance.terrainData[0].entries[0], raider.transform.position + new Vector3(2.5f, 0, 0), Quaternion.identity);
		Host.Run(1);
		Assert.True(raider.stealthed);
		Assert.Equal(5.6f, raider.GetComponent<SightHandler>().GetVisionRange(), 3);
	}

	[Fact]
	public void ACloakedShipOutOfCombatIsNeitherSeenNorTargetedUntilNear()
	{
		WeaponComponent gun = Face("commonwealth_frigate", "deism_frigate", new Vector3(0, 4.5f, 0));
		enemy.powerHandler.isCloaked = true;
		enemy.powerHandler.UpdateStates();
		enemy.pathfinder.SetStrategicMove(true);
		RunUntil(() => !Visible(enemy), 5);
		Assert.True(enemy.cloaked);
		Assert.Equal(SightInfo.State.OutOfRange, enemy.sightState);
		Assert.False(BlipOn(enemy));
		Assert.Null(gun.GetFireTarget());
		Assert.Null(mine.GetComponent<TargetingHandler>().GetTargetInRange(p, 5));
		Assert.Contains(enemy.gameObject, SightBlackboard.instance.GetFactionTargets(Human.faction, SightInfo.State.OutOfRange));

		enemy.transform.position = p + new Vector3(0, 3, 0);
		RunUntil(() => gun.GetFireTarget() == enemy.gameObject, 1);
		Assert.Equal(SightInfo.State.InSight, enemy.sightState);
		Assert.DoesNotContain(enemy.gameObject, SightBlackboard.instance.GetFactionTargets(Human.faction, SightInfo.State.OutOfRange));
	}

	[Fact]
	public void AHolofieldShiftsTheAimPointAndItsProjectionByTheSyncedOffset()
	{
		WeaponComponent gun = Face("commonwealth_frigate", "insurgency_phantom", new Vector3(0, 4, 0));
		RunUntil(() => gun.GetFireTarget() == enemy.gameObject, 2);
		Host.Run(1);
		Vector3 offset = enemy.GetComponent<HolofieldHandler>().GetOffset();
		Assert.True(offset.magnitude > 0.05f && Mathf.Abs(offset.x) <= 1 && Mathf.Abs(offset.y) <= 1);
		Assert.True(Vector3.Distance(enemy.transform.position + offset, gun.fireTarget.GetTarget()) < 0.05f);
		Assert.True(Vector3.Distance(enemy.transform.position + offset, At("Projection")) < 0.001f);

		// Out of sight the projection hides too.
		enemy.transform.position = p + new Vector3(0, 20, 0);
		RunUntil(() => Find("Projection") == null, 3);
	}

	[Fact]
	public void AShipWhoseOnlyVisiblePointIsOutOfRangeGivesNoShot()
	{
		WeaponComponent gun = Face("commonwealth_frigate", "deism_frigate", new Vector3(4.6f, 2, 0));
		enemy.transform.rotation = Quaternion.Euler(0, 0, 180);
		// A speck of terrain on the line to the target's front, its only point within the range of 5.
		Vector3 front = enemy.transform.position + new Vector3(-0.35f, 0, 0);
		var speck = new GameObject("Speck");
		speck.layer = LayerMask.NameToLayer("Terrain");
		speck.AddComponent<CircleCollider2D>().radius = 0.05f;
		speck.transform.position = p + (front - p) * 0.9f;
		Host.Frame();
		TargetInfo info = TargetInfo.GenerateTargetInfo(enemy.gameObject, gun);
		Assert.False(info.HasShot());
	}
}
