using UnityEngine;
using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;

/// <summary>
/// Battle action that fights an enemy near this ship, but only when the engagement score reaches
/// the preferred value. Otherwise it fails.
/// </summary>
[RAINAction]
public class DefendSelf : RAINAction
{
	
	private Ship ship;
	private ShipAi shipAi;
	private ShipBehaviourHandler handler;
	
	public Expression engagementRange = new Expression();
	public Expression engagementPreference = new Expression();
	
	/// <summary>
	/// Setup the RAIN Action just before its first execution
	/// </summary>
	/// <param name="ai">the RAIN.Core.AI calling this action</param>
	public override void Start(RAIN.Core.AI ai)
	{ 
		base.Start(ai);
		ship = ai.Body.GetComponent<Ship>();
		shipAi = ai.Body.GetComponent<ShipAi>();
		handler = ship.GetComponent<ShipBehaviourHandler>();
	}
	
	/// <summary>
	/// Execute the RAIN Action: gets called every think call done on the ai this action belongs to
	/// </summary>
	/// <param name="ai">the RAIN.Core.AI calling this action</param>
	public override ActionResult Execute(RAIN.Core.AI ai)
	{
		// don't worry about potentialTarget
		
		Ship target = shipAi.taskforce.FindClosestEnemyShip(ship.transform.position, ship.gameObject, engagementRange.Evaluate<float>(ai.DeltaTime, ai.WorkingMemory));
		// Searches around the ship itself rather than the taskforce objective, so threats are
		// found wherever the ship is.
		if (target == null)
		{
			// does not need to defend because there are no enemies close
			return ActionResult.FAILURE;
		}
		// A score below engagementPreference means the fight is not taken.
		if (LocationFinder.EvaluateEngagement(ship, target, shipAi.taskforce.handler.blackboard) < engagementPreference.Evaluate<float>(ai.DeltaTime, ai.WorkingMemory))
		{
			// does not defend because the engagement is not favourable enough
			return ActionResult.FAILURE;
		}
		
		Order order = ship.GetComponent<ShipBehaviourHandler>().currentOrder;
		
		// The enemy is found but not in sight, so close in on its position instead of attacking.
		if (target.sightState == SightInfo.State.OutOfRange)
		{
			// Re-issue the move only when it is not already a move or its destination is more than
			// minMoveRangeToMove from the enemy.
			if (order.GetOrderType() != Order.Type.Move || Vector3.Distance(order.targetPos, target.transform.position) > AiConfig.instance.minMoveRangeToMove)
			{
				ship.GetComponent<ShipBehaviourHandler>().GiveOrder(new OrderMove(ship, target.transform.position));
			}
			return ActionResult.SUCCESS;
		}
		
		// Keep an existing attack on the same target rather than restarting it.
		if (order.GetOrderType() != Order.Type.Attack || order.target != target.gameObject)
		{
			ship.GetComponent<ShipBehaviourHandler>().GiveOrder(Order.Type.Attack, target: target.gameObject);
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
