using UnityEngine;
using RAIN.Action;
using RAIN.Core;
using System.Collections.Generic;

/// <summary>
/// Moves the fleet one node along a path to its target. The path is kept between think calls.
/// </summary>
[RAINAction]
public class CampaignMoveToTarget : RAINAction
{
	private CampaignFleet campaignFleet;
	private CampaignFleetAi campaignFleetAi;
	
	private List<MapNode> pathToTarget = new List<MapNode>();
	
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
		// Fails when there is no target or the fleet is already at it.
		if (campaignFleetAi.target == campaignFleet.currentNode || campaignFleetAi.target == null)
		{
			return ActionResult.FAILURE;
		}
		// Recompute when the cached path is empty, ends somewhere other than the current target,
		// or starts farther than one move's speed from the fleet.
		if (pathToTarget == null || pathToTarget.Count == 0 || pathToTarget[pathToTarget.Count - 1] != campaignFleetAi.target || Vector3.Distance(pathToTarget[0].position, campaignFleet.currentNode.position) > campaignFleet.speed)
		{
			pathToTarget = CampaignPathfinding.FindPath(campaignFleet, campaignFleetAi);
		}
		if (pathToTarget == null)
		{
			return ActionResult.FAILURE;
		}
		// Drop the current node so the move goes to the next step of the path.
		if (pathToTarget.Count > 0 && pathToTarget[0] == campaignFleet.currentNode)
		{
			pathToTarget.RemoveAt(0);
		}
		CampaignOrderManager.instance.UseOrder(CampaignConfig.instance.GetOrder("move"), campaignFleet, pathToTarget[0]);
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
