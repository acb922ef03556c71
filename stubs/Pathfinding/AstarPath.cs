// Stand-in for A* Pathfinding's AstarPath: the scene's grid graph, scanned from the 2D colliders on the obstacle layers, and the queue of path requests; written for this project's headless build.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
	public static AstarPath active;

	// The grid, in the XY plane: centre, cells along x (width) and y (depth), cell size in world units, and the
	// diameter of the collision check in cells.
	public Vector3 center;
	public int width = 100;
	public int depth = 100;
	public float nodeSize = 1f;
	public float collisionDiameter = 1f;
	public LayerMask obstacleLayers;

	public GridGraph graph { get; private set; }

	readonly List<Path> queue = new List<Path>();

	static AstarPath()
	{
		Host.ResetStatics += () => active = null;
	}

	void Awake()
	{
		active = this;
		Scan();
	}

	void OnDestroy()
	{
		if (active == this) active = null;
	}

	/// <summary>Rebuilds the grid from the colliders on obstacleLayers as they are now.</summary>
	public void Scan()
	{
		graph = new GridGraph(center, width, depth, nodeSize, collisionDiameter, obstacleLayers);
	}

	internal void Enqueue(Path p)
	{
		queue.Add(p);
	}

	// Paths requested on an earlier frame are computed and returned to their seekers.
	void Update()
	{
		foreach (Path p in queue.ToArray())
		{
			if (p.requestFrame >= Time.frameCount) continue;
			queue.Remove(p);
			if (p.IsDone() || p.seeker == null) continue;
			p.Calculate(graph);
			p.seeker.OnPathComplete(p);
		}
	}
}
