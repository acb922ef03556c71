using UnityEngine;
using RAIN.Action;
using RAIN.Core;

/// <summary>
/// At a repairable node, buys as many fleet points as are missing and affordable. Otherwise, or
/// when nothing is bought, it defends the current node.
/// </summary>
[RAINAction]
public class CampaignGarrisonTarget : RAINAction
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
		CampaignOrder defend = CampaignConfig.instance.GetOrder("defend");
		// if can repair, then buy reinforcements, otherwise defend
		if (CampaignOrder.CanRepair(campaignFleet.currentNode))
		{
			// Strength is truncated before subtracting. For example, a maximum of 40 and strength
			// 27.5 gives 13 missing.
			int reinforcementsNeeded = campaignFleet.campaignRace.research.GetMaxFleetSize() - (int)campaignFleet.strength;
			// Affordable points. For example, 500 credits at 50 per point gives 10, so 10 points
			// costing 500 are bought.
			int reinforcementsLimit = Mathf.FloorToInt(campaignFleet.campaignRace.raceEconomy.credits / CampaignConfig.instance.costPerFleetPoint);
			reinforcementsNeeded = Mathf.Min(reinforcementsNeeded, reinforcementsLimit);
			// If strength exceeds the maximum, the count is zero or negative and nothing is
			// bought. A failed purchase falls through to defending.
			if (reinforcementsNeeded > 0 && campaignFleet.campaignRace.raceEconomy.AttemptBuy(reinforcementsNeeded * CampaignConfig.instance.costPerFleetPoint))
			{
				campaignFleet.IncreaseStrength(reinforcementsNeeded);
				// The fleet composition is regenerated from the new strength and the race's
				// unlocked ship classes.
				campaignFleet.SetCustomFleet(CustomFleet.GenerateCustomFleet(RaceConfig.instance.GetRace(campaignFleet.race), campaignFleet.strength, campaignFleet.campaignRace.research.CanUseCruisers(), campaignFleet.campaignRace.research.CanUseCapital()));
				// The purchase uses up this fleet's action, so no defend order follows.
				campaignFleet.SetActionAvailable(false);
				return ActionResult.SUCCESS;
			}
		}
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
