/*
 * Follows a leader vehicle by aiming for a point followDistance behind it along its velocity,
 * while fleeing the matching point ahead of it. Start or SetLeader resolves the leader's
 * AISteering_Vehicle. Update only acts while leaderAgent is set, and RemoveLeader clears it.
 */
using UnityEngine;

[AddComponentMenu("AISteering/Behaviours/Individual/Follow Leader")]
[RequireComponent(typeof(AISteering_Vehicle))]
public class AISteering_FollowLeader : MonoBehaviour {


	public GameObject leader;


	AISteering_Vehicle leaderAgent;


	[Range(0f,1f)]
	public float weighting = 1f;


	public float followDistance = 5f;


	public float evadeAhead = 5f;


	public float slowingDistance = 2f;


	Vector3 d_velocity;


	AISteering_Vehicle vehicle;


	void Start() {

		vehicle = (AISteering_Vehicle)GetComponent(typeof(AISteering_Vehicle));


		if(leader != null) {

			leaderAgent = (AISteering_Vehicle)leader.GetComponent(typeof(AISteering_Vehicle));

			if(leaderAgent == null) {

				Debug.LogError("Leader object does not have AISteering_Vehicle script");

			}

		}
	}

	void Update () {

		if(leaderAgent != null) {

			// If the leader is not moving, normalized is zero, and both points collapse onto the
			// leader's position.
			Vector3 behindPos = leader.transform.position + leaderAgent.velocity.normalized * -followDistance;

			Vector3 aheadPos = leader.transform.position + leaderAgent.velocity.normalized * followDistance;

			Vector3 evade = aheadPos - transform.position;

			float distance = evade.magnitude;

			// Being within evadeAhead of the spot in front of the leader means the follower is in
			// the leader's path, so it flees that spot instead of following.
			if(distance < evadeAhead) {

				d_velocity = -evade.normalized * vehicle.max_velocity;

				vehicle.currentForce += (d_velocity - vehicle.velocity) * weighting;

			}else {

				Vector3 delta = behindPos - transform.position;

				distance = delta.magnitude;



				d_velocity = delta.normalized * vehicle.max_velocity;
				
				if(distance < slowingDistance) {
					// Example: with slowingDistance 2 and max_velocity 6, a follower 1 away from
					// the behind point gets a desired speed of 3.
					d_velocity = d_velocity * distance / slowingDistance;
				}
				
				vehicle.currentForce += (d_velocity - vehicle.velocity) * weighting;

			}
		}

	}

	public void SetLeader (GameObject newleader) {

		leader = newleader;

		// leader is stored even when it lacks the component; leaderAgent is then null and Update
		// does nothing.
		leaderAgent = (AISteering_Vehicle)leader.GetComponent(typeof(AISteering_Vehicle));

		if(leaderAgent == null) {
			
			Debug.LogError("Leader object does not have AISteering_Vehicle script");
			
		}
	}

	public void RemoveLeader () {

		leader = null;
		leaderAgent = null;
	}

}
