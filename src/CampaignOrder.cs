/*
 * An order asset that lists the terrain and node types it may be issued on. It is checked against
 * a selected fleet's current node, or against a selected map node, where a "purchase_ships"
 * exception applies. An empty allowed list means no restriction on that axis. Static helpers
 * decide which structure type a terrain may hold and where ships can be repaired.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignOrder : ScriptableObject
{
	public string orderName;
    public string orderId;
    public string orderAdjective;
	public Sprite icon;
	public List<MapNode.TerrainType> allowedTerrain;
	public List<MapNode.Type> allowedNodeTypes;
    public bool changeSelectionOnUse = true;

	/// <summary>
	/// A fleet selection is judged by its parent fleet's current node. Any other selectable must be
	/// a MapNodeOrderHandler, since it is cast directly.
	/// </summary>
	public bool IsLegal(ICampaignSelectable selectable)
	{
        CampaignFleetSelection fleetSelection = selectable as CampaignFleetSelection;
        CampaignFleet fleet = null;
        if (fleetSelection != null)
        {
            fleet = fleetSelection.GetComponentInParent<CampaignFleet>();
            return IsLegal(fleet);
        }
        else
        {
            fleet = null;
            MapNode mapNode = ((MapNodeOrderHandler)selectable).node.mapNode;
            return IsLegal(mapNode, selectable.GetRace());
        }
	}

    /// <summary>
    /// Race plays no part here; both lists filter on the node the fleet currently occupies.
    /// </summary>
    public bool IsLegal(CampaignFleet fleet)
    {
        if (allowedTerrain.Count > 0 && !allowedTerrain.Contains(fleet.currentNode.terrain))
        {
            return false;
        }

        if (allowedNodeTypes.Count > 0 && !allowedNodeTypes.Contains(fleet.currentNode.type))
        {
            return false;
        }

        return true;
    }

	public bool IsLegal(MapNode targetNode, Race.Type race)
	{
        // Purchasing ships on a node whose special property allows building ships is legal
        // whatever the terrain and type lists say.
        if (orderId == "purchase_ships" && targetNode.specialProperty.allowsBuildingShips)
        {
            return true;
        }

		if(allowedTerrain.Count > 0 && !allowedTerrain.Contains(targetNode.terrain))
		{
			return false;
		}

        if (allowedNodeTypes.Count > 0 && !allowedNodeTypes.Contains(targetNode.type))
		{
			return false;
		}

		return true;
	}

    public static bool IsLegal(MapNode.Type type, MapNode.TerrainType terrain, MapNodeSpecialProperty specialProperty)
    {
        switch(type)
        {
            case MapNode.Type.Base:
            {
                return terrain == MapNode.TerrainType.Asteroid || terrain == MapNode.TerrainType.Nebula || terrain == MapNode.TerrainType.Planetary;
            }

            case MapNode.Type.Mine:
            {
                return terrain == MapNode.TerrainType.Asteroid || terrain == MapNode.TerrainType.Nebula;
            }

            case MapNode.Type.Planet:
            {
                // && binds tighter than ||, so allowsColonization permits a planet on any terrain.
                // For example, Asteroid with allowsColonization gives true, while Planetary with
                // stopsColonization and no allowsColonization gives false.
                return terrain == MapNode.TerrainType.Planetary && !specialProperty.stopsColonization || specialProperty.allowsColonization;
            }

            case MapNode.Type.Research:
            {
                return terrain == MapNode.TerrainType.Nebula || terrain == MapNode.TerrainType.Blackhole;
            }

            case MapNode.Type.Homeworld:
            {
                return false;
            }

            // Types without a case, such as Empty and Graveyard, are allowed on every terrain.
            default:
            {
                return true;
            }
        }
    }

    public static bool CanRepair(MapNode mapNode)
    {
        return mapNode.type == MapNode.Type.Base || mapNode.type == MapNode.Type.Planet || mapNode.type == MapNode.Type.Homeworld || mapNode.specialProperty.allowsBuildingShips;
    }
}
