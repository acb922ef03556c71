using UnityEngine;
using RAIN.Action;
using RAIN.Core;

/// <summary>
/// Battle action that orders a capture of the objective zone. It fails when there is nothing to
/// capture, so the tree can fall through to another behaviour.
/// </summary>
[RAINAction]
public class AttemptCapture : RAINAction
{
	private Ship ship;
	private ShipAi shipAi;
	
	/// <summary>
	/// Setup the RAIN Action just before its first execution
	/// </summary>
	/// <param name="ai">the RAIN.Core.AI calling this action</param>
	public override void Start(RAIN.Core.AI ai)
	{ 
		base.Start(ai);
		ship = ai.Body.GetComponent<Ship>();
		shipAi = ai.Body.GetComponent<ShipAi>();
	}
	
	/// <summary>
	/// Execute the RAIN Action: gets called every think call done on the ai this action belongs to
	/// </summary>
	/// <param name="ai">the RAIN.Core.AI calling this action</param>
	public override ActionResult Execute(RAIN.Core.AI ai)
	{
		Order order = ship.GetComponent<ShipBehaviourHandler>().currentOrder;
		
		// The objective is optional and may not be a zone; both cases fail before the zone is used
		// below.
		if (shipAi.taskforce.objective.potentialTarget == null || shipAi.taskforce.objective.potentialTarget.GetComponent<OccupiableZone>() == null)
		{
			return ActionResult.FAILURE;
		}
		// A zone already held by this ship's faction needs no capture.
		if (shipAi.taskforce.objective.potentialTarget.GetComponent<OccupiableZone>().controllingFaction == ship.faction)
		{
			return ActionResult.FAILURE;
		}
		
		// Re-issue only when the order type or target differs, so capture progress is not
		// restarted.
		if (order.GetOrderType() != Order.Type.Capture || order.target != shipAi.taskforce.objective.potentialTarget)
		{
			ship.GetComponent<ShipBehaviourHandler>().GiveOrder(Order.Type.Capture, target: shipAi.taskforce.objective.potentialTarget);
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
