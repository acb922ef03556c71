/*
 * Drives a campaign fleet's AI. Init links the fleet and builds a RAIN AIRig from a prefab, with
 * this object as the rig's body. HandleLogic makes an opportunistic target choice and then ticks
 * that rig. Lists of nodes within move range of the fleet and of its target are cached, and each
 * is recomputed only when its reference node changes.
 */
using System.Collections.Generic;
using UnityEngine;
using RAIN.Core;
using RAIN.Motion;

public class CampaignFleetAi : MonoBehaviour
{
	public enum Purpose
	{
		Defense,
		Patrol,
		Conquer,
		Raid
	}

	public MapNode target;
	public Purpose purpose;
	CampaignFleet campaignFleet;
	AIRig aiRig;
	MapNode lastTarget;
	MapNode lastCurrent;
	List<MapNode> nearTarget = new List<MapNode>();
	List<MapNode> nearCurrent = new List<MapNode>();

	public void Init(CampaignFleet campaignFleet)
	{
		this.campaignFleet = campaignFleet;
		AttachMind();
	}

	public void HandleLogic()
	{
		CheckGreedy();
		aiRig.AIUpdate();
	}

	/// <summary>
	/// Picks at random among nearby foreign nodes that the fleet clearly outmatches. The node's
	/// defense and every occupier's strength must each be more than 1 below the fleet's: strength
	/// 10 beats 8 but not 9. Non-empty terrain qualifies by itself, while empty terrain qualifies
	/// only if it holds fleets. If no node qualifies, target stays unchanged.
	/// </summary>
	void CheckGreedy()
	{
		List<MapNode> nearby = GetNearby();
		List<MapNode> strongMatch = new List<MapNode>();
		for(int i = 0; i < nearby.Count; i++)
		{
			if(nearby[i].owner == campaignFleet.race)
				continue;
			if(nearby[i].defensiveStrength + 1 >= campaignFleet.strength)
				continue;
			bool stronger = true;
			for(int j = 0; j < nearby[i].occupiers.Count; j++)
			{
				if(nearby[i].occupiers[j].strength + 1 >= campaignFleet.strength)
				{
					stronger = false;
					break;
				}
			}
			if(!stronger)
				continue;
			if(nearby[i].terrain != MapNode.TerrainType.Empty && nearby[i].owner != campaignFleet.race)
				strongMatch.Add(nearby[i]);
			else if(nearby[i].occupiers.Count > 0)
				strongMatch.Add(nearby[i]);
		}
		if(strongMatch.Count > 0)
			target = strongMatch[Random.Range(0, strongMatch.Count)];
	}

	public void AttachMind()
	{
		// The rig is parented to the fleet's parent rather than to the fleet itself. It is given a
		// CustomMotor, and AIAwake and AIStart are called by hand.
		GameObject aiRigObject = Instantiate(CampaignConfig.instance.campaignFleetAiPrefab);
		aiRigObject.transform.parent = transform.parent;
		aiRig = aiRigObject.GetComponent<AIRig>();
		aiRig.AI.Body = gameObject;
		aiRig.AI.Motor = new CustomMotor();
		aiRig.AIAwake();
		aiRig.AIStart();
	}

	public void SetTarget(MapNode target)
	{
		this.target = target;
	}

	public void SetPurpose(Purpose purpose)
	{
		this.purpose = purpose;
	}

	// Gets the nearby nodes from the target
	public List<MapNode> GetNearTarget()
	{
		// Cached per target. lastTarget starts as null, so a null target returns the initial empty
		// list.
		if(lastTarget != target)
			nearTarget = FindNearby(target, campaignFleet.speed);
		lastTarget = target;
		return nearTarget;
	}

	// Gets the nearby nodes from the current fleet position
	public List<MapNode> GetNearby()
	{
		if(lastCurrent != campaignFleet.currentNode)
			nearCurrent = FindNearby(campaignFleet.currentNode, campaignFleet.speed);
		lastCurrent = campaignFleet.currentNode;
		return nearCurrent;
	}
	
	/// <summary>
	/// Scans every map node, including the reference node itself at distance 0; a null reference
	/// gives an empty list.
	/// </summary>
	public static List<MapNode> FindNearby(MapNode referencePoint, float speed)
	{
		List<MapNode> nearby = new List<MapNode>();
		if(referencePoint == null)
			return nearby;
		for(int i = 0; i < CampaignMapManager.instance.mapNodes.Count; i++)
		{
			if(Vector3.Distance(CampaignMapManager.instance.mapNodes[i].position, referencePoint.position) <= speed)
				nearby.Add(CampaignMapManager.instance.mapNodes[i]);
		}
		return nearby;
	}
}
