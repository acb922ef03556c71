// The tutorial: its ships (the repair ship with its repair beam joins the Commonwealth's ships and the fleet catalogue),
// its config with the positions, prefabs and text entries that TutorialManager names, its hints, and its popups on the
// battle screen.
using System.Linq;
using UnityEngine;

public static partial class GameData
{
	/// <summary>
	/// Tutorial reads these two as the repair ship and first enemy prefabs, so TutorialShips must
	/// have run before Tutorial, or both config fields are left null.
	/// </summary>
	static GameObject repairShip, scoutShip;

	/// <summary>The repair ship and its beam, and the scout that the player first fights; Build calls it after the
	/// catalogue is made.</summary>
	static void TutorialShips()
	{
		// The shot is a HealLaser beam of the Heal projectile type; the numeric arguments are
		// passed to NewWeapon as they stand.
		Weapon beam = NewWeapon("repair_beam", "Repair Beam", ProjectileController.Type.Heal, BeamShot<HealLaser>("Repair"), 5, 20, 0, 2);
		beam.beamDuration = 1;
		// It mends damaged allies, never itself.
		beam.rules = new[] { WeaponComponent.TargetRule.Damaged, WeaponComponent.TargetRule.IgnoreSelf };
		// Append with ToArray builds a new array one longer and replaces weapons with it; any
		// reference taken to the old array does not hold the beam.
		weapons = weapons.Append(beam).ToArray();
		repairShip = ShipPrefab("Commonwealth Repair Ship", "commonwealth_repair_ship", global::Ship.Class.Frigate, ShipAi.ShipRole.Support, 2, 70, 30, 0.5f);
		// GetComponentInChildren returns the first WeaponComponent on the prefab or its children,
		// so only one gun is set up here, and the next line throws if the prefab has none.
		var gun = repairShip.GetComponentInChildren<WeaponComponent>();
		gun.weapon = beam;
		// With targetsEnemy off and the Damaged and IgnoreSelf rules, the gun's targets are
		// damaged friendly ships other than the repair ship itself.
		gun.targetsEnemy = false;
		// The beam hits friendly ships: its shot point lies beyond its own hull (0.5) whichever way the gun turns.
		gun.shotPoint.localPosition = new Vector3(0.8f, 0, 0);
		// The repair ship goes at the end of the first race's ships, so indices 0, 1 and 2, which
		// Tutorial reads, still point at the same prefabs.
		races[0].availableShips = races[0].availableShips.Append(repairShip).ToArray();
		// fleet.shipPrefabs is a list, so Add extends it in place, unlike the arrays above, which
		// are rebuilt.
		fleet.shipPrefabs.Add(repairShip);
		// The scout joins no race and is not added to the catalogue; only the tutorial config uses
		// it, as the first enemy.
		scoutShip = ShipPrefab("Deism Scout", "deism_scout", global::Ship.Class.Frigate, ShipAi.ShipRole.Scout, 1, 30, 10, 0.4f);
	}

	/// <summary>The Game scene's tutorial objects: the config, and the popups wired to TutorialManager. Call after the
	/// battle UI and input are built.</summary>
	public static void Tutorial()
	{
		// GameObject.Find matches only active objects and returns null when none is found, so the
		// battle canvas must already exist and be active; GameScene.Build builds the UI before
		// calling Tutorial.
		Transform canvas = GameObject.Find("BattleCanvas").transform;
		// FindObjectOfType returns null when there is no TutorialManager, and every manager
		// assignment below would then throw; GameScene.Managers creates it.
		var manager = Object.FindObjectOfType<TutorialManager>();
		var config = Make.Component<TutorialConfig>("TutorialConfig");
		config.initialSpawnPos = new Vector3(-10, -12, 0);
		config.moveTutorialTarget = new Vector3(-2, -12, 0);
		config.captureZoneTarget = new Vector3(-2, -4, 0);
		config.captureTutorialCameraPos = new Vector3(-4, -6, 0);
		config.captureTutorialCameraZoom = 2;
		config.firstAsteroidPos = new Vector3(-16, -6, 0);
		config.firstDustCloudPos = new Vector3(6, -2, 0);
		config.firstEnemyTarget = new Vector3(9, 3, 0);
		config.secondEnemyTarget = new Vector3(-18, 3, 0);
		config.thirdEnemyTarget = new Vector3(-6, 3, 0);
		config.multiMoveTutorialTarget = new Vector3(0, 10, 0);
		config.fourthEnemyTarget = new Vector3(12, 14, 0);
		config.fifthEnemyTarget = new Vector3(18, 10, 0);
		// Array.Find returns null when no power has this id, which leaves attackPower null.
		config.attackPower = System.Array.Find(powers, p => p.id == "concentrate_firepower");
		// races[0] and races[2] are named for the roles the tutorial gives them; each prefab below
		// is picked by its index in that race's availableShips.
		Race commonwealth = races[0], drudge = races[2];
		config.firstShipPrefab = commonwealth.availableShips[0];
		config.laserShipPrefab = commonwealth.availableShips[1];
		config.repairShipPrefab = repairShip;
		config.carrierShipPrefab = commonwealth.availableShips[2];
		config.firstEnemyShipPrefab = scoutShip;
		config.secondEnemyShipPrefab = drudge.availableShips[1];
		config.thirdEnemyShipPrefab = drudge.availableShips[0];
		config.beaconPrefab = beaconPrefab;
		config.beaconIndicatorPrefab = indicatorPrefab;
		// The hint prefabs are assigned only inside the callback given to Host.Assets, so they
		// stay unset until that callback runs.
		Host.Assets(() =>
		{
			config.dragHintPrefab = Make.Object("DragHint");
			Make.Sprite(config.dragHintPrefab);
			config.tapHintPrefab = Make.Object("TapHint");
			Make.Sprite(config.tapHintPrefab);
			config.uiTapHintPrefab = UiTapHint();
		});
		// Each entry pairs an id with the description and task texts; the pause flag is set only
		// on the welcome entry, the first status entry, the second entry of the second combat and
		// the final entry.
		config.entries = new System.Collections.Generic.List<TutorialEntry>
		{
			Entry("first_move_entry", "Welcome, commander. This is your fleet's first sortie.", "Tap Continue to begin.", true),
			Entry("second_move_entry", "Ships move along the paths you draw.", "Drag from your ship to the beacon."),
			Entry("first_capture_entry", "Capture points speed up the rebuilding of your fleet.", "Tap your ship, then tap the capture point."),
			Entry("second_capture_entry", "The point is yours.", ""),
			Entry("first_first_combat_entry", "Dust clouds hide the ships inside them from the enemy.", "Move your ship into the dust cloud."),
			Entry("second_first_combat_entry", "An enemy ship! Shields soak up damage until they go down.", "Tap your ship, then tap the enemy to attack it."),
			Entry("enemy_shield_down_entry", "Its shield is down: now the hull takes the damage.", "Finish off the enemy ship."),
			Entry("move_status_entry", "Some weapons leave statuses that last after the hit.", "Drag your ship to the beacon."),
			Entry("first_status_entry", "Your ship is burning! An inferno burns through shields and hull alike.", "Tap Continue.", true),
			Entry("second_status_entry", "Lost ships are rebuilt; the respawn panel shows the progress.", "Wait for your ship to be rebuilt."),
			Entry("third_status_entry", "Your ship is back in the fight.", ""),
			Entry("first_second_combat_entry", "Two more enemies are closing in.", "Drag your ship to the beacon."),
			Entry("second_second_combat_entry", "Commands turn a fight. They cost orders, which build up over time.", "Choose Concentrate Firepower in the commands, then tap your ship.", true),
			Entry("third_second_combat_entry", "Well fought.", ""),
			Entry("first_repair_ship_entry", "A repair ship has joined you. It mends friendly ships instead of firing.", "Tap the repair ship, then tap your ship."),
			Entry("second_repair_ship_entry", "Your ship is being repaired.", ""),
			Entry("first_multi_move_entry", "More ships have arrived. Several ships can move as one.", "Hold and drag over your ships to select them all, then drag them to the beacon."),
			Entry("first_carrier_combat_entry", "Enemies ahead. A carrier is warping in to help.", ""),
			Entry("second_carrier_combat_entry", "Carriers launch strikecraft at their target.", "Destroy both enemy ships."),
			Entry("third_carrier_combat_entry", "You have completed the tutorial!", "Return to the main menu when you are ready.", true),
		};

		// Both texts are children of the popup, so hiding the popup also hides them; the popup
		// starts hidden.
		var popup = Ui.Object("TutorialPopup", canvas);
		manager.taskPopup = popup;
		manager.descriptionText = Ui.Text(popup.transform, "TutorialDescription");
		manager.taskText = Ui.Text(popup.transform, "TutorialTask");
		popup.SetActive(false);
		manager.pausePopup = Ui.Object("TutorialPausePopup", canvas);
		// The Continue button calls InputRead on the manager by name, so renaming that method
		// breaks the wiring without a compile error.
		Ui.Button(manager.pausePopup.transform, "ContinueButton", "Continue", manager, "InputRead");
		manager.pausePopup.SetActive(false);

		// These paths must match the names that GameScene.Ui and its panels give; Transform.Find
		// returns null for a missing path, and reading gameObject from that null throws.
		manager.mainMenuUi = canvas.Find("Hud/MenuButton").gameObject;
		manager.multiSelectButton = canvas.Find("OrderButtons/MultiSelectButton").gameObject;
		manager.multiSelectPanel = canvas.Find("MultiSelectPanel").gameObject;
		manager.respawnPanel = canvas.Find("RespawnPanel").gameObject;
		manager.commandUi = canvas.Find("CommandPanel").gameObject;
		// The command panel serves as both the command UI and its button.
		manager.commandUiButton = manager.commandUi;
		manager.commandUiGrid = canvas.Find("CommandPanel/PowerGrid").gameObject;
		manager.commandUiOverlay = canvas.Find("PowerOverlay").gameObject;
		manager.cameraUpAmount = 1;
		// In the tutorial the fleet button, the match clock and the command panel start hidden,
		// and nothing else is enabled.
		manager.objectsToDisableAtStart = new[] { canvas.Find("Hud/FleetButton").gameObject, canvas.Find("Hud/MatchClock").gameObject, manager.commandUi };
		manager.objectsToEnableAtStart = new GameObject[0];
	}

	/// <summary>
	/// Builds one TutorialEntry; pause defaults to false, so only entries that pass true pause.
	/// </summary>
	static TutorialEntry Entry(string id, string description, string task, bool pause = false)
	{
		return new TutorialEntry { entryId = id, descriptionText = description, taskText = task, pauseAction = pause };
	}

	/// <summary>A hint that points at a UI element with one of its three arrows.</summary>
	static GameObject UiTapHint()
	{
		// A null parent makes the hint a root object that sits outside the battle canvas.
		var go = Ui.Object("UiTapHint", null);
		var hint = go.AddComponent<AttachToUiElement>();
		hint.aboveArrow = Ui.Image(go.transform, "AboveArrow").gameObject;
		hint.leftArrow = Ui.Image(go.transform, "LeftArrow").gameObject;
		hint.rightArrow = Ui.Image(go.transform, "RightArrow").gameObject;
		return go;
	}
}
