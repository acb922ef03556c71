using UnityEngine;
using RAIN.Action;
using RAIN.Core;

/// <summary>
/// Battle action that attacks the enemy ship nearest the taskforce objective. If no enemy is
/// visible, it moves toward the taskforce target. It always reports success.
/// </summary>
[RAINAction]
public class AttackBehaviour : RAINAction
{
	private Ship ship;
	private ShipAi shipAi;
	private ShipBehaviourHandler handler;
	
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
		// Searches with a fixed range of 4 around the objective, unlike the other actions, which
		// read their range from an Expression.
		Ship target = shipAi.taskforce.FindClosestEnemyShip(ship.transform.position, shipAi.taskforce.objective.potentialTarget, 4);
		Order order = ship.GetComponent<ShipBehaviourHandler>().currentOrder;
		Vector3 targetPos = shipAi.taskforce.GetTarget();
		if (target == null || target.sightState == SightInfo.State.OutOfRange)
		{
			// Re-issue the move only when the current order is not a move or its destination is
			// more than minMoveRangeToMove away. This stops the order being replaced on every
			// think.
			if (order.GetOrderType() != Order.Type.Move || Vector3.Distance(order.targetPos, targetPos) > AiConfig.instance.minMoveRangeToMove)
			{
				ship.GetComponent<ShipBehaviourHandler>().GiveOrder(new OrderMove(ship, targetPos));
			}
			return ActionResult.SUCCESS;
		}
		
		// Give a new attack order only when the target has changed, so an ongoing attack is not
		// restarted.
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
