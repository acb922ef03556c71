// The scene-wide config objects that battle and campaign scenes both hold, with the data of GameData: races, ships,
// weapons, statuses, powers, layers, factions, UI looks and the AI's tuning.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class GameData
{
	/// <summary>A "Configs" object with the shared config components; call inside a scene builder.</summary>
	public static GameObject Configs()
	{
		// Build runs before the arrays races, weapons, statuses and powers are read below.
		Build();
		var go = Make.Object("Configs");

		var raceConfig = go.AddComponent<RaceConfig>();
		raceConfig.races = races;
		// These are four rising values, one for each rank step.
		raceConfig.rankExperience = new[] { 10, 30, 60, 100 };

		var factions = go.AddComponent<FactionManager>();
		// There are four faction colors, as many as the four Ship layers below.
		factions.factionColors = new[] { new Color(0.3f, 0.6f, 1f), new Color(1f, 0.35f, 0.3f), new Color(0.4f, 0.9f, 0.4f), new Color(0.9f, 0.8f, 0.3f) };

		var weaponConfig = go.AddComponent<WeaponConfig>();
		weaponConfig.weapons = weapons;
		// Each ProjectileController.Type name gets one blank icon, in enum order.
		weaponConfig.weaponIcons = Icons(typeof(ProjectileController.Type));

		go.AddComponent<StatusConfig>().statusData = statuses;

		var powerConfig = go.AddComponent<PowerConfig>();
		powerConfig.powers = powers;
		// Each power gets its own range value. Salvage also has a ratio of 0.5, and the dust cloud
		// has a length of 20.
		powerConfig.empRange = 5;
		powerConfig.spiderwebRange = 5;
		powerConfig.adrenalGlandRange = 5;
		powerConfig.salvageRange = 5;
		powerConfig.salvageRatio = 0.5f;
		powerConfig.hackingRange = 6;
		powerConfig.dustCloudLength = 20;
		powerConfig.warpgateRange = 3;
		powerConfig.sabotageRange = 6;

		var layers = go.AddComponent<LayerConfig>();
		// The four ship layers are combined once and reused in orderLayers and
		// spawnBlockingLayers.
		LayerMask ships = LayerMask.GetMask("Ship0", "Ship1", "Ship2", "Ship3");
		layers.shipLayers = ships;
		layers.losBlockingLayers = LayerMask.GetMask("Terrain", "Cloud");
		layers.terrainLayers = LayerMask.GetMask("Terrain", "Cloud");
		layers.movementBlockingLayers = LayerMask.GetMask("Terrain", "MovementBlocker");
		layers.moveRaycastLayers = LayerMask.GetMask("Terrain", "Cloud", "MovementBlocker");
		layers.movementDragCollisionLayers = LayerMask.GetMask("Background", "MovementBlocker");
		layers.touchLayer = LayerMask.GetMask("Default");
		// Bitwise OR joins masks, so this mask holds the ship layers and the Zone layer together.
		layers.orderLayers = ships | LayerMask.GetMask("Zone");
		layers.zoneLayers = LayerMask.GetMask("Zone");
		layers.spawnBlockingLayers = ships | LayerMask.GetMask("Terrain", "Cloud");
		layers.terrainSpawningLayers = LayerMask.GetMask("Terrain", "Cloud", "Zone");
		layers.alwaysVisibleUILayerName = "MapGraphics";
		layers.mapVisibleLayerName = "MapGraphics";
		layers.fogLayerName = "Background";
		layers.ordnanceLayerName = "Ordnance";
		layers.pointDefenseLayers = LayerMask.GetMask("Ordnance", "Strikecraft");
		layers.strikecraftLayers = LayerMask.GetMask("Strikecraft");

		var shipConfig = go.AddComponent<ShipConfig>();
		shipConfig.weaponRefreshTargetRate = 0.25f;
		shipConfig.selectedScale = 1.2f;
		shipConfig.selectedScaleSpeed = 10;
		shipConfig.camoRange = 3;
		shipConfig.scavengeRange = 4;
		shipConfig.holofieldDistortionRange = 1;
		// The turret, base, shield and shield-pop prefab arrays are empty.
		shipConfig.turretPrefabs = new GameObject[0];
		shipConfig.basePrefabs = new GameObject[0];
		shipConfig.shieldPrefabs = new GameObject[0];
		shipConfig.shieldPopPrefabs = new GameObject[0];
		// The curve runs linearly from 0 to 2 over 0 to 180, so it gives 1 at 90.
		shipConfig.timeToTakeToRotate = AnimationCurve.Linear(0, 0, 180, 2);
		shipConfig.positionCurveOnPercentDone = AnimationCurve.Linear(0, 0, 1, 1);
		// The curve falls from 1 at 0 to 0 at 180, so at 45 it gives 0.75.
		shipConfig.angleThrottle = AnimationCurve.Linear(0, 1, 180, 0);
		// Only maxVelocity differs by class: frigate 3, cruiser 2, battleship 1.5, mothership 1
		// and turret 0.
		shipConfig.shipSpeedInfo = new[]
		{
			Speed(Ship.Class.Frigate, 3), Speed(Ship.Class.Cruiser, 2), Speed(Ship.Class.Battleship, 1.5f),
			Speed(Ship.Class.Turret, 0), Speed(Ship.Class.Mothership, 1),
		};
		// Each speed class gets a mod: Normal 1, Fast 1.3 and Slow 0.7.
		shipConfig.speedClassInfo = new[]
		{
			new ShipSpeedClassMod { speedClass = Ship.SpeedClass.Normal, mod = 1 },
			new ShipSpeedClassMod { speedClass = Ship.SpeedClass.Fast, mod = 1.3f },
			new ShipSpeedClassMod { speedClass = Ship.SpeedClass.Slow, mod = 0.7f },
		};
		shipConfig.weaponTypeMaterials = WeaponMaterials();
		shipConfig.healthColor = Color.green;
		shipConfig.shieldColor = Color.cyan;
		shipConfig.rechargingShieldColor = Color.blue;
		// The prefabs are built inside Host.Assets. The spore and generic death explosions, and
		// the "effective" hit effects, share the same objects as their counterparts, so changing
		// one changes both.
		Host.Assets(() =>
		{
			shipConfig.weaponDrawerPrefab = Make.Object("FireArc");
			shipConfig.weaponDrawerPrefab.AddComponent<FireArc>();
			shipConfig.shipLightPrefab = Make.Object("ShipLight");
			shipConfig.shipDisplayPrefab = ShipDisplay();
			shipConfig.smallTrailPrefab = Trail("SmallTrail");
			shipConfig.largeTrailPrefab = Trail("LargeTrail");
			shipConfig.shipDeathExplosionPrefab = Effect("ShipExplosion", 2);
			// The ship explosion carries an FMOD Studio emitter set to the ShipExplosion event.
			shipConfig.shipDeathExplosionPrefab.AddComponent<FMODUnity.StudioEventEmitter>().Event = "event:/SFX/ShipExplosion";
			shipConfig.shipDeathExplosionPrefab.AddComponent<PlayFModEmitterOnEnable>();
			shipConfig.sporeShipDeathExplosionPrefab = shipConfig.shipDeathExplosionPrefab;
			shipConfig.deathExplosionPrefab = shipConfig.shipDeathExplosionPrefab;
			shipConfig.smallDeathExplosionPrefab = Effect("SmallExplosion", 0.5f);
			shipConfig.hullHitEffect = Effect("HullHit", 0.5f);
			shipConfig.effectiveHullHitEffect = shipConfig.hullHitEffect;
			shipConfig.shieldHitEffect = Effect("ShieldHit", 0.5f);
			shipConfig.effectiveShieldHitEffect = shipConfig.shieldHitEffect;
		});
		CombatConfig(shipConfig);

		var ui = go.AddComponent<UIConfig>();
		// Index i stands for (Order.Type)i, so both arrays are read by the enum's numeric value
		// and have one slot per value.
		ui.lineInfo = new LineInfo[Enum.GetValues(typeof(Order.Type)).Length];
		ui.orderInfo = new OrderInfo[ui.lineInfo.Length];
		for (int i = 0; i < ui.lineInfo.Length; i++)
		{
			ui.lineInfo[i] = new LineInfo { lineWidth = 4, textureScale = 1 };
			// The action text is the enum name, and the blank icon is named "Order" plus that
			// name.
			ui.orderInfo[i] = new OrderInfo { actionText = ((Order.Type)i).ToString(), icon = Sprite.Blank("Order" + (Order.Type)i) };
		}
		ui.selectionInfo = new LineInfo { lineWidth = 2, textureScale = 1 };
		ui.selectionBoxSize = 0.2f;
		ui.shipClassIcons = Icons(typeof(Ship.Class));
		ShipSheetEntries(ui);
		ui.gameEvents = GameEvents();
		// All four curves run from 1 at 1 to 3 at 10, so at 5.5 each gives 2.
		ui.shipTouchScaleCurve = AnimationCurve.Linear(1, 1, 10, 3);
		ui.selectionBoxCurve = AnimationCurve.Linear(1, 1, 10, 3);
		ui.shipDisplayCurve = AnimationCurve.Linear(1, 1, 10, 3);
		ui.shipUITouchScaleCurve = AnimationCurve.Linear(1, 1, 10, 3);
		// The alert prefab is built inside Host.Assets, like the ship prefabs above.
		Host.Assets(() => ui.gameEventAlertPrefab = EventAlert());
		PowerPrefabs(powerConfig, shipConfig, ui);

		// AiTuning fills the AiConfig on the same Configs object.
		AiTuning(go.AddComponent<AiConfig>());
		return go;
	}

	static ShipSpeedInfo Speed(Ship.Class shipClass, float velocity)
	{
		// Apart from maxVelocity, force, mass, thrust, brake and turning are all fixed at 1.
		return new ShipSpeedInfo { shipClass = shipClass, maxVelocity = velocity, maxForce = 1, mass = 1, maxThrust = 1, maxBrake = 1, maxTurning = 1 };
	}

	static AnimationCurve Peak(float at)
	{
		// The curve rises from 0 at 0 to 1 at "at", then falls back to 0 at twice that. Peak(2)
		// tops at 2 and ends at 4.
		return new AnimationCurve(new Keyframe(0, 0), new Keyframe(at, 1), new Keyframe(at * 2, 0));
	}

	/// <summary>A curve that repeats each second: from 1 to the value and back.</summary>
	static AnimationCurve Pulse(float value)
	{
		// Pulse(0.5) gives 1 at 0, 0.5 at half a second and 1 again at one second, and the loop
		// wrap repeats this after that.
		return new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.5f, value), new Keyframe(1, 1)) { postWrapMode = WrapMode.Loop };
	}

	static Sprite[] Icons(Type enumType)
	{
		string[] names = Enum.GetNames(enumType);
		var icons = new Sprite[names.Length];
		// Each icon is a blank sprite named after the enum name plus "Icon", in the same order as
		// Enum.GetNames.
		for (int i = 0; i < names.Length; i++) icons[i] = Sprite.Blank(names[i] + "Icon");
		return icons;
	}

	static Material[] WeaponMaterials()
	{
		// There are six colors, in index order, each going into its own material.
		Color[] colors = { Color.red, Color.yellow, new Color(1f, 0.5f, 0f), Color.green, Color.cyan, Color.white };
		var materials = new Material[colors.Length];
		for (int i = 0; i < colors.Length; i++)
		{
			materials[i] = new Material(Shader.Find("Sprites/Default"));
			// Each color is set on the shader property "_EmisColor" of its material.
			materials[i].SetColor("_EmisColor", colors[i]);
		}
		return materials;
	}

	static GameObject Trail(string name)
	{
		var go = Make.Object(name);
		// Each trail lasts 0.5.
		go.AddComponent<TrailRenderer>().time = 0.5f;
		return go;
	}

	/// <summary>The hull bar and the shield bar above a ship: sprites a unit wide at full, shown for two seconds after a
	/// change, then fading out.</summary>
	static GameObject ShipDisplay()
	{
		var go = Make.Object("ShipDisplay");
		foreach (var (name, y) in new[] { ("HullBar", 0.9f), ("ShieldBar", 1f) })
		{
			// The hull bar sits at height 0.9 and the shield bar at 1.
			var bar = Make.Object(name, go.transform, new Vector3(0, y, 0));
			Make.Sprite(bar).sprite.rect = new Rect(0, 0, 100, 8);
			// The fade curve holds 1 until 2 and reaches 0 at 3, so it gives 0.5 at 2.5.
			bar.AddComponent<DisplayBar>().fadeRate = new AnimationCurve(new Keyframe(0, 1), new Keyframe(2, 1), new Keyframe(3, 0));
		}
		return go;
	}

	/// <summary>A short-lived effect that goes back to the pool.</summary>
	static GameObject Effect(string name, float seconds)
	{
		var go = Make.Object(name);
		Make.Sprite(go, name);
		// The effect lives for the given number of seconds, 2 for the ship explosion and 0.5 for
		// the others.
		go.AddComponent<PoolAfterDelay>().timeToLive = seconds;
		return go;
	}

	static GameEvent[] GameEvents()
	{
		// Every GameEvent.Type gets one event. Types missing from the dictionary use their enum
		// name as text.
		var types = (GameEvent.Type[])Enum.GetValues(typeof(GameEvent.Type));
		var texts = new Dictionary<GameEvent.Type, string>
		{
			{ GameEvent.Type.Capture, "Point Captured" }, { GameEvent.Type.EnemyCapture, "Enemy Captured a Point" },
			{ GameEvent.Type.MothershipAttacked, "Mothership Under Attack" }, { GameEvent.Type.PowerupUsed, "Power Used" },
			{ GameEvent.Type.LosePoint, "Point Lost" }, { GameEvent.Type.EnemyCapturingYourPoint, "Enemy Capturing Your Point" },
			{ GameEvent.Type.TurretDestroyed, "Turret Destroyed" }, { GameEvent.Type.ShipDestroyed, "Ship Destroyed" },
			{ GameEvent.Type.ShipAdded, "Ship Rebuilt" }, { GameEvent.Type.ScoreTreasure, "Salvage Taken" },
			{ GameEvent.Type.LoseTreasure, "Salvage Lost" }, { GameEvent.Type.Hacked, "Ship Hacked" },
			{ GameEvent.Type.AiControlling, "Autoplay" },
		};
		var events = new GameEvent[types.Length];
		for (int i = 0; i < types.Length; i++)
		{
			// An inspector entry: made as Unity's deserializer makes it, without a constructor.
			var e = (GameEvent)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(GameEvent));
			e.type = types[i];
			e.text = texts.TryGetValue(types[i], out string t) ? t : types[i].ToString();
			e.icon = Sprite.Blank(types[i] + "Icon");
			// Every event gets the same timing: a delay of 1.5, a suppression time of 3 and an
			// off-screen display time of 5.
			e.delay = 1.5f;
			e.suppressionTime = 3;
			// All events share the one indicatorPrefab.
			e.offscreenIndicatorPrefab = indicatorPrefab;
			e.offscreenDisplayTime = 5;
			events[i] = e;
		}
		return events;
	}

	static GameObject EventAlert()
	{
		var go = Ui.Object("GameEventAlert", null);
		var alert = go.AddComponent<GameEventAlert>();
		alert.icon = Ui.Image(go.transform, "AlertIcon");
		alert.text = Ui.Text(go.transform, "AlertText");
		// xPath stays at 0 while yPath rises to 40, so the alert moves straight up by 40 over its
		// curve.
		alert.xPath = AnimationCurve.Linear(0, 0, 1, 0);
		alert.yPath = AnimationCurve.Linear(0, 0, 1, 40);
		// Opacity rises from 0 to 1 by 0.1, holds until 0.8, and drops back to 0 at 1.
		alert.opacity = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.1f, 1), new Keyframe(0.8f, 1), new Keyframe(1, 0));
		return go;
	}
}
