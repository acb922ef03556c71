/*
 * Moves a ship to a point, either along a given path or along one it searches for. The order
 * finishes once the ship is within 3 units of the destination, stopped and not searching.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OrderMove : Order
{
    public OrderMove(Ship ship, List<Vector3> newPath) : base(null) {
        this.ship = ship;
        this.path = newPath;

        ship.pathfinder.SetPath(path.ToArray());

        RegisterSeeker();
        currentRestriction = Order.Restriction.NoMoveOrRotate;
        // The destination is the last waypoint, so newPath must hold at least one point.
        targetPos = path[path.Count - 1];
    }

    public OrderMove(Ship ship, Vector3 targetPos) : base(null) {
        this.ship = ship;

        RegisterSeeker();
        currentRestriction = Order.Restriction.NoMoveOrRotate;
        this.targetPos = targetPos;

        FindPath(targetPos);
    }

    public override bool CheckFinished() {
        if (Vector3.Distance(ship.transform.position, targetPos) < 3f) {
            // Near the destination the order still waits until movement and any search have ended.
            return !ship.pathfinder.moving && !searchingForPath;
        } else {
            return false;
        }
    }

    public override void ExecuteOrder()
    {
        // A stored path is re-applied whenever the pathfinder stops short; with no path yet, a
        // search is started.
        if (!ship.pathfinder.moving && path != null && !searchingForPath) {
            ship.pathfinder.SetPath(path.ToArray());
        } else if (path == null && !searchingForPath) {
            FindPath(targetPos);
        }
    }

    public override void UpdatePath() {
        // Keeps the remaining waypoints and searches toward the first; OnPathComplete prepends the
        // result.
        this.updatingPath = true;
        path = ship.pathfinder.GetPath().ToList();

        if (path != null && path.Count > 0) {
            FindPath(path[0]);
        }
    }

    protected override void OnPathComplete(Pathfinding.Path p) {
        if (updatingPath) {
            path.InsertRange(0, p.vectorPath);
        } else {
            path = p.vectorPath;
        }
        PathHelper.TrimPath(path, ship);

        for (int i=0; i<path.Count; i++) {
            path[i] = new Vector3(path[i].x, path[i].y, 0);
        }

        ship.pathfinder.SetPath(path.ToArray());
        searchingForPath = false;
        updatingPath = false;
    }

    public override Order.Type GetOrderType() {
        return Order.Type.Move;
    }
}
