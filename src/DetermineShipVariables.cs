/*
 * A RAIN behaviour-tree action that copies one ship's combat situation into the AI's working
 * memory, under the variable names held by its Expression fields, so later tree nodes can branch
 * on them. Start caches the Ship and ShipAi components and writes the unit strength once. Each
 * Execute then refreshes the task-force, threat, target, objective, shield and combat entries and
 * returns SUCCESS. Execute reads the cached components, so Start has to run before it.
 */
using RAIN.Action;
using RAIN.Core;
using RAIN.Serialization;
using RAIN.Representation;
using UnityEngine;

[RAINAction]
public class DetermineShipVariables : RAINAction
{

    public Expression taskForceReady = new Expression();
    public Expression enemyThreat = new Expression();
    public Expression friendlyThreat = new Expression();
    public Expression enemyTargetThreat = new Expression();
    public Expression friendlyTargetThreat = new Expression();
    public Expression taskforceTarget = new Expression();
    public Expression objectiveType = new Expression();
    public Expression unitStrength = new Expression();
    public Expression inCombat = new Expression();
    public Expression shieldOnline = new Expression();

    Ship ship;
    ShipAi shipAi;

    public override void Start(AI ai)
    {
        base.Start(ai);
        ship = ai.Body.GetComponent<Ship>();
        shipAi = ai.Body.GetComponent<ShipAi>();
        // Unit strength is written only here, so it keeps the value from when the action started
        // and Execute never updates it.
        ai.WorkingMemory.SetItem<float>(unitStrength.VariableName, Heatmap.GetThreat(ship));
    }

    public override ActionResult Execute(AI ai)
    {
        // A ship without a task force counts as not ready.
        ai.WorkingMemory.SetItem<bool>(taskForceReady.VariableName, shipAi.taskforce != null ? shipAi.taskforce.HasSufficientCombatStrength() : false);
        ai.WorkingMemory.SetItem<bool>(shieldOnline.VariableName, ship.GetComponent<ShieldComponent>().shieldOnline);
        // Without a task force the threats are zeroed, the target is the ship's own position and
        // the objective type is -1, so the tree can tell that no objective exists.
        if(shipAi.taskforce == null)
        {
            ai.WorkingMemory.SetItem<float>(enemyThreat.VariableName, 0f);
            ai.WorkingMemory.SetItem<float>(friendlyThreat.VariableName, 0f);
            ai.WorkingMemory.SetItem<float>(enemyTargetThreat.VariableName, 0f);
            ai.WorkingMemory.SetItem<float>(friendlyTargetThreat.VariableName, 0f);
            ai.WorkingMemory.SetItem<Vector3>(taskforceTarget.VariableName, ship.transform.position);
            ai.WorkingMemory.SetItem<int>(objectiveType.VariableName, -1);
        }
        else
        {
            // The first two threats are sampled at the ship's own position, while the target
            // threats come from the objective that the task force holds.
            ai.WorkingMemory.SetItem<float>(enemyThreat.VariableName, shipAi.GetEnemyThreat(ship.transform.position));
            ai.WorkingMemory.SetItem<float>(friendlyThreat.VariableName, shipAi.GetFriendlyThreat(ship.transform.position));
            ai.WorkingMemory.SetItem<float>(enemyTargetThreat.VariableName, shipAi.taskforce.objective.threat);
            ai.WorkingMemory.SetItem<float>(friendlyTargetThreat.VariableName, shipAi.taskforce.objective.friendlyStrength);
            ai.WorkingMemory.SetItem<Vector3>(taskforceTarget.VariableName, shipAi.taskforce.GetTarget());
            // The objective's type enum is stored as its integer value, so tree conditions compare
            // against numbers.
            ai.WorkingMemory.SetItem<int>(objectiveType.VariableName, (int)shipAi.taskforce.objective.type);
        }
        // This flag is the inverse of the pathfinder's outOfCombat flag.
        ai.WorkingMemory.SetItem<bool>(inCombat.VariableName, !(ship.pathfinder.outOfCombat));

        return ActionResult.SUCCESS;
    }

    public override void Stop(AI ai)
    {
        base.Stop(ai);
    }
}
