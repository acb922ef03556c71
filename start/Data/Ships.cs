// Ship prefabs (frigates, cruisers, motherships, turrets) with the components that Ship.Init and the battle code look
// up, with a rotating mass driver each; their other combat parts come from Weapons.cs.
using Pathfinding;
using UnityEngine;

public static partial class GameData
{
	static GameObject ShipPrefab(string name, string id, Ship.Class shipClass, ShipAi.ShipRole role, int cost, float hull, float shieldHealth, float size)
	{
		var go = new GameObject(name);
		var rb = go.AddComponent<Rigidbody2D>();
		rb.gravityScale = 0;
		// Drag stops the ship once its vehicle lets go at the end of a path or to turn on the spot.
		rb.drag = 5;
		go.AddComponent<CircleCollider2D>().radius = size;

		var forward = Make.Object("Forward", go.transform, new Vector3(1, 0, 0));
		var vision = Make.Object("Vision", go.transform).AddComponent<VisionController>();
		Make.Object("Front", vision.transform, new Vector3(size * 0.7f, 0, 0));
		Make.Object("Back", vision.transform, new Vector3(-size * 0.7f, 0, 0));

		var graphics = go.AddComponent<ShipGraphics>();
		graphics.normalObject = Make.Object(name, go.transform);
		graphics.normalObject.transform.localScale = new Vector3(size * 2, size * 2, 1);
		Make.Sprite(graphics.normalObject, name);
		graphics.mapObject = Make.Object(name + " Icon", go.transform);
		graphics.mapObject.transform.localScale = new Vector3(size * 2, size * 2, 1);
		Make.Sprite(graphics.mapObject, name + " Icon").enabled = false;
		graphics.avatar = Sprite.Blank(name + "Avatar");
		graphics.shipSpriteInfo = new ShipSpriteInfo[0];
		// The second side of a mirror match shows its own sprite.
		graphics.factionSpecificSprites = new[] { Sprite.Blank(name), Sprite.Blank(name + " Alt") };
		graphics.alwaysVisible = shipClass == global::Ship.Class.Mothership;

		var ship = go.AddComponent<Ship>();
		ship.shipName = name;
		ship.shipId = id;
		ship.shipDescription = "A " + shipClass.ToString().ToLower() + " of the " + name.Split(' ')[0] + " fleet.";
		ship.shipShortDescription = shipClass.ToString();
		ship.shipClass = shipClass;
		ship.fleetCost = cost;
		ship.health = hull;
		ship.forwardTransform = forward.transform;

		var shield = go.AddComponent<ShieldComponent>();
		shield.shieldHealth = shieldHealth;
		shield.shieldRechargeRate = shieldHealth / 20f;

		go.AddComponent<Seeker>();
		go.AddComponent<RaycastModifier>();
		go.AddComponent<SimpleSmoothModifier>();
		var vehicle = go.AddComponent<AISteering_Vehicle>();
		vehicle.vehicleForward = new Vector3(1, 0, 0);
		vehicle.vehicleRight = new Vector3(0, -1, 0);
		vehicle.is2D = true;
		vehicle.fixZ = true;
		var path = go.AddComponent<AISteering_Path>();
		path.pathRadius = 0.3f;
		path.pathType = PathTypes.OneWay;
		var follow = go.AddComponent<AISteering_PathFollow>();
		follow.path = path;
		follow.arrivalBehaviour = true;
		follow.arrivalDistance = 1.5f;
		go.AddComponent<ShipPathfinder>().rotationAccel = 1;

		var sight = go.AddComponent<SightHandler>();
		sight.sightRange = 7;
		sight.checkFrequency = 0.2f;
		sight.updateFrequency = 0.2f;
		go.AddComponent<TargetingHandler>();
		go.AddComponent<WeaponComponentHandler>();
		go.AddComponent<PowerHandler>();
		go.AddComponent<StatusHandler>();
		go.AddComponent<SelectionHandler>();
		go.AddComponent<ShipBehaviourHandler>().rules = new WeaponComponent.TargetRule[0];
		// Motherships and turrets get no mind: the fleet AI moves the mothership itself.
		if (shipClass != global::Ship.Class.Mothership && shipClass != global::Ship.Class.Turret) go.AddComponent<ShipAi>().role = role;
		if (shipClass == global::Ship.Class.Mothership) go.AddComponent<MothershipHandler>();

		// The touch area that takes taps and drags for the ship, on the default layer.
		var touch = Make.Object("Touch", go.transform);
		var touchCollider = touch.AddComponent<CircleCollider2D>();
		touchCollider.radius = size + 0.3f;
		touchCollider.isTrigger = true;
		touch.AddComponent<ScaleWithZoom>().type = ScaleWithZoom.Type.Ship;
		// A drawn path takes no points over the ship itself.
		touch.AddComponent<ShipInputHandler>().uiOffset = size;

		Gun(go.transform, weapons[0], 0);
		CombatParts(go, id, shipClass);
		return go;
	}

	/// <summary>A rotating gun: the gun turns about its pivot and fires from its shot point.</summary>
	static WeaponComponent Gun(Transform ship, Weapon weapon, int slot)
	{
		var weaponObject = Make.Object("Weapon" + slot, ship);
		var weaponComponent = weaponObject.AddComponent<WeaponComponent>();
		weaponComponent.attachPoint = weaponObject.transform;
		weaponComponent.gun = Make.Object("Gun", weaponObject.transform, new Vector3(0.2f, 0, 0));
		weaponComponent.pivotPoint = weaponComponent.gun.transform;
		weaponComponent.shotPoint = Make.Object("ShotPoint", weaponComponent.gun.transform, new Vector3(0.4f, 0, 0)).transform;
		weaponComponent.gunForward = new Vector3(1, 0, 0);
		weaponComponent.fireArc = 180;
		weaponComponent.direction = WeaponComponent.Direction.Front;
		weaponComponent.weapon = weapon;
		weaponComponent.weaponSlot = new WeaponSlot { index = slot };
		return weaponComponent;
	}
}
