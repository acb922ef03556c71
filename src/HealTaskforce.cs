/*
 * Behaviour-tree action that orders the ship to heal the taskforce member with the lowest health
 * fraction, leaving itself out.
 */
using System.Collections.Generic;
using RAIN.Action;
using RAIN.BehaviorTrees;
using RAIN.Core;
using RAIN.Entities;
using RAIN.Perception.Sensors;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class HealTaskforce : RAINAction
{
    private Ship ship;
    private ShipAi shipAi;
    private ShipBehaviourHandler handler;

    public HealTaskforce()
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
        Ship lowest = null;
        // Starting at float.MaxValue makes the first other ship the initial candidate; on a tie
        // the earlier ship is kept.
        float lowestHealth = float.MaxValue;
        List<Ship> ships = shipAi.taskforce.GetShips();
        for (int i = 0; i < ships.Count; i++)
        {
            if (ships[i] != ship)
            {
                // The fraction is currentHealth over health: a ship at 30 of 100 (0.3) loses to
                // one at 50 of 200 (0.25), so the second is healed.
                float healthPerc = ships[i].currentHealth / ships[i].health;
                if (healthPerc < lowestHealth)
                {
                    lowestHealth = healthPerc;
                    lowest = ships[i];
                }
            }
        }

        if (lowest == null)
        {
            // Fails when the taskforce holds no ship other than this one.
            return ActionResult.FAILURE;
        }
        else
        {
            Order currentOrder = ship.GetComponent<ShipBehaviourHandler>().currentOrder;
            // Heal is given again only when the current order is not already Heal aimed at this
            // same ship.
            if (currentOrder.GetOrderType() != Order.Type.Heal || currentOrder.target != lowest.gameObject)
            {
                ship.GetComponent<ShipBehaviourHandler>().GiveOrder(Order.Type.Heal, null, lowest.gameObject);
            }

            return ActionResult.SUCCESS;
        }
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
