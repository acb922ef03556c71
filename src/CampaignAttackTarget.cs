using UnityEngine;
using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;

/// <summary>
/// Campaign action that always reports success without changing fleet state. preferredAction is not
/// read here.
/// </summary>
[RAINAction]
public class CampaignAttackTarget : RAINAction
{
	private CampaignFleet campaignFleet;
	private CampaignFleetAi campaignFleetAi;
	
	public Expression preferredAction = new Expression();
	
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
