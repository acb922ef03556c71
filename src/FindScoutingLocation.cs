/*
 * Behaviour-tree action that picks a scouting spot near the taskforce objective and decides
 * whether the ship should go there. It scores LocationFinder's best location against where the
 * ship stands or is already heading. It switches only when the new spot scores better and lies far
 * enough away. Any order other than Move or None is replaced by a move at once.
 */
using RAIN.Action;
using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Perception.Sensors;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class FindScoutingLocation : RAINAction
{
    private Ship ship;
    private ShipAi shipAi;
    private ShipBehaviourHandler handler;

    public Expression desiredRange = new Expression();

    public FindScoutingLocation()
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
        float wEnemy = AiConfig.instance.enemyThreatEvasionWeight;
        float wFriendly = AiConfig.instance.friendlyThreatEvasionWeight;
        // Scouting range scales the ship's sight range by desiredRange: sight 100 and desiredRange
        // 0.8 give 80.
        float eRange = ship.GetComponent<SightHandler>().sightRange * desiredRange.Evaluate<float>(ai.DeltaTime, ai.WorkingMemory);

        // Find new location
        Vector3 newLoc = LocationFinder.FindBestLocation(target, ship, shipAi.taskforce, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly, eRange);

        // Choose whether or not to go to it
        if (handler.currentOrder.GetOrderType() != Order.Type.Move && (handler.currentOrder.GetOrderType() != Order.Type.None))
        {
            // Reached when the ship holds another order type, such as Attack, which this move
            // replaces without any scoring.
            handler.GiveOrder(new OrderMove(ship, newLoc));
            return ActionResult.SUCCESS;
        }

        float newLocValue = LocationFinder.EvaluateLocation(ship, newLoc, target, eRange, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly);

        // curLoc is where the ship will end up: the target of its Move order, or its own position
        // when it has no order.
        Vector3 curLoc;
        if (handler.currentOrder.GetOrderType() == Order.Type.Move)
        {
            curLoc = handler.currentOrder.targetPos;
        }
        else
        {
            curLoc = ship.transform.position;
        }

        float curLocValue = LocationFinder.EvaluateLocation(ship, curLoc, target, eRange, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly);

        // Besides the score test, the new spot must lie more than minMoveRangeToMove from curLoc,
        // so a better spot a short hop away does not produce a new order.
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
