/*
 * Turns a ship to face the first point of the given path and finishes when the pathfinder stops
 * rotating; the target argument is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrderRotate : Order {

    public OrderRotate(Ship ship, List<Vector3> path, GameObject target) : base(null) {
        this.ship = ship;
        this.path = path;

        // With no points no rotation is set, so the order ends as soon as the ship is not
        // rotating.
        if (path != null && path.Count > 0) {
            ship.pathfinder.SetRotation(path[0]);
        }

        currentRestriction = Order.Restriction.NoMoveOrRotate;
    }

    public override bool CheckFinished() {
        return !ship.pathfinder.rotating;
    }

    public override void UpdatePath() {
        ship.pathfinder.StopMovement();
    }

    public override Order.Type GetOrderType() {
        return Order.Type.Rotate;
    }
}
