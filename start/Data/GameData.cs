// The game's data, built once for every scene that needs it (Game now, Campaign and Lobby later): the races with
// their ships, motherships, turrets and powers, the fleet catalogue, weapons, map parameters, game mode data, AI
// difficulties and rigs, and the player object. Assets and prefabs live outside the scenes; Host.Reset destroys them,
// so Build makes them again when they are gone.
using System.Collections.Generic;
using UnityEngine;

public static partial class GameData
{
	/// <summary>The battle's player object (Player, PlayerFleetController, FleetAiHandler): GameNetworkManager makes
	/// two of it for a local game, the lobby one per lobby player. Call Build first.</summary>
	public static GameObject playerPrefab;

	public static List<Race> races;
	public static Fleet fleet;
	public static Weapon[] weapons;
	public static Power[] powers;

	/// <summary>Map types by MapConfig index; index 3 is the tutorial's.</summary>
	public static List<MapParameters> mapParameters;
	public static GameModeData[] gameModeData;
	public static AiDifficulty[] aiDifficulty;
	/// <summary>AI rigs by ShipAi.ShipRole: Tank, Scout, Artillery, Support.</summary>
	public static GameObject[] shipAiRigs;

	static readonly string[] raceNames = { "Commonwealth", "Deism", "Drudge", "Insurgency", "None", "All" };
	static readonly Color[] raceColors = { new Color(0.3f, 0.6f, 1f), new Color(1f, 0.85f, 0.3f), new Color(0.5f, 0.9f, 0.3f), new Color(0.9f, 0.3f, 0.3f), Color.white, Color.white };

	/// <summary>Makes the assets and prefabs unless they are alive already.</summary>
	public static void Build()
	{
		if (playerPrefab != null) return;
		Host.Assets(() =>
		{
			Combat();
			powers = Powers();
			races = new List<Race>();
			for (int i = 0; i < raceNames.Length; i++) races.Add(Race(i));
			fleet = ScriptableObject.CreateInstance<Fleet>();
			fleet.name = "Fleet";
			foreach (Race race in races)
				foreach (GameObject ship in race.availableShips) fleet.shipPrefabs.Add(ship);
			TutorialShips();
			mapParameters = Maps();
			gameModeData = Modes();
			Missions();
			aiDifficulty = Difficulties();
			shipAiRigs = Rigs();
			playerPrefab = Player();
		});
	}

	static Race Race(int id)
	{
		var race = new Race();
		race.type = (Race.Type)id;
		race.raceId = id;
		race.raceName = raceNames[id];
		race.color = raceColors[id];
		race.icon = Sprite.Blank(raceNames[id] + "Icon");
		if (id >= 4)
		{
			race.availableShips = new GameObject[0];
			race.mothershipPrefabs = new GameObject[0];
			race.turretPrefabs = new GameObject[0];
			race.racialPowers = new Power[0];
			return race;
		}
		string n = raceNames[id];
		race.description = "The " + n + " fleet.";
		race.playDescription = "Hold the capture points and bring down the enemy mothership.";
		race.racialPowers = RacialPowers(id);
		race.abilityDescription = race.racialPowers[0].powerName + " and " + race.racialPowers[1].powerName;
		race.availableShips = new[]
		{
			ShipPrefab(n + " Frigate", n.ToLower() + "_frigate", global::Ship.Class.Frigate, ShipAi.ShipRole.Tank, 2, 60, 30, 0.5f),
			ShipPrefab(n + " Cruiser", n.ToLower() + "_cruiser", global::Ship.Class.Cruiser, ShipAi.ShipRole.Artillery, 4, 120, 60, 0.8f),
			Carrier(n),
			// One point: node defences grow by one a turn, and a garrison of this race adds up to any of them.
			ShipPrefab(n + " Scout", n.ToLower() + "_scout", global::Ship.Class.Frigate, ShipAi.ShipRole.Scout, 1, 30, 15, 0.4f),
		};
		if (race.type == global::Race.Type.Insurgency) race.availableShips = SightShips(n, race.availableShips);
		GameObject mothership = ShipPrefab(n + " Mothership", n.ToLower() + "_mothership", global::Ship.Class.Mothership, ShipAi.ShipRole.Tank, 0, 600, 200, 1.5f);
		GameObject turret = ShipPrefab(n + " Turret", n.ToLower() + "_turret", global::Ship.Class.Turret, ShipAi.ShipRole.Tank, 0, 100, 50, 0.6f);
		race.mothershipPrefabs = new[] { mothership, mothership, mothership };
		race.turretPrefabs = new[] { turret, turret, turret };
		ShipPowers(race, mothership);
		race.fleetNameRandomizer = ScriptableObject.CreateInstance<NameRandomizer>();
		race.fleetNameRandomizer.prefixes = new[] { new RandomTextEntry { value = n, useSuffix = true } };
		race.fleetNameRandomizer.suffixes = new[] { new RandomTextEntry { value = "Vanguard" }, new RandomTextEntry { value = "Armada" }, new RandomTextEntry { value = "Strike Group" } };
		race.bonusLootMod = new float[System.Enum.GetValues(typeof(MapNode.Type)).Length];
		for (int i = 0; i < race.bonusLootMod.Length; i++) race.bonusLootMod[i] = 1f;
		return race;
	}
}
