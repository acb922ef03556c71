/*
 * Runs one player's fleet in a networked match: it turns picked ship prefabs into spawned ships,
 * tracks the ships that are alive, and rebuilds lost ones on a timer. Clients send their picks as
 * prefab indexes through commands into synced lists, and the server's Spawn turns those indexes
 * back into prefabs and places them around the mothership. When a fleet ship dies, RemoveShip
 * queues its index, experience and control group. Update then fills fleetPoints on the server each
 * frame until the front of the queue can be paid for, and rebuilds that ship. Client RPCs pass
 * respawn progress and racial powers to the controlling player's interface.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

/// <summary>
/// UNet sends this behaviour's SyncVar changes on channel 0, at most once every 0.2 seconds.
/// </summary>
[NetworkSettings(channel = 0, sendInterval = .2f)]
public class PlayerFleetController : NetworkBehaviour {
	public GameObject[] mothershipPrefabs;
	public GameObject mothership;
	
	
	public Fleet fleet;
	public List<Ship> ships;

	/// <summary>
	/// Upper limit for fleetPoints during respawn accrual.
	/// </summary>
	[SyncVar]
	public int maxFleetSize;
	/// <summary>
	/// Respawn currency: it rises every server frame while a ship is queued and is reset to 0 after
	/// each rebuild.
	/// </summary>
	[SyncVar]
	public float fleetPoints;
	/// <summary>
	/// Prefab index of the ship being rebuilt, set to -1 once a rebuild completes.
	/// </summary>
	[SyncVar]
	public int shipRespawningIndex;
	/// <summary>
	/// Selects the entry in RaceConfig races that supplies mothership, turret and power data.
	/// </summary>
	[SyncVar]
	public int raceId;

	private Player player;
	/// <summary>
	/// Prefab Ship at the front of respawnOrder, kept on the server and null between rebuilds.
	/// </summary>
	private Ship respawningShip;

	/// <summary>
	/// Sum of fleetCost over valid picks, computed in CmdSetFleetChoices, which picks the
	/// mothership tier.
	/// </summary>
	private int fleetStrength;

	/// <summary>
	/// Both start as empty delegates, so the RPCs can invoke them even when nothing has subscribed.
	/// </summary>
	public System.Action<int> OnAddToRespawn = delegate(int a) { };
	public System.Action<int> OnFinishRespawn = delegate(int a) { };

	/// <summary>
	/// fleetChoices, experience and controlGroups match by position: entry i of each describes the
	/// same picked ship.
	/// </summary>
	public SyncListInt fleetChoices = new SyncListInt();
	public SyncListInt experience = new SyncListInt();
	public SyncListInt controlGroups = new SyncListInt();
	/// <summary>
	/// Queue of prefab indexes waiting to be rebuilt, with the front at position 0.
	/// </summary>
	public SyncListInt respawnOrder = new SyncListInt();

	/// <summary>
	/// Server-side lists that run alongside respawnOrder; their front entries are removed together
	/// with the front of the queue.
	/// </summary>
	private List<int> respawningExperience = new List<int>();
	private List<int> respawningControlGroups = new List<int>();

	private void Awake() {
		player = GetComponent<Player>();
	}

	private void Update() {
		if (isServer) {
			// Respawning only advances on the server, while the zone manager is watching and a
			// respawn is allowed.
			if (ZoneManager.instance != null && ZoneManager.instance.watching && CanRespawn()) {
				HandleRespawn();
			}
		}
	}

	/// <summary>
	/// A mothership must exist, except for a human player in the tutorial.
	/// </summary>
	bool CanRespawn() {
		return mothership != null || (TutorialManager.instance.inTutorial && !player.isAi);
	}

	/// <summary>
	/// Example: with 3 zones owned and 0.1 points per capture point, the multiplier is 1 + 3 × 0.1
	/// = 1.3.
	/// </summary>
	public float GetZoneSpawnPercentage() {
		return 1 + ZoneManager.instance.GetZonesOwned(player.faction) * PlayerConfig.instance.fleetPointsPerCapturePoint;
	}

	void HandleRespawn() {
		// The target is taken lazily from the queue front and kept until it is paid for.
		if (respawningShip == null && respawnOrder.Count > 0) {
			respawningShip = fleet.GetShipFromIndex(respawnOrder[0]);
			shipRespawningIndex = respawnOrder[0];
		}
		if (respawningShip != null) {
			// Per-frame gain is the game mode rate times frame time times the AI difficulty factor
			// (1 for humans) times the race construction modifier. For example, 2 × 0.02 × 1 × 1.5
			// gives 0.06.
			float respawnIncrease = GameStateManager.instance.gameMode.GetSpawnRate(player.faction) * Time.deltaTime * (player.isAi ? GetComponent<FleetAiHandler>().difficulty.spawnRate : 1) * RaceConfig.instance.races[raceId].battleConstructionMod;
			respawnIncrease *= GetZoneSpawnPercentage();
			// The clamp keeps fleetPoints at or below maxFleetSize.
			fleetPoints = Mathf.Min(maxFleetSize, fleetPoints + respawnIncrease);

			if (fleetPoints >= respawningShip.fleetCost && respawnOrder.Count > 0) {

				// Experience and control group fall back to 0 when their lists have no entry.
				int exp = respawningExperience.Count > 0 ? respawningExperience[0] : 0;
				int controlGroup = respawningControlGroups.Count > 0 ? respawningControlGroups[0] : 0;
				if (respawningExperience.Count > 0) {
					respawningExperience.RemoveAt(0);
				}
				if (respawningControlGroups.Count > 0) {
					respawningControlGroups.RemoveAt(0);
				}
				RpcShowRespawn(shipRespawningIndex);
				if (TutorialManager.instance.inTutorial) {
					TutorialManager.instance.RespawnTutorialShip(respawningShip.gameObject);

				} else {

					SpawnShip(respawningShip.gameObject, true, 0, true, exp, controlGroup); 
				}
				// Points left over above the ship's cost are dropped, because fleetPoints restarts
				// from 0.
				respawnOrder.RemoveAt(0);
				fleetPoints = 0;
				shipRespawningIndex = -1;
				respawningShip = null; 
			}
		}
	}

	/// <summary>
	/// Bonus points are added only while a rebuild is in progress. The total is clamped to
	/// maxFleetSize on the next Update.
	/// </summary>
	public void AddRespawnPoints(float extraPoints) {
		if (respawningShip != null) {
			fleetPoints = fleetPoints + extraPoints;
		}
	}

	/// <summary>
	/// Flattens every weapon of every custom ship into one array. shipIndex is the ship's position
	/// in customShips.
	/// </summary>
	public WeaponInfo[] GetWeaponInfo(List<CustomShip> customShips) {

		List<WeaponInfo> weaponInfos = new List<WeaponInfo>();

		for (int i = 0; i < customShips.Count; i++) {
			for (int j = 0; j < customShips[i].weapons.Count; j++) {
				WeaponInfo info = new WeaponInfo();
				info.shipIndex = i;
				info.weaponId = customShips[i].weapons[j].weaponId;
				info.weaponIndex = customShips[i].weapons[j].weaponIndex;
				info.directionType = customShips[i].weapons[j].weaponDirection;
				weaponInfos.Add(info);
			}
		}

		return weaponInfos.ToArray();
	}

	[ClientRpc]
	void RpcShowRespawn(int index) {
		OnFinishRespawn(index);
	}

	[ClientRpc]
	void RpcShowAddToRespawn(int index) {
		OnAddToRespawn(index);
	}


	/// <summary>
	/// Runs wherever a ship registers. The controlling player gains the ship's power and hears UI
	/// feedback, while other players' ships go on radar unless they are always visible.
	/// </summary>
	public void AddShip(Ship ship, bool respawned = false) {
		if (ships == null) {
			ships = new List<Ship>();
		}
		ships.Add(ship);

		if (PlayerManager.instance.controllingPlayer == player) {
			PowerManager.instance.AddPower(ship.power);
			if (respawned && !(ship.shipClass == Ship.Class.Turret || ship.shipClass == Ship.Class.Mothership)) {
				GameEventManager.instance.AddEvent(UIConfig.instance.GetGameEvent(GameEvent.Type.ShipAdded, ship.transform.position, ship.shipName + " Rebuilt", ship.shipGraphics.avatar, ship.gameObject));
				SoundConfig.instance.PlayUiSound(SoundConfig.Type.SpawnedShip);
			} else if (ship.shipClass == Ship.Class.Turret) {
				SoundConfig.instance.PlayUiSound(SoundConfig.Type.SpawnedTurret);
			}
		} else {
			if (!ship.GetComponent<ShipGraphics>().alwaysVisible) {
				RadarManager.instance.RegisterShip(ship);
			}
		}
	}

	/// <summary>
	/// Only the server queues a respawn, only while a game is in progress, and never for turrets,
	/// motherships or ships with the Spawned trait. An index of -1 means the ship is not one of
	/// this fleet's prefabs, so it is not queued.
	/// </summary>
	public void RemoveShip(Ship ship) {
		ships.Remove(ship);

		if (isServer && GameStateManager.instance != null) {
			if (GameStateManager.instance.gameInProgress && ship.shipClass != Ship.Class.Turret && !ship.traits.Contains(Ship.Trait.Spawned) && ship.shipClass != Ship.Class.Mothership) {
				int index = fleet.GetIndexOfShip(ship);
				if (index != -1) {
					respawnOrder.Add(index);
					respawningExperience.Add(ship.experience);
					respawningControlGroups.Add(ship.controlGroup);
					// Shown once queued: the respawn panel counts the queue it joins.
					RpcShowAddToRespawn(index);
					SceneData.Instance.RecordDamage(ship, !ship.controllingPlayer.isAi, ship.fleetCost);
				}
			}
		}

		// AI cleanup runs on every machine, whether or not the ship was queued.
		if (ship.GetComponent<ShipAi>() != null) {
			ship.GetComponent<ShipAi>().ClearOnDeath();
		}
	}

	GameObject GetMothershipToUse() {
		// The conflict level derived from fleetStrength chooses the mothership prefab tier.
		return RaceConfig.instance.races[raceId].mothershipPrefabs[GameSetupData.DetermineConflictLevel(fleetStrength)];
	}

	public void Spawn() {
		Debug.Log("spawning mothership");
		RpcAssignDifficulty();
		// The mothership spawns first, because the fleet ships are placed relative to it.
		SpawnShip(GetMothershipToUse(), false);

		RpcAddPowers();

		if (player.isAi) {
			GetComponent<FleetAiHandler>().AddObjective(new Objective(AiConfig.instance.GetObjectiveWeights(Objective.Type.Defend), GetComponent<FleetAiHandler>(), mothership));
		}
		Debug.Log("spawning fleet choices, choice number is: " + fleetChoices.Count);
		SpawnShips(GetShipsFromIndexes(fleetChoices.ToArray()));
	}

	[ClientRpc]
	void RpcAddPowers() {
		if (PlayerManager.instance.controllingPlayer == player) {
			for (int i = 0; i < RaceConfig.instance.races[raceId].racialPowers.Length; i++) {
				PowerManager.instance.AddPower(RaceConfig.instance.races[raceId].racialPowers[i]);
			}
		}
	}

	[ClientRpc]
	private void RpcAssignDifficulty(){
		if (GetComponent<FleetAiHandler>() != null) {
			GetComponent<FleetAiHandler>().AssignDifficulty();
		}
	}

	/// <summary>
	/// Returns the next spawn slot. ShipHelper may move the slot past taken positions, so with a
	/// start of 0 and a returned slot of 2 the caller gets 3. Without the mothership, the map spawn
	/// point for playerNum is used.
	/// </summary>
	private int SpawnShip(GameObject shipPrefab, bool useMothership, int shipNumber = 0, bool respawned = false, int experience = 0, int controlGroup = 0) {

		int index = shipNumber;
		Vector3 spawnPos;
		Quaternion spawnRot;
		if (useMothership) {
			index = ShipHelper.GetNextValidSpawnPosition(mothership, shipPrefab, index);
			spawnPos = ShipHelper.GetValidSpawnLocation(mothership, shipPrefab, index);
			spawnRot = mothership.transform.rotation;
		} else {
			spawnPos = MapController.instance.GetSpawnPoint(player.playerNum).GetPosition(Vector3.zero);
			spawnRot = MapController.instance.GetSpawnPoint(player.playerNum).GetRotation();
		}

		SpawnShip (spawnPos, spawnRot, shipPrefab, respawned, experience, controlGroup);

		return index+1;
	}

	private GameObject SpawnShip(Vector3 position, Quaternion rotation, GameObject prefab, bool respawned, int experience = 0, int controlGroup = 0) {
		GameObject go = Instantiate(prefab, position, rotation);

		// Server-side state is set before the object is network-spawned.
		go.GetComponent<Ship>().ServerInit(player.faction, player.playerNum, respawned, experience, controlGroup);

		// In a local game the object is spawned and initialised directly. Otherwise the owning
		// client gets authority and initialisation runs through an RPC.
		if (GameNetworkManager.instance.isLocalGame){

			NetworkServer.Spawn(go);
			go.GetComponent<Ship>().Init();
		} else {
			NetworkServer.SpawnWithClientAuthority(go, connectionToClient);
			go.GetComponent<Ship>().RpcInit();
			if (go.GetComponent<MothershipHandler>() != null) {
				mothership = go;
			}
		}

		// Ships of AI-driven players are linked to the fleet's AI handler.
		if (player.isAi || player.aiControlled)
		{	if (go.GetComponent<ShipAi>())
			{	go.GetComponent<ShipAi>().AttachMind(player.GetComponent<FleetAiHandler>());	}
		}

		return go;
	}

	public GameObject SpawnTurret(Vector3 position) {
		// The turret tier follows the match's conflict size.
		return SpawnShip(position, Quaternion.identity, RaceConfig.instance.races[raceId].turretPrefabs[GameSetupData.instance.conflictSize], false);
	}

	public GameObject SpawnConvoyShip(Vector3 position) {
		return SpawnShip(position, Quaternion.identity, ShipConfig.instance.convoyPrefab, false);
	}

	public GameObject SpawnBase(Vector3 position) {
		return SpawnShip(position, Quaternion.identity, ShipConfig.instance.basePrefabs[GameSetupData.instance.conflictSize], false);
	}

	public GameObject SpawnDrone(Vector3 position) {
		// Each drone is offset randomly by up to 2 units in x and y, and z is forced to 0.
		Vector3 spawnPos = new Vector3(position.x + Random.Range(-2f, 2f), position.y + Random.Range(-2f, 2f), 0);
		return SpawnShip(spawnPos, Quaternion.identity, ShipConfig.instance.droneShipPrefab, false);
	}

	public GameObject SpawnShipAtLocation(Vector3 position, GameObject ship) {
		return SpawnShip(position, Quaternion.identity, ship, false);
	}

	/// <summary>
	/// A client forwards its request to the server as prefab indexes. On the server, each ship
	/// starts at the slot returned for the one before it, and takes experience and group by
	/// position, or 0 when a list is shorter.
	/// </summary>
	public void SpawnShips(List<Ship> toSpawn) {
		int index = 0;

		if (!isServer) {
			CmdSpawnShips(GetShipIndexes(toSpawn));
		} else {
			for (int i = 0; i < toSpawn.Count; i++) {
				int exp = i < experience.Count ? experience[i] : 0;
				int group = i < controlGroups.Count ? controlGroups[i] : 0;
				index = SpawnShip(toSpawn[i].gameObject, true, index, false, exp, group);
			}
		}
	}

	[Command]
	private void CmdSpawnShips(int[] shipIndexes) {
		SpawnShips(GetShipsFromIndexes(shipIndexes));
	}

	/// <summary>
	/// Runs on every client. Only the server instance destroys this player's ships (matched by
	/// playerNum) and resets powers, while every instance empties its local list.
	/// </summary>
	[ClientRpc]
	public void RpcCleanShips() {
		if (isServer) {
			List<Ship> ships = FindObjectsOfType<Ship>().ToList();
			foreach (Ship ship in ships) {
				if (ship != null && ship.playerNum == player.playerNum) {
					Destroy(ship.gameObject);
				}
			}
			RpcResetPowers();
		}
		ships = new List<Ship>();
	}

	/// <summary>
	/// IndexOf yields -1 for a ship that is not among fleet.shipPrefabs. GetShipsFromIndexes later
	/// skips it.
	/// </summary>
	public int[] GetShipIndexes(List<Ship> ships) {
		List<int> indexes = new List<int>();
		foreach (Ship ship in ships) {
			indexes.Add(fleet.shipPrefabs.IndexOf(ship.gameObject));
		}

		return indexes.ToArray();
	}

	public int[] GetShipIndexes(List<CustomShip> ships) {
		List<int> indexes = new List<int>();
		foreach (CustomShip ship in ships) {
			indexes.Add(fleet.shipPrefabs.IndexOf(ship.GetShip().gameObject));
		}

		return indexes.ToArray();
	}

	public void SetFleetChoices(CustomFleet customFleet) {
		CmdSetFleetChoices(GetShipIndexes(customFleet.customShips), GetExperienceInfo(customFleet.customShips), GetControlGroups(customFleet.customShips));
	}

	/// <summary>
	/// Indexes outside the prefab list are dropped without an error.
	/// </summary>
	private List<Ship> GetShipsFromIndexes(int[] indexes) {
		List<Ship> ships = new List<Ship>();
		foreach (int index in indexes) {
			if (index >= 0 && index < fleet.shipPrefabs.Count) {
				ships.Add(fleet.shipPrefabs[index].GetComponent<Ship>());
			}
		}
		return ships;
	}

	public int[] GetExperienceInfo(List<CustomShip> customShips) {
		List<int> experiences = new List<int>();

		for (int i = 0; i < customShips.Count; i++) {
			experiences.Add(customShips[i].experience);
		}

		return experiences.ToArray();
	}

	public int[] GetControlGroups(List<CustomShip> customShips) {
		List<int> groups = new List<int>();

		for (int i = 0; i < customShips.Count; i++) {
			groups.Add(customShips[i].controlGroup);
		}

		return groups.ToArray();
	}

	public int GetMaxFleetPoints() {
		return maxFleetSize;
	}
	/// <summary>
	/// Rounds down, so 7.9 points reads as 7.
	/// </summary>
	public int GetFleetPoints() {
		return Mathf.FloorToInt(fleetPoints);
	}

	[Command]
	public void CmdSetFleetChoices(int[] choices, int[] exp, int[] groups) {
		fleetChoices.Clear();
		experience.Clear();
		controlGroups.Clear();
		fleetStrength = 0;
		for (int i = 0; i < choices.Length; i++) {
			fleetChoices.Add(choices[i]);
			if (choices[i] >= 0 && choices[i] < fleet.shipPrefabs.Count) {
				fleetStrength += fleet.GetShipFromIndex(choices[i]).fleetCost;
			}
		}
		for (int i = 0; i < exp.Length; i++) {
			experience.Add(exp[i]);
		}
		for (int i = 0; i < groups.Length; i++) {
			controlGroups.Add(groups[i]);
		}
	}

	public void SetClientFleetChoices(int[] choices, int[] exp, int[] groups) {
		CmdSetFleetChoices(choices, exp, groups);
		// Only the locally controlled player opens the objectives screen.
		if (player == PlayerManager.instance.controllingPlayer) {
			GameStateManager.OnShowGameObjectives();
		}
	}

	public Ship GetRespawningShip() {
		if (respawnOrder.Count > 0) {
			return fleet.GetShipFromIndex(respawnOrder[0]);
		} else {
			return null;
		}
	}

	/// <summary>
	/// For example, 5 points toward a ship costing 20 gives 0.25.
	/// </summary>
	public float GetRespawnPercent() {
		if (respawnOrder.Count == 0) {
			return 0f;
		} else {
			return fleetPoints / GetRespawningShip().fleetCost;
		}
	}

	/// <summary>
	/// Empties the respawn queue and its side lists, drops the picks, and marks the player as not
	/// set up.
	/// </summary>
	public void Reset() {
		player.finishedSetup = false;
		fleetPoints = 0;
		respawnOrder.Clear();
		respawningExperience.Clear();
		respawningControlGroups.Clear();
		fleetChoices.Clear();
		respawningShip = null;
	}

	[ClientRpc]
	void RpcResetPowers() {
		if (PlayerManager.instance.controllingPlayer == player) {
			PowerManager.instance.ClearPowers();
		}
	}

	[Command]
	public void CmdSetRace(int raceId) {
		this.raceId = raceId;
	}

	/// <summary>
	/// Sets the value locally so it can be used at once, then asks the server to set the synced
	/// value.
	/// </summary>
	public void SetRaceLocal(int raceId) {
		this.raceId = raceId;
		CmdSetRace(raceId);
	}
}
