/*
 * Idle order with no movement restriction; it stops the ship's movement when given a ship that has
 * a pathfinder.
 */
using UnityEngine;

public class OrderNone : Order {
    public OrderNone(Ship ship) : base(null) {
        currentRestriction = Order.Restriction.None;

        if (ship != null && ship.pathfinder != null) {
            ship.pathfinder.StopMovement();    
        }
        
    }

    public override Order.Type GetOrderType() {
        return Order.Type.None;
    }
}
