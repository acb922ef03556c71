/*
 * Drives a ship to engage one target. Each tick it refreshes the target's position and sight
 * state. When the ship is within optimal weapon range and has a view, it stops moving and turns
 * its preferred weapon side toward the target; otherwise it searches for a new path to the target.
 * Finished searches are stored and handed to the ship's pathfinder in OnPathComplete. Once the
 * target is gone, out of range or cloaked, GetReplacementOrder picks a nearby ship, a capture
 * zone, the leftover path or no order.
 */
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

public class OrderAttack : Order
{
    /// <summary>
    /// Distance in world units the target must drift from lastPosition before TargetMoved forces a
    /// new path.
    /// </summary>
    private const float MIN_TARGET_MOVE = 2f;
    /// <summary>
    /// Radius searched for a new ship or capture zone when this order ends.
    /// </summary>
    private const float TARGET_REACQUIRE_RANGE = 7f;

    private SightInfo.State sightState;
    private float optimalRange;
    private WeaponComponent.Direction preferredDirection;
    private bool onAttackRun;

    private Vector3 lastPosition;
    private Vector3 lastDirection;

    /// <summary>
    /// Cleared in the constructor for ships whose carrier bay holds bombers, so CanSee then accepts
    /// an InSight state on its own.
    /// </summary>
    private bool needsClearLOS = true;

    public OrderAttack(Ship ship, List<Vector3> path, GameObject target) : base(null)
    {
        this.ship = ship;
        this.path = path;
        this.target = target;

        // Range and facing are read once here, so later weapon changes do not reach this order.
        optimalRange = ship.GetComponent<WeaponComponentHandler>().GetOptimalRange();
        preferredDirection = ship.GetComponent<WeaponComponentHandler>().preferredDirection;

        // Update target to specific target
        ship.GetComponent<TargetingHandler>().currentTarget = target;

        RegisterSeeker();
        currentRestriction = Order.Restriction.NoMoveOrRotate;
        // Requires a non-null target, and seeds TargetMoved's reference point with where the
        // target stood when the order was made.
        lastPosition = target.transform.position;

        if (ship.GetComponent<CarrierBayHandler>() != null && ship.GetComponent<CarrierBayHandler>().maxBombers > 0) {
            needsClearLOS = false;
        }

        if (path != null) {
            ship.pathfinder.SetPath(path.ToArray());
        }
    }

    public override Order.Type GetOrderType() {
        return Order.Type.Attack;
    }

    public override bool CheckFinished() {
        // sightState is only refreshed in ExecuteOrder, so this judges the sight seen on the
        // previous tick.
        if (target == null) {
            return true;
        }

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

        // Both range and view are required; being in range without a view keeps the ship pathing.
        if (InOptimalRange(ship.transform.position, targetPos) && CanSee(ship.transform.position, true)) {
            // The path is cleared only on the first tick of an attack run, so the ship halts once
            // and afterwards only rotates.
            if (!onAttackRun) {
                onAttackRun = true;
                ship.pathfinder.SetPath(new Vector3[0]);
            }

            SetRotation();
        } else {
            onAttackRun = false;
            // Re-path when there is no path, the ship has stopped, it is near the target but the
            // path's end would not give range and view, or the target has drifted more than
            // MIN_TARGET_MOVE.
            if (path == null || !ship.pathfinder.moving || (InProximity() && !ValidPath()) || TargetMoved()) {
                FindPath(target.transform.position);
            }
        }
    }

    private bool InOptimalRange(Vector3 pointToMeasureFrom, Vector3 targetPosition) {
        return Vector3.Distance(pointToMeasureFrom, targetPosition) <= optimalRange;
    }

    private bool TargetMoved() {
        // Example: with lastPosition (0,0), a target at (1.5,0) gives false and keeps the
        // reference; at (2.5,0) it gives true and the reference moves to (2.5,0) for the next
        // check.
        if (Vector3.Distance(lastPosition, target.transform.position) > MIN_TARGET_MOVE) {
            lastPosition = target.transform.position;
            return true;
        }
        return false;
    }

    public override void UpdatePath() {
        // Keeps the pathfinder's remaining waypoints and searches toward the first one;
        // OnPathComplete then puts the new segment in front of them.
        this.updatingPath = true;
        path = ship.pathfinder.GetPath().ToList();

        if (path != null && path.Count > 0) {
            FindPath(path[0]);
        }
    }

    /// <summary>
    /// With useSight true the target's sight state must also be InSight; with false only the target's
    /// vision check decides.
    /// </summary>
    private bool CanSee(Vector3 targetPoint, bool useSight) {
        // Carriers with bombers skip the vision check as soon as the target is InSight.
        if (!needsClearLOS && sightState == SightInfo.State.InSight) {
            return true;
        }

        if (useSight && sightState != SightInfo.State.InSight) {
            return false;
        }

        // Asks the target's VisionController whether the given point is visible.
        return target.GetComponentInChildren<VisionController>().CanSee(targetPoint);
    }

    private void SetRotation() {
        ship.GetComponent<StanceHandler>().RotateTowardsDirection(preferredDirection, targetPos);
    }

    private bool InProximity() {
        // Example: a max weapon range of 10 makes anything closer than 12 units count as near.
        return Vector3.Distance(ship.transform.position, target.transform.position) < ship.GetComponent<WeaponComponentHandler>().GetMaxRange() * 1.2f;
    }

    private bool ValidPath() {
        if (path == null || path.Count == 0 || target == null) {
            return false;
        }

        // The path is judged by its last waypoint, which must lie within optimal range of the
        // target and be visible.
        Vector3 pathTarget = path[path.Count - 1];

        return InOptimalRange(pathTarget, targetPos) && CanSee(pathTarget, false);
    }

    public override void Cleanup() {
        base.Cleanup();
        if (ship != null) {
            // Clearing the path and the targeting handler's target stops the ship pursuing this
            // target once the order is replaced.
            ship.pathfinder.SetPath(new Vector3[0]);
            ship.GetComponent<TargetingHandler>().currentTarget = null;
        }
    }

    public override Order GetReplacementOrder(Ship ship) {
        List<Ship> nearbyShips = ship.GetComponent<SightHandler>().GetTargetsInRange(TARGET_REACQUIRE_RANGE, true);
        List<CaptureZone> nearbyCaptureZones = ship.GetComponent<SightHandler>().GetCaptureZonesInRange(TARGET_REACQUIRE_RANGE);
        // A nearby ship takes precedence over a capture zone, which takes precedence over
        // finishing the remaining path.
        if (nearbyShips.Count > 0) {
            float minDist = float.MaxValue;
            Ship closestTarget = null;
            for (int i = 0; i < nearbyShips.Count; i++) {
                // The scan keeps the closest ship; on a tie the earlier entry stays because the
                // comparison is strict.
                if (Vector3.Distance(ship.transform.position, nearbyShips[i].transform.position) < minDist) {
                    minDist = Vector3.Distance(ship.transform.position, nearbyShips[i].transform.position);
                    closestTarget = nearbyShips[i];
                }
            }

            return new OrderAttack(ship, null, closestTarget.gameObject);
        } else if (nearbyCaptureZones.Count > 0) {
            return new OrderCapture(ship, null, nearbyCaptureZones[0].gameObject);
        } else if (!InOptimalRange(ship.transform.position, targetPos) && path != null && path.Count > 0) {
            return new OrderMove(ship, ship.pathfinder.GetPath().ToList());
        } else {
            return new OrderNone(ship);
        }
    }

    public override Vector3[] GetDrawPath() {
        if (target == null) {
            return new Vector3[0];
        }

        Vector3[] draw = new Vector3[2];
        // The drawn line runs straight from the ship's forward point to the target, not along the
        // route.
        draw[0] = ship.forwardTransform.position;
        draw[1] = target.transform.position;

        return draw;
    }

    protected override void OnPathComplete(Pathfinding.Path p) {
        if (updatingPath) {
            // After UpdatePath the new segment is inserted before the kept waypoints; after a
            // fresh search it replaces the whole path.
            path.InsertRange(0, p.vectorPath);
        } else {
            path = p.vectorPath;
        }
        PathHelper.TrimPath(path, ship);

        for (int i = 0; i < path.Count; i++) {
            // Every waypoint is set to z 0.
            path[i] = new Vector3(path[i].x, path[i].y, 0);
        }

        ship.pathfinder.SetPath(path.ToArray());
        // Both flags are reset only after the path has been handed to the pathfinder.
        searchingForPath = false;
        updatingPath = false;
    }
}
