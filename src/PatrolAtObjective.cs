/*
 * Behaviour-tree action that keeps the ship within patrolRange of the taskforce objective. When
 * its destination lies outside that range, it is sent to a random nearby point. It succeeds in
 * both cases.
 */
using RAIN.Action;
using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Perception.Sensors;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class PatrolAtObjective : RAINAction
{
    private Ship ship;
    private ShipAi shipAi;
    private ShipBehaviourHandler handler;

    public Expression patrolRange = new Expression();

    public PatrolAtObjective() 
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
        Order order = ship.GetComponent<ShipBehaviourHandler>().currentOrder;
        // When moving, the Move target is tested rather than the position, so a ship already
        // heading into range is left alone.
        Vector3 curLoc;
        if (order.GetOrderType() == Order.Type.Move)
        {
            curLoc = order.targetPos;
        }
        else
        {
            curLoc = ship.transform.position;
        }

        float rad = patrolRange.Evaluate<float>(ai.DeltaTime, ai.WorkingMemory); 

        Vector3 target = shipAi.taskforce.objective.GetTargetPoint();
        float distance = Vector3.Distance(curLoc, target);

        if (distance < rad)
        {
            return ActionResult.SUCCESS;
        }

        // x and y are drawn within rad of the target, and z is 0 from the two-argument
        // constructor. For target (10, 20, 5) and rad 3, x falls in [7, 13], y in [17, 23], z is
        // 0.
        Vector3 finalPos = new Vector3(Random.Range(target.x - rad, target.x + rad), Random.Range(target.y - rad, target.y + rad));

        ship.GetComponent<ShipBehaviourHandler>().GiveOrder(new OrderMove(ship, finalPos));

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
