// Carriers: a carrier per race with a bay of interceptors and a bay of bombers, the strikecraft and the bombers'
// shot, the bay weapon, and the battle's carrier draw panel with the buttons that open it.
using UnityEngine;
using UnityEngine.UI;

public static partial class GameData
{
	static GameObject interceptorPrefab, bomberPrefab;

	/// <summary>The carriers' bay weapon: two interceptors and two bombers.</summary>
	static Weapon StrikeWing()
	{
		Weapon weapon = NewWeapon("strike_wing", "Strike Wing", ProjectileController.Type.Carrier, null, 6, 0, 0, 0);
		weapon.numFighters = 2;
		weapon.numBombers = 2;
		return weapon;
	}

	static GameObject Carrier(string n)
	{
		if (interceptorPrefab == null)
		{
			interceptorPrefab = Craft("Interceptor", CarrierBay.Type.Strikecraft);
			bomberPrefab = Craft("Bomber", CarrierBay.Type.Bomber);
		}
		GameObject go = ShipPrefab(n + " Carrier", n.ToLower() + "_carrier", Ship.Class.Battleship, ShipAi.ShipRole.Artillery, 6, 160, 80, 1f);
		go.AddComponent<CarrierBayHandler>().weapon = System.Array.Find(weapons, w => w.weaponType == ProjectileController.Type.Carrier);
		Bay(go, "InterceptorBay", CarrierBay.Type.Strikecraft, interceptorPrefab, 0.4f);
		Bay(go, "BomberBay", CarrierBay.Type.Bomber, bomberPrefab, -0.4f);
		return go;
	}

	/// <summary>A bay launches its craft from its place on the carrier; they fly the bay's path, which FlightPath shows.</summary>
	static void Bay(GameObject carrier, string name, CarrierBay.Type type, GameObject craft, float y)
	{
		var go = Make.Object(name, carrier.transform, new Vector3(0, y, 0));
		var bay = go.AddComponent<CarrierBay>();
		bay.type = type;
		bay.prefab = craft;
		var path = go.AddComponent<AISteering_Path>();
		path.pathRadius = 0.5f;
		path.pathType = PathTypes.Return;
		go.AddComponent<FlightPath>();
	}

	static GameObject Craft(string name, CarrierBay.Type type)
	{
		var go = new GameObject(name);
		go.layer = LayerMask.NameToLayer("Strikecraft");
		go.AddComponent<Rigidbody2D>().gravityScale = 0;
		var col = go.AddComponent<CircleCollider2D>();
		col.radius = 0.2f;
		col.isTrigger = true;

		var vehicle = go.AddComponent<AISteering_Vehicle>();
		vehicle.vehicleForward = new Vector3(1, 0, 0);
		vehicle.vehicleRight = new Vector3(0, -1, 0);
		vehicle.is2D = true;
		vehicle.fixZ = true;
		vehicle.max_velocity = type == CarrierBay.Type.Bomber ? 3 : 4;
		vehicle.max_force = 2;
		vehicle.max_Thrust = 2;
		vehicle.max_BrakingForce = 1;
		vehicle.max_TurningForce = 2;
		var path = go.AddComponent<AISteering_Path>();
		var follow = go.AddComponent<AISteering_PathFollow>();
		follow.path = path;
		follow.weighting = 0;
		go.AddComponent<AISteering_Pursuit>().predictionFrames = 0.1f;
		go.AddComponent<AISteering_Evade>().weighting = 0;
		go.AddComponent<AISteering_Avoid>();

		var visuals = Make.Object(name + "Visuals", go.transform);
		Make.Sprite(visuals, name);
		Make.Object("Trail", visuals.transform).AddComponent<TrailRenderer>().time = 0.3f;

		var craft = go.AddComponent<Strikecraft>();
		craft.type = type;
		craft.fuel = 20;
		craft.health = 3;
		craft.carrierPickupRange = 1;
		craft.visuals = visuals;
		craft.factionSpecificSprites = new Sprite[raceNames.Length];
		for (int i = 0; i < raceNames.Length; i++) craft.factionSpecificSprites[i] = Sprite.Blank(raceNames[i] + " " + name);

		var sensors = go.AddComponent<StrikecraftSensors>();
		sensors.checkFrequency = 0.5f;
		sensors.sensorRange = 4;
		sensors.rangeToLoseTarget = 6;
		// Interceptors hunt craft and missiles; bombers get the enemy ship layers from their faction.
		sensors.layersToCheck = LayerMask.GetMask("Strikecraft", "Ordnance");

		var weapon = go.AddComponent<StrikecraftWeapon>();
		weapon.reloadSpeed = 1;
		weapon.range = 2;
		weapon.fireAngle = 30;
		if (type == CarrierBay.Type.Bomber)
		{
			weapon.damage = 4;
			weapon.shotForce = 5;
			weapon.shotPrefab = BomberShot();
		}
		else go.AddComponent<LineRenderer>();
		go.AddComponent<StrikecraftPathfinder>();
		return go;
	}

	static GameObject BomberShot()
	{
		var go = new GameObject("BomberShot");
		go.layer = LayerMask.NameToLayer("StrikecraftShot");
		go.AddComponent<Rigidbody2D>().gravityScale = 0;
		var col = go.AddComponent<CircleCollider2D>();
		col.radius = 0.1f;
		col.isTrigger = true;
		Make.Sprite(go, "BomberShot");
		go.AddComponent<StrikecraftBullet>().damage = 4;
		go.AddComponent<NHNetworkedPoolObject>();
		return go;
	}

	/// <summary>The panel a flight path is drawn on, and the buttons that open it for the selected carriers' bays of
	/// one type; call inside the Game scene's builder. Bomber shots meet only ships, craft, missiles and terrain.</summary>
	public static void CarrierPanel(Transform root, Transform hud)
	{
		int shot = LayerMask.NameToLayer("StrikecraftShot");
		int hits = LayerMask.GetMask("Ship0", "Ship1", "Ship2", "Ship3", "Strikecraft", "Ordnance", "Terrain", "Cloud");
		for (int i = 0; i < 32; i++) Physics2D.IgnoreLayerCollision(shot, i, (hits & (1 << i)) == 0);

		var image = Ui.Image(root, "CarrierDrawPanel");
		image.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		var panel = image.gameObject.AddComponent<CarrierDrawPanel>();
		image.gameObject.SetActive(false);
		PathButton(hud, "InterceptorPathButton", "Interceptor Path", panel, CarrierBay.Type.Strikecraft);
		PathButton(hud, "BomberPathButton", "Bomber Path", panel, CarrierBay.Type.Bomber);
	}

	static void PathButton(Transform hud, string name, string label, CarrierDrawPanel panel, CarrierBay.Type type)
	{
		Button button = Ui.Button(hud, name, label);
		var pathButton = button.gameObject.AddComponent<CarrierPathButton>();
		pathButton.panel = panel;
		pathButton.type = type;
		button.onClick.AddPersistentListener(pathButton, "OnClick");
	}
}
