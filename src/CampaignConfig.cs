/*
 * Holds the campaign's tuning values and exposes them through a static instance that Awake
 * assigns, so GetOrder and GetSpecialProperty only work after Awake has built their lookups. Awake
 * replaces the inspector list of orders with every CampaignOrder loaded from the Resources folder
 * "CampaignOrders", then indexes them by orderId; special properties are indexed by id. The helper
 * methods turn this data into game values: a weighted random terrain, a node's defensive cap, and
 * a pirate strength that depends on distance to the nearest homeworld.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MapNodeInfo
{
    public Sprite[] icons;
    public int[] creditIncome;
    public int[] researchIncome;
    public string[] structureNames;
    public string[] descriptions;
    public string[] actionDescriptions;
    public int[] lootAmount;
    /// <summary>
    /// Read by rank in GetMaxDefensiveStrength, so each entry needs at least rank + 1 values.
    /// </summary>
    public int[] maxDefensiveAmount;
    public int[] buildCost;
}

public class CampaignConfig : MonoBehaviour
{
	public static CampaignConfig instance;

	//Campaign settings
	public Vector3[] selectionOffset;
	public int startingCredits;
	public int costPerFleetPoint;
	public int upkeepPerFleetPoint;
	public int numSystems;
	public int maxExtraForDefense;
	public int maxResearchChoices;
	public int pirateMin;
	public int pirateMax;
	public float minNodeDistance;
	public float maxNodeDistance;
	public float baseDefenseDistance;
	public float mapEdgeAmountX;
	public float mapEdgeAmountY;
	public float homeworldSpawnDistance;
	public float controlCutoff;
	public float controlRangeMod;
	public float autoBattleVariance;
	public float neutralAttackScore;
	public float factionAttackScore;
	public float emptyTerrainAttackScore;
	public float usefulTerrainAttackScore;
	public float emptyTypeAttackScore;
	public float usefulTypeAttackScore;
	public float attackScoreVariance;
	public float attritionVariation;
	public float cutoffForDestruction;
	public float insurgencyBonusVision;
	public float lowRankResearchChance;
	public float highRankResearchChance;
	public float nonCriticalResearchMod;
	public float areaControlledDistance;
	public float pirateChance;
	public float distressChance;
	public float distressAmbushChance;
	public float distressResearchChance;
	public int distressCreditsPerFleetPoint;
	public float pirateStrengthVariation;
	public float hiddenSensorRange;
	public Sprite unknownSprite;
	public Sprite emptyNodeSprite;
	public GameObject mapNodeObjectPrefab;
	public GameObject campaignFleetPrefab;
	public GameObject campaignSightRangePrefab;
	public GameObject campaignFleetAiPrefab;
	public AnimationCurve raceFalloff;
	public AnimationCurve attackDistancePenalty;
	public AnimationCurve strengthDifferencePenalty;
	public AnimationCurve chanceToWinAttack;
	public AnimationCurve attritionFromDifference;
	public AnimationCurve fleetBattleDeathSpread;
	public AnimationCurve pirateStrengthFromHomeworldDistance;
	public Sprite[] terrainTypeSprites;
	public string[] terrainTypeNames;
	public float[] raceStrength;
	/// <summary>
	/// Indexed by (int)MapNode.Type, so the entries must follow the order of that enum.
	/// </summary>
	public MapNodeInfo[] typeInfo;
	/// <summary>
	/// Each entry is the chance for the terrain whose enum value is its index; GetRandomTerrainType
	/// reads them as back-to-back slices of the range 0 to 1.
	/// </summary>
	public float[] terrainChance;
	/// <summary>
	/// Whatever the inspector holds here is replaced in Awake by the loaded assets.
	/// </summary>
	public CampaignOrder[] defaultFleetOrders;
	public CampaignOrder[] raceSpecialFleetOrders;
	public CampaignOrder[] defaultMapNodeOrders;
	public CampaignOrder[] campaignOrders;
	public ResearchPath[] researchPaths;
	public MapNodeSpecialProperty[] mapNodeSpecialProperties;
	public MapNodeSpecialProperty emptySpecial;

    //UI/Debug Settings
    public bool debugShowAllNodes;

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so two orders sharing an orderId, or two special
    /// properties sharing an id, stop Awake partway.
    /// </summary>
    Dictionary<string, CampaignOrder> orderDict;
	Dictionary<string, MapNodeSpecialProperty> specialPropertiesDict = new Dictionary<string, MapNodeSpecialProperty>();

	void Awake()
	{
		instance = this;
		campaignOrders = Resources.LoadAll<CampaignOrder>("CampaignOrders");
		orderDict = new Dictionary<string, CampaignOrder>();
		for (int i = 0; i < campaignOrders.Length; i++)
			orderDict.Add(campaignOrders[i].orderId, campaignOrders[i]);
		for (int i = 0; i < mapNodeSpecialProperties.Length; i++)
			specialPropertiesDict.Add(mapNodeSpecialProperties[i].id, mapNodeSpecialProperties[i]);
	}

	public MapNodeSpecialProperty GetSpecialProperty(string id)
	{
		// Null, empty and unknown ids all give emptySpecial, so callers never receive null from
		// this lookup.
		if (id == null || id == string.Empty)
			return emptySpecial;
		if (specialPropertiesDict.ContainsKey(id))
			return specialPropertiesDict[id];
		return emptySpecial;
	}

	public CampaignOrder GetOrder(string orderName)
	{
		// The indexer throws KeyNotFoundException for a name with no loaded order.
		return orderDict[orderName];
	}

	public MapNode.TerrainType GetRandomTerrainType()
	{
		// With chances {0.5, 0.3, 0.2} and a roll of 0.65: 0.65 is not below 0.5, so the roll
		// becomes 0.15, which is below 0.3 and picks index 1. If the chances add to less than 1, a
		// high roll falls through to Planetary.
		float roll = Random.value;
		for (int i = 0; i < terrainChance.Length; i++)
		{
			if (roll < terrainChance[i])
				return (MapNode.TerrainType)i;
			roll -= terrainChance[i];
		}

		return MapNode.TerrainType.Planetary;
	}

	public int GetMaxDefensiveStrength(MapNode.Type nodeType, Race.Type owner, int rank = 0)
	{
		int bonusStr = 0;
		// The research bonus counts only for a non-empty node owned by a real race that
		// CampaignMapManager returns; in every other case the bonus is 0.
		if (nodeType != MapNode.Type.Empty && owner != Race.Type.None && owner != Race.Type.All && CampaignMapManager.instance.GetCampaignRace(owner) != null)
			bonusStr = CampaignMapManager.instance.GetCampaignRace(owner).research.GetBuildingDefenseBonus();
		return bonusStr + typeInfo[(int)nodeType].maxDefensiveAmount[rank];
	}
	
	public int DeterminePirateStrength(MapNode mapNode)
	{
		float shortestHomeworldDistance = float.MaxValue;
		List<MapNode> homeworlds = CampaignMapManager.instance.GetHomeworlds();
		for (int i = 0; i < homeworlds.Count; i++)
		{
			if (Vector3.Distance(homeworlds[i].position, mapNode.position) < shortestHomeworldDistance)
				shortestHomeworldDistance = Vector3.Distance(homeworlds[i].position, mapNode.position);
		}
		float average = pirateStrengthFromHomeworldDistance.Evaluate(shortestHomeworldDistance);
		// With a curve value of 10 and a variation of 0.2, the result is uniform between 8 and 12,
		// rounded, then kept within pirateMin and pirateMax.
		return Mathf.Clamp(Mathf.RoundToInt(Random.Range(average * (1 - pirateStrengthVariation), average * (1 + pirateStrengthVariation))), pirateMin, pirateMax);
	}
}
