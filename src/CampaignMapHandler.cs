/*
 * Spawns one MapNodeObject per non-null map node at the node's position and routes clicks to UI
 * selection through the SetSelected callback. GetBounds gives the map's extent from its 2D
 * collider, scaled by the config edge factors.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignMapHandler : MonoBehaviour
{
	public static CampaignMapHandler instance;

	void Awake()
	{
		instance = this;
	}

	public Bounds GetBounds()
	{
		// The box is centred on the transform, not on the collider. For example, a collider 10
		// wide with mapEdgeAmountX 1.2 gives a width of 12, and the depth is 0.
		return new Bounds(transform.position, new Vector3(GetComponent<Collider2D>().bounds.size.x * CampaignConfig.instance.mapEdgeAmountX, GetComponent<Collider2D>().bounds.size.y * CampaignConfig.instance.mapEdgeAmountY));
	}

	public void DisplayNodes(List<MapNode> mapNodes)
	{
        for(int i = 0; i < mapNodes.Count; i ++)
        {
            if(mapNodes[i] == null)
                continue;

            GameObject go = Instantiate(CampaignConfig.instance.mapNodeObjectPrefab, mapNodes[i].position, Quaternion.identity);
            go.GetComponent<MapNodeObject>().SetMapNode(mapNodes[i], SetSelected);
        }
	}

    void SetSelected(MapNodeObject mapNodeObject)
    {
        CampaignUIManager.instance.SelectBestAvailable(mapNodeObject.mapNode);
    }
}
