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
		race.abilityDescription = powers[id * 2].powerName + " and " + powers[id * 2 + 1].powerName;
		race.availableShips = new[]
		{
			ShipPrefab(n + " Frigate", n.ToLower() + "_frigate", global::Ship.Class.Frigate, ShipAi.ShipRole.Tank, 2, 60, 30, 0.5f),
			ShipPrefab(n + " Cruiser", n.ToLower() + "_cruiser", global::Ship.Class.Cruiser, ShipAi.ShipRole.Artillery, 4, 120, 60, 0.8f),
			Carrier(n),
		};
		GameObject mothership = ShipPrefab(n + " Mothership", n.ToLower() + "_mothership", global::Ship.Class.Mothership, ShipAi.ShipRole.Tank, 0, 600, 200, 1.5f);
		GameObject turret = ShipPrefab(n + " Turret", n.ToLower() + "_turret", global::Ship.Class.Turret, ShipAi.ShipRole.Tank, 0, 100, 50, 0.6f);
		race.mothershipPrefabs = new[] { mothership, mothership, mothership };
		race.turretPrefabs = new[] { turret, turret, turret };
		race.racialPowers = new[] { powers[id * 2], powers[id * 2 + 1] };
		race.fleetNameRandomizer = ScriptableObject.CreateInstance<NameRandomizer>();
		race.fleetNameRandomizer.prefixes = new[] { new RandomTextEntry { value = n, useSuffix = true } };
		race.fleetNameRandomizer.suffixes = new[] { new RandomTextEntry { value = "Vanguard" }, new RandomTextEntry { value = "Armada" }, new RandomTextEntry { value = "Strike Group" } };
		race.bonusLootMod = new float[System.Enum.GetValues(typeof(MapNode.Type)).Length];
		for (int i = 0; i < race.bonusLootMod.Length; i++) race.bonusLootMod[i] = 1f;
		return race;
	}

	static Power[] Powers()
	{
		string[,] list =
		{
			{ "maximum_shields", "Shields to Full", "Refills the shields of a ship." },
			{ "weapons_to_full", "Weapons to Full", "A ship's weapons recharge faster for a while." },
			{ "emp_pulse", "EMP Pulse", "Knocks out the shields of enemies around a ship." },
			{ "concentrate_firepower", "Concentrate Firepower", "A ship deals more damage for a while." },
			{ "adrenal_glands", "Adrenal Glands", "Ships around one move and fire faster for a while." },
			{ "crystal_web", "Crystal Web", "Slows the enemies around a ship." },
			{ "vent_engines", "Vent Engines", "A ship moves faster for a while." },
			{ "hack_attack", "Hack", "Takes over the weapons of an enemy ship for a while." },
		};
		var result = new Power[list.GetLength(0)];
		for (int i = 0; i < result.Length; i++)
		{
			Power power = ScriptableObject.CreateInstance<Power>();
			power.name = list[i, 1];
			power.id = list[i, 0];
			power.powerName = list[i, 1];
			power.description = list[i, 2];
			power.effects = new PowerEffect[0];
			power.requiredTraits = new List<Ship.Trait>();
			power.icon = Sprite.Blank(list[i, 0]);
			power.orderCost = 2;
			power.duration = 10;
			power.cooldown = 20;
			result[i] = power;
		}
		return result;
	}
}
