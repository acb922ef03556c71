/*
 * Draws the ship's planned path for the local controlling player and picks targets for its
 * weapons. Start waits until the ship has a controlling player; only if that is the local player
 * does it create the line, hook order changes to restyle it, and start a loop that redraws the
 * path every quarter second of unscaled time, so it keeps updating while the game is paused.
 * FindBestTarget scores what SightHandler reports, while GetTargetInRange returns the closest ship
 * that passes the rules and can see the start point.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vectrosity;

[RequireComponent(typeof(ShipPathfinder))]
[RequireComponent(typeof(SightHandler))]
public class TargetingHandler : MonoBehaviour {
	public GameObject currentTarget;
	public VectorLine vectorLine;
	public float updateTime = 0.25f;
	public const float PATH_UPDATE = 0.25f;
	private bool targetsEnemies = true;
	private ShipPathfinder pathfinder;
	private Ship ship;
	private SightHandler sight;
	private bool showing = false;
	private LineInfo lineInfo;

	void Awake() {
		ship = GetComponent<Ship>();
		pathfinder = GetComponent<ShipPathfinder>();
		sight = GetComponent<SightHandler>();
	}

	private void OnDestroy() {
		if (vectorLine != null) {
			VectorLine.Destroy(ref vectorLine);
		}
	}

	IEnumerator Start() {
		// wait until the ship is controlled
		Ship ship = GetComponentInParent<Ship>();
		while (ship.controllingPlayer == null) {
			yield return null;
		}

		// only show if we're the controlling player
		if (ship.controllingPlayer == PlayerManager.instance.controllingPlayer) {
			lineInfo = UIConfig.instance.lineInfo[(int)Order.Type.Move];
			vectorLine = new VectorLine("shipPath", new List<Vector3>(), lineInfo.lineWidth, LineType.Continuous, Joins.None);
			vectorLine.endCap = lineInfo.endCap;
			vectorLine.textureScale = lineInfo.textureScale;
			vectorLine.layer = LayerMask.NameToLayer(LayerConfig.instance.alwaysVisibleUILayerName);
			vectorLine.Draw3D();

			if (GetComponent<ShipBehaviourHandler>() != null) {
				GetComponent<ShipBehaviourHandler>().OnOrderStarted += ChangeMoveType;
			}			
			StartCoroutine(UpdatePath());
		}
	}

	public void SetTargetsEnemies(bool targetsEnemies) {
		this.targetsEnemies = targetsEnemies;
	}

	IEnumerator UpdatePath() {
		showing = true;
		float timePassed = 0.0f;
		yield return null;
		while (true) {
			// The full line width is used while moving or rotating or when game speed is 0;
			// otherwise the line is drawn 2 wide.
			ShowPath(pathfinder.GetDrawPath(), pathfinder.moving || pathfinder.rotating || TimeManager.gameSpeed == 0.0f);
			timePassed = 0.0f;
			while (timePassed < PATH_UPDATE) {
				timePassed += Time.unscaledDeltaTime;
				yield return null;
			}
		}
	}

	public TargetInfo FindBestTarget(WeaponComponent weapon) {
        List<TargetInfo> targets = new List<TargetInfo>();
		List<GameObject> potentialTargets = sight.GetPotentialTargets(weapon.targetsEnemy);
        for (int i = 0; i < potentialTargets.Count; i++) {
            if (potentialTargets[i] != null) {
                targets.Add(TargetInfo.GenerateTargetInfo(potentialTargets[i], weapon));
                // The current target is kept as soon as it scores above zero, so the weapon does
                // not switch to a higher-scored target.
                if (targets[targets.Count - 1].score > 0.0f && targets[targets.Count - 1].GetTargetObject() == currentTarget) {
                    return targets[targets.Count - 1];
                }
            }
        }
        // Sorted by descending score; the best entry is returned only if HasShot is true,
        // otherwise null even when lower entries might have a shot.
        targets.Sort((TargetInfo x, TargetInfo y) => { return y.score.CompareTo(x.score); });
        if (targets.Count == 0 || !targets[0].HasShot()) {
            return null;
        }
        return targets[0];
    }

	public void ShowPath(Vector3[] pathToDraw, bool movePath = true) {
		// showing is set only by UpdatePath, so calls before that, or on ships of other players,
		// draw nothing; this also keeps vectorLine, created only for the local player, from being
		// used while null.
		if (!showing) {
			return;
		}
		if (pathToDraw != null && pathToDraw.Length > 1) {
			vectorLine.points3 = pathToDraw.ToList<Vector3>();
			vectorLine.SetColor(lineInfo.color);
			vectorLine.SetWidth(movePath ? lineInfo.lineWidth : 2.0f);
			vectorLine.Draw3D();
		} else {
			vectorLine.points3 = new List<Vector3>();
			vectorLine.Draw3D();
		}
	}

	public Ship GetTargetInRange(Vector3 startPoint, float maxRange, WeaponComponent.TargetRule[] rules = null) {
		Ship closestShip = null;
		float closestDist = float.MaxValue;
		foreach (Ship enemy in sight.GetTargetsInRange(maxRange, targetsEnemies)) {
            if (!TargetInfo.CheckRules(rules, ship, enemy)) {
				continue;
			}
            float dist = Vector3.Distance(startPoint, enemy.transform.position);
			// CanSee is asked from the target's side, so a ship is chosen only if no LOS-blocking
			// collider lies between startPoint and any of its vision points.
			if (dist < maxRange && dist < closestDist && enemy.GetComponentInChildren<VisionController>().CanSee(startPoint)) {
				closestShip = enemy;
				closestDist = dist;
			}
		}
		return closestShip;
	}

	private void ChangeMoveType(Order.Type type) {
		lineInfo = UIConfig.instance.GetLineType(type);
        vectorLine.textureScale = lineInfo.textureScale;
        vectorLine.lineWidth = lineInfo.lineWidth;
		vectorLine.endCap = lineInfo.endCap;
		ShowPath(pathfinder.GetDrawPath(), true);
	}
}
