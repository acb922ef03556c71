/*
 * Behaviour-tree action that picks a sniping spot around the taskforce objective at a fraction of
 * the ship's weapon reach. It uses the snipe weights from AiConfig. Orders other than Move or None
 * are overridden straight away. Otherwise the ship changes course only when LocationFinder's snipe
 * score for the new spot beats that of its current destination and the two spots are far enough
 * apart.
 */
using RAIN.Action;
using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Perception.Sensors;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class FindSnipeSpot : RAINAction
{
    private Ship ship;
    private ShipAi shipAi;
    private ShipBehaviourHandler handler;

    public Expression desiredRange = new Expression();

    public FindSnipeSpot()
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
        Vector3 target = shipAi.taskforce.objective.GetTargetPoint();
        float wEnemy = AiConfig.instance.enemyThreatSnipeWeight;
        float wFriendly = AiConfig.instance.friendlyThreatSnipeWeight;
        // Sniping range is the longest weapon range times desiredRange: max range 50 and
        // desiredRange 0.9 give 45.
        float sRange = ship.GetComponent<WeaponComponentHandler>().GetMaxRange() * desiredRange.Evaluate<float>(ai.DeltaTime, ai.WorkingMemory);

        // Find new location
        Vector3 newLoc = LocationFinder.FindBestSnipeLocation(target, ship, shipAi.taskforce, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly, sRange);

        // Choose whether or not to go to it
        if (handler.currentOrder.GetOrderType() != Order.Type.Move && (handler.currentOrder.GetOrderType() != Order.Type.None))
        {
            // Any other active order, such as Attack, is dropped for this move and the action
            // succeeds without comparing scores.
            handler.GiveOrder(new OrderMove(ship, newLoc));
            return ActionResult.SUCCESS;
        }

        float newLocValue = LocationFinder.EvaluateSnipeLocation(ship, newLoc, target, sRange, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly);

        // When the ship is moving, its Move target is scored instead of its position, so the
        // comparison is made against where it is headed.
        Vector3 curLoc;
        if (handler.currentOrder.GetOrderType() == Order.Type.Move)
        {
            curLoc = handler.currentOrder.targetPos;
        }
        else
        {
            curLoc = ship.transform.position;
        }

        float curLocValue = LocationFinder.EvaluateSnipeLocation(ship, curLoc, target, sRange, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly);

        // Two conditions must both hold to redirect: a better snipe score, and a distance greater
        // than minMoveRangeToMove between curLoc and the new spot.
        if ((LocationFinder.NewLocationBetter(curLocValue, newLocValue, 0f)) && (Vector3.Distance(curLoc, newLoc) > AiConfig.instance.minMoveRangeToMove))
        {
            handler.GiveOrder(new OrderMove(ship, newLoc));
        }
        else
        {
            // A move back to curLoc is given only if the ship is more than minMoveRangeToMove away
            // from it and it is not already the target of a Move order.
            if ( (Vector3.Distance(curLoc, ship.transform.position) > AiConfig.instance.minMoveRangeToMove) &&
                (handler.currentOrder.GetOrderType() != Order.Type.Move || handler.currentOrder.targetPos != curLoc) )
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
