/*
 * Groups ships serving one Objective under a FleetAiHandler and tracks their combined threat.
 * AddShip and RemoveShip keep ships, combatStrength and the per-role threat totals in step, and
 * set or clear the ship's task force on its ShipAi. DissolveTaskForce resets all three.
 * DesireForShip scores how much a ship should join, and the remaining queries pass through to the
 * handler's blackboard and threat maps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Taskforce {

	public enum Role {
		Scout,
		Tank,
		Support,
		Artillery,
		Skirmisher
	}

	public float combatStrength {get; private set;}
	//Combat strength per role

	private int[] roleCount ;

	public Objective objective {get; private set;}

	public FleetAiHandler handler {get; private set;}

	private List<Ship> ships = new List<Ship>();

	public Taskforce(FleetAiHandler handler, Objective objective)
	{
		this.handler = handler;
		this.objective = objective;

		roleCount = new int[Enum.GetNames(typeof(ShipAi.ShipRole)).Length];
	}


	/// <summary>
	/// Returns the threat-weighted mean ship position, skipping null entries. Example: threat 1 at
	/// x=0 and threat 3 at x=4 give x=3. An empty list falls back to the handler's centre of
	/// operations.
	/// </summary>
	public Vector3 GetCenter()
	{
		if (ships.Count == 0) {
			return handler.GetCenterOfOperations();
		}

		Vector3 center = Vector3.zero;
		float totalMass = 0;

		for (int i = 0; i < ships.Count; i++) {
			if (ships [i] != null) {
				totalMass += Heatmap.GetThreat (ships [i]);
				center += ships [i].transform.position * Heatmap.GetThreat (ships [i]);
			}
		}

		center /= totalMass;

		return center;
	}

	/// <summary>
	/// Example: objective threat 10 with a retreat percentage of 0.5 needs combatStrength above 5.
	/// </summary>
	public bool HasSufficientCombatStrength()
	{
		return combatStrength > objective.threat * AiConfig.instance.retreatPercentageForTaskForce;
	}


	public Vector3 GetTarget()
	{
		return objective.GetTargetPoint();
	}


	public void AddShip (Ship ship)
	{
		ships.Add (ship);
		// roleCount gets the rounded threat while combatStrength gets the exact value, so the two
		// totals can differ slightly.
		roleCount[(int)ship.GetComponent<ShipAi> ().role] += Mathf.RoundToInt(Heatmap.GetThreat (ship));

		combatStrength += Heatmap.GetThreat (ship);

		ship.GetComponent<ShipAi> ().SetCurrentTaskForce (this);
	}


	public void RemoveShip (Ship ship)
	{
		ships.Remove (ship);

		// The totals return to their earlier values only if Heatmap.GetThreat gives the same
		// result now as when the ship was added.
		roleCount[(int)ship.GetComponent<ShipAi> ().role] -= Mathf.RoundToInt(Heatmap.GetThreat (ship));

		combatStrength -= Heatmap.GetThreat (ship);

		ship.GetComponent<ShipAi> ().SetCurrentTaskForce (null);
	}

	public void DissolveTaskForce ()
	{
		for (int i = 0; i < ships.Count; i++) {
			ships [i].GetComponent<ShipAi> ().SetCurrentTaskForce (null);
		}

		ships.Clear ();

		roleCount = new int[Enum.GetNames(typeof(ShipAi.ShipRole)).Length];
		combatStrength = 0;
	}

	/// <summary>
	/// Starts at 1 and multiplies in configured factors for over-assignment, a role not yet
	/// present, existing membership and distance.
	/// </summary>
	public float DesireForShip (Ship ship, float targetStrength)
	{	
		float desire = 1;
		float shipCombat = Heatmap.GetThreat (ship);

		//Over assignment
		if (shipCombat + combatStrength > Mathf.Min(targetStrength, 2f)) {
			desire *= AiConfig.instance.overAssignmentCurve.Evaluate(combatStrength + shipCombat - targetStrength);
		}
			
		//New role bonus
		if (roleCount [(int)ship.GetComponent<ShipAi> ().role] == 0) {
			desire *= AiConfig.instance.newCombatRoleBonus;
		}

		//Already in TaskForce bonus
		if (ships.Contains (ship)) {
			desire *= AiConfig.instance.alreadyInTaskForceBonus;
		}


		// Uses the nearer of the objective's target point and the task force centre.
		float distance = Math.Min(Vector3.Distance (ship.transform.position, objective.GetTargetPoint()), Vector3.Distance (ship.transform.position, GetCenter()));

		//Distance
		desire *= AiConfig.instance.taskAssignmentDistanceWeight.Evaluate (distance);


		return desire;
	}


	public Ship FindClosestEnemyShip (Vector3 startPosition, GameObject pointOfInterest, float range)
	{
		// With no point of interest, the search is skipped and null is returned.
		if(pointOfInterest == null) {
			return null;
		}


		return handler.blackboard.FindClosestThreateningEnemyShip(startPosition, pointOfInterest.transform.position, range);
	}

	public Ship FindClosestVisibleEnemyShip (Vector3 startPosition, GameObject pointOfInterest, float range)
	{
		return handler.blackboard.FindClosestVisibleEnemyShip(startPosition, pointOfInterest.transform.position, range);
	}

	public float GetEnemyThreat (Vector3 position)
	{
		return handler.blackboard.threatMap.GetThreatScore (position);
	}

	public float GetFriendlyThreat (Vector3 position)
	{
		return handler.blackboard.friendlyMap.GetThreatScore (position);
	}

	/// <summary>
	/// Returns the live list, so changes made through it bypass combatStrength and roleCount.
	/// </summary>
	public List<Ship> GetShips ()
	{
		return ships;
	}
}
