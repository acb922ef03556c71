using UnityEngine;
using RAIN.Action;
using RAIN.Core;
using System.Collections.Generic;

/// <summary>
/// Succeeds when a nearby node owned by no race or by this fleet's race holds a hostile occupier
/// and is also a direct neighbour. Fails otherwise.
/// </summary>
[RAINAction]
public class CampaignAttemptDefendTarget : RAINAction
{
	private CampaignFleet campaignFleet;
	private CampaignFleetAi campaignFleetAi;
	
	/// <summary>
	/// Setup the RAIN Action just before its first execution
	/// </summary>
	/// <param name="ai">the RAIN.Core.AI calling this action</param>
	public override void Start(RAIN.Core.AI ai)
	{ 
		base.Start(ai);
		campaignFleet = ai.Body.GetComponent<CampaignFleet>();
		campaignFleetAi = ai.Body.GetComponent<CampaignFleetAi>();
	}
	
	/// <summary>
	/// Execute the RAIN Action: gets called every think call done on the ai this action belongs to
	/// </summary>
	/// <param name="ai">the RAIN.Core.AI calling this action</param>
	public override ActionResult Execute(RAIN.Core.AI ai)
	{
		List<MapNode> validTargets = new List<MapNode>();
		List<MapNode> nearbyTargets = campaignFleetAi.GetNearTarget();

		for (int i = 0; i < nearbyTargets.Count; i++)
		{
			// Nodes owned by another race are skipped. Only unowned or own nodes count as defence
			// targets.
			if (nearbyTargets[i].owner != Race.Type.None && nearbyTargets[i].owner != campaignFleet.race)
			{
				continue;
			}
			for (int j = 0; j < nearbyTargets[i].occupiers.Count; j++)
			{
				if (nearbyTargets[i].occupiers[j].race != campaignFleet.race)
				{
					// An occupier counts as a threat if it has no CampaignFleetAi or if its
					// purpose is not Conquer. One threat is enough, so the loop breaks.
					if (nearbyTargets[i].occupiers[j].GetComponent<CampaignFleetAi>() == null || nearbyTargets[i].occupiers[j].GetComponent<CampaignFleetAi>().purpose != CampaignFleetAi.Purpose.Conquer)
					{
						validTargets.Add(nearbyTargets[i]);
						break;
					}
				}
			}
		}
		if (validTargets.Count == 0)
		{
			return ActionResult.FAILURE;
		}
		List<MapNode> neighbours = campaignFleetAi.GetNearby();
		// Iterate backwards so RemoveAt does not shift unvisited entries.
		for (int i = validTargets.Count - 1; i >= 0; i--)
		{
			if (!neighbours.Contains(validTargets[i]))
			{
				validTargets.RemoveAt(i);
			}
		}
		if (validTargets.Count == 0)
		{
			return ActionResult.FAILURE;
		}
		// Pick the valid node closest to the fleet's current node.
		MapNode target = null;
		float minDist = float.MaxValue;
		for (int i = 0; i < validTargets.Count; i++)
		{
			float dist = Vector3.Distance(validTargets[i].position,
			                              campaignFleet.currentNode.position);
			if (dist < minDist)
			{
				target = validTargets[i];
				minDist = dist;
			}
		}
		if (target == null)
		{
			return ActionResult.FAILURE;
		}
		return ActionResult.SUCCESS;
	}
	
	/// <summary>
	/// Executed each time the ai clears this action without it having returned failure or success
	/// </summary>
	/// <param name="ai">the RAIN.Core.AI calling this action</param>
	public override void Stop(RAIN.Core.AI ai)
	{
		base.Stop(ai);
	}
}
