/*
 * Turns a ship so its weapons can bear on a target. A watch loop runs only for ships the local
 * player controls or for AI ships on the server. Every STANCE_FREQ seconds it copies the current
 * order's restriction and, when rotation is allowed, the weapons are idle and the ship is not
 * already turning, it turns the best weapon side toward a target within max range. Orders also
 * call RotateTowardsDirection directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StanceHandler : MonoBehaviour {
    public enum Stance {
        HoldGround, Defensive
    }
    
    private const float STANCE_FREQ = 0.3f;
    private const float MIN_TARGET_ROTATE = 5f;

    public StanceHandler.Stance stance;
    public Order.Restriction currentRestriction;
    public WeaponComponent.TargetRule[] rules;

    private ShipBehaviourHandler behaviourHandler;
    private Ship ship;
    private TargetingHandler targetingHandler;
    private WeaponComponentHandler weaponHandler;

    void Awake() {
        stance = Stance.Defensive;
        behaviourHandler = GetComponent<ShipBehaviourHandler>();
        targetingHandler = GetComponent<TargetingHandler>();
        weaponHandler = GetComponent<WeaponComponentHandler>();
        ship = GetComponent<Ship>();
    }

    IEnumerator Start() {
        // Waits one frame at a time until the controlling player and the network manager both
        // exist.
        while (ship.controllingPlayer == null || GameNetworkManager.instance == null) {
            yield return null;
        }

        if (ship.controllingPlayer.canControl || (ship.controllingPlayer.isAi && GameNetworkManager.instance.IsServer(ship))) {
            StartCoroutine(WatchStance());
        }
    }

    IEnumerator WatchStance() {
        yield return null;
        yield return null;
        while (true) {
            if (currentRestriction != behaviourHandler.currentOrder.currentRestriction) {
                currentRestriction = behaviourHandler.currentOrder.currentRestriction;
            }

            // Auto-rotation is skipped when the order forbids rotation, weapons are in use or the
            // ship is already turning.
            if (currentRestriction != Order.Restriction.NoMoveOrRotate && 
                currentRestriction != Order.Restriction.NoRotate && 
                !weaponHandler.inUse &&
                !ship.pathfinder.rotating) {
                Ship target = targetingHandler.GetTargetInRange(transform.position, weaponHandler.GetMaxRange(), rules);
                if (target != null) {
                    RotateWeaponsToward(target.transform.position);
                }
            }

            yield return new WaitForSeconds(STANCE_FREQ);
        }
    }

    private void RotateWeaponsToward(Vector3 targetPos) {
        float distance = Vector3.Distance(transform.position, targetPos);

        // Determine direction closest to be able to attack
        WeaponComponent.Direction bestDirection = weaponHandler.GetBestDirectionInRange(distance);
        RotateTowardsDirection(bestDirection, targetPos);
    }

    public Vector3 DetermineRotationDirection(WeaponComponent.Direction direction, Vector3 targetPos) {
        if (direction == WeaponComponent.Direction.Front) {
            // A front weapon simply faces the target.
            return targetPos - transform.position;
        }

        // Directions 90 degrees either side of the ship-to-target line, so a side-facing weapon can
        // face the target.
        Vector3 rotTarget1 = Quaternion.Euler(0, 0, 90) * (transform.position - targetPos) * 10;
        Vector3 rotTarget2 = Quaternion.Euler(0, 0, -90) * (transform.position - targetPos) * 10;

        // Example: a ship at the origin and a target at (1,0) give candidates (0,-10) and (0,10),
        // and the one with the lower CheckFacing value is chosen.
        if (ship.pathfinder.CheckFacing(rotTarget1) < ship.pathfinder.CheckFacing(rotTarget2)) {
            return rotTarget1;
        } else {
            return rotTarget2;
        }
    }

    public void RotateTowardsDirection(WeaponComponent.Direction direction, Vector3 targetPos) {
        Vector3 rotTarget = DetermineRotationDirection(direction, targetPos);

        // Changes of 5 degrees or less are skipped, so small target shifts do not re-aim the
        // pathfinder.
        if (Vector3.Angle(rotTarget, ship.pathfinder.targetDirection) > MIN_TARGET_ROTATE) {
            ship.pathfinder.SetRotation(rotTarget);
        }
    }
}
