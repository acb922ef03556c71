/*
 * Places fog-of-war light objects over each sight source, reusing lights from earlier calls and
 * growing or shrinking the list to the count needed. Lights come from the pool manager when one
 * exists; otherwise they are instantiated and destroyed directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignSightVisualHandler : MonoBehaviour 
{
    List<GameObject> lights = new List<GameObject>();


    /// <summary>
    /// Structures and fleets use sightRange, while the second list uses the fixed emptyNodeSight.
    /// For example, 3 structures, 1 empty node and 2 fleets need 6 lights, so if 9 existed before,
    /// entries 8, 7 and 6 are released.
    /// </summary>
    public void Display(List<MapNode> structures, List<MapNode> empty, List<CampaignFleet> campaignFleets, float sightRange)
    {
        int amountDisplayed = 0;
        for(int i = 0; i < structures.Count; i++)
        {
            amountDisplayed = DisplayArea(structures[i].position, sightRange, amountDisplayed);
        }

        for (int i = 0; i < empty.Count; i++)
        {
            amountDisplayed = DisplayArea(empty[i].position, CampaignUiConfig.instance.emptyNodeSight, amountDisplayed);
        }

        for (int i = 0; i < campaignFleets.Count; i++)
        {
            amountDisplayed = DisplayArea(campaignFleets[i].currentNode.position, sightRange, amountDisplayed);
        }

        // Walks backward so RemoveAt never shifts an index that still has to be visited.
        for(int i = lights.Count - 1; i >= amountDisplayed; i--)
        {
            if (PoolManager.instance == null)
            {
                Destroy(lights[i]);
            }
            else
            {
                lights[i].GetComponent<PoolObject>().Cleanup();
            }

            lights.RemoveAt(i);
        }
    }

    int DisplayArea(Vector3 position, float distance, int amountDisplayed)
    {
        GameObject go;
        // Reuses lights[amountDisplayed] when it exists, and otherwise creates a light and appends
        // it. The list index therefore always matches the count passed in.
        if (amountDisplayed >= lights.Count)
        {
            //Pool System
            if (PoolManager.instance == null)
            {
                go = Instantiate(CampaignUiConfig.instance.fogOfWarLightPrefab);
            }
            else
            {
                go = PoolManager.instance.SpawnPrefab(CampaignUiConfig.instance.fogOfWarLightPrefab, position, CampaignUiConfig.instance.fogOfWarLightPrefab.transform.rotation);
            }
            lights.Add(go);
        }
        else
        {
            go = lights[amountDisplayed];
        }

        go.transform.position = position;
        go.transform.localScale = Vector3.one * distance;

        return amountDisplayed + 1;
    }
}
