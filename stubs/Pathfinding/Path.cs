// Stand-in for A* Pathfinding's Path: one request from a start to an end point and its result; written for this project's headless build.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class Path
	{
		public Vector3 startPoint, endPoint;
		/// <summary>The result as points: the start point, the cells between, and the end point (or the reachable cell
		/// nearest to it); the seeker's modifiers then simplify and smooth it.</summary>
		public List<Vector3> vectorPath = new List<Vector3>();
		public OnPathDelegate callback;
		public bool error { get; private set; }
		internal PathState state;
		internal Seeker seeker;
		internal int requestFrame;

		public Path(Vector3 start, Vector3 end, OnPathDelegate callback = null)
		{
			startPoint = start;
			endPoint = end;
			this.callback = callback;
		}

		public bool IsDone() { return state > PathState.Processing; }

		internal void Error(string message)
		{
			error = true;
		}

		// The search on the grid: from the walkable cell nearest the start to the cell nearest the end that the start
		// reaches (so an end inside an obstacle or an enclosed region gives the reachable cell nearest to it).
		internal void Calculate(GridGraph graph)
		{
			state = PathState.Processing;
			if (graph == null) { Error("No graph has been scanned."); return; }
			GraphNode start = graph.GetNearest(startPoint);
			if (start == null) { Error("Couldn't find a walkable node close to the start point."); return; }
			GraphNode end = graph.GetNearest(endPoint, start.Area);
			List<GraphNode> nodes = graph.FindPath(start, end);
			if (nodes == null) { Error("Searched the whole area but could not find the target."); return; }
			vectorPath = new List<Vector3>();
			vectorPath.Add(startPoint);
			for (int i = 1; i < nodes.Count - 1; i++) vectorPath.Add((Vector3)nodes[i].position);
			vectorPath.Add(graph.Contains(end, endPoint) ? endPoint : (Vector3)end.position);
		}
	}
}
