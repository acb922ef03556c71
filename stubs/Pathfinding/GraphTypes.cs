// Stand-in for A* Pathfinding's small graph types that the first commit's interfaces and delegates name; written for this project's headless build.
using UnityEngine;

namespace Pathfinding
{
	public abstract class NavGraph
	{
		public string name = "";
	}

	public struct Progress
	{
		public readonly float progress;
		public readonly string description;
		public Progress(float progress, string description) { this.progress = progress; this.description = description; }
	}

	public class GraphUpdateObject
	{
		public Bounds bounds;
		public GraphUpdateObject() { }
		public GraphUpdateObject(Bounds bounds) { this.bounds = bounds; }
	}

	public struct GraphHitInfo
	{
		public Vector3 origin;
		public Vector3 point;
		public GraphNode node;
	}
}
