// The other game modes: their GameModeData, their mission objects (the defender's stations, the convoy ship,
// treasures and the two exit points), the off-screen indicator, and the battle screen's mode panels: the match
// clock, the respawn queue and the warp-in panel.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameData
{
	/// <summary>Assault's stations by conflict size.</summary>
	public static GameObject[] basePrefabs;
	public static GameObject convoyPrefab;
	public static GameObject treasurePrefab;
	public static GameObject ambushExitPrefab;
	public static GameObject escortExitPrefab;
	/// <summary>The off-screen indicator: game events with a target hold it, and so can the tutorial's move beacons
	/// (TutorialConfig.beaconIndicatorPrefab).</summary>
	public static GameObject indicatorPrefab;
	/// <summary>The tutorial's move beacon (TutorialConfig.beaconPrefab), which points at itself from off-screen.</summary>
	public static GameObject beaconPrefab;

	/// <summary>The mission modes' data and prefabs; Build calls it.</summary>
	static void Missions()
	{
		// Faction 0 starts at the bottom (Assault, Salvage) or on the left (Ambush, Raid, Escort); ships face along +x.
		gameModeData = gameModeData.Concat(new[]
		{
			Mode(GameMode.Type.Assault, 0.2f, 0.12f, 5, 90, 270),
			Mode(GameMode.Type.Ambush, 0.12f, 0.2f, 5, 0, 180),
			Mode(GameMode.Type.Raid, 0.18f, 0.15f, 5, 0, 180),
			Mode(GameMode.Type.Escort, 0.18f, 0.15f, 5, 0, 180),
			Mode(GameMode.Type.Salvage, 0.15f, 0.15f, 5, 90, 270),
		}).ToArray();

		basePrefabs = new[]
		{
			ShipPrefab("Outpost Station", "outpost_station", global::Ship.Class.Turret, ShipAi.ShipRole.Tank, 0, 800, 300, 2f),
			ShipPrefab("Defence Station", "defence_station", global::Ship.Class.Turret, ShipAi.ShipRole.Tank, 0, 1200, 400, 2.5f),
			ShipPrefab("Fortress Station", "fortress_station", global::Ship.Class.Turret, ShipAi.ShipRole.Tank, 0, 1600, 500, 3f),
		};
		convoyPrefab = ShipPrefab("Convoy Freighter", "convoy_freighter", global::Ship.Class.Cruiser, ShipAi.ShipRole.Tank, 0, 300, 100, 1f);
		convoyPrefab.GetComponent<Ship>().speedClass = global::Ship.SpeedClass.Slow;
		treasurePrefab = Treasure();
		ambushExitPrefab = Exit<AmbushExitPoint>("AmbushExit");
		escortExitPrefab = Exit<EscortExitPoint>("EscortExit");
		indicatorPrefab = Indicator();
		beaconPrefab = Beacon();
	}

	/// <summary>A treasure: a zone on the zone layer that a side takes by staying inside.</summary>
	static GameObject Treasure()
	{
		var go = new GameObject("Treasure");
		go.layer = LayerMask.NameToLayer("Zone");
		var col = go.AddComponent<CircleCollider2D>();
		col.radius = 2f;
		col.isTrigger = true;
		Make.Sprite(go, "Treasure");
		var zone = go.AddComponent<TreasureZone>();
		zone.amountToCapture = 6;
		zone.captureRatePerShip = 1;
		return go;
	}

	/// <summary>An exit point: its trigger on the zone layer, which terrain keeps clear of.</summary>
	static GameObject Exit<T>(string name) where T : ExitPoint
	{
		var go = new GameObject(name);
		go.layer = LayerMask.NameToLayer("Zone");
		var col = go.AddComponent<CircleCollider2D>();
		col.radius = 2.5f;
		col.isTrigger = true;
		Make.Sprite(go, name);
		go.AddComponent<T>();
		Make.Sprite(Make.Object(name + "Icon", go.transform)).gameObject.AddComponent<DisableOnGameView>();
		return go;
	}

	/// <summary>An arrow at the screen's edge with the target's icon, pooled.</summary>
	static GameObject Indicator()
	{
		var go = new GameObject("OffscreenIndicator");
		go.AddComponent<PoolObject>();
		var indicator = go.AddComponent<OffscreenIndicator>();
		go.AddComponent<PulseContinousOpacityOnEnableOnTime>().pulseCurve = Pulse(0.4f);
		Make.Sprite(Make.Object("IndicatorArrow", go.transform), "IndicatorArrow");
		indicator.icon = Make.Sprite(Make.Object("IndicatorIcon", go.transform, new Vector3(-0.6f, 0, 0)), "IndicatorIcon");
		return go;
	}

	/// <summary>A beacon with its three marks: move here, hide here, attack here.</summary>
	static GameObject Beacon()
	{
		var go = new GameObject("MoveBeacon");
		var beacon = go.AddComponent<MoveBeacon>();
		go.AddComponent<PulseOnEnableOnTime>().pulseCurve = Pulse(1.2f);
		beacon.moveOrder = Make.Object("MoveMark", go.transform);
		Make.Sprite(beacon.moveOrder);
		beacon.hideOrder = Make.Object("HideMark", go.transform);
		Make.Sprite(beacon.hideOrder);
		beacon.attackOrder = Make.Object("AttackMark", go.transform);
		Make.Sprite(beacon.attackOrder);
		return go;
	}

	/// <summary>Hands the mission prefabs to the Game scene's MapConfig and ShipConfig; call inside its builder.</summary>
	public static void MissionConfigs(MapConfig map)
	{
		map.treasurePrefab = treasurePrefab;
		map.ambushEscapePrefab = ambushExitPrefab;
		map.escortEscapePrefab = escortExitPrefab;
		var ships = Object.FindObjectOfType<ShipConfig>();
		ships.basePrefabs = basePrefabs;
		ships.convoyPrefab = convoyPrefab;
	}

	/// <summary>The mode panels of the battle screen: the clock, the respawn queue, and the warp-in panel with the HUD
	/// button that opens it.</summary>
	public static void ModePanels(Transform root, Transform hud)
	{
		var timer = Ui.Object("MatchClock", hud).AddComponent<GameTimer>();
		timer.timeText = Ui.Text(timer.transform, "TimeLeft");
		timer.timeText.gameObject.SetActive(false);

		RespawnPanel(root);
		GameObject warp = WarpPanel(root);
		// The open warp-in panel covers the respawn queue.
		var suppress = root.gameObject.AddComponent<SuppressObjectOnOtherActive>();
		suppress.suppressed = root.Find("RespawnPanel").gameObject;
		suppress.suppressor = warp;
		Ui.Button(hud, "FleetButton", "Fleet", warp, "SetActive", true);
		ShipInfo(root);
	}

	/// <summary>The enemy ships' info: while paused, an info button by each enemy ship in sight opens its sheet.</summary>
	static void ShipInfo(Transform root)
	{
		Make.Component<HelpAndInfoManager>("HelpAndInfoManager").shipDisplayPanel = ShipSheet(root, null);
		Host.Assets(() =>
		{
			var button = Ui.Image(null, "EnemyShipInfoButton").gameObject;
			button.AddComponent<EnemyShipInfoButton>();
			GameObject.Find("Configs").GetComponent<UIConfig>().enemyShipInfoPrefab = button;
		});
	}

	static void RespawnPanel(Transform root)
	{
		var go = Ui.Object("RespawnPanel", root);
		var panel = go.AddComponent<FleetRespawnPanel>();
		panel.shipPanel = Ui.Object("RespawningShip", go.transform);
		panel.shipIcon = Ui.Image(panel.shipPanel.transform, "RespawnIcon");
		panel.shipProgressBar = Ui.Image(panel.shipPanel.transform, "RespawnProgress");
		panel.gridObject = Ui.Object("RespawnQueue", go.transform);
		panel.gridObject.AddComponent<VerticalLayoutGroup>();
		panel.spawnPercentMultiplier = Ui.Text(go.transform, "SpawnRate");
		panel.maxEntries = 4;
		Host.Assets(() =>
		{
			panel.shipRespawnPrefab = Ui.Object("QueuedShip", null);
			panel.shipRespawnPrefab.AddComponent<Image>();
			panel.shipRespawnPrefab.AddComponent<LayoutElement>().minHeight = 40;
		});
	}

	/// <summary>The warp-in panel (FleetManagementPanel): the fleet's ships to pick, the picked ships, the points left
	/// and the supply, and the warp button. Starts hidden.</summary>
	static GameObject WarpPanel(Transform root)
	{
		var go = Ui.Object("FleetManagementPanel", root);
		var panel = go.AddComponent<FleetManagementPanel>();
		panel.availableGrid = Ui.Object("AvailableShips", go.transform);
		panel.availableGrid.AddComponent<VerticalLayoutGroup>();
		panel.warpGrid = Ui.Object("WarpShips", go.transform);
		panel.warpGrid.AddComponent<VerticalLayoutGroup>();
		Host.Assets(() =>
		{
			panel.availableEntryPrefab = WarpEntry<AvailableFleetShipEntry>("AvailableShip", "AddShipToWarp");
			panel.warpEntryPrefab = WarpEntry<WarpFleetShipEntry>("WarpShip", "RemoveFromWarp");
		});
		Ui.Text(go.transform, "FleetPoints").gameObject.AddComponent<FleetAvailableFleetPoints>();
		Ui.Text(go.transform, "Supply").gameObject.AddComponent<FleetAvailableSupply>();
		Ui.Button(go.transform, "WarpInButton", "Warp In", panel, "WarpIn").gameObject.AddComponent<FleetWarpButton>();
		Ui.Button(go.transform, "CloseFleetButton", "Close", go, "SetActive", false);
		go.SetActive(false);
		go.AddComponent<PlaySoundOnEnable>().type = SoundConfig.Type.SwitchPanels;
		return go;
	}

	/// <summary>A ship row of the warp-in panel: its button (named after the row) calls method.</summary>
	static GameObject WarpEntry<T>(string name, string method) where T : FleetShipEntry
	{
		var go = Ui.Object(name, null);
		go.AddComponent<LayoutElement>().minHeight = 50;
		var entry = go.AddComponent<T>();
		go.AddComponent<Image>();
		entry.changeStateButton = go.AddComponent<Button>();
		entry.changeStateButton.onClick.AddPersistentListener(entry, method);
		entry.shipImage = Ui.Image(go.transform, name + "Icon");
		entry.shipName = Ui.Text(go.transform, name + "Name");
		entry.shipFleetCost = Ui.Text(go.transform, name + "Cost");
		return go;
	}
}
