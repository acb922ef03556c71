/*
 * Drives a ship to stay near one target ship and face it, using the same loop as the attack order.
 * Each tick it refreshes the target's position and sight state, halts once and rotates while in
 * optimal range with a view, and otherwise searches for a new path. Completed searches go to the
 * pathfinder in OnPathComplete. When the target is lost, it takes the closest ship found by
 * GetTargetsInRange with its second argument false, falling back to any remaining path or to
 * stopping.
 */
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

public class OrderHeal : Order
{
    /// <summary>
    /// Target drift in world units that forces a new path.
    /// </summary>
    private const float MIN_TARGET_MOVE = 2f;
    /// <summary>
    /// Search radius for a new target when this order ends.
    /// </summary>
    private const float TARGET_REACQUIRE_RANGE = 7f;

    private SightInfo.State sightState;
    private float optimalRange;
    private WeaponComponent.Direction preferredDirection;
    private bool onAttackRun;

    private Vector3 lastPosition;
    private Vector3 lastDirection;

    private bool needsClearLOS = true;

    public OrderHeal(Ship ship, List<Vector3> path, GameObject target) : base(null)
    {
        this.ship = ship;
        this.path = path;
        this.target = target;

        optimalRange = ship.GetComponent<WeaponComponentHandler>().GetOptimalRange();
        preferredDirection = ship.GetComponent<WeaponComponentHandler>().preferredDirection;
        
        // Update target to specific target
        ship.GetComponent<TargetingHandler>().currentTarget = target;

        RegisterSeeker();
        currentRestriction = Order.Restriction.NoMoveOrRotate;
        // Requires a non-null target, and seeds TargetMoved's reference point.
        lastPosition = target.transform.position;

        if (ship.GetComponent<CarrierBayHandler>() != null && ship.GetComponent<CarrierBayHandler>().maxBombers > 0) {
            needsClearLOS = false;
        }

        if (path != null) {
            ship.pathfinder.SetPath(path.ToArray());
        }
    }

    public override Order.Type GetOrderType() {
        return Order.Type.Heal;
    }

    public override bool CheckFinished() {
        if (target == null) {
            return true;
        }

        // sightState is set by ExecuteOrder, so this reflects the last tick.
        if (sightState == SightInfo.State.OutOfRange || sightState == SightInfo.State.Cloaked) {
            return true;
        }

        return false;
    }

    public override void ExecuteOrder()
    {
        if (target == null) {
            return;
        }

        targetPos = target.transform.position;
        sightState = target.GetComponent<Ship>().CheckSight(ship.faction);

        if (InOptimalRange(ship.transform.position, targetPos) && CanSee(ship.transform.position, true)) {
            // The path is cleared once on entering range; later ticks only rotate.
            if (!onAttackRun) {
                onAttackRun = true;
                ship.pathfinder.SetPath(new Vector3[0]);
            }

            SetRotation();
        } else {
            onAttackRun = false;
            // Re-path when there is no path, the ship has stopped, it is near but the path's end
            // would not give range and view, or the target has drifted.
            if (path == null || !ship.pathfinder.moving || (InProximity() && !ValidPath()) || TargetMoved()) {
                FindPath(target.transform.position);
            }
        }
    }

    private bool InOptimalRange(Vector3 pointToMeasureFrom, Vector3 targetPosition) {
        return Vector3.Distance(pointToMeasureFrom, targetPosition) <= optimalRange;
    }

    private bool TargetMoved() {
        // Example: with lastPosition (0,0), a target at (0,3) is more than 2 units away, so this
        // returns true and moves the reference to (0,3).
        if (Vector3.Distance(lastPosition, target.transform.position) > MIN_TARGET_MOVE) {
            lastPosition = target.transform.position;
            return true;
        }
        return false;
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

    private bool CanSee(Vector3 targetPoint, bool useSight) {
        // Only the target's VisionController decides here; useSight has no effect.
        return target.GetComponentInChildren<VisionController>().CanSee(targetPoint);
    }

    private void SetRotation() {
        ship.GetComponent<StanceHandler>().RotateTowardsDirection(preferredDirection, targetPos);
    }

    private bool InProximity() {
        // Example: a max range of 8 counts anything closer than 9.6 units as near.
        return Vector3.Distance(ship.transform.position, target.transform.position) < ship.GetComponent<WeaponComponentHandler>().GetMaxRange() * 1.2f;
    }

    private bool ValidPath() {
        if (path == null || path.Count == 0 || target == null) {
            return false;
        }

        // The path is judged by its last waypoint, which must be within optimal range and visible.
        Vector3 pathTarget = path[path.Count - 1];

        return InOptimalRange(pathTarget, targetPos) && CanSee(pathTarget, false);
    }

    public override void Cleanup() {
        base.Cleanup();
        if (ship != null) {
            // Stops movement and clears the targeting handler's target so the ship no longer
            // follows this target.
            ship.pathfinder.SetPath(new Vector3[0]);
            ship.GetComponent<TargetingHandler>().currentTarget = null;
        }
    }

    public override Order GetReplacementOrder(Ship ship) {
        // Picks the nearest ship in range; on a tie the earlier entry is kept.
        List<Ship> nearbyShips = ship.GetComponent<SightHandler>().GetTargetsInRange(TARGET_REACQUIRE_RANGE, false);
        if (nearbyShips.Count > 0) {
            float minDist = float.MaxValue;
            Ship closestTarget = null;
            for (int i = 0; i < nearbyShips.Count; i++) {
                if (Vector3.Distance(ship.transform.position, nearbyShips[i].transform.position) < minDist) {
                    minDist = Vector3.Distance(ship.transform.position, nearbyShips[i].transform.position);
                    closestTarget = nearbyShips[i];
                }
            }

            return new OrderHeal(ship, null, closestTarget.gameObject);
        } else if (!InOptimalRange(ship.transform.position, targetPos) && path != null && path.Count > 0) {
            return new OrderMove(ship, ship.pathfinder.GetPath().ToList());
        }
        return new OrderNone(ship);
    }

    public override Vector3[] GetDrawPath() {
        if (target == null) {
            return new Vector3[0];
        }

        Vector3[] draw = new Vector3[2];
        // A straight line from the ship's forward point to the target, not the route.
        draw[0] = ship.forwardTransform.position;
        draw[1] = target.transform.position;

        return draw;
    }

    protected override void OnPathComplete(Pathfinding.Path p) {
        if (updatingPath) {
            // A segment from UpdatePath is prepended; a fresh search replaces the path.
            path.InsertRange(0, p.vectorPath);
        } else {
            path = p.vectorPath;
        }
        PathHelper.TrimPath(path, ship);

        for (int i = 0; i < path.Count; i++) {
            // Every waypoint is set to z 0 before the path is handed over.
            path[i] = new Vector3(path[i].x, path[i].y, 0);
        }

        ship.pathfinder.SetPath(path.ToArray());
        searchingForPath = false;
        updatingPath = false;
    }
}
