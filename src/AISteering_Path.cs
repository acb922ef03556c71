using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("AISteering/Path")]
//Main path Unity Component - essentially just holds vector values to be followed by an individual
//Values may need to be interpreted (different index orders)
public class AISteering_Path : MonoBehaviour {

	//Store this of this object's path Vector3 array for use
	public Vector3[] pathNodes = new Vector3[0];

	//Radius the units should check around waypoints
	public float pathRadius;

	//Path types
	public PathTypes pathType;

	public int GetLength() {
		return pathNodes.Length;
	}

	public Vector3[] GetPathNodeArray() {
		return pathNodes;
	}
	
	//gets the next path node depending on the path chosen and which direction you're travelling
	public int GetNextPathNode(int currentNode, int direction) {
		// For Standard the index stays at the last node; Loop wraps to 0 and Return turns back to
		// the second last.
		int nextNode = currentNode;
		if (currentNode < pathNodes.Length - 1) {
			nextNode = currentNode + direction;
		} 
		else if (currentNode >= pathNodes.Length - 1) {
			if (pathType == PathTypes.OneWay) {
				nextNode = pathNodes.Length - 1;
			} else if (pathType == PathTypes.Loop) {
				nextNode = 0;
			}
			if (pathType == PathTypes.Return) {
				nextNode = pathNodes.Length - 2;
			}
		}
		// Clamping covers paths of one node, where Return would give -1.
		if (nextNode < 0) {
			nextNode = 0;
		} else if (nextNode > pathNodes.Length - 1) {
			return (pathNodes.Length - 1);
		}
		return nextNode;
	}
}
