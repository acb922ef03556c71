using UnityEngine;
using System.Collections.Generic;


[AddComponentMenu("AISteering/Formation Objects")]
public class AISteering_FormationObject : MonoBehaviour {

	//List containing the formation points made of child nodes on any object using this group script
	public List<Transform> formationPoints;
	//List containing the formation followers
	public List<AISteering_FollowFormationObject> formationFollowers;

	//On Awake, create both lists and iterate throgh getting child objects
	void Awake() {
		formationPoints = new List<Transform> ();
		formationFollowers = new List<AISteering_FollowFormationObject> ();

		//Get children nodes transforms and add them to the formation list
		Transform[] nodeTransforms = GetComponentsInChildren<Transform> ();

		//Add child transforms, but not the actual group object
		for (int i = 0; i < nodeTransforms.Length; i++) {
			// GetComponentsInChildren includes the object's own transform, which is skipped.
			if(nodeTransforms[i] != transform ) {
				formationPoints.Add (nodeTransforms [i]);
			}
		}
	}

	//Called when follower is added in start of its script. Returns the Transform [nodes as child therefore have Transforms]
	//to the joining follower to affect follower behaviour
	public Transform EnterFormation(AISteering_FollowFormationObject follower) {

		//For the number of followers in the group - limit how many can join the group - if this is exceeded this code leaves the script
		//without exception - we don't want any errors
		int numberFollowers = formationFollowers.Count;
		// Points are handed out by join order, so there can be at most as many followers as child
		// points.
		if (numberFollowers < formationPoints.Count) {
			formationFollowers.Add (follower);
			return formationPoints [numberFollowers];
	
		} else {
			Debug.LogError("All formation points assigned to " + gameObject.name);
			return null;
		}
	}

	public void LeaveFormation(AISteering_FollowFormationObject followerToBeRemoved) {
		if (formationFollowers.Contains (followerToBeRemoved)) {
			int followerIndex = formationFollowers.IndexOf (followerToBeRemoved);
			formationFollowers.RemoveAt (followerIndex);
			//Reassign other units' formation positions after the unit leaves in their list index order
			for (int i = followerIndex; i < formationFollowers.Count; i++) {
				formationFollowers[i].ResetFormationPosition(formationPoints[i]);
			}
		} else {
			Debug.LogError(followerToBeRemoved.gameObject.name + " tried to leave formation: " + gameObject.name + "but the agent \ndoes not belong to this formation");
		}
	}
}
