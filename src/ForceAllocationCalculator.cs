/*
 * Distributes one player's ShipAi-controlled ships among the objectives with a positive score,
 * each ship joining the task force of the objective that wants it most. While more objectives
 * remain than maxObjectives, task forces that are too weak are dissolved and their ships
 * reassigned. Each objective then records its task force's combat strength.
 */
using System.Collections.Generic;
using UnityEngine;

public class ForceAllocationCalculator
{
	public static void AssignTaskForce(FleetAiHandler handler)
	{
		List<Ship> fleet = handler.player.fleet.ships;
		List<Objective> objectives = new List<Objective>();

		for (int i = 0; i < handler.objectives.Count; i++)
        {
			if(handler.objectives[i].score > 0)
            {
				objectives.Add(handler.objectives[i]);
            }
        }

		for (int i = 0; i < fleet.Count; i++)
		{
			if (fleet[i].GetComponent<ShipAi>() != null)
			{
				AssignShip(fleet[i], objectives);
			}
		}

		bool foundAllBlankTaskForces = false;
		// An objective is dropped when threat × minCombatPercentageForTaskForce exceeds its
		// strength. For example, threat 10 × 0.5 = 5 against strength 4 drops it. The loop ends
		// once a pass drops nothing.
		while (!foundAllBlankTaskForces && objectives.Count > AiConfig.instance.maxObjectives)
		{
			foundAllBlankTaskForces = true;
			for (int i = objectives.Count - 1; i >= 0; i--)
			{
				if (objectives[i].threat * AiConfig.instance.minCombatPercentageForTaskForce > objectives[i].taskForce.combatStrength)
				{
					objectives[i].taskForce.DissolveTaskForce();
                    objectives.RemoveAt(i);
					foundAllBlankTaskForces = false;
				}
			}
			if (!foundAllBlankTaskForces)
			{
				for (int i = 0; i < fleet.Count; i++)
				{
					if (fleet[i].GetComponent<ShipAi>() != null && fleet[i].GetComponent<ShipAi>().taskforce == null)
					{
						AssignShip(fleet[i], objectives);
					}
				}
			}
		}

		for (int i = 0; i < handler.objectives.Count; i++)
		{
			handler.objectives[i].combatStrength = handler.objectives[i].taskForce.combatStrength;
		}
	}

	public static void AssignShip(Ship ship, List<Objective> potentialObjectives)
	{
		// Starting at float.MinValue lets even a negative desire win, so the ship stays unassigned
		// only when the list is empty.
		float bestScore = float.MinValue;
		Objective bestObjective = null;
		for (int i = 0; i < potentialObjectives.Count; i++)
		{
            float score = potentialObjectives[i].CheckDesireForShip(ship);
			if (score > bestScore)
			{
				bestScore = score;
				bestObjective = potentialObjectives[i];
			}
		}

		if(bestObjective != null)
        {
			ship.GetComponent<ShipAi>().AssignNewTaskForce(bestObjective.taskForce);
        }
	}
}
