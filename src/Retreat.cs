/*
 * Behaviour-tree action that moves the ship to the best retreat location within retreatRange,
 * using the retreat weights from AiConfig. A ship not already moving is always sent there. A
 * moving ship switches only when the new spot beats its current target.
 */
using RAIN.Action;
using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Perception.Sensors;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class Retreat : RAINAction
{
    private Ship ship;
    private ShipAi shipAi;
    private ShipBehaviourHandler handler;

    public Retreat()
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
        float wEnemy = AiConfig.instance.enemyThreatRetreatWeight;
        float wFriendly = AiConfig.instance.friendlyThreatRetreatWeight;
        float range = AiConfig.instance.retreatRange;

        Vector3 newLoc = LocationFinder.FindBestRetreatLocation(ship, shipAi.taskforce.handler.blackboard, range, wEnemy, wFriendly);
        float newLocValue = LocationFinder.EvaluateRetreatLocation(ship, newLoc, range, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly);

        Vector3 curLoc;
        // Without a Move order, the ship's position is scored as the current spot.
        if (handler.currentOrder.GetOrderType() != Order.Type.Move)
        {
            curLoc = ship.transform.position;
        }
        else
        {
            curLoc = handler.currentOrder.targetPos;
        }

        float locScore = LocationFinder.EvaluateRetreatLocation(ship, curLoc, range, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly);
        // For a ship that is moving, NewLocationBetter gets 7 as its third argument rather than
        // the 0 used by the other actions. The new spot must also lie beyond minMoveRangeToMove
        // before the destination changes.
        if ((handler.currentOrder.GetOrderType() != Order.Type.Move) ||
            ((LocationFinder.NewLocationBetter(locScore, newLocValue, 7f)) && (Vector3.Distance(curLoc, newLoc) > AiConfig.instance.minMoveRangeToMove)))
        {
            handler.GiveOrder(new OrderMove(ship, newLoc));
        }

        // Always succeeds, whether or not the order changed.
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
