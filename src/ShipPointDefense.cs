using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using RAIN.Entities;

[NetworkSettings(channel = 2, sendInterval = 0.2f)]
public class ShipPointDefense : NetworkBehaviour {

	private const int MAX_TARGETS = 20;

	//time it takes for new fire is fireRate + numberOfShots*fireDelay

	public float fireRate;
	//time between individual shots
	public float fireDelay;
	public float fireRange;
	//shots per burst
	public int numberOfShots;
	public float shotForce;

	private Ship ship;

	private GameObject target;

	private LineRenderer lineRenderer;

	private Collider2D[] potentialTargets = new Collider2D[MAX_TARGETS];

	private RaycastHit2D[] hits = new RaycastHit2D[MAX_TARGETS];

	public void Init(Ship ship) {
		this.ship = ship;
		lineRenderer = GetComponent<LineRenderer> ();
		if (isServer) {
			StartCoroutine (HandlePointDefense ());
		}

		lineRenderer.SetColors(FactionManager.instance.GetFactionColor(ship.faction), FactionManager.instance.GetFactionColor(ship.faction));
		lineRenderer.enabled = false;
	}

	//---------------------------------------------------------
	//STEPS TO EXECUTE POINT DEFENSE FIRING
	//Step 1: Check if there are targets within firing range
	//Step 2: Coroutine for the amount of shots to be fired
	//Step 3: Get the position of the target to fire at
	//Step 4: Cast invisible shots in area around cannon
	//Step 5: Return out of void
	//Step 6: Create box around target's position and check if theres anything in there (if so, check if its an enemy, deal damage and show shot)
	//---------------------------------------------------------

	private IEnumerator HandlePointDefense() {
		// Runs only on the server and never exits; each pass clears the target so a target that
		// left range or died is not fired at again.
		while (true) {
			target = null;

			//Step 1
			var totalTargets = Physics2D.OverlapCircleNonAlloc(transform.position, fireRange, potentialTargets, LayerConfig.instance.pointDefenseLayers);
			if (totalTargets > 0) {
				// The count is capped at the buffer size, so at most 20 colliders are examined per
				// pass.
				for (int i = 0; i<Mathf.Min(totalTargets, MAX_TARGETS); i++) {
					// Assumes every collider on the point defence layers carries an
					// IFactionMember; the first enemy found wins, not the closest.
					if (potentialTargets[i].gameObject.GetComponent<IFactionMember>().GetFaction() != ship.faction) {
						target= potentialTargets[i].gameObject;
						break;
					}
				}
			}


			//--------------
			if (target == null) {
				// With nothing in range the scan repeats at the shared config rate, not this
				// ship's fire rate.
				yield return new WaitForSeconds (ShipConfig.instance.pointDefenseRate);
			} else {
				//Step 2
				yield return StartCoroutine (Fire ());
			}
		}
	}
	//Step 2
	private IEnumerator Fire() {
		//Step 3
		Vector3 targetPos = target.transform.position;
		// The target position is read once before the burst, so every shot in the burst aims at
		// where the target was when firing began.
		for (int i = 0; i<numberOfShots; i++) {
			FireAtTarget (targetPos);
			yield return new WaitForSeconds (fireDelay);
		}
		// A full cycle takes numberOfShots*fireDelay + fireRate, e.g. 3 shots at 0.1 plus a rate
		// of 1 gives 1.3 seconds.
		yield return new WaitForSeconds (fireRate);
	}

	//Step 3
	private void FireAtTarget(Vector3 targetPos) {
		// Aim is scattered within a 1 by 1 box centred on the target, so shots can miss a small
		// craft.
		Vector3 pos = new Vector3 (Random.Range(targetPos.x-0.5f,targetPos.x+0.5f), Random.Range(targetPos.y-0.5f,targetPos.y+0.5f));
		//Step 4
		var totalHits = Physics2D.RaycastNonAlloc(transform.position, pos-transform.position, hits, fireRange, LayerConfig.instance.pointDefenseLayers);
		// Only the first enemy damageable along the ray takes the single point of damage; friendly
		// or non-damageable hits are passed through.
		for (int i = 0; i< Mathf.Min(totalHits, hits.Length); i++) {
			//Step 6
			if (hits [i].collider.gameObject.GetComponent<IStrikeDamageable> () != null && hits [i].collider.gameObject.GetComponent<IStrikeDamageable> ().GetFaction () != ship.faction) {
				// Point defence always deals exactly 1 damage per shot.
				hits [i].collider.gameObject.GetComponent<IStrikeDamageable> ().TakeDamage (1);
				//CALL RPCSHOW SHOT
				RpcShowShot (hits [i].point);
				//Step 5
				return;
			}
		}

		//CALL RPCSHOW SHOT FROM ORIGINAL RAY CAST
		RpcShowShot(transform.position + (pos - transform.position).normalized * fireRange);
	}

	/// <summary>
	/// Runs on every client so the tracer is drawn for all players, including a host.
	/// </summary>
	[ClientRpc]
	private void RpcShowShot(Vector3 endPos) {
		StartCoroutine (ShowLine (endPos));
	}

	private IEnumerator ShowLine(Vector3 targetPos) {
		float timePassed = 0f;
		lineRenderer.enabled = true;
		lineRenderer.SetVertexCount (2);
		// The tracer lasts half the gap between shots so it is off before the next one starts; the
		// start point follows the ship as it moves.
		while (timePassed < fireDelay / 2f) {
			timePassed += Time.deltaTime;
			lineRenderer.SetPosition (0, transform.position);
			lineRenderer.SetPosition (1, targetPos);
			yield return null;
		}
		lineRenderer.enabled = false;
	}
}
