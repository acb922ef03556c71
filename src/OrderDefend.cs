/*
 * Holds a ship, path and target and reports the Defend type; it adds no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrderDefend : Order {
    public OrderDefend(Ship ship, List<Vector3> path, GameObject target) : base(null) {
        this.ship = ship;
        this.path = path;
        this.target = target;
    }

    public override Order.Type GetOrderType() {
        return Order.Type.Defend;
    }
}
