/*
 * Describes one candidate goal for a fleet AI: a type, its weight settings and an optional target
 * object, plus the Taskforce it creates for itself. Evaluate refreshes it, first sampling threat
 * and friendly strength at the target from the blackboard heatmaps, then computing the score and
 * target point by type. The order matters because Capture and Defend scoring read threat. The
 * score is then scaled by the weight and a distance curve from the handler's centre of operations.
 * Heatmap.EvaluateObjectives reads score and potentialTarget, and CheckDesireForShip multiplies
 * the taskforce's desire for a ship by score.
 */
using UnityEngine;

[System.Serializable]
public class Objective {
    public enum Type {
        Capture,
        Attack,
        Defend,
        Scout,
        AttackFleet,
        MoveTo
    }

    public Type type;
    public ObjectiveWeight objectiveInfo;
    private FleetAiHandler handler;
    private Vector3 targetPos;
    public float score;
    public float threat;
    public float friendlyStrength;
    public Taskforce taskForce { get; private set; }
    public GameObject potentialTarget;
    public float combatStrength;
    
    public Objective(ObjectiveWeight objectiveWeightInfo, FleetAiHandler handler, GameObject potentialTarget = null) {
        type = objectiveWeightInfo.type;
        objectiveInfo = objectiveWeightInfo;
        this.potentialTarget = potentialTarget;
        this.handler = handler;
        taskForce = new Taskforce(handler, this);
    }

    public void Evaluate() {
        EvaluateThreat();
        EvaluateScore();
    }

    public Vector3 GetTargetPoint() {
        return targetPos;
    }

    public float CheckDesireForShip(Ship ship) {
        return taskForce.DesireForShip(ship, threat) * score;
    }

    private void EvaluateScore() {
        // Resetting first means a type whose target is null keeps a score of 0.
        targetPos = Vector3.zero;
        score = 0f;
        switch (objectiveInfo.type) {
            case Type.AttackFleet:
                targetPos = handler.blackboard.GetMostThreateningFleetPosition();
                score = handler.blackboard.GetMostThreateningFleetScore();
                break;
            case Type.Capture:
                if (potentialTarget != null) {
                    score = handler.blackboard.EvaluateAttackScore(potentialTarget);
                    // Capture value is scaled by a curve of threat as a fraction of the game size.
                    score *= AiConfig.instance.bonusFromThreatForCapture.Evaluate(threat / GameSetupData.instance.gameSize);
                    targetPos = potentialTarget.transform.position;
                }
                break;
            case Type.Attack:
                if (potentialTarget != null) {
                    score = handler.blackboard.EvaluateAttackScore(potentialTarget);
                    targetPos = potentialTarget.transform.position;
                }
                else {
                    targetPos = handler.GetCenterOfOperations();
                }
                break;
            case Type.Defend:
                if (potentialTarget != null) {
                    if (potentialTarget != null) {
                        if (potentialTarget.GetComponent<MothershipHandler>() != null) {
                            // A mothership's value is peril times the local threat minus its own
                            // class threat, floored at minForDefenseThreat. For example, threat 6
                            // around a battleship gives 6 − 4 = 2.
                            score = handler.blackboard.GetMothershipPeril() * Mathf.Max(AiConfig.instance.minForDefenseThreat, threat - Heatmap.GetThreat(potentialTarget.GetComponent<Ship>()));
                        }
                        else if (potentialTarget.GetComponent<CaptureZone>() != null && potentialTarget.GetComponent<CaptureZone>().GetTurret() != null) {
                            // Turret-held zones and ships use squared threat, minus the turret's
                            // value or half the ship's own value. A plain target takes squared
                            // threat with no floor.
                            score = handler.blackboard.EvaluateDefenseScore(potentialTarget) * Mathf.Max(AiConfig.instance.minForDefenseThreat, threat * threat - Heatmap.GetThreat(potentialTarget.GetComponent<CaptureZone>().GetTurret().GetComponent<Ship>()));
                        }
                        else if (potentialTarget.GetComponent<Ship>() != null) {
                            score = handler.blackboard.EvaluateDefenseScore(potentialTarget) * Mathf.Max(AiConfig.instance.minForDefenseThreat, threat * threat - Heatmap.GetThreat(potentialTarget.GetComponent<Ship>()) / 2f);
                        }
                        else {
                            score = handler.blackboard.EvaluateDefenseScore(potentialTarget) * (threat * threat);
                        }
                        score *= handler.blackboard.GetDefenseBonusFromEnemyCenter(potentialTarget.transform.position);
                        targetPos = potentialTarget.transform.position;
                    }
                }
                else {
                    targetPos = handler.GetCenterOfOperations();
                }
                break;
            case Type.Scout:
                score = handler.blackboard.EvaluateNeedForScouting();
                targetPos = handler.blackboard.FindIdealScoutLocation();
                break;
            case Type.MoveTo:
                if (potentialTarget != null) {
                    score = handler.blackboard.EvaluateMoveToScore(potentialTarget);
                    targetPos = potentialTarget.transform.position;
                }
                break;
        }
        // The distance curve takes the gap between the centre of operations and targetPos.
        score *= objectiveInfo.weight * objectiveInfo.distanceWeight.Evaluate(Vector3.Distance(handler.GetCenterOfOperations(), targetPos));
        // Only an exact zero sends the point back to the centre of operations.
        if (score == 0f) {
            targetPos = handler.GetCenterOfOperations();
        }
    }

    private void EvaluateThreat() {
        // Objectives without a target keep zero threat.
        threat = 0f;
        if (potentialTarget == null) {
            return;
        }
        // Threat is sampled at the target itself, since EvaluateScore only sets targetPos afterwards.
        threat = handler.blackboard.threatMap.GetThreatScore(potentialTarget.transform.position);
        friendlyStrength = handler.blackboard.friendlyMap.GetThreatScore(potentialTarget.transform.position);
    }
}
