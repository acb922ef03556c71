using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AISteering_Vehicle))]
[AddComponentMenu("AISteering/Dynamic Formation")]
public class AISteering_DynamicFormation : MonoBehaviour {


	//Types of formation - arrow = side on view, inverted = inverted arrow side profile, implement other formations if wanted
	public enum FormationTypes {Line, Box, Triangle, Arrow, InvertedArrow, Circle};
	//Type of formation
	public FormationTypes formationType;

	//For the Box formation - how many units in a row (1,2) currently
	public int rowSize = 1;

	//Agents in formation and the list of local positions based on agent count
	int numberAgents;
	Vector3[] localFormationPoints;	
	//Directions - not that important in our implementation, as we take into consideration the group's motion direction offsets, but can be applied to world vector instead of group velocity norm


	Vector3 forward, right, up;

	//Public offset to move formation about local position. I.e. define own range for units to space out
	//Calculates automatically to include all units
	public Vector3 localOffset;
	public float distanceBetweenAgents = 1f;

	//List containing the agentss in formation, agents use this to get their local position, index and calculate the global position
	//Local position is shared amongst the entire group
	public List<AISteering_FollowDynamicFormation> formationFollowers;

	//Vehicle that controls this formation control script
	private AISteering_Vehicle vehicle;

	//On Awake create the list, get vehicle component and calculate directions
	void Awake () {
		formationFollowers = new List<AISteering_FollowDynamicFormation> ();
		vehicle = GetComponent<AISteering_Vehicle> ();
		forward = vehicle.vehicleForward;
		right = vehicle.vehicleRight;
		up = Vector3.Cross (right, forward);
	}

	void Update () {
	}

	/// <summary>
	/// The index returned is the new follower's slot in the formation points, and all points are
	/// rebuilt for the new count.
	/// </summary>
	public int EnterFormation(AISteering_FollowDynamicFormation follower) {
		formationFollowers.Add (follower);
		numberAgents++;
		RecalculateFormationPoints ();
		//Returns the formation points index of the agent entering
		return numberAgents - 1;
	}

	public Vector3 GetFormationPoint(int formationIndex) {
		return transform.TransformPoint (localFormationPoints [formationIndex]);
	}

	//Call this method when agent is removed from formation - recalculate all global points to reduce distance between agents
	public void LeaveFormation(AISteering_FollowDynamicFormation follower) {
		// Indices must be shifted before removal, while the list still holds the leaver.
		RecalculateFormationIndices (follower.formationIndex);
		formationFollowers.Remove (follower);
		numberAgents--;
		// With no agents left the points are kept, avoiding an empty rebuild.
		if (numberAgents > 0) {
			RecalculateFormationPoints ();
		}
	}

	//Iterate through remaining followers, asigning them their new formation points
	private void RecalculateFormationIndices(int removedIndex) {
		foreach (AISteering_FollowDynamicFormation follower in formationFollowers) {
			// Only followers whose indices run on directly from the gap move down, e.g. removing 1
			// from 0,1,2,3 makes 2 into 1 and 3 into 2.
			if (follower.formationIndex == removedIndex + 1) {
				follower.formationIndex--;
				removedIndex++;
			}
		}
	}

	//Called when agents enter and exit the formation, simply calculates all the formation positions, maintaining indexes
	public void RecalculateFormationPoints() {
		localFormationPoints = new Vector3[numberAgents];
		switch (formationType){

		//Calculates the formation movement position for the line formation
		case (FormationTypes.Line):
			//Centre the line formation by using half of the line length and calculating offsets from there
			float centreCorrectionLinear = 0.5f * (numberAgents - 1) * distanceBetweenAgents;
			localFormationPoints = new Vector3[numberAgents];
			for (int i = 0; i < localFormationPoints.Length; i++) {
				localFormationPoints [i] = localOffset + right * (-centreCorrectionLinear + (distanceBetweenAgents * i));
			}
			break;

			//Calculates the formation movement for box formation, square formation by default, but can be row modified
		case (FormationTypes.Box):
			//standardise it to ensure no spacing inconsistencies. Not essential

			float rowCentreCorrection = 0.5f * (rowSize - 1) * distanceBetweenAgents;
			// Ceiling division, e.g. 5 agents in rows of 2 need 3 rows.
			int numberRows = (numberAgents + rowSize - 1) / rowSize; //Get a number of rows factoring in a potentially uneven row being added
			float heightCorrection = 0.5f * (numberRows - 1) * distanceBetweenAgents;
			localFormationPoints = new Vector3[numberAgents];

			for (int i = 0; i < localFormationPoints.Length; i++) {
				// Equals i / rowSize with integer division, e.g. i=3, rowSize=2 gives row 1.
				int currentRow = (i + rowSize) / rowSize - 1;
				//Left again offsetting by distance between agents. Height correction by using height correction and starting full row size + multiple of current row by distance between agents
				localFormationPoints[i] = localOffset + right * (-rowCentreCorrection + (distanceBetweenAgents * (i - (currentRow * rowSize)))) + forward * (heightCorrection  - currentRow * distanceBetweenAgents);
			}
			break;

			//Calculate the offsets for triangle formation, based on numbers, not on rowSize (slight preference)
		case (FormationTypes.Triangle):

			//For each agent - can have n = 1 + 2 + ... + n-1 + n, calculate which row it should be in (find n through quadratic formula and rounding)
			int triangleRowThreshold = (int)(0.5f * ((Mathf.Pow((8 * numberAgents - 7), 0.5f) - 1)));

			//Create local array before filling it
			localFormationPoints = new Vector3[numberAgents];
			int count = 0;
			for (int i = 0; i <= triangleRowThreshold; i++) {
				//Iterate through localFormationPoints, adding correct offset for triangle distribution
				for (int j = 0; j <= i; j++) {
					// Stops a partly filled final row from writing past the array.
					if (count == numberAgents) {
						break;
					}
					//Centre triangle on origin based on row number
					float triangleCentreCorrection = 0.5f * i * distanceBetweenAgents;


					localFormationPoints[count] = localOffset + right * (-triangleCentreCorrection + (distanceBetweenAgents * j)) 
						+ forward * ((0.5f * triangleRowThreshold - i) * distanceBetweenAgents);
					count++;
				}
			}
			break;

			//Formation for Arrow [side-view]
		case (FormationTypes.Arrow):
			//Centre correction factor depending on row number
			float arrowCentreCorrection = 0.5f * (numberAgents - 1) * distanceBetweenAgents;

			//For each local formation point assign it the desired formation point based on formation index
			for (int i = 0; i < localFormationPoints.Length; i++) {

				//centre correction as before, and step backwards (forward offset) depending on index away from centre. Multiplied by distanceBetweenAgents as this can now be negative.
				localFormationPoints[i] = localOffset 
					+ forward * (0.5f * arrowCentreCorrection - Mathf.Abs(i - numberAgents / 2) * distanceBetweenAgents) 
					+ right * (-arrowCentreCorrection + (distanceBetweenAgents * i));
			}

			break;

			//Inverted variant of arrow - exact same as above, but subtract the absolute value instead of adding
		case (FormationTypes.InvertedArrow):
			float invertedArrowCentreCorrection = 0.5f * (numberAgents - 1) * distanceBetweenAgents;

			//For each local formation point assign it the desired formation point based on formation index
			for (int i = 0; i < localFormationPoints.Length; i++) {

				localFormationPoints[i] = localOffset 
					+ forward * (-0.5f * invertedArrowCentreCorrection + Mathf.Abs(i - numberAgents / 2) * distanceBetweenAgents) 
					+ right * (-invertedArrowCentreCorrection + (distanceBetweenAgents * i));
			}

			break;

			case (FormationTypes.Circle):

			//Start the circle facing our first point - going up 360 degrees and using rotations and forward direction to calculate positions on circle
			if (numberAgents > 1) {
				// Even spacing, e.g. 4 agents sit 90 degrees apart about the up axis.
				float angle = 360f / numberAgents;
			
				for (int i = 0; i < localFormationPoints.Length; i++) {
					localFormationPoints[i] = localOffset 
						+ Quaternion.Euler (up * angle * i) * forward * distanceBetweenAgents;
				}
			} else {
				// A single agent sits at the local origin and ignores localOffset.
				localFormationPoints [0] = Vector3.zero;
			}
			break;
		}
	}
}
