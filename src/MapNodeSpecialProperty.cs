/*
 * Defines a node modifier asset with income, research and experience modifiers, colonisation and
 * shipbuilding flags, and display data. The static roll walks the candidates in array order. It
 * returns the first one whose terrain list contains the node's terrain and whose chance roll
 * passes. Otherwise it returns the shared empty property.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapNodeSpecialProperty : ScriptableObject
{
	public string id;
	public string displayName;
	public Sprite displayIcon;
	public Color displayColor;
	public bool empty;
	public float chance;
	public bool negativeEffect;
	public bool allowsColonization;
	public bool stopsColonization;
	public bool allowsBuildingShips;
	public float incomeModifier;
	public float researchModifier;
	public int experienceModifier;
	public List<MapNode.TerrainType> allowedTypes;
	
	public string description;
	public string effectDescription;

    public static MapNodeSpecialProperty CheckHasSpecialProperty(MapNode newNode, MapNodeSpecialProperty[] specialProperties)
    {
		// Nodes with empty terrain never get a special property.
		if(newNode.terrain == MapNode.TerrainType.Empty)
		{
			return CampaignConfig.instance.emptySpecial;
		}

        for(int i = 0; i < specialProperties.Length; i++)
        {
            // Each candidate is rolled separately in order, so earlier entries win. With two
            // matching entries at 0.5 each, the first is chosen half the time and the second a
            // quarter of the time.
            if(specialProperties[i].allowedTypes.Contains(newNode.terrain) && Random.value < specialProperties[i].chance)
            {
                return specialProperties[i];
            }
        }
        return CampaignConfig.instance.emptySpecial;
    }
}
