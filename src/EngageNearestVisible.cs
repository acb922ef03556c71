/*
 * Behaviour-tree action that sends the ship after the closest visible enemy, found through its
 * taskforce, within engagementRange. Start caches the ship's components, which Execute then uses.
 */
using RAIN.Action;
using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Perception.Sensors;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class EngageNearestVisible : RAINAction
{
    private Ship ship;
    private ShipAi shipAi;
    private ShipBehaviourHandler handler;

    public Expression engagementRange = new Expression();

    public EngageNearestVisible()
    { }

    public override void Start(AI ai)
    {
        base.Start(ai);
        ship = ai.Body.GetComponent<Ship>();
        shipAi = ai.Body.GetComponent<ShipAi>();
        handler = ship.GetComponent<ShipBehaviourHandler>();
    }

    public override ActionResult Execute(AI ai)
    {
        // engagementRange is evaluated against the AI's working memory on each tick, not once at
        // Start.
        Ship target = shipAi.taskforce.FindClosestVisibleEnemyShip(ship.transform.position, ship.gameObject, engagementRange.Evaluate<float>(ai.DeltaTime, ai.WorkingMemory));

        if (target == null)  
        {
            // Fails when the taskforce finds no enemy ship within range.
            return ActionResult.FAILURE;
        }
        else
        {
            Order currentOrder = ship.GetComponent<ShipBehaviourHandler>().currentOrder;
            // The Attack order is given only when the current order differs in type or target, so
            // repeated ticks on the same target do not call GiveOrder again.
            if (currentOrder.GetOrderType() != Order.Type.Attack || currentOrder.target != target.gameObject)
            {
                ship.GetComponent<ShipBehaviourHandler>().GiveOrder(Order.Type.Attack, null, target.gameObject);
            }

            return ActionResult.SUCCESS;
        }
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
