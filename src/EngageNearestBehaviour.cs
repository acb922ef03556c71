using UnityEngine;
using RAIN.Action;
using RAIN.Core;
using RAIN.Representation;

/// <summary>
/// Battle action that engages the nearest enemy around the objective, within the range given by
/// engagementRange.
/// </summary>
[RAINAction]
public class EngageNearestBehaviour : RAINAction
{
	private Ship ship;
	private ShipAi shipAi;
	private ShipBehaviourHandler handler;
	
	public Expression engagementRange = new Expression();
	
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
		Ship target = shipAi.taskforce.FindClosestEnemyShip(ship.transform.position, shipAi.taskforce.objective.potentialTarget, engagementRange.Evaluate<float>(ai.DeltaTime, ai.WorkingMemory));
		// Unlike AttackBehaviour, having no enemy in range fails instead of falling back to a move
		// order.
		if (target == null)
		{
			return ActionResult.FAILURE;
		}
		
		Order order = ship.GetComponent<ShipBehaviourHandler>().currentOrder;
		// Out of sight, so chase the enemy's position.
		if (target.sightState == SightInfo.State.OutOfRange)
		{
			// Avoids reissuing a move whose destination is within minMoveRangeToMove of the
			// current one.
			if (order.GetOrderType() != Order.Type.Move || Vector3.Distance(order.targetPos, target.transform.position) > AiConfig.instance.minMoveRangeToMove)
			{
				ship.GetComponent<ShipBehaviourHandler>().GiveOrder(new OrderMove(ship, target.transform.position));
			}
			return ActionResult.SUCCESS;
		}
		
		// Re-issue only when the order type or target has changed.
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
