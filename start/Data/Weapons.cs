// Combat data: one weapon of each projectile type that the code fires (Mass, Laser, Rocket, EM) with its pooled
// projectile and effects, the statuses, the drone an Infected ship leaves, the combat parts of the ship prefabs
// (weapons by race, point defence, regeneration, shield bubble, passive traits, trails), and the popups and
// effects that ShipConfig and GameConfig hand out.
using UnityEngine;
using UnityEngine.UI;

public static partial class GameData
{
	public static StatusData[] statuses;
	static GameObject droneShip;

	/// <summary>Weapons, statuses and the drone ship; Build calls it before the races, whose ships carry the weapons.</summary>
	static void Combat()
	{
		weapons = new[] { MassDriver(), HeatLance(), IonCannon(), SporeLauncher(), StrikeWing() };
		statuses = Statuses();
		droneShip = DroneShip();
	}

	/// <summary>What a ship carries beside its mass driver: cruisers and motherships the race's own weapon and point
	/// defence; Drudge ships regenerate; Insurgency frigates scavenge and its cruisers salvage.</summary>
	static void CombatParts(GameObject go, string id, Ship.Class shipClass)
	{
		string race = id.Split('_')[0];
		var ship = go.GetComponent<Ship>();
		Make.Object("Trail", ship.shipGraphics.normalObject.transform, new Vector3(-0.5f, 0, 0)).tag = "Trail";
		if (go.GetComponent<ShieldComponent>().shieldHealth > 0) go.AddComponent<BubbleShieldController>();
		if (shipClass == Ship.Class.Cruiser || shipClass == Ship.Class.Mothership)
		{
			Weapon second = race == "deism" ? weapons[2] : race == "drudge" ? weapons[3] : weapons[1];
			Gun(go.transform, second, 1);
			go.AddComponent<LineRenderer>();
			var pd = go.AddComponent<ShipPointDefense>();
			pd.fireRate = 1;
			pd.fireDelay = 0.1f;
			pd.fireRange = 3;
			pd.numberOfShots = 4;
		}
		if (race == "drudge") go.AddComponent<ShipRegeneration>().healthRegenPercent = 0.01f;
		if (race == "insurgency" && shipClass == Ship.Class.Frigate)
		{
			ship.traits.Add(Ship.Trait.Scavenger);
			go.AddComponent<ScavengerHandler>();
		}
		if (race == "insurgency" && shipClass == Ship.Class.Cruiser) go.AddComponent<SalvageHandler>();
	}

	/// <summary>The drone that an Infected ship leaves to the other side: spawned, never rebuilt, draining away.</summary>
	static GameObject DroneShip()
	{
		GameObject go = ShipPrefab("Drone", "drone", Ship.Class.Frigate, ShipAi.ShipRole.Tank, 0, 30, 0, 0.3f);
		go.GetComponent<Ship>().traits.Add(Ship.Trait.Spawned);
		go.AddComponent<ShipRegeneration>().healthRegenPercent = -0.05f;
		return go;
	}

	/// <summary>ShipConfig's combat prefabs; call inside the Configs builder.</summary>
	static void CombatConfig(ShipConfig config)
	{
		config.droneShipPrefab = droneShip;
		config.pointDefenseRate = 0.1f;
		Host.Assets(() =>
		{
			// No sprite: the ship's fade would not cover a bubble made after it, and it would show hidden enemies.
			config.bubbleShieldPrefab = Make.Object("ShieldBubble");
			// The shield coming up flashes about the ship.
			var shieldUp = config.bubbleShieldPrefab.AddComponent<SpawnPoolPrefabOnEnable>();
			shieldUp.prefab = Make.Object("ShieldUp");
			shieldUp.prefab.AddComponent<PoolAfterDelay>().timeToLive = 0.5f;
			shieldUp.prefab.AddComponent<FollowTransform>();
			shieldUp.followOnEnable = true;
			config.bubbleShieldDeathPrefab = Effect("ShieldPop", 0.5f);
			config.positiveStatusPrefab = Effect("BuffEffect", 1);
			config.positiveStatusPrefab.AddComponent<FollowTransform>();
			config.negativeStatusPrefab = Effect("DebuffEffect", 1);
			config.negativeStatusPrefab.AddComponent<FollowTransform>();
		});
	}

	/// <summary>The status popup over a ship and the salvage marker; call inside the Game scene's builder.</summary>
	public static void CombatPopups(GameConfig config)
	{
		Host.Assets(() =>
		{
			var go = Ui.Object("StatusPopup", null);
			var popup = go.AddComponent<OrderIndicator>();
			popup.text = go.AddComponent<Text>();
			popup.icon = Ui.Image(go.transform, "StatusIcon");
			go.AddComponent<PoolAfterDelay>().timeToLive = 1.5f;
			config.statusPopup = go;
			config.salvagedPrefab = Effect("Salvaged", 1);
		});
	}

	static Weapon NewWeapon(string id, string name, ProjectileController.Type type, GameObject projectile, float range, float hull, float shield, float recharge)
	{
		Weapon weapon = ScriptableObject.CreateInstance<Weapon>();
		weapon.name = name.Replace(" ", "");
		weapon.weaponId = id;
		weapon.weaponName = name;
		weapon.weaponType = type;
		weapon.projectilePrefab = projectile;
		weapon.range = range;
		weapon.hullDamage = hull;
		weapon.shieldDamage = shield;
		weapon.rechargeRate = recharge;
		weapon.numberOfShots = 1;
		weapon.rotates = true;
		weapon.rules = new WeaponComponent.TargetRule[0];
		return weapon;
	}

	/// <summary>A pooled projectile that flies on its body and hits through its trigger.</summary>
	static T Shot<T>(string name, float radius, float lifetime) where T : ProjectileController
	{
		var go = new GameObject(name);
		go.AddComponent<Rigidbody2D>().gravityScale = 0;
		var col = go.AddComponent<CircleCollider2D>();
		col.radius = radius;
		col.isTrigger = true;
		Make.Sprite(go, name);
		var shot = go.AddComponent<T>();
		shot.lifetime = lifetime;
		go.AddComponent<NHNetworkedPoolObject>();
		return shot;
	}

	static Weapon MassDriver()
	{
		var bullet = Shot<Bullet>("MassDriverShot", 0.1f, 2);
		bullet.damage = 10;
		Weapon weapon = NewWeapon("mass_driver", "Mass Driver", ProjectileController.Type.Mass, bullet.gameObject, 5, 10, 10, 1);
		weapon.shotForce = 5;
		return weapon;
	}

	/// <summary>A beam that sets the hull on fire; its damage ramps up over the beam from half to one and a half.</summary>
	static Weapon HeatLance()
	{
		Weapon weapon = NewWeapon("heat_lance", "Heat Lance", ProjectileController.Type.Laser, BeamShot<Laser>("HeatLance"), 5, 20, 20, 2);
		weapon.beamDuration = 1;
		weapon.statuses = new[] { Status.Type.Fire };
		weapon.useDamageRamp = true;
		weapon.damageRamp = AnimationCurve.Linear(0, 0.5f, 1, 1.5f);
		weapon.effectiveAgainst.Add(Weapon.SizeClass.Large);
		return weapon;
	}

	/// <summary>A pooled beam shot of a second, drawn by its own beam renderer.</summary>
	static GameObject BeamShot<T>(string name) where T : Laser
	{
		var go = new GameObject(name);
		var laser = go.AddComponent<T>();
		laser.lifetime = 1;
		go.AddComponent<NHNetworkedPoolObject>();
		laser.laserDrawerPrefab = Beam(name + "Beam");
		return go;
	}

	/// <summary>The beam's look: one line, and a glow along it that `screen` shows at the beam's middle.</summary>
	static GameObject Beam(string name)
	{
		var go = Make.Object(name);
		go.AddComponent<PoolObject>();
		var glow = Make.Object(name + "Glow", go.transform);
		Make.Sprite(glow, name);
		var renderer = go.AddComponent<LaserRenderer>();
		renderer.cleanupTime = 0.3f;
		renderer.laserLines = new[]
		{
			new LaserLine
			{
				pulseCurve = AnimationCurve.Linear(0, 1, 1, 1),
				endCurve = AnimationCurve.Linear(0, 1, 0.3f, 0),
				baseWidth = 0.2f,
				lineRenderer = go.AddComponent<LineRenderer>(),
				particleSystem = glow.AddComponent<ParticleSystem>(),
				useColor = true,
				particleUseColor = true,
			},
		};
		return go;
	}

	/// <summary>A shot that does no damage but disrupts the weapons of what it hits, shields or not.</summary>
	static Weapon IonCannon()
	{
		var bullet = Shot<StatusBullet>("IonShot", 0.15f, 2);
		bullet.statusesToApply = new[] { Status.Type.Disrupted };
		Weapon weapon = NewWeapon("ion_cannon", "Ion Cannon", ProjectileController.Type.EM, bullet.gameObject, 5, 0, 0, 2);
		weapon.shotForce = 4;
		weapon.statuses = new[] { Status.Type.Disrupted };
		return weapon;
	}

	/// <summary>A seeking missile that bursts over an area and infects the hulls it reaches; point defence can shoot
	/// it down.</summary>
	static Weapon SporeLauncher()
	{
		var rocket = new GameObject("SporeMissile");
		rocket.AddComponent<Rigidbody2D>().gravityScale = 0;
		var col = rocket.AddComponent<CircleCollider2D>();
		col.radius = 0.35f;
		col.isTrigger = true;
		Make.Sprite(rocket, "SporeMissile");
		var vehicle = rocket.AddComponent<AISteering_Vehicle>();
		vehicle.vehicleForward = new Vector3(1, 0, 0);
		vehicle.vehicleRight = new Vector3(0, -1, 0);
		vehicle.is2D = true;
		vehicle.fixZ = true;
		vehicle.max_velocity = 4;
		vehicle.max_force = 2;
		vehicle.max_Thrust = 2;
		vehicle.max_BrakingForce = 1;
		vehicle.max_TurningForce = 2;
		rocket.AddComponent<AISteering_Seek>();
		var missile = rocket.AddComponent<Rocket>();
		missile.lifetime = 5;
		missile.fuel = 3;
		missile.armingTime = 0.3f;
		missile.initialVelocity = 3;
		missile.health = 1;
		missile.explosionPrefab = Effect("SporeBurst", 0.5f);
		missile.explosionPrefab.AddComponent<Explosion>();
		rocket.AddComponent<NHNetworkedPoolObject>();

		Weapon weapon = NewWeapon("spore_launcher", "Spore Launcher", ProjectileController.Type.Rocket, rocket, 6, 15, 10, 3);
		weapon.explosiveRange = 1;
		weapon.statuses = new[] { Status.Type.Infected };
		return weapon;
	}

	/// <summary>Each status the code applies: weapons (Fire, Infected, Disrupted), powers (Slow, Hasted, Blind,
	/// Disrupted), scavengers (Focused) and the tutorial (SuperFire). Fire and spores need the shield down.</summary>
	static StatusData[] Statuses()
	{
		return new[]
		{
			NewStatus(Status.Type.Fire, "Fire", 5, false, "Burns 2% of the hull each second.", s => s.healthPercentChanged = -0.02f),
			NewStatus(Status.Type.SuperFire, "Inferno", 12, true, "Burns 10% of the hull each second.", s => s.healthPercentChanged = -0.1f),
			NewStatus(Status.Type.Infected, "Infected", 10, false, "Eats 1% of the hull each second; a ship that dies infected becomes an enemy drone.", s => { s.healthPercentChanged = -0.01f; s.specialInteractionOnDeath = true; }),
			NewStatus(Status.Type.Slow, "Slowed", 6, true, "Moves at half speed.", s => s.speedMod = -0.5f),
			NewStatus(Status.Type.Hasted, "Hasted", 6, true, "Moves half again as fast.", s => { s.speedMod = 0.5f; s.isBuff = true; }),
			NewStatus(Status.Type.Blind, "Blinded", 6, true, "Sees only what is close.", s => s.blinds = true),
			NewStatus(Status.Type.Disrupted, "Disrupted", 6, true, "Weapons recharge at half rate.", s => { s.weaponRechargeRateMod = -0.5f; s.hasImmunity = true; s.immunityTrait = Ship.Trait.EmpImmunity; }),
			NewStatus(Status.Type.Focused, "Focused", 3, true, "Weapons recharge a quarter faster.", s => { s.weaponRechargeRateMod = 0.25f; s.isBuff = true; }),
		};
	}

	static StatusData NewStatus(Status.Type type, string name, float duration, bool throughShields, string description, System.Action<StatusData> set)
	{
		StatusData status = ScriptableObject.CreateInstance<StatusData>();
		status.name = type.ToString();
		status.type = type;
		status.statusName = name;
		status.duration = duration;
		status.appliesThroughShields = throughShields;
		status.description = description;
		status.icon = Sprite.Blank(type + "Icon");
		set(status);
		return status;
	}
}
