using UnityEngine;
using RAIN.Action;
using RAIN.Core;

/// <summary>
/// Clears the fleet's target and then defends where it stands.
/// </summary>
[RAINAction]
public class CampaignRemoveTarget : RAINAction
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
		campaignFleetAi.SetTarget(null);
		CampaignOrder defend = CampaignConfig.instance.GetOrder("defend");
		if (defend.IsLegal(campaignFleet))
		{
			CampaignOrderManager.instance.UseOrder(defend, campaignFleet, campaignFleet.currentNode);
		}
		else
		{
			// If defend is not legal here, no order is passed for the current node.
			CampaignOrderManager.instance.UseOrder(null, campaignFleet, campaignFleet.currentNode);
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
