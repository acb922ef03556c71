/*
 * Moves a ship into an occupiable zone and keeps it there until its faction controls the zone.
 * Each tick it sets the movement restriction from whether the ship is inside and still moving.
 * While the ship is outside, it picks a random point near the zone's center and searches for a
 * path to it. Finished searches are stored and handed to the pathfinder in OnPathComplete, and
 * when the order ends any remaining path becomes a move, otherwise the ship stops.
 */
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

public class OrderCapture : Order
{
    /// <summary>
    /// Multiplier on the zone collider's width; within that distance of the center the ship may
    /// drop its current path.
    /// </summary>
    private const float ZONE_OVERRIDE_DIST = 1.3f;
    /// <summary>
    /// Multiplier on the zone collider's size that defines the inner area counted as inside and
    /// used for random destinations.
    /// </summary>
    private const float ZONE_INSIDE_DIST = 0.8f;

    private OccupiableZone zone;

    public OrderCapture(Ship ship, List<Vector3> path, GameObject target) : base(null)
    {
        this.ship = ship;
        this.path = path;
        this.target = target;

        RegisterSeeker();
        if (target != null) {
            // With a null target or no OccupiableZone child, zone stays null and the order
            // finishes on its first check.
            zone = target.GetComponentInChildren<OccupiableZone>();
        }

        if (path != null) {
            ship.pathfinder.SetPath(path.ToArray());
        }
    }

    public override bool CheckFinished() {
        if (zone == null) {
            return true;
        }
        if (zone.controllingFaction == ship.faction) {
            return true;
        }
        return false;
    }

    public override void ExecuteOrder()
    {
        if (zone == null) {
            return;
        }

        bool inZone = InZone();
        // Rotation is allowed only when the ship is inside the zone and has stopped.
        if (ship.pathfinder.moving || !inZone) {
            currentRestriction = Order.Restriction.NoMoveOrRotate;
        } else {
            currentRestriction = Order.Restriction.NoMove;
        }

        // Inside and stopped: there is nothing more to do this tick.
        if (!ship.pathfinder.moving && inZone) {
            return;
        }

        if (!inZone) {
            if (path == null || (ReadyToChangePath() && !ValidPath())) {
                // Example: extents.x of 2 gives a random offset of up to 1.6 units on each axis
                // around the zone's center.
                FindPath(zone.transform.position + 
                    new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * 
                    zone.GetComponent<Collider2D>().bounds.extents.x *
                    ZONE_INSIDE_DIST);
            }
        }
    }

    public override void UpdatePath() {
        this.updatingPath = true;
        path = ship.pathfinder.GetPath().ToList();
        if (path != null && path.Count > 0) {
            FindPath(path[0]);
        }
    }

    private bool ReadyToChangePath() {
        // FINISH_PATH_PER comes from the base Order; once the pathfinder reports more than that
        // much of the path done, a new path may be chosen.
        if (ship.pathfinder.GetPercentDone() > FINISH_PATH_PER) {
            return true;
        }

        if (!ship.pathfinder.moving) {
            return true;
        }

        // Example: a zone collider 4 units wide allows a path change within 5.2 units of its
        // center.
        return Vector3.Distance(ship.transform.position, zone.transform.position) < zone.GetComponentInChildren<Collider2D>().bounds.size.x * ZONE_OVERRIDE_DIST;
    }

    private bool InZone() {
        if (zone == null) {
            return false;
        }

        // Example: with that same 4-unit width the ship counts as inside within 3.2 units of the
        // center.
        return Vector3.Distance(ship.transform.position, zone.transform.position) < zone.GetComponentInChildren<Collider2D>().bounds.size.x * ZONE_INSIDE_DIST;
    }

    private bool ValidPath() {
        if (path == null || path.Count == 0 || zone == null) {
            return false;
        }

        Vector3 pathTarget = path[path.Count - 1];

        Vector3 botLeft = zone.transform.position - zone.GetComponent<Collider2D>().bounds.extents * ZONE_INSIDE_DIST;
        Vector3 topRight = zone.transform.position + zone.GetComponent<Collider2D>().bounds.extents * ZONE_INSIDE_DIST;

        Bounds zoneBounds = zone.GetComponent<Collider2D>().bounds;

        // The path's last waypoint must fall strictly inside the zone's extents scaled by
        // ZONE_INSIDE_DIST, so for extents of 2 it must be within 1.6 units of the center on each
        // axis.
        return pathTarget.x > botLeft.x && pathTarget.x < topRight.x && pathTarget.y > botLeft.y && pathTarget.y < topRight.y;
    }

    public override Order.Type GetOrderType() {
        return Order.Type.Capture;
    }

    public override Order GetReplacementOrder(Ship ship) {
        // Only an unfinished path while the ship is outside the zone turns into a move; otherwise
        // the ship stops.
        if (!InZone() && path != null && path.Count > 0) {
            return new OrderMove(ship, ship.pathfinder.GetPath().ToList());
        }
        else {
            return new OrderNone(ship);
        }
    }

    public override Vector3[] GetDrawPath() {
        if (target == null) {
            return new Vector3[0];
        }

        Vector3[] draw = new Vector3[2];
        draw[0] = ship.forwardTransform.position;
        draw[1] = target.transform.position;

        return draw;
    }

    protected override void OnPathComplete(Pathfinding.Path p) {
        if (updatingPath) {
            // A segment from UpdatePath is prepended; a fresh search replaces the whole path.
            path.InsertRange(0, p.vectorPath);
        } else {
            path = p.vectorPath;
        }
        PathHelper.TrimPath(path, ship);

        for (int i = 0; i < path.Count; i++) {
            path[i] = new Vector3(path[i].x, path[i].y, 0);
        }

        ship.pathfinder.SetPath(path.ToArray());
        searchingForPath = false;
        updatingPath = false;
    }
}
