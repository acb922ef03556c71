/*
 * Holds the state of one campaign map node: owner, structure type, rank, terrain, defensive
 * strength, fleets on it and event flags. A node is created either randomly during map generation
 * or from saved MapNodeData. Type changes go through SetType, which recomputes maximum and current
 * defense and resets rank. SetType then refreshes nearby empty-terrain nodes, whose tint depends
 * on their neighbours. StartTurn restores the action and regains one defense point when no foreign
 * fleet is present. Calls that refresh appearance need mapNodeObject to be set first through
 * SetMapNodeObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapNode 
{
    public int id;
    public Vector3 position;
    public Race.Type owner;
    public Type type;
    public TerrainType terrain;
    public float seed;
    public List<CampaignFleet> occupiers = new List<CampaignFleet>();
    public MapNodeSpecialProperty specialProperty { get; private set; }
    public float[] raceStrength;
    public int rank;
    public int defensiveStrength;
    public int maxDefensiveStrength;
    public bool hasActed;
    public bool discovered;
    public bool hasDistressSignal;
    public bool isAmbush;
    public MapNodeObject mapNodeObject { get; private set; }
    public List<SpecialEvent> currentEvents = new List<SpecialEvent>();
    CustomFleet currentCustomFleet;

	public MapNode(int id, Vector3 position)
    {
        this.id = id;
        seed = Random.Range(0f, float.MaxValue);
        this.position = position;
        this.owner = Race.Type.None;
        // There is one strength slot per Race.Type value, indexed by the enum's integer value.
        this.raceStrength = new float[System.Enum.GetNames(typeof(Race.Type)).Length];
        terrain = CampaignConfig.instance.GetRandomTerrainType();
        // The special property is rolled once at creation. The data constructor looks it up by id
        // instead.
        specialProperty = MapNodeSpecialProperty.CheckHasSpecialProperty(this, CampaignConfig.instance.mapNodeSpecialProperties);
    }

    public MapNode(MapNodeData mapNodeData)
    {
        this.id = mapNodeData.id;
        // Only x and y are saved, so z is always 0 for loaded nodes.
        this.position = new Vector3(mapNodeData.xPos, mapNodeData.yPos);
        this.owner = (Race.Type)mapNodeData.owner;
        this.raceStrength = new float[System.Enum.GetNames(typeof(Race.Type)).Length];
        this.type = (MapNode.Type)mapNodeData.type;
        this.terrain = (MapNode.TerrainType)mapNodeData.terrain;
        this.defensiveStrength = mapNodeData.defensiveStrength;
        this.maxDefensiveStrength = mapNodeData.maxDefensiveStrength;
        this.hasActed = mapNodeData.hasActed;
        this.discovered = mapNodeData.discovered;
        this.rank = mapNodeData.rank;
        this.hasDistressSignal = mapNodeData.hasDistressSignal;
        this.isAmbush = mapNodeData.isAmbush;
        specialProperty = CampaignConfig.instance.GetSpecialProperty(mapNodeData.specialPropertyId);
        // Empty nodes are forced to zero defense whatever the saved values were.
        if(type == Type.Empty)
        {
            this.defensiveStrength = 0;
            this.maxDefensiveStrength = 0;
        }
        // The saved garrison is restored so GetCurrentFleet can reuse it while its size still
        // matches defensiveStrength.
        if(mapNodeData.customFleetData != null)
        {
            this.currentCustomFleet = mapNodeData.customFleetData.GetCustomFleet();
        }
    }

    internal int GetResearch()
    {
        // The table value for this type and rank is scaled by 1 plus the property's modifier, then
        // rounded. A value of 10 with a modifier of 0.3 gives 13. specialProperty must not be
        // null.
        return Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)type].researchIncome[rank] * (1 + specialProperty.researchModifier));
    }

    public int GetIncome()
    {
        return Mathf.RoundToInt(CampaignConfig.instance.typeInfo[(int)type].creditIncome[rank] * (1 + specialProperty.incomeModifier));
    }

    public void ClearSpecialProperties()
    {
        specialProperty = CampaignConfig.instance.emptySpecial;
    }
	public void SetMapNodeObject(MapNodeObject mapNodeObject)
    {
        this.mapNodeObject = mapNodeObject;
    }

    public List<MapNode> GetNearby(float distance)
    {
        List<MapNode> nearby = new List<MapNode>();
        for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i++)
        {
            // This scans every map node and skips the node itself. The distance test is inclusive.
            if(CampaignMapManager.instance.mapNodes[i] != this && Vector3.Distance(CampaignMapManager.instance.mapNodes[i].position, this.position) <= distance)
            {
                nearby.Add(CampaignMapManager.instance.mapNodes[i]);
            }
        }
        return nearby;
    }

    public void SetStrength(Race.Type type, float amount)
    {
        raceStrength[(int)type] = amount;
    }

    public void UpdateAppearance()
    {
        mapNodeObject.UpdateAppearance();
    }

    public void DetermineRace()
    {
        int highestIndex = -1;
        float highestStrength = float.MinValue;

        for(int i = 0; i < raceStrength.Length; i++)
        {
            // The strict comparison means a tie keeps the lower race index.
            if(raceStrength[i] > highestStrength)
            {
                highestStrength = raceStrength[i];
                highestIndex = i;
            }
        }
        // The owner only changes when the top strength passes controlCutoff. Otherwise the current
        // owner is kept.
        if(highestStrength > CampaignConfig.instance.controlCutoff) this.owner = (Race.Type)highestIndex;
    }

    public void DetermineStartingType()
    {
        // Homeworlds keep their type. Every other node gets Graveyard or Empty depending on its
        // terrain.
        if(type != Type.Homeworld)
        {
            if(this.terrain != TerrainType.Empty)
            {
                SetType(DetermineHasPirate());
            }
            else
            {
                // Only nodes with empty terrain can get a distress signal, and only a distress
                // node can be an ambush.
                this.hasDistressSignal = Random.value < CampaignConfig.instance.distressChance;
                if(this.hasDistressSignal)
                {
                    this.isAmbush = Random.value < CampaignConfig.instance.distressAmbushChance;
                }
                SetType(Type.Empty);
            }
        }
    }

    Type DetermineHasPirate()
    {
        List<MapNode> nearby = GetNearby(CampaignConfig.instance.maxNodeDistance);
        for(int i = 0; i < nearby.Count; i++)
        {
            // A Graveyard never spawns within maxNodeDistance of a homeworld.
            if(nearby[i].type == Type.Homeworld) return Type.Empty;
        }

        return Random.value < CampaignConfig.instance.pirateChance ? Type.Graveyard : Type.Empty;
    }

    public void SetRank(int rankToSet)
    {
        // The rank is clamped to the icon count for this type. With 3 icons, a request for 5 gives
        // rank 2.
        rank = Mathf.Clamp(rankToSet, 0, CampaignConfig.instance.typeInfo[(int)type].icons.Length - 1);
        maxDefensiveStrength = CampaignConfig.instance.GetMaxDefensiveStrength(type, owner, rank);
    }

    public void SetType(Type newType)
    {
        if(newType == Type.Graveyard)
        {
            maxDefensiveStrength = CampaignConfig.instance.DeterminePirateStrength(this);
        }
        else
        {
            // On a real type change the new maximum uses rank 0, matching the rank reset below.
            maxDefensiveStrength = CampaignConfig.instance.GetMaxDefensiveStrength(newType, owner, newType != type ? 0 : rank);
        }
        if(newType != type)
        {
            if(newType == Type.Graveyard)
            {
                // A new Graveyard starts at full strength.
                defensiveStrength = maxDefensiveStrength;
            }
            else
            {
                // Other new types keep their current defense, capped at the new maximum, but never
                // below half the maximum rounded up. Defense 2 with a new maximum of 7 gives
                // max(2, 4) = 4, and defense 10 gives 7.
                defensiveStrength = Mathf.Max(Mathf.Min(defensiveStrength, maxDefensiveStrength), Mathf.CeilToInt(maxDefensiveStrength / 2f));
            }
            // The rank only resets on a real type change; calling again with the same type keeps
            // it.
            rank = 0;
        }
        if(newType == Type.Empty)
        {
            defensiveStrength = 0;
            maxDefensiveStrength = 0;
        }
        type = newType;
        // Only nodes on non-empty terrain can hold structures, and those structures decide the
        // tint of nearby empty-terrain nodes.
        if(terrain != TerrainType.Empty)
        {
            UpdateNearbyEmpty(); 
        }
    }

    void UpdateNearbyEmpty()
    {
        List<MapNode> nearby = GetNearby(CampaignConfig.instance.areaControlledDistance);
        for(int i = 0; i < nearby.Count; i++)
        {
            if(nearby[i].mapNodeObject != null && nearby[i].terrain == TerrainType.Empty) nearby[i].UpdateAppearance();
        }
    }

    public void SetMaxDefensiveStrength()
    {
        maxDefensiveStrength = CampaignConfig.instance.GetMaxDefensiveStrength(type, owner, rank);
    }

    public void ChangeRace(Race.Type race)
    {
        if(owner != race)
        {
            owner = race;
            // A capture wipes the defense and the cached garrison, and spends the node's action
            // for this turn.
            defensiveStrength = 0;
            currentCustomFleet = null;
            hasActed = true;
            mapNodeObject.UpdateAppearance();
        }
    }

    public void ClearDistress()
    {
        if(hasDistressSignal)
        {
            hasDistressSignal = false;
            isAmbush = false;
            defensiveStrength = 0;
        }
    }

    public bool Destroy(Type structureType)
    {
        if(type == structureType)
        {
            // This returns true only when the node had the given type, which is then replaced by
            // Empty.
            SetType(Type.Empty);
            return true;
        }
        return false;
    }

    public void Damage(float amount)
    {
        if(amount > 0f)
        {
            // The damage is rounded and the result floored at 0. A non-positive amount changes
            // nothing but still refreshes the appearance.
            defensiveStrength = Mathf.Max(0, defensiveStrength - Mathf.RoundToInt(amount));
        }
        UpdateAppearance();
    }

    public void StartTurn()
    {
        hasActed = false;
        // The maximum is recomputed first, so regeneration respects the current owner and rank.
        SetMaxDefensiveStrength();
        if(!Occupied())
        {
            // A node regains one point per turn, and only while no foreign fleet occupies it.
            if(defensiveStrength < maxDefensiveStrength) defensiveStrength++;
        }
        UpdateAppearance();
    }

    public bool Occupied()
    {
        for(int i = 0; i < occupiers.Count; i++)
        {
            // Only fleets of a race other than the owner count, so the owner's own fleets never
            // block regeneration.
            if(occupiers[i].race != owner) return true;
        }
        return false;
    }

    public bool CanBuildOn()
    {
        return type == Type.Empty && terrain != TerrainType.Empty;
    }

    public bool CanUpgrade()
    {
        if(owner == Race.Type.None) return false;
        if(type == Type.Empty || type == Type.Graveyard || type == Type.Homeworld) return false;
        // An upgrade needs the owner's research to allow this type at the next rank.
        return CampaignMapManager.instance.races[(int)owner].research.CanBuildType(type, rank + 1);
    }

    public bool CanBuildFleets()
    {
        return specialProperty.allowsBuildingShips || type == Type.Homeworld || type == Type.Planet || type == Type.Base;
    }

    public bool ControlsArea()
    {
        return type != Type.Empty && type != Type.Graveyard;
    }

    public CustomFleet GetCurrentFleet()
    {
        if(defensiveStrength == 0f)
        {
            return null;
        }
        // The cached garrison is regenerated whenever its size no longer matches the current
        // defense.
        if(currentCustomFleet == null || currentCustomFleet.size != defensiveStrength)
        {
            Race.Type race = owner;
            if(race == Race.Type.None)
            {
                if(currentCustomFleet != null)
                {
                    race = (Race.Type)currentCustomFleet.raceId;
                }
                else
                {	
                    // Rounding a uniform value in 0 to 3 makes 1 and 2 twice as likely as 0 or 3.
                    // For example, values below 0.5 give 0 and values from 0.5 to 1.5 give 1.
                    race = (Race.Type)Mathf.RoundToInt(Random.Range(0f, 3f));
                }
            }
            CampaignRace campaignRace = CampaignMapManager.instance.races[(int)race];
            // The garrison uses the ship classes that race's research allows and has exactly
            // defensiveStrength points.
            currentCustomFleet = CustomFleet.GenerateCustomFleet(RaceConfig.instance.races[(int)race], defensiveStrength, campaignRace.research.CanUseCruisers(), campaignRace.research.CanUseCapital());
        }
        return currentCustomFleet;
    }

    public enum SpecialEvent
    {
        Escort,
        WaveDefense,
    }

    public enum TerrainType
    {
        Planetary,
        Asteroid,
        Nebula,
        Empty,
        Blackhole
    }

    public enum Type
    {
        Base,
        Planet,
        Mine,
        Empty,
        Graveyard,
        Homeworld,
        Research
    }
}
