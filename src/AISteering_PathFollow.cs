using UnityEngine;
using System;

[RequireComponent(typeof(AISteering_Vehicle))]
[AddComponentMenu("AISteering/Behaviours/Individual/Path Following")]
public class AISteering_PathFollow : MonoBehaviour {

	//Store reference to path script
	public AISteering_Path path;
	//Current index in the array of path nodes
	public int currentNode;
	private Vector3 targetNode;
	//Local store of the path to use every frame if it exists
	private Vector3[] pathNodes;
	private Vector3 position;
	private float dist;
	private Vector3 d_velocity;
	//Direction used if using PathTypes.Return
	private int direction = 1;
	//Information about agent
	private AISteering_Vehicle vehicle;

	//Controls the weight in which this behaviour is added to the behaviour
	[Range(0,1)]
	public float weighting = 1;

	//Slow down when approaching the last node of a standard path
	public bool arrivalBehaviour;
	public float arrivalDistance;

	void Start () {
		vehicle = GetComponent<AISteering_Vehicle> ();
		if (path != null) {
			pathNodes = path.GetPathNodeArray ();
		}
	}

	void FixedUpdate () {
		
		if (path != null && pathNodes.Length > 0 && weighting > 0) {
			// Clamping every tick keeps an index set in the editor, or left over after the path
			// shrank, inside the node array.
			currentNode = Mathf.Clamp (currentNode, 0, pathNodes.Length - 1);
			position = transform.position;
			targetNode = pathNodes[currentNode];
			// Desired velocity always points at the current node at full speed; arrival scaling
			// below may shorten it.
			d_velocity = (targetNode - position).normalized * vehicle.max_velocity;


			// A Return path flips direction at either end, so the node index walks 0..last..0
			// instead of stopping.
			if (path.pathType == PathTypes.Return) {
				if (currentNode == 0 && direction == -1) {
					direction = 1;
				}
				if (currentNode == pathNodes.Length - 1 && direction == 1) {
					direction = -1;
				}
			}

			// On the last node of a Standard path the node never advances, so the speed is scaled
			// down instead, e.g. at half the arrival distance the desired speed is half of
			// max_velocity.
			if (arrivalBehaviour && path.pathType == PathTypes.OneWay && currentNode == pathNodes.Length - 1) {
				dist = Vector3.Distance (targetNode, position);
				if (dist < arrivalDistance) {
					d_velocity = d_velocity * dist/arrivalDistance;
				}
			} else if (Vector3.Distance (pathNodes [currentNode], position) <= path.pathRadius) {
				currentNode = path.GetNextPathNode (currentNode, direction);
			}
				
			// Classic steering: the force is the gap between desired and current velocity, scaled
			// by the weighting.
			vehicle.currentForce += (d_velocity - vehicle.velocity) * weighting;
		}
	}

	/// <summary>
	/// Restarts from the first node in the forward direction; newPath must not be null.
	/// </summary>
	public void SetNewPath(AISteering_Path newPath) {
		path = newPath;
		currentNode = 0;
		direction = 1;
		pathNodes = path.GetPathNodeArray ();
	}

	/// <summary>
	/// Gets the nodes to the end of the path. Used to get and manipulate current node to end of path and set the path again
	/// </summary>
	/// <returns>The nodes left in the path, starting at current node.</returns>
	public Vector3[] GetLeftoverPath() {
		if (pathNodes == null || pathNodes.Length == 0) {
			return new Vector3[0]; //No path
		}
		// Holds the current node and every node after it, e.g. 5 nodes with currentNode 2 gives 3.
		Vector3[] nodes = new Vector3[pathNodes.Length - currentNode]; //Find total no. of nodes behind and including this one.
		Array.Copy (pathNodes, currentNode, nodes, 0, nodes.Length);
		return nodes;
	}

	/// <summary>
	/// Adds to End of path.
	/// </summary>
	/// <param name="next">Vector3 of position to add to the end of the path.</param>
	public void AddToEndOfPath(Vector3 next) {
		// One slot more than the leftover path for the appended point; the path's own array is
		// replaced, so nodes already passed are dropped and following restarts at index 0.
		Vector3 [] newList = new Vector3[pathNodes.Length - currentNode + 1];
		Array.Copy (pathNodes, currentNode, newList, 0, newList.Length - 1);
		newList [newList.Length - 1] = next;
		path.pathNodes = newList;
		SetNewPath (path);
	}

	/// <summary>
	/// Get leftover path for line-drawing purposes, adding this object's position as the first vector in the array.
	/// </summary>
	/// <returns>The drawn path.</returns>
	/// <param name="firstPosition">First position.</param>

	public Vector3[] GetDrawPath(Vector3 firstPosition) {
		if (pathNodes == null || pathNodes.Length == 0) {
			return new Vector3[0]; //No path
		}
		// Slot 0 holds firstPosition, and the leftover nodes shift up by one.
		Vector3[] nodes = new Vector3[pathNodes.Length - currentNode + 1]; //Add one for our first position
		Array.Copy (pathNodes, currentNode, nodes, 1, nodes.Length - 1);
		nodes [0] = firstPosition;
		return nodes;
	}

	///<summary>
	/// Checks whether this path has finished
	/// Only used with standard path type
	///</summary>
	///<returns>Boolean if the object has reached the end of its movement</returns>
	public bool FinishedMove() {
		// Reads position and targetNode as FixedUpdate last stored them, so it reflects the
		// previous physics tick.
		if (currentNode == pathNodes.Length - 1 && path.pathType == PathTypes.OneWay) {
			dist = Vector3.Distance (targetNode, position);
			if (dist < arrivalDistance) {
				return true;
			}
		}
		return false;
	}

	///<summary>
	///Get the percent of this path that has been travelled
	///</summary>
	///<returns>Current path percent from 0 to 1</returns>
	public float GetPercentDone() {
		if (path == null || path.pathNodes == null || path.pathNodes.Length == 0) {
			return 1;
		}
		// Progress goes by node index, so it reaches (n-1)/n at the last node and never 1 while a
		// path exists.
		return (float)currentNode / path.pathNodes.Length;
	}

	///<summary>
	///Get the next node - used mainly for facing individual pathing units in correct direction at the end of a path
	///</summary>
	///<returns>Vector3 containing the next local node in the path</returns>
	public Vector3 GetNextNode() {
		if (path.pathNodes.Length == 0 || currentNode >= path.pathNodes.Length) {
			return transform.position;
		}
		return path.pathNodes[currentNode];
	}

	/// <summary>
	/// Resets the follow.
	/// </summary>
	/// <remarks>Used on rare occasions where the path is changed directly thorough it's index. Needed to index out of bounds of the node array before it was changed</remarks>
	public void ResetFollow () {
		if (path.pathNodes != null) {
			// Pulls the index back inside a node array that may have shrunk, before the cached
			// copy is refreshed.
			currentNode = Mathf.Min (currentNode, path.GetPathNodeArray ().Length - 1);
			pathNodes = path.GetPathNodeArray ();
		}
	}
}
