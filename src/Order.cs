/*
 * Serves as the base of ship orders, holding a target, position, path and movement restriction,
 * with virtual hooks that order types override. CreateOrder maps an order Type to its order class.
 * Path searches go through the ship's Seeker component. RegisterSeeker subscribes OnPathComplete,
 * FindPath starts a search unless one is pending, and OnPathComplete trims the result, flattens it
 * to z = 0 and passes it to ship.pathfinder. RegisterSeeker must run before FindPath, and Cleanup
 * removes the subscription.
 */
using Pathfinding;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public abstract class Order {
    public enum Restriction {
        None,
        NoMove,
        NoRotate,
        NoMoveOrRotate
    }

    public enum Type {
        None,
        Attack,
        Move,
        Defend,
        Capture,
        Rotate,
        Heal
    }

    protected const float FINISH_PATH_PER = 0.8f;
    public List<Vector3> path;
    public GameObject target;
    public Vector3 targetPos;
    public Restriction currentRestriction;
    protected Ship ship;
    protected Seeker seeker;
    protected bool searchingForPath;
    protected bool updatingPath;

    public abstract Type GetOrderType();

    public Order(GameObject target = null) {
        this.target = target;
    }

    public virtual bool CheckFinished() {
        return false;
    }

    public virtual void ExecuteOrder() {

    }

    public virtual void Cleanup() {
        if (seeker != null) {
            seeker.pathCallback -= OnPathComplete;
        }
    }

    /// <summary>
    /// Needs ship set first. Without a Seeker, nothing is subscribed and seeker stays null.
    /// </summary>
    protected void RegisterSeeker() {
        seeker = ship.GetComponent<Seeker>();
        if (seeker != null) {
            seeker.pathCallback += OnPathComplete;
        }
    }

    protected void FindPath(Vector3 targetPos) {
        // The flag stops a second request while one is pending. It is cleared in OnPathComplete.
        if (!searchingForPath) {
            searchingForPath = true;
            seeker.StartPath(seeker.transform.position, targetPos);
        }
    }

    protected virtual void OnPathComplete(Path p) {
        path = p.vectorPath;
        PathHelper.TrimPath(path, ship);
        for (int i = 0; i < path.Count; i++) {
            // Dropping z keeps every waypoint on the 2D plane.
            path[i] = new Vector3(path[i].x, path[i].y);
        }
        ship.pathfinder.SetPath(path.ToArray());
        searchingForPath = false;
    }

    public virtual bool OverrideManualPath() {
        return false;
    }

    protected virtual bool HasPathToLocation(Vector3 targetLocation, float maxDeviation) {
        // True when the ship is within maxDeviation of the targetPos field or its pathfinder
        // reports it is on a path there.
        return (Vector3.Distance(ship.transform.position, targetPos) <= maxDeviation || ship.pathfinder.CheckOnPathToTarget(targetPos, maxDeviation));
    }

    public virtual void UpdatePath() {

    }

    public static Order CreateOrder(Ship ship, Type type, List<Vector3> manualPath, GameObject target = null) {
        switch (type) {
            case Type.Attack:
                // Ships whose weapons don't target enemies get a move order instead. Without a
                // manual path they head to the target's position, so target must be non-null.
                if (!ship.GetComponent<WeaponComponentHandler>().targetsEnemies) {
                    if (manualPath == null) {
                        return new OrderMove(ship, target.transform.position);
                    }
                    else {
                        return new OrderMove(ship, manualPath);
                    }
                }
                else {
                    return new OrderAttack(ship, manualPath, target);
                }
            case Type.Capture:
                return new OrderCapture(ship, manualPath, target);
            case Type.Defend:
                return new OrderDefend(ship, manualPath, target);
            case Type.Move:
                return new OrderMove(ship, manualPath);
            case Type.Rotate:
                return new OrderRotate(ship, manualPath, target);
            case Type.Heal:
                return new OrderHeal(ship, manualPath, target);
            case Type.None:
                return new OrderNone(ship);
            default:
                return new OrderNone(ship);
        }
    }

    public virtual Order GetReplacementOrder(Ship ship) {
        return new OrderNone(ship);
    }

    public virtual Vector3[] GetDrawPath() {
        return new Vector3[0];
    }
}
