/*
 * Behaviour-tree action that searches for a better spot around the taskforce objective, with
 * threat weights read from its two expressions. It moves the ship there when that spot scores
 * better than where the ship is headed or stands. The search passes a fixed range of 5, while both
 * scores use the ship's sight range.
 */
using RAIN.Action;
using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Perception.Sensors;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class RepositionBehaviour : RAINAction
{
    private Ship ship;
    private ShipAi shipAi;
    private ShipBehaviourHandler handler;

    public Expression enemyWeightValue = new Expression();
    public Expression friendlyWeightValue = new Expression();

    public RepositionBehaviour()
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
        float wEnemy = enemyWeightValue.Evaluate<float>(ai.DeltaTime, ai.WorkingMemory);
        float wFriendly = friendlyWeightValue.Evaluate<float>(ai.DeltaTime, ai.WorkingMemory);

        Vector3 newLoc = LocationFinder.FindBestLocation(shipAi.taskforce.objective.GetTargetPoint(), ship, shipAi.taskforce, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly, 5f);
        float newLocValue = LocationFinder.EvaluateLocation(ship, newLoc, shipAi.taskforce.objective.GetTargetPoint(), ship.GetComponent<SightHandler>().sightRange, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly);
        float locScore;
        // Any order other than None is judged by its targetPos, whatever its type.
        if (handler.currentOrder.GetOrderType() != Order.Type.None)
        {
            locScore = LocationFinder.EvaluateLocation(ship, handler.currentOrder.targetPos, shipAi.taskforce.objective.GetTargetPoint(), ship.GetComponent<SightHandler>().sightRange, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly);
            // A new move is given only if the new spot scores better and lies more than
            // minMoveRangeToMove from the current order's target; otherwise the current order
            // stays.
            if ((LocationFinder.NewLocationBetter(locScore, newLocValue, 0f)) && (Vector3.Distance(handler.currentOrder.targetPos, newLoc) > AiConfig.instance.minMoveRangeToMove))
            {
                handler.GiveOrder(new OrderMove(ship, newLoc));
            }
        }
        else
        {
            // With no order, the ship's own position is the spot to beat.
            locScore = LocationFinder.EvaluateLocation(ship, ship.transform.position, shipAi.taskforce.objective.GetTargetPoint(), ship.GetComponent<SightHandler>().sightRange, shipAi.taskforce.handler.blackboard, wEnemy, wFriendly);
            if ((LocationFinder.NewLocationBetter(locScore, newLocValue, 0f)) && (Vector3.Distance(ship.transform.position, newLoc) > AiConfig.instance.minMoveRangeToMove))
            {
                handler.GiveOrder(new OrderMove(ship, newLoc));
            }
            else
            {
                // With no order and no better spot far enough away, the ship is given an explicit
                // OrderNone.
                handler.GiveOrder(new OrderNone(ship));
            }
        }

        // Succeeds whether or not a new order was given.
        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
