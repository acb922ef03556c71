// The campaign's data as the Campaign scene's inspectors hold it: the CampaignConfig, CampaignAiConfig and
// CampaignUiConfig values, the research paths, map node special properties and campaign orders (served from
// Resources/CampaignOrders), and the prefabs the campaign instantiates: map node, campaign fleet with its AI rig and
// behaviour tree, sight range, fog light, map alerts, highlights, research entries and the event popup alert.
using System;
using System.Collections.Generic;
using System.Linq;
using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Representation;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the campaign's config components, ScriptableObject assets and prefabs in code. Config,
/// AiConfig and UiConfig each add their component to the given GameObject and return it filled.
/// </summary>
public static class CampaignData
{
	// Race.Type order: the fleet tints by race.
	static readonly Color[] raceColors = { new Color(0.3f, 0.5f, 1f), new Color(1f, 0.85f, 0.3f), new Color(0.4f, 0.9f, 0.4f), new Color(0.9f, 0.3f, 0.3f), Color.grey, Color.white };

	public static CampaignConfig Config(GameObject go)
	{
		var config = go.AddComponent<CampaignConfig>();
		// Six offsets to the right of and below a node, on a 0.6 grid: x is 0.8, 1.4 or 2, and y
		// is -0.8 or -1.4.
		config.selectionOffset = new[] { new Vector3(0.8f, -0.8f), new Vector3(1.4f, -0.8f), new Vector3(0.8f, -1.4f), new Vector3(1.4f, -1.4f), new Vector3(2f, -0.8f), new Vector3(2f, -1.4f) };
		config.startingCredits = 300;
		config.costPerFleetPoint = 10;
		config.upkeepPerFleetPoint = 1;
		config.numSystems = 25;
		config.maxExtraForDefense = 5;
		config.maxResearchChoices = 3;
		config.pirateMin = 3;
		config.pirateMax = 15;
		config.minNodeDistance = 4;
		config.maxNodeDistance = 9;
		config.baseDefenseDistance = 9;
		// The chained assignment sets both edges to 1.
		config.mapEdgeAmountX = config.mapEdgeAmountY = 1;
		config.homeworldSpawnDistance = 9;
		config.controlCutoff = 0.5f;
		config.controlRangeMod = 1;
		config.autoBattleVariance = 0.1f;
		config.neutralAttackScore = 2;
		config.factionAttackScore = 1;
		config.emptyTerrainAttackScore = 0;
		config.usefulTerrainAttackScore = 2;
		config.emptyTypeAttackScore = 0;
		config.usefulTypeAttackScore = 1;
		config.attackScoreVariance = 0.5f;
		config.attritionVariation = 0.2f;
		config.cutoffForDestruction = 1;
		config.insurgencyBonusVision = 1.25f;
		config.lowRankResearchChance = 0.6f;
		config.highRankResearchChance = 0.3f;
		config.nonCriticalResearchMod = 0.5f;
		config.areaControlledDistance = 9;
		config.pirateChance = 0.3f;
		config.distressChance = 0.3f;
		config.distressAmbushChance = 0.5f;
		config.distressResearchChance = 0.3f;
		config.distressCreditsPerFleetPoint = 10;
		config.pirateStrengthVariation = 0.2f;
		config.hiddenSensorRange = 1.5f;
		config.unknownSprite = Sprite.Blank("Unknown");
		config.emptyNodeSprite = Sprite.Blank("EmptySpace");
		// Falls linearly from 1 at 0 to 0 at 20, so at 10 it reads 0.5.
		config.raceFalloff = AnimationCurve.Linear(0, 1, 20, 0);
		// Rises linearly from 0 to 3 over 0 to 20, so a distance of 10 costs 1.5.
		config.attackDistancePenalty = AnimationCurve.Linear(0, 0, 20, 3);
		// Keyframes built from time and value alone have flat tangents, so these curves ease
		// between keys, and halfway between two keys they give the keys' mean.
		config.strengthDifferencePenalty = new AnimationCurve(new Keyframe(-1, -1), new Keyframe(0, 0), new Keyframe(1, 3));
		// An even match gives 0.5, a margin of 0.5 gives 0.75, and a margin of 1 gives 1.
		config.chanceToWinAttack = new AnimationCurve(new Keyframe(-1, 0), new Keyframe(0, 0.5f), new Keyframe(1, 1));
		// Read at the other side's margin over this one: a side facing a much weaker one loses a tenth of its strength.
		config.attritionFromDifference = new AnimationCurve(new Keyframe(-1, 0.1f), new Keyframe(0, 0.4f), new Keyframe(1, 0.8f));
		// With a single key, the curve reads 1 at every time.
		config.fleetBattleDeathSpread = new AnimationCurve(new Keyframe(0, 1));
		// Reads 3 at the homeworld and rises to 12 at distance 40, so at 20 it reads 7.5.
		config.pirateStrengthFromHomeworldDistance = AnimationCurve.Linear(0, 3, 40, 12);
		// MapNode.TerrainType order; empty space has no art of its own.
		config.terrainTypeSprites = new[] { Sprite.Blank("Planetary"), Sprite.Blank("Asteroid"), Sprite.Blank("Nebula"), null, Sprite.Blank("Blackhole") };
		// Names, sprites and chances all share MapNode.TerrainType order.
		config.terrainTypeNames = new[] { "Planetary", "Asteroid Field", "Nebula", "Empty Space", "Black Hole" };
		// The five chances add up to 1.
		config.terrainChance = new[] { 0.3f, 0.2f, 0.15f, 0.3f, 0.05f };
		// One 1 per race, so no race starts stronger.
		config.raceStrength = new[] { 1f, 1f, 1f, 1f };
		// MapNode.Type order: Base, Planet, Mine, Empty, Graveyard, Homeworld, Research.
		config.typeInfo = new[]
		{
			Info(new[] { "Outpost", "Fortress", "Citadel" }, new[] { 5, 10, 15 }, new[] { 0, 0, 0 }, new[] { 5, 8, 12 }, new[] { 60, 120, 180 }, new[] { 20, 30, 40 }),
			Info(new[] { "Colony", "Settlement", "Metropolis" }, new[] { 15, 25, 35 }, new[] { 2, 4, 6 }, new[] { 4, 6, 8 }, new[] { 80, 160, 240 }, new[] { 30, 45, 60 }),
			Info(new[] { "Mine", "Deep Mine", "Strip Mine" }, new[] { 10, 15, 20 }, new[] { 0, 0, 0 }, new[] { 2, 4, 6 }, new[] { 50, 100, 150 }, new[] { 20, 30, 40 }),
			Info(new[] { "No Structure" }, new[] { 0 }, new[] { 0 }, new[] { 0 }, new[] { 0, 0 }, new[] { 0 }),
			Info(new[] { "Pirate Base" }, new[] { 0 }, new[] { 0 }, new[] { 0 }, new[] { 0, 0 }, new[] { 50 }),
			Info(new[] { "Homeworld" }, new[] { 30 }, new[] { 10 }, new[] { 10 }, new[] { 0, 0 }, new[] { 100 }),
			Info(new[] { "Lab", "Institute", "Observatory" }, new[] { 0, 0, 0 }, new[] { 5, 10, 15 }, new[] { 2, 4, 6 }, new[] { 60, 120, 180 }, new[] { 20, 30, 40 }),
		};
		// Research paths and specials are fresh ScriptableObject instances on each call.
		config.researchPaths = ResearchPaths();
		config.emptySpecial = Special("none", "None", 0, Color.white);
		// emptySpecial is not part of mapNodeSpecialProperties, and it is marked empty.
		config.emptySpecial.empty = true;
		config.mapNodeSpecialProperties = SpecialProperties();

		// Orders() runs before any lookup so that the order assets exist. First throws
		// InvalidOperationException when an id is missing, so every id used here must be among
		// those Orders registers.
		var orders = Orders();
		Func<string, CampaignOrder> order = id => orders.First(o => o.orderId == id);
		config.defaultFleetOrders = new[] { order("defend"), order("refit") };
		// Race.Type order: Deism teleports, Drudge splits its fleets.
		config.raceSpecialFleetOrders = new[] { null, order("teleport"), order("mitosis"), null, null, null };
		config.defaultMapNodeOrders = new[] { order("purchase_ships"), order("purchase_building") };

		config.mapNodeObjectPrefab = MapNodePrefab();
		config.campaignFleetAiPrefab = FleetAiPrefab();
		config.campaignFleetPrefab = FleetPrefab();
		config.campaignSightRangePrefab = Asset(() => SpriteObject("MoveRange", null));
		return config;
	}

	public static CampaignAiConfig AiConfig(GameObject go)
	{
		var ai = go.AddComponent<CampaignAiConfig>();
		ai.buildFleetChance = 0.7f;
		ai.buildBuildingsWhenFleetUnavailableChance = 0.3f;
		ai.fleetScoreMod = 1;
		ai.desireForFleets = ai.desireForResearch = ai.desireForBuilding = 1;
		ai.retreatPercent = 0.3f;
		// Seven entries in MapNode.Type order: the homeworld scores 10, above a planet's 4 and a
		// base's 3.
		ai.scoreForStructure = new[] { 3f, 4f, 2f, 0f, 0f, 10f, 2f };
		ai.defenderBonusForAutoresolve = new[] { 1f, 1f, 1f, 1f, 1f, 1f, 1f };
		// The buildable types leave out Empty, Graveyard and Homeworld.
		ai.buildableTypes = new[] { MapNode.Type.Base, MapNode.Type.Planet, MapNode.Type.Mine, MapNode.Type.Research };
		// Paired by index with aiDifficultyName: Easy 0.75, Normal 1, Hard 1.5.
		ai.aiDifficultyEconomyMod = new[] { 0.75f, 1f, 1.5f };
		ai.aiDifficultyName = new[] { "Easy", "Normal", "Hard" };
		ai.scoreForBasePerNodeAwayFromProduction = 1;
		ai.scoreForMine = 2;
		ai.modifierChangeForMine = 3;
		ai.scoreForResearch = 2;
		ai.modifierChangeForResearch = 3;
		ai.scoreForPlanet = 3;
		ai.modifierChangeForPlanetIncome = 1;
		ai.modifierChangeForPlanetResearch = 1;
		// There is one key, so the modifier is 1 at every distance.
		ai.distanceFromHomeworldBuildModifier = new AnimationCurve(new Keyframe(0, 1));
		return ai;
	}

	public static CampaignUiConfig UiConfig(GameObject go)
	{
		var ui = go.AddComponent<CampaignUiConfig>();
		ui.lineOffset = 0.6f;
		ui.lineDrawSpeed = 1;
		ui.emptyNodeSight = 5;
		ui.fleetOffset = new Vector3(0.8f, -0.8f);
		// This single-key curve, like forgivenessRate, reads 1 at every time.
		ui.shipTouchScaleCurve = new AnimationCurve(new Keyframe(0, 1));
		ui.lineDrawCurve = AnimationCurve.Linear(0, 0, 1, 1);
		ui.forgivenessRate = new AnimationCurve(new Keyframe(0, 1));
		// The move, attack and teleport lines share width 4 and differ only in color.
		ui.campaignMoveLineInfo = new LineInfo { lineWidth = 4, color = Color.cyan };
		ui.campaignMoveAttackInfo = new LineInfo { lineWidth = 4, color = Color.red };
		ui.campaignTeleportInfo = new LineInfo { lineWidth = 4, color = Color.magenta };
		ui.fogOfWarLightPrefab = Asset(() => new GameObject("SightArea"));
		ui.nodeSelectionPrefab = Highlight("NodeHighlight");
		ui.nodeBuildHighlightPrefab = Highlight("BuildHighlight");
		ui.nodLostHighlightPrefab = Highlight("AlertHighlight");
		ui.battlePopup = Asset(() => SpriteObject("BattleMarker", null));
		ui.distressPopup = Asset(() => SpriteObject("DistressMarker", null));
		// One prefab object serves all four alert kinds.
		ui.conquerAlertPrefab = ui.lootAlertPrefab = ui.buildStructureAlertPrefab = ui.buildFleetAlertPrefab = MapAlertPrefab();
		ui.popupAlertPrefab = PopupAlertPrefab();
		ui.campaignResearchEntryPrefab = ResearchEntryPrefab();
		CampaignEconomyUi.Prefabs(ui);
		ui.popups = Popups();
		return ui;
	}

	/// <summary>
	/// Every array is indexed by rank, with arguments in the order names, income, research,
	/// defence, cost, loot. Planet at index 1 (Settlement) gives 25 credits and 4 research, has
	/// defence 6, costs 160 and loots 45. A name like "Deep Mine" yields the description "A deep
	/// mine." and the action text "Deep Mine built".
	/// </summary>
	static MapNodeInfo Info(string[] names, int[] income, int[] research, int[] defence, int[] cost, int[] loot)
	{
		return new MapNodeInfo
		{
			icons = names.Select(n => Sprite.Blank(n)).ToArray(),
			creditIncome = income,
			researchIncome = research,
			structureNames = names,
			descriptions = names.Select(n => "A " + n.ToLowerInvariant() + ".").ToArray(),
			actionDescriptions = names.Select(n => n + " built").ToArray(),
			lootAmount = loot,
			maxDefensiveAmount = defence,
			buildCost = cost,
		};
	}

	// FleetSize, SightRange and FleetMovement start unlocked (their values are read at the current level), and so does
	// the first rank of each structure.
	static ResearchPath[] ResearchPaths()
	{
		// Nine paths. FleetMovement and SightRange carry float values per rank (Warp Drive 10, 12,
		// 14), and the others carry int values. Only Planetary Shields starts locked, costing 30,
		// 60 and 90.
		return new[]
		{
			Path(ResearchPath.Type.FleetMovement, "Warp Drive", true, null, new[] { 10f, 12f, 14f }),
			Path(ResearchPath.Type.SightRange, "Sensors", true, null, new[] { 9f, 11f, 13f }),
			Path(ResearchPath.Type.FleetSize, "Fleet Command", true, new[] { 10, 15, 20 }, null),
			Path(ResearchPath.Type.ShipUnlocks, "Shipyards", true, new[] { 0, 1, 2 }, null),
			Path(ResearchPath.Type.MineImprovement, "Mining", true, new[] { 0, 1, 2 }, null),
			Path(ResearchPath.Type.LabImprovement, "Science", true, new[] { 0, 1, 2 }, null),
			Path(ResearchPath.Type.PlanetImprovement, "Colonization", true, new[] { 0, 1, 2 }, null),
			Path(ResearchPath.Type.BaseImprovement, "Fortification", true, new[] { 0, 1, 2 }, null),
			Path(ResearchPath.Type.StructureDefense, "Planetary Shields", false, new[] { 2, 4, 6 }, null),
		};
	}

	/// <summary>
	/// Every path has three ranks named from the base, e.g. "Sensors I" to "Sensors III".
	/// firstUnlocked gives costs of 0, 40 and 80 and a startingUnlocks array holding a single true,
	/// which covers the first rank only. Otherwise the costs are 30, 60 and 90 and nothing starts
	/// unlocked. A null ints or floats becomes an empty array.
	/// </summary>
	static ResearchPath Path(ResearchPath.Type type, string name, bool firstUnlocked, int[] ints, float[] floats)
	{
		var path = ScriptableObject.CreateInstance<ResearchPath>();
		path.name = type.ToString();
		path.type = type;
		path.researchNames = new[] { name + " I", name + " II", name + " III" };
		path.researchDescriptions = path.researchNames.Select(n => "Unlocks " + n + ".").ToArray();
		path.researchCosts = firstUnlocked ? new[] { 0, 40, 80 } : new[] { 30, 60, 90 };
		path.researchRank = new[] { 1, 2, 3 };
		path.startingUnlocks = firstUnlocked ? new[] { true } : new bool[0];
		path.intValues = ints ?? new int[0];
		path.floatValues = floats ?? new float[0];
		return path;
	}

	static MapNodeSpecialProperty[] SpecialProperties()
	{
		// Each special lists the terrain it may appear on and carries its own chance, e.g. 0.15
		// for Rich Asteroids.
		var rich = Special("rich_asteroids", "Rich Asteroids", 0.15f, Color.yellow, MapNode.TerrainType.Asteroid, MapNode.TerrainType.Nebula);
		// Modifiers are fractions: 0.5 shows as +50%, and -0.25 as -25%.
		rich.incomeModifier = 0.5f;
		rich.effectDescription = "+50% income";
		var ruins = Special("ancient_ruins", "Ancient Ruins", 0.15f, Color.cyan, MapNode.TerrainType.Nebula, MapNode.TerrainType.Blackhole);
		ruins.researchModifier = 0.5f;
		ruins.effectDescription = "+50% research";
		var shipyard = Special("derelict_shipyard", "Derelict Shipyard", 0.1f, Color.green, MapNode.TerrainType.Planetary, MapNode.TerrainType.Asteroid);
		shipyard.allowsBuildingShips = true;
		shipyard.effectDescription = "Fleets can be built here";
		// The only negative special, and the only one limited to a single terrain.
		var toxic = Special("toxic_atmosphere", "Toxic Atmosphere", 0.1f, Color.red, MapNode.TerrainType.Planetary);
		toxic.negativeEffect = true;
		toxic.stopsColonization = true;
		toxic.incomeModifier = -0.25f;
		toxic.effectDescription = "No colonies, -25% income";
		return new[] { rich, ruins, shipyard, toxic };
	}

	static MapNodeSpecialProperty Special(string id, string name, float chance, Color color, params MapNode.TerrainType[] terrain)
	{
		var special = ScriptableObject.CreateInstance<MapNodeSpecialProperty>();
		// The asset name and the id are the same string, and the description is the display name
		// with a full stop.
		special.name = special.id = id;
		special.displayName = name;
		special.description = name + ".";
		special.displayIcon = Sprite.Blank(id);
		special.displayColor = color;
		special.chance = chance;
		special.allowedTypes = terrain.ToList();
		return special;
	}

	/// <summary>The order assets of Resources/CampaignOrders, registered once per engine.</summary>
	public static CampaignOrder[] Orders()
	{
		// A LoadAll count of zero decides whether the seven orders are made, and the array
		// returned comes from a second LoadAll after that.
		if (Resources.LoadAll<CampaignOrder>("CampaignOrders").Length == 0)
		{
			// Refit and purchase_ships share these node types, and each order receives its own
			// list through ToList.
			var repairNodes = new[] { MapNode.Type.Base, MapNode.Type.Planet, MapNode.Type.Homeworld };
			var buildTerrain = new[] { MapNode.TerrainType.Planetary, MapNode.TerrainType.Asteroid, MapNode.TerrainType.Nebula, MapNode.TerrainType.Blackhole };
			var buildNodes = new[] { MapNode.Type.Empty, MapNode.Type.Base, MapNode.Type.Planet, MapNode.Type.Mine, MapNode.Type.Research };
			// Move, teleport, defend and mitosis get empty terrain and node lists.
			Order("move", "Move", "Moving", null, null);
			Order("teleport", "Teleport", "Teleporting", null, null);
			Order("defend", "Defend", "Defending", null, null);
			Order("refit", "Refit", "Refitting", null, repairNodes);
			Order("mitosis", "Mitosis", "Splitting", null, null);
			Order("purchase_ships", "Build Fleet", "Building fleet", null, repairNodes);
			Order("purchase_building", "Build Structure", "Building", buildTerrain, buildNodes);
		}
		return Resources.LoadAll<CampaignOrder>("CampaignOrders");
	}

	static void Order(string id, string name, string adjective, MapNode.TerrainType[] terrain, MapNode.Type[] types)
	{
		var order = ScriptableObject.CreateInstance<CampaignOrder>();
		// The asset name and orderId match, and the same id also gives the icon and the
		// CampaignOrders/ resource path.
		order.name = order.orderId = id;
		order.orderName = name;
		order.orderAdjective = adjective;
		order.icon = Sprite.Blank(id);
		order.allowedTerrain = terrain != null ? terrain.ToList() : new List<MapNode.TerrainType>();
		order.allowedNodeTypes = types != null ? types.ToList() : new List<MapNode.Type>();
		Host.AddResource("CampaignOrders/" + id, order);
	}

	// One popup per CampaignEventPopup.Type, with its hint text.
	static CampaignEventPopup[] Popups()
	{
		// Walks every CampaignEventPopup.Type value in enum order.
		var popups = new List<CampaignEventPopup>();
		foreach (CampaignEventPopup.Type type in Enum.GetValues(typeof(CampaignEventPopup.Type)))
		{
			// Puts a space before each capital after the first character, so SelectHomeworld
			// becomes "Select Homeworld".
			string words = string.Concat(type.ToString().Select((c, i) => i > 0 && char.IsUpper(c) ? " " + c : c.ToString()));
			// The same spaced words serve as both side and panel text, and only SelectHomeworld
			// and ConstructFleet stay until interaction.
			popups.Add(new CampaignEventPopup
			{
				type = type,
				icon = Sprite.Blank(type.ToString()),
				sidePopupText = words,
				panelPopupText = words,
				remainsUntilInteraction = type == CampaignEventPopup.Type.SelectHomeworld || type == CampaignEventPopup.Type.ConstructFleet,
			});
		}
		return popups.ToArray();
	}

	// ---- prefabs ----

	static GameObject Asset(Func<GameObject> build)
	{
		// go is set inside the lambda passed to Host.Assets and returned as that call leaves it,
		// so it stays null if build never runs.
		GameObject go = null;
		Host.Assets(() => go = build());
		return go;
	}

	static GameObject SpriteObject(string name, Transform parent, string sprite = "")
	{
		var go = Make.Object(name, parent);
		var sr = go.AddComponent<SpriteRenderer>();
		// The default "" uses the object's own name as the sprite, null leaves no sprite, and any
		// other string names the sprite, e.g. SpriteObject("Fleet", t, "Frigate") gets Frigate.
		sr.sprite = sprite == null ? null : Sprite.Blank(sprite == "" ? name : sprite);
		return go;
	}

	static GameObject Inactive(GameObject go)
	{
		// Returns the same object, so the call can wrap a construction inline.
		go.SetActive(false);
		return go;
	}

	static GameObject MapNodePrefab()
	{
		return Asset(() =>
		{
			// The node takes taps on the touch layer (Default); its structure art stays drawn on MapGraphics for empty space.
			int mapLayer = LayerMask.NameToLayer("MapGraphics");
			var go = new GameObject("MapNode");
			// Taps land within a radius of 1.2 around the node's centre.
			go.AddComponent<CircleCollider2D>().radius = 1.2f;
			var node = go.AddComponent<MapNodeObject>();
			var structure = SpriteObject("Structure", go.transform, null);
			structure.layer = mapLayer;
			// Only the structure renderer goes into typeSpriteRenderers, and Glow alone is in
			// renderersToColor.
			node.typeSpriteRenderers = new[] { structure.GetComponent<SpriteRenderer>() };
			node.renderersToColor = new[] { SpriteObject("Glow", go.transform, null).GetComponent<SpriteRenderer>() };
			node.terrainSpriteRenderer = SpriteObject("Terrain", go.transform, null).GetComponent<SpriteRenderer>();
			node.boxRenderer = SpriteObject("Box", go.transform, null).GetComponent<SpriteRenderer>();
			// Special and the selection and build markers start inactive, while Box, Terrain and
			// Glow start active.
			node.specialPropertyRenderer = Inactive(SpriteObject("Special", go.transform, null)).GetComponent<SpriteRenderer>();
			node.selectionIndicator = Inactive(SpriteObject("Selected", go.transform));
			node.selectionBox = Inactive(Make.Object("SelectionBox", go.transform));
			node.canBuildIcon = Inactive(SpriteObject("CanBuild", go.transform));
			node.canUpgradeIcon = Inactive(SpriteObject("CanUpgrade", go.transform));
			node.canBuildFleet = Inactive(SpriteObject("CanBuildFleet", go.transform));
			node.boxHighlight = Inactive(Make.Object("BoxHighlight", go.transform));
			// The strength text sits 1.2 below the node centre, at the collider's edge.
			node.strengthText = Make.Object("Strength", go.transform, new Vector3(0, -1.2f)).AddComponent<TextMesh>();
			node.boxColorMultiplier = 0.6f;
			node.highlightColorMultiplier = 0.8f;
			node.startingSize = 1;
			return go;
		});
	}

	static GameObject FleetPrefab()
	{
		return Asset(() =>
		{
			var go = new GameObject("CampaignFleet");
			go.AddComponent<CampaignFleet>();
			var view = go.AddComponent<CampaignFleetView>();
			view.fleetAppearance = SpriteObject("Fleet", go.transform, "Frigate").GetComponent<SpriteRenderer>();
			// The fleet sprite scales from 0.6 to 1.5 along ScaleWithCampaignZoom's curve.
			view.fleetAppearance.gameObject.AddComponent<ScaleWithCampaignZoom>().type = AnimationCurve.Linear(0, 0.6f, 1, 1.5f);
			view.strengthBackground = SpriteObject("StrengthBackground", go.transform, null).GetComponent<SpriteRenderer>();
			view.strengthText = Make.Object("Strength", go.transform, new Vector3(0, -0.6f)).AddComponent<TextMesh>();
			view.actionAvailableObject = SpriteObject("ActionAvailable", go.transform);
			view.frigateSprite = Sprite.Blank("Frigate");
			view.cruiserSprite = Sprite.Blank("Cruiser");
			view.capitalSprite = Sprite.Blank("Capital");
			// The static raceColors array itself is assigned here, not a copy.
			view.raceColors = raceColors;
			view.hasActedColor = Color.grey;
			var selection = Make.Object("Selection", go.transform);
			view.selectionObject = selection;
			selection.AddComponent<CampaignFleetSelection>().selectionIndicator = Inactive(SpriteObject("FleetSelected", selection.transform));
			// The move range object has no sprite.
			go.AddComponent<CampaignMapSight>().moveRangeObject = SpriteObject("FleetMoveRange", go.transform, null);
			return go;
		});
	}

	/// <summary>
	/// The campaign fleet's AI rig: its tree reads the fleet into working memory, then reinforces when weak at a repair
	/// node, answers a threat next to its target, heads for its target, drops a reached target, or else garrisons;
	/// every branch ends in an order or a used action, so each fleet acts once a turn.
	/// </summary>
	static GameObject FleetAiPrefab()
	{
		// Each variable names a memory item. The constraints below read fleetHealth, canRepair,
		// hasTarget and atTarget by the same strings, so renaming one means changing both.
		var variables = new CampaignDetermineVariables
		{
			fleetStrength = Expression.Variable("fleetStrength"),
			fleetHealth = Expression.Variable("fleetHealth"),
			fleetRace = Expression.Variable("fleetRace"),
			targetRace = Expression.Variable("targetRace"),
			hasTarget = Expression.Variable("hasTarget"),
			atTarget = Expression.Variable("atTarget"),
			purpose = Expression.Variable("purpose"),
			canRepair = Expression.Variable("canRepair"),
		};
		// Built once, outside the Asset lambda, and handed to the rig there. The selector tries
		// its branches in order and stops at the first that succeeds. A fleet at health 0.4 that
		// canRepair takes reinforce even when it has a target, while at 0.6 it goes on to defend
		// and the later branches. Once atTarget is true, the attack constraint fails and arrived
		// is tried next.
		var tree = BTAsset.Create("CampaignFleetAi", new BTSequence(
			new BTAction(variables),
			new BTSelector(
				new BTConstraint(m => m.GetItem<float>("fleetHealth") < 0.5f && m.GetItem<bool>("canRepair"), new BTAction(new CampaignGarrisonTarget())) { name = "reinforce" },
				new BTSequence(new BTAction(new CampaignAttemptDefendTarget()), new BTAction(new CampaignMoveToTarget())) { name = "defend" },
				new BTConstraint(m => m.GetItem<bool>("hasTarget") && !m.GetItem<bool>("atTarget"), new BTAction(new CampaignAttackTarget()), new BTAction(new CampaignMoveToTarget())) { name = "attack" },
				new BTConstraint(m => m.GetItem<bool>("atTarget"), new BTAction(new CampaignRemoveTarget())) { name = "arrived" },
				new BTAction(new CampaignGarrisonTarget()))));
		return Asset(() =>
		{
			var rig = new GameObject("CampaignFleetAiRig").AddComponent<AIRig>();
			rig.AI.BehaviorTree = tree;
			return rig.gameObject;
		});
	}

	static GameObject Highlight(string name)
	{
		return Asset(() =>
		{
			var go = SpriteObject(name, null);
			// Every highlight, including the three that UiConfig uses, gets a timeToLive of 2 on
			// DestroyAfterDelay.
			go.AddComponent<DestroyAfterDelay>().timeToLive = 2;
			return go;
		});
	}

	static GameObject MapAlertPrefab()
	{
		return Asset(() =>
		{
			var go = Ui.Object("MapAlert", null);
			var alert = go.AddComponent<CampaignMapAlert>();
			alert.text = Ui.Text(go.transform, "MapAlertText");
			alert.icon = Ui.Image(go.transform, "MapAlertIcon");
			alert.timeToLive = 1.5f;
			// x stays 0 while y runs from 0 to 1 and opacity from 1 to 0, so at time 0.5 the alert
			// is at y 0.5 and half faded.
			alert.xPath = new AnimationCurve(new Keyframe(0, 0));
			alert.yPath = AnimationCurve.Linear(0, 0, 1, 1);
			alert.opacity = AnimationCurve.Linear(0, 1, 1, 0);
			return go;
		});
	}

	static GameObject ResearchEntryPrefab()
	{
		return Asset(() =>
		{
			// Made with a null label, and its own Image becomes the entry's background.
			var button = Ui.Button(null, "ResearchEntry", null);
			var entry = button.gameObject.AddComponent<CampaignResearchEntry>();
			entry.background = button.GetComponent<Image>();
			entry.researchName = Ui.Text(button.transform, "ResearchName");
			entry.researchCost = Ui.Text(button.transform, "ResearchEntryCost");
			entry.turnsTakenText = Ui.Text(button.transform, "ResearchEntryTurns");
			entry.availableColor = Color.white;
			entry.selectedColor = Color.cyan;
			button.gameObject.AddComponent<LayoutElement>().minHeight = 40;
			// A click calls the entry's Select.
			button.onClick.AddPersistentListener(entry, "Select");
			return button.gameObject;
		});
	}

	static GameObject PopupAlertPrefab()
	{
		return Asset(() =>
		{
			var go = Ui.Object("PopupAlert", null);
			go.AddComponent<LayoutElement>().preferredHeight = 60;
			var alert = go.AddComponent<EventPopupAlert>();
			var visual = Ui.Object("AlertVisual", go.transform);
			visual.AddComponent<UiFollowMouse>().maxMove = new Vector2(200, 0);
			var tween = visual.AddComponent<TweenUiContinousOnEnable>();
			tween.timeToLoop = 2;
			// A single key at 0 keeps the move curve at 0, looping every 2.
			tween.moveCurve = new AnimationCurve(new Keyframe(0, 0));
			alert.visualComponent = visual;
			alert.popupIcon = Ui.Image(visual.transform, "AlertIcon");
			alert.popupText = Ui.Text(visual.transform, "AlertText");
			alert.extraText = Ui.Text(visual.transform, "AlertExtraText");
			return go;
		});
	}
}
