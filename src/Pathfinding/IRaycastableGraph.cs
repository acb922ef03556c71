/*
 * Overloads of a graph line-of-sight test, with an optional starting node hint, hit details, and a
 * list that collects the nodes traversed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Pathfinding {
	public interface IRaycastableGraph {
		bool Linecast (Vector3 start, Vector3 end);

		bool Linecast (Vector3 start, Vector3 end, GraphNode hint);

		bool Linecast (Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit);

		bool Linecast (Vector3 start, Vector3 end, GraphNode hint, out GraphHitInfo hit, List<GraphNode> trace);
	}
}
