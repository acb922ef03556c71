/*
 * Connects a ship to its taskforce and to a behaviour-rig mind. AttachMind creates a mind object
 * from the prefab for the ship's role, binds it to this ship, starts it, and then lets the force
 * allocator assign the ship to an objective. HandleLogic ticks the rig only while the taskforce
 * has an objective, and threat queries are passed on to the taskforce.
 */
using System;
using RAIN;
using RAIN.Motion;
using UnityEngine;

public class ShipAi : MonoBehaviour {
    public enum ShipRole {
        Tank, Scout, Artillery, Support
    };

    public Taskforce taskforce { get; private set; }
    public ShipAi.ShipRole role;
    public Objective.Type currentAssignment;

    public bool initialized;

    private RAIN.Core.AIRig aiRig;

    public void SetCurrentTaskForce(Taskforce taskforce) {
        this.taskforce = taskforce;
    }

    public void ClearOnDeath() {
        if (taskforce != null) {
            taskforce.RemoveShip(GetComponent<Ship>());
        }
    }

    public void AssignNewTaskForce(Taskforce newForce) {
        // Does nothing when the force is unchanged; otherwise the ship leaves the old force and
        // joins the new one.
        if (this.taskforce != newForce) {
            if (taskforce != null) {
                taskforce.RemoveShip(GetComponent<Ship>());
            }

            if (newForce != null) {
                newForce.AddShip(GetComponent<Ship>());
            }
        }
    }

    public void HandleLogic() {
        if (taskforce == null || taskforce.objective == null) {
            return;
        }

        aiRig.AIUpdate();
    }

    /// <summary>
    /// Requires a taskforce; there is no null check here or in GetFriendlyThreat.
    /// </summary>
    public float GetEnemyThreat(Vector3 position) {
        return taskforce.GetEnemyThreat(position);
    }

    public float GetFriendlyThreat(Vector3 position) {
        return taskforce.GetFriendlyThreat(position);
    }

    public void AttachMind(FleetAiHandler aiHandler) {
        // Scouts become tanks when the conflict size is zero or below.
        if (role == ShipRole.Scout && GameSetupData.instance.conflictSize <= 0) {
            role = ShipRole.Tank;
        }

        initialized = true;

        // The prefab array is indexed by the role's enum position, so its order must match Tank,
        // Scout, Artillery, Support.
        GameObject newMindObj = GameObject.Instantiate(AiConfig.instance.shipAiPrefabs[(int)role]);
        // The mind is parented beside the ship rather than under it, which is why OnDestroy
        // removes it explicitly.
        newMindObj.transform.parent = transform.parent;

        aiRig = newMindObj.GetComponent<RAIN.Core.AIRig>();

        aiRig.AI.Body = gameObject;
        aiRig.AI.Motor = new CustomMotor();
        
        aiRig.AIAwake();
        aiRig.AIStart();

        if (aiHandler.objectives.Count > 0) {
            ForceAllocationCalculator.AssignShip(GetComponent<Ship>(), aiHandler.objectives);
        }
    }

    void OnDestroy() {
        if (aiRig != null) {
            Destroy(aiRig.gameObject);
        }
    }
}
