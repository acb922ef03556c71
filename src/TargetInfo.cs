/*
 * Judges whether a weapon can shoot a target object and how well. The constructor applies target
 * rules, samples points from the target's VisionController, then checks range, line of sight and
 * fire arc per point, and scores the shot; a score of -1 marks an invalid target. GetTarget then
 * aims at the average of the points that passed every check, shifted by a holofield offset when
 * the target has that trait.
 */
using System;
using UnityEngine;

public class TargetInfo{
	public float score {get; private set;}
	WeaponComponent weapon;
	GameObject target;
	Vector3[] points;
	bool[] canSee;
	float[] angles;
	float[] ranges;
	bool validTarget;
	float range;
	bool holofield = false;
	public TargetInfo(WeaponComponent weapon, GameObject target){
		this.weapon = weapon;
		this.range = weapon.range;
		this.target = target;
		Ship targetShip = target.GetComponent<Ship>();
		if (!CheckRules(weapon.weapon.rules,weapon.ship,targetShip)){
			validTarget = false;
			score = -1;
			return;
		}
		if (targetShip != null && targetShip.traits.Contains(Ship.Trait.Holofield)){
			holofield = true;
		}
		GeneratePoints();
		CheckRange();
		// Sight and scoring run only if at least one point was in range.
		if (validTarget){
			CheckSight();
			DetermineScore();
		}
		else{
			score = -1;
		}
	}
	void GeneratePoints(){
		VisionController vision = target.GetComponentInChildren<VisionController>();
		if (vision == null){
			// Without a VisionController, the target's position is the only point.
			points = new Vector3[]{target.transform.position};
		}
		else{
			points = vision.GetVisionPoints();
		}
	}
	void CheckRange(){
		ranges = new float[points.Length];
		validTarget = false;
		for (int i = 0; i < points.Length; i++){
			Vector3 point = weapon.transform.position;
			Vector3 checkPoint = points[i];
			// Vector2.Distance ignores z.
			ranges[i] = Vector2.Distance(point, checkPoint);
			// This range check is inclusive, while CheckSight and GetTarget use a strict
			// comparison.
			if (ranges[i] <= weapon.range){
				validTarget = true;
			}
		}
	}
	void CheckSight(){
		angles = new float[points.Length];
		canSee = new bool[points.Length];
		// Validity is reset here: now at least one point must be unblocked, inside the fire arc and
		// in range.
		validTarget = false;
		for (int i = 0; i < points.Length; i++){
			Vector3 point = weapon.transform.position;
			Vector3 checkPoint = points[i];
			ranges[i] = Vector2.Distance(point, checkPoint);
			angles[i] = weapon.DetermineFireAngle(checkPoint);
			// The ray stops at the point, so only colliders on the blocking layers before it hide
			// the point.
			RaycastHit2D hit = Physics2D.Raycast(point, checkPoint - point, ranges[i], LayerConfig.instance.losBlockingLayers);
			canSee[i] = hit.collider == null;
			if (canSee[i] && angles[i] < weapon.fireArc && ranges[i] < weapon.range){
				validTarget = true;
			}
		}
	}
	void DetermineScore(){
		score = 0;
		if (!validTarget){
			score = -1;
			return;
		}
		for (int i = 0; i < points.Length; i++){
			if (canSee[i] && angles[i] < weapon.fireArc){
				// Visible, in-arc points add how far inside range they are, averaged over all
				// points: range 10, visible points at 4 and 12 plus one blocked point give (6+0)/3
				// = 2.
				score += Mathf.Max(weapon.range - ranges[i],0);
			}
		}
		score /= points.Length;
	}
	public bool HasShot(){
		return validTarget;
	}
	public Vector3 GetTarget(){
		Vector3 pointSum = Vector3.zero;
		int validPoints = 0;
		for (int i = 0; i < points.Length; i++){
			// These are the same three checks CheckSight uses to mark the target valid.
			if (canSee[i] && angles[i] < weapon.fireArc && ranges[i] < weapon.range){
				validPoints++;
				pointSum += points[i];
			}
		}
		if (holofield && target != null){
			// The holofield offset is added to the averaged aim point.
			return pointSum / validPoints + target.GetComponent<HolofieldHandler>().GetOffset();
		}
		return pointSum / validPoints;
	}
	public GameObject GetTargetObject(){
		return target;
	}
	public static TargetInfo GenerateTargetInfo(GameObject newTarget, WeaponComponent weapon){
		if (newTarget == null){
			return null;
		}
		return new TargetInfo(weapon, newTarget);
	}
	public static bool CheckRules(WeaponComponent.TargetRule[] rules, Ship user, Ship target){
		// No rule list accepts any target.
		if (rules == null){
			return true;
		}
		for (int i = 0; i < rules.Length; i++){
			if (rules[i] == WeaponComponent.TargetRule.Damaged){
				// A Damaged rule rejects targets at full health.
				if (target.currentHealth == target.GetComponent<Ship>().health){
					return false;
				}
			}
			else if (rules[i] == WeaponComponent.TargetRule.IgnoreSelf){
				if (target == user){
					return false;
				}
			}
			else if (rules[i] == WeaponComponent.TargetRule.IgnoreHaste){
				if (target.statusHandler.HasStatus(Status.Type.Hasted)){
					return false;
				}
			}
			else if (rules[i] == WeaponComponent.TargetRule.IgnoreFocused){
				if (target.statusHandler.HasStatus(Status.Type.Focused)){
					return false;
				}
			}
		}
		return true;
	}
}
