/*
 * Moves and turns a networked ship along paths through the AISteering components, and handles
 * knockback and the switch to strategic movement. SetPath loads nodes into the path follower and
 * starts WatchMoving. When the next node lies more than 40 degrees off the ship's forward
 * direction, WatchMoving turns steering off, rotates in place, then turns steering back on. Each
 * frame the server counts down to strategic movement, the authority applies the speed multiplier
 * and drains displacementVector, and WatchMoving starts for any unfinished path. The moving and
 * rotating flags stop duplicate coroutines and are also read by SetRotation and GetDrawPath.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;

[NetworkSettings(channel = 2, sendInterval = 0.2f)]
[RequireComponent(typeof(Rigidbody2D), typeof(Seeker))]
public class ShipPathfinder : NetworkBehaviour
{
    private const float DISPLACEMENT_SPEED = 2;
    private const float ORDER_TURN_ACCURACY = 1;
    private const float MOVE_TURN_ACCURACY = 2;
    private const float TURN_ANGLE = 40;

    /// <summary>
    /// Strategic-movement flag set on the server and synced to clients; while it is true, the speed
    /// multiplier includes stratMod.
    /// </summary>
    [SyncVar]
    public bool outOfCombat = false;
    public float rotationAccel;

    public bool moving;
    public bool rotating;
    public Vector3 targetDirection;
    public Vector3 displacementVector;
    /// <summary>
    /// Raised with the new state on every SetStrategicMove call, repeats included; the empty
    /// default delegate means callers need no null check.
    /// </summary>
    public System.Action<bool> OnCombatMovementSwitch = delegate { };

    private const float MIN_STOP_DISTANCE = .14f;

    private AISteering_Vehicle vehicle;
    private AISteering_PathFollow pathFollow;
    private AISteering_Path path;
    private bool inControl;
    /// <summary>
    /// Server countdown to strategic movement. It starts at 0, so a ship goes strategic on its
    /// first server frame unless something disrupts it first.
    /// </summary>
    private float timeToStrategic;
    /// <summary>
    /// Additive power bonus set through SetVehicleModValue(float) and multiplied with the strategic
    /// bonus.
    /// </summary>
    private float powerModValue;
    private Ship ship;
    /// <summary>
    /// In degrees; SetupRotation may shift one of the two angles by -360 so that a straight lerp
    /// takes the shorter way round.
    /// </summary>
    public float targetAngle;
    public float currentAngle;
    public float timeToTake;

    private void Awake()
    {
        ship = GetComponent<Ship>();
        vehicle = GetComponent<AISteering_Vehicle>();
        pathFollow = GetComponent<AISteering_PathFollow>();
        path = GetComponent<AISteering_Path>();
        // Steering stays off until WatchMoving turns it on.
        vehicle.enabled = false;
    }

    /// <summary>
    /// After yielding one frame, sets the raycast radius to the larger half-extent of the collider
    /// bounds; e.g. extents (0.3, 0.5) give 0.5.
    /// </summary>
    IEnumerator Start()
    {
        timeToStrategic = 0;
        if (GetComponent<Pathfinding.RaycastModifier>() != null)
        {
            GetComponent<Pathfinding.RaycastModifier>().enabled = true;
            GetComponent<Pathfinding.RaycastModifier>().mask = LayerConfig.instance.moveRaycastLayers;
            GetComponent<Pathfinding.RaycastModifier>().thickRaycast = true;
            GetComponent<Pathfinding.SimpleSmoothModifier>().enabled = true;
            GetComponent<Pathfinding.SimpleSmoothModifier>().iterations = 1;
            yield return null;
            Bounds b = ship.GetComponent<Collider2D>().bounds;
            GetComponent<Pathfinding.RaycastModifier>().thickRaycastRadius = Mathf.Max(b.extents.x, b.extents.y);
        }
    }

    void Update()
    {
        if (isServer && !outOfCombat)
        {
            timeToStrategic -= Time.deltaTime;
            if (timeToStrategic <= 0 && !outOfCombat)
            {
                SetStrategicMove(true);
            }
        }
        // Only the instance with authority changes the vehicle multiplier and applies knockback to
        // the position.
        if (GameNetworkManager.instance.HasAuthority(this))
        {
            SetVehicleModValue();
            HandleDisplacement();
        }
        // Restarts WatchMoving for any unfinished path that is not already being watched.
        if (pathFollow.GetPercentDone() < 1 && !moving)
        {
            StartCoroutine(WatchMoving());
        }
    }

    /// <summary>
    /// Loops while nodes remain and the follower is not finished. A node more than TURN_ANGLE off
    /// the forward direction makes the ship turn in place to within 2 degrees; steering then
    /// restarts with a small push along the current heading. On exit, steering is disabled and
    /// moving is cleared.
    /// </summary>
    IEnumerator WatchMoving()
    {
        moving = true;
        while (pathFollow.path.pathNodes.Length > 0 && !pathFollow.FinishedMove())
        {
            if (CheckFacing(pathFollow.GetNextNode() - transform.position) > TURN_ANGLE)
            {
                vehicle.enabled = false;
                targetDirection = pathFollow.GetNextNode() - transform.position;
                targetDirection.z = 0;
                targetDirection = targetDirection.normalized;
                yield return StartCoroutine(RotateTowardsTarget(MOVE_TURN_ACCURACY));
            }
            if (!rotating && !vehicle.enabled)
            {
                vehicle.enabled = true;
                vehicle.JumpstartInCurrentRotation(.1f);
            }
            yield return null;
        }
        vehicle.enabled = false;
        moving = false;
    }

    /// <summary>
    /// If targetDirection changes mid-turn, the turn is re-planned from the current heading and its
    /// clock restarts. Time advances only while gameSpeed is above 0, so a paused game holds the
    /// turn.
    /// </summary>
    private IEnumerator RotateTowardsTarget(float targetAccuracy)
    {
        rotating = true;
        SetupRotation();
        float timePassed = 0;
        Vector3 startingDirection = targetDirection;
        while(Mathf.Abs(currentAngle - targetAngle) > targetAccuracy)
        {
            if(startingDirection != targetDirection)
            {
                SetupRotation();
                timePassed = 0;
                startingDirection = targetDirection;
            }
            else if(TimeManager.gameSpeed > 0)
            {
                timePassed += Time.deltaTime;
                currentAngle = Mathf.Lerp(currentAngle, targetAngle, ShipConfig.instance.positionCurveOnPercentDone.Evaluate(timePassed / timeToTake));
                transform.rotation = Quaternion.AngleAxis(currentAngle, Vector3.forward);
            }
            yield return null;
        }
        rotating = false;
    }
    

    /// <summary>
    /// With a current angle of 350 and a target of 10, the direct difference is -340 and the other
    /// way is 20, so current becomes -10 and the turn is 20 degrees. With 10 and 350, target
    /// becomes -10 instead. The duration is the curve value for the smaller angle divided by
    /// rotationAccel.
    /// </summary>
    private void SetupRotation()
    {
        currentAngle = MathHelper.ConvertAngleToPositive(MathHelper.DetermineCurrentAngle(ship.forwardTransform, ship.transform));
        targetAngle = MathHelper.ConvertAngleToPositive(Mathf.Atan2(targetDirection.y, targetDirection.x) * 180 / Mathf.PI);
        //If we need to pass 0, go the other way around
        float directDifference = targetAngle - currentAngle;
        float otherWayDifference = 360 - Mathf.Abs(directDifference);
        if (directDifference > 0)
        {
            if (Mathf.Abs(directDifference) > Mathf.Abs(otherWayDifference))
            {
                targetAngle = targetAngle - 360;
            }
        }
        else if (Mathf.Abs(directDifference) > Mathf.Abs(otherWayDifference))
        {
            currentAngle = currentAngle - 360;
        }
        timeToTake = ShipConfig.instance.timeToTakeToRotate.Evaluate(Mathf.Min(Mathf.Abs(directDifference), Mathf.Abs(otherWayDifference))) / rotationAccel;
    }

    /// <summary>
    /// Unsigned angle between direction and the vehicle's forward, from 0 to 180 degrees.
    /// </summary>
    public float CheckFacing(Vector3 direction)
    {
        return Vector3.Angle(direction, vehicle.GetCurrentForward());
    }

    /// <summary>
    /// With the nodes cleared, WatchMoving's loop ends at its next check. Resetting targetDirection
    /// to the current heading makes a running turn re-plan so it holds that heading.
    /// </summary>
    public void StopMovement()
    {
        path.pathNodes = new Vector3[0];
        pathFollow.SetNewPath(path);
        targetDirection = vehicle.GetCurrentForward().normalized;
    }

    public Vector3[] GetPath()
    {
        return pathFollow.GetLeftoverPath();
    }

    /// <summary>
    /// An idle, unpaused ship with a ShipBehaviourHandler draws that handler's path. Otherwise the
    /// follower's remaining path is drawn from the forward transform, flattened to z 0.
    /// </summary>
    public Vector3[] GetDrawPath()
    {
        if (!moving && !rotating && GetComponent<ShipBehaviourHandler>() != null && TimeManager.gameSpeed > 0)
        {
            return GetComponent<ShipBehaviourHandler>().GetDrawPath();
        }
        Vector3 currentPos = ship.forwardTransform.position;
        currentPos.z = 0;
        return pathFollow.GetDrawPath(currentPos);
    }

    public void SetPath(Vector3[] newPath)
    {
        path.pathNodes = newPath;
        pathFollow.SetNewPath(path);
        if (!moving)
        {
            StartCoroutine(WatchMoving());
        }
    }

    /// <summary>
    /// Any path is cancelled first, so an order to face a direction ends movement. A turn already
    /// running picks up the new direction through its re-plan check, and the turn completes within
    /// 1 degree.
    /// </summary>
    public void SetRotation(Vector3 targetDirection)
    {
        if(moving)
        {
            StopMovement();
        }
        this.targetDirection = targetDirection.normalized;
        if(!rotating)
        {
            StartCoroutine(RotateTowardsTarget(ORDER_TURN_ACCURACY));
        }
    }

    public void SetInControl(bool inControl)
    {
        this.inControl = inControl;
    }

    /// <summary>
    /// True only while moving on a path whose last node lies within maxDeviation of targetPos.
    /// </summary>
    public bool CheckOnPathToTarget(Vector3 targetPos, float maxDeviation)
    {   
        if(!moving)
        {
            return false;
        }
        if (path.pathNodes == null || path.pathNodes.Length == 0 || Vector3.Distance(path.pathNodes[path.pathNodes.Length - 1], targetPos) > maxDeviation)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Restarts the strategic countdown from timeForStratMove and leaves strategic movement if it
    /// was on.
    /// </summary>
    public void DisruptStrategicMove()
    {
        timeToStrategic = ShipConfig.instance.timeForStratMove;
        if (outOfCombat)
        {
            SetStrategicMove(false);
        }
    }

    public void SetStrategicMove(bool online)
    {
        outOfCombat = online;
        OnCombatMovementSwitch(online);
    }

    public void SetVehicleModValue(float newValue)
    {
        powerModValue = newValue;
    }

    /// <summary>
    /// Multiplier = max(0, (1 + strat) × (1 + power)), where strat is stratMod while out of combat
    /// or overridden and 0 otherwise. stratMod 2 with power -0.5 gives 3 × 0.5 = 1.5; a power below
    /// -1 clamps the result to 0.
    /// </summary>
    void SetVehicleModValue()
    {
        float stratValue = outOfCombat || ship.powerHandler.overrideCombat ? ShipConfig.instance.stratMod : 0;
        vehicle.SetModifiedValue(Mathf.Max(0, (1 + stratValue) * (1 + powerModValue)));
    }

    public float GetPercentDone()
    {
        return pathFollow.GetPercentDone();
    }

    /// <summary>
    /// Impulses received from the server add up; only the instance with authority stores them.
    /// </summary>
    [ClientRpc]
    public void RpcSetDisplacement(Vector3 newImpulse)
    {
        if (GameNetworkManager.instance.HasAuthority(this))
        {
            displacementVector += newImpulse;
        }
    }

    /// <summary>
    /// Each frame moves the ship DISPLACEMENT_SPEED × deltaTime of the remaining vector, shrinks
    /// the vector by the distance moved, and stops once it is below 0.1. A 1-unit push at 60 fps
    /// moves about 0.033 on the first frame and leaves 0.967.
    /// </summary>
    private void HandleDisplacement()
    {
        if (displacementVector.magnitude > .1f)
        {
            float initialMagnitude = displacementVector.magnitude;
            Vector3 newPosition = Vector3.Lerp(ship.transform.position, ship.transform.position + displacementVector, DISPLACEMENT_SPEED * Time.deltaTime);
            float newMagnitude = Vector3.Distance(newPosition, transform.position);
            transform.position = newPosition;
            displacementVector = displacementVector.normalized * Mathf.Max(0, Mathf.Abs(initialMagnitude - newMagnitude));
        }
    }
}
