// Battle data: map parameters with their terrain and capture point prefabs, the game modes' data, and the player
// object. The AI's difficulties and ship rigs are in AiRigs.cs.
using System.Collections.Generic;
using UnityEngine;

public static partial class GameData
{
	public static GameObject capturePointPrefab;
	public static TerrainEntry[] terrain;

	static List<MapParameters> Maps()
	{
		capturePointPrefab = CapturePoint();
		terrain = new[]
		{
			new TerrainEntry { type = TerrainInfo.Type.Asteroid, entries = new[] { Terrain<Asteroid>("Asteroid", 1.5f, false), Terrain<Asteroid>("LargeAsteroid", 2.5f, false) } },
			new TerrainEntry { type = TerrainInfo.Type.Dust, entries = new[] { Terrain<DustCloud>("DustCloud", 3f, true) } },
			new TerrainEntry { type = TerrainInfo.Type.AsteroidField, entries = new[] { Terrain<AsteroidCloud>("AsteroidField", 3f, true) } },
			new TerrainEntry { type = TerrainInfo.Type.Tutorial, entries = new[] { Terrain<Asteroid>("TutorialAsteroid", 2f, false) } },
		};
		return new List<MapParameters>
		{
			Map("Asteroid Belt", 1, 2, 0.004f, 0.5f, 0.2f, 0.2f),
			Map("Dust Nebula", 1, 2, 0.004f, 0.2f, 0.6f, 0.1f),
			Map("Open Space", 1, 3, 0.001f, 0.4f, 0.3f, 0.2f),
			Map("Tutorial", 0, 0, 0, 0, 0, 0),
		};
	}

	static MapParameters Map(string name, int minPoints, int maxPoints, float density, float asteroids, float dust, float fields)
	{
		MapParameters map = ScriptableObject.CreateInstance<MapParameters>();
		map.name = name;
		map.mapName = name;
		map.spawnZoneClearingSize = 2;
		map.minCapturePointsPerPlayer = minPoints;
		map.maxCapturePointsPerPlayer = maxPoints;
		map.minMapPercentBetweenCapture = 0.12f;
		map.minMapPercentBetweenSpawns = 0.3f;
		map.minDistanceBetweenTerrain = 2;
		map.terrainDensity = density;
		map.terrainInfo = new List<TerrainInfo>
		{
			new TerrainInfo { type = TerrainInfo.Type.Asteroid, chance = asteroids },
			new TerrainInfo { type = TerrainInfo.Type.Dust, chance = dust },
			new TerrainInfo { type = TerrainInfo.Type.AsteroidField, chance = fields },
		};
		return map;
	}

	static GameObject Terrain<T>(string name, float radius, bool trigger) where T : TerrainPiece
	{
		var go = new GameObject(name);
		// A cloud, a trigger, has its own layer, which the A* graph does not block: ships fly into it.
		go.layer = LayerMask.NameToLayer(trigger ? "Cloud" : "Terrain");
		var col = go.AddComponent<CircleCollider2D>();
		col.radius = radius;
		col.isTrigger = trigger;
		Make.Sprite(go, name);
		go.AddComponent<T>().radius = radius;
		if (typeof(T) == typeof(Asteroid)) go.AddComponent<SpawnPoolPrefabOnDisable>().prefab = AsteroidBreak();
		return go;
	}

	/// <summary>The sound an asteroid leaves as it breaks up, gone when its clip has played.</summary>
	static GameObject AsteroidBreak()
	{
		var go = new GameObject("AsteroidBreak");
		go.AddComponent<AudioSource>().clip = AudioClip.Create("AsteroidBreak", 44100, 1, 44100, false);
		go.AddComponent<DestroyAfterAudioClip>();
		return go;
	}

	/// <summary>A capture point: the zone's trigger on the zone layer and its capture bar.</summary>
	static GameObject CapturePoint()
	{
		var go = new GameObject("CapturePoint");
		go.layer = LayerMask.NameToLayer("Zone");
		var col = go.AddComponent<CircleCollider2D>();
		col.radius = 2.5f;
		col.isTrigger = true;
		Make.Sprite(go, "CapturePoint");
		var zone = go.AddComponent<CaptureZone>();
		zone.amountToCapture = 10;
		zone.captureRatePerShip = 1;
		var bar = Make.Object("CaptureBar", go.transform);
		bar.AddComponent<SpriteRenderer>().enabled = false;
		bar.AddComponent<_2dxFX_EnergyBar>();
		bar.AddComponent<CaptureZoneUI>();
		// In map view an icon stands in for the ring and its bar.
		go.AddComponent<DisableOnMapView>();
		var view = go.AddComponent<SwitchObjectOnMapView>();
		view.normalObject = bar;
		view.mapObject = Make.Object("CaptureIcon", go.transform);
		Make.Sprite(view.mapObject);
		return go;
	}

	static GameModeData[] Modes()
	{
		// Faction 0 starts at the bottom or on the left; ships face along +x, so 90 faces up.
		return new[]
		{
			Mode(GameMode.Type.Battle, 0.15f, 0.15f, 7, 90, 270),
			Mode(GameMode.Type.Tutorial, 0.15f, 0.15f, 7, 90, 270),
		};
	}

	static GameModeData Mode(GameMode.Type type, float attackRate, float defendRate, float minutes, float rotation0, float rotation1)
	{
		GameModeData data = ScriptableObject.CreateInstance<GameModeData>();
		data.name = type + "Mode";
		data.type = type;
		data.attackingRespawnRate = attackRate;
		data.defendingRespawnRate = defendRate;
		data.timeLimit = minutes;
		data.spawnPointRotations = new[] { rotation0, rotation1 };
		return data;
	}

	/// <summary>The player object: one per side of a battle.</summary>
	static GameObject Player()
	{
		var go = new GameObject("GamePlayer");
		go.AddComponent<Player>();
		var controller = go.AddComponent<PlayerFleetController>();
		controller.fleet = fleet;
		controller.ships = new List<Ship>();
		go.AddComponent<FleetAiHandler>();
		return go;
	}
}
