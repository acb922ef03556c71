/*
 * Behaviour-tree action that keeps the ship at a good spot within waitRange of the taskforce's
 * center, using the retreat weights from AiConfig. The decision has the same shape as
 * FindScoutingLocation. Orders other than Move or None are replaced at once. Otherwise the ship
 * moves only when the new spot scores better than its current destination and lies beyond
 * minMoveRangeToMove.
 */
using RAIN.Action;
using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Perception.Sensors;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class WaitAtGatherPoint : RAINAction
{
    private Ship ship;
    private ShipAi shipAi;
    private ShipBehaviourHandler handler;

    public Expression waitRange = new Expression();

    public WaitAtGatherPoint()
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
        // Setup
        Vector3 target = shipAi.taskforce.GetCenter();
        float wEnemy = AiConfig.instance.enemyThreatRetreatWeight;
        float wFriendly = AiConfig.instance.friendlyThreatRetreatWeight;
        // waitRange is used as a distance as it is, not scaled by sight or weapon range as the
        // scouting and sniping actions do.
        float eRange = waitRange.Evaluate<float>(ai.DeltaTime, ai.WorkingMemory);

        // Find new location
        Vector3 newLoc = LocationFinder.FindBestLocationAtTarget(target, ship, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly, eRange);

        // Choose whether or not to go to it
        if (handler.currentOrder.GetOrderType() != Order.Type.Move && (handler.currentOrder.GetOrderType() != Order.Type.None))
        {
            // An active non-move order, such as Attack or Heal, is replaced here, so the ship
            // gathers instead.
            handler.GiveOrder(new OrderMove(ship, newLoc));
            return ActionResult.SUCCESS;
        }

        // Both spots are scored with EvaluateLocationOutsideTaskforce against the center and
        // waitRange, so the two values can be compared directly.
        float newLocValue = LocationFinder.EvaluateLocationOutsideTaskforce(ship, newLoc, target, eRange, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly);

        Vector3 curLoc;
        // A moving ship is judged by its Move target; an idle one by where it stands.
        if (handler.currentOrder.GetOrderType() == Order.Type.Move)
        {
            curLoc = handler.currentOrder.targetPos;
        }
        else
        {
            curLoc = ship.transform.position;
        }

        float curLocValue = LocationFinder.EvaluateLocationOutsideTaskforce(ship, curLoc, target, eRange, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly);

        // The switch needs both a better score and more than minMoveRangeToMove between the
        // destination and the new spot.
        if ((LocationFinder.NewLocationBetter(curLocValue, newLocValue, 0f)) && (Vector3.Distance(curLoc, newLoc) > AiConfig.instance.minMoveRangeToMove))
        {
            handler.GiveOrder(new OrderMove(ship, newLoc));
        }
        else
        {
            // A move to curLoc is given only when the ship is farther than minMoveRangeToMove from
            // it and no Move order already targets it.
            if ((Vector3.Distance(curLoc, ship.transform.position) > AiConfig.instance.minMoveRangeToMove) &&
                (handler.currentOrder.GetOrderType() != Order.Type.Move || handler.currentOrder.targetPos != curLoc))
            {
                handler.GiveOrder(new OrderMove(ship, curLoc));
            }
        }

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
