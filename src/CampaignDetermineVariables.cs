using UnityEngine;
using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;

/// <summary>
/// Copies campaign fleet state into RAIN working memory, so later tree nodes can branch on it.
/// </summary>
[RAINAction]
public class CampaignDetermineVariables : RAINAction
{
	private CampaignFleet campaignFleet;
	private CampaignFleetAi campaignFleetAi;
	
	public Expression fleetStrength = new Expression();
	public Expression fleetHealth = new Expression();
	public Expression fleetRace = new Expression();
	public Expression targetRace = new Expression();
	public Expression hasTarget = new Expression();
	public Expression atTarget = new Expression();
	public Expression purpose = new Expression();
	public Expression canRepair = new Expression();
	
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
		ai.WorkingMemory.SetItem<float>(fleetStrength.VariableName, campaignFleet.strength);
		// Health is strength as a fraction of the research-limited maximum. For example, strength
		// 30 with a maximum of 40 gives 0.75.
		ai.WorkingMemory.SetItem<float>(fleetHealth.VariableName, campaignFleet.strength / campaignFleet.campaignRace.research.GetMaxFleetSize());
		ai.WorkingMemory.SetItem<int>(fleetRace.VariableName, (int)campaignFleet.race);
		// -1 is written when there is no target, because no Race.Type value is available then.
		ai.WorkingMemory.SetItem<int>(targetRace.VariableName, (int)(campaignFleetAi.target != null ? campaignFleetAi.target.owner : (Race.Type)(-1)));
		// Parses as (target == null) == false, so it is true whenever a target is set.
		ai.WorkingMemory.SetItem<bool>(hasTarget.VariableName, campaignFleetAi.target == null == false);
		ai.WorkingMemory.SetItem<bool>(atTarget.VariableName, campaignFleetAi.target != null && campaignFleetAi.target == campaignFleet.currentNode);
		ai.WorkingMemory.SetItem<int>(purpose.VariableName, (int)campaignFleetAi.purpose);
		ai.WorkingMemory.SetItem<bool>(canRepair.VariableName, CampaignOrder.CanRepair(campaignFleet.currentNode));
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
