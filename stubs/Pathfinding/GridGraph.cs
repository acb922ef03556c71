// Stand-in for A* Pathfinding's GridGraph: a grid of cells in the XY plane, blocked by 2D colliders, searched with A*; written for this project's headless build.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class GridGraph : NavGraph
	{
		static readonly int[] dx = { 1, 0, -1, 0, 1, -1, -1, 1 };
		static readonly int[] dz = { 0, 1, 0, -1, 1, 1, -1, -1 };
		const float Sqrt2 = 1.41421356f;

		public readonly Vector3 center;
		public readonly int width, depth;
		public readonly float nodeSize;
		public readonly GraphNode[] nodes;

		/// <summary>Cell (x, z) lies at x along world x and z along world y; a cell is blocked when a collider on the
		/// mask overlaps a circle of collisionDiameter × nodeSize at its centre.</summary>
		public GridGraph(Vector3 center, int width, int depth, float nodeSize, float collisionDiameter, int mask)
		{
			this.center = center;
			this.width = Math.Max(0, width);
			this.depth = Math.Max(0, depth);
			this.nodeSize = nodeSize > 0 ? nodeSize : 1f;
			nodes = new GraphNode[this.width * this.depth];
			float radius = Math.Max(0f, collisionDiameter) * this.nodeSize * 0.5f;
			for (int z = 0; z < this.depth; z++)
				for (int x = 0; x < this.width; x++)
				{
					Vector3 p = CellCenter(x, z);
					nodes[z * this.width + x] = new GraphNode
					{
						x = x, z = z, index = z * this.width + x,
						position = (Int3)p,
						Walkable = mask == 0 || (radius > 0 ? Physics2D.OverlapCircle(p, radius, mask) : Physics2D.OverlapPoint(p, mask)) == null
					};
				}
			FloodAreas();
		}

		Vector3 CellCenter(int x, int z)
		{
			return new Vector3(center.x + (x + 0.5f - width * 0.5f) * nodeSize, center.y + (z + 0.5f - depth * 0.5f) * nodeSize, center.z);
		}

		public GraphNode GetNode(int x, int z)
		{
			return x >= 0 && z >= 0 && x < width && z < depth ? nodes[z * width + x] : null;
		}

		// The neighbour in direction d, when a step there is allowed: walkable, and for a diagonal both cells beside it
		// walkable (no cutting corners).
		GraphNode Step(GraphNode n, int d)
		{
			GraphNode m = GetNode(n.x + dx[d], n.z + dz[d]);
			if (m == null || !m.Walkable) return null;
			if (d >= 4)
			{
				GraphNode a = GetNode(n.x + dx[d], n.z), b = GetNode(n.x, n.z + dz[d]);
				if (a == null || !a.Walkable || b == null || !b.Walkable) return null;
			}
			return m;
		}

		void FloodAreas()
		{
			int area = 0;
			var stack = new Stack<GraphNode>();
			foreach (GraphNode start in nodes)
			{
				if (!start.Walkable || start.Area != 0) continue;
				start.Area = ++area;
				stack.Push(start);
				while (stack.Count > 0)
				{
					GraphNode n = stack.Pop();
					for (int d = 0; d < 8; d++)
					{
						GraphNode m = Step(n, d);
						if (m != null && m.Area == 0) { m.Area = area; stack.Push(m); }
					}
				}
			}
		}

		/// <summary>The walkable node nearest to the position (in the given area when area > 0), or null.</summary>
		public GraphNode GetNearest(Vector3 position, int area = 0)
		{
			if (nodes.Length == 0) return null;
			float fx = (position.x - center.x) / nodeSize + width * 0.5f, fz = (position.y - center.y) / nodeSize + depth * 0.5f;
			int cx = Mathf.Clamp((int)Math.Floor(fx), 0, width - 1), cz = Mathf.Clamp((int)Math.Floor(fz), 0, depth - 1);
			GraphNode best = null;
			float bestDistance = float.PositiveInfinity;
			int maxRing = Math.Max(width, depth);
			for (int r = 0; r <= maxRing; r++)
			{
				if ((r - 0.5f) * nodeSize > bestDistance) break;
				for (int z = cz - r; z <= cz + r; z++)
					for (int x = cx - r; x <= cx + r; x++)
					{
						if (Math.Max(Math.Abs(x - cx), Math.Abs(z - cz)) != r) continue;
						GraphNode n = GetNode(x, z);
						if (n == null || !n.Walkable || (area > 0 && n.Area != area)) continue;
						Vector3 p = (Vector3)n.position;
						float dist = Mathf.Sqrt((p.x - position.x) * (p.x - position.x) + (p.y - position.y) * (p.y - position.y));
						if (dist < bestDistance) { bestDistance = dist; best = n; }
					}
			}
			return best;
		}

		/// <summary>Whether the position lies in this node's cell.</summary>
		public bool Contains(GraphNode n, Vector3 position)
		{
			Vector3 p = (Vector3)n.position;
			float h = nodeSize * 0.5f;
			return Math.Abs(position.x - p.x) <= h && Math.Abs(position.y - p.y) <= h;
		}

		float Heuristic(GraphNode a, GraphNode b)
		{
			int ax = Math.Abs(a.x - b.x), az = Math.Abs(a.z - b.z);
			return (Math.Max(ax, az) + (Sqrt2 - 1f) * Math.Min(ax, az)) * nodeSize;
		}

		/// <summary>A* over the 8-connected grid: the shortest list of nodes from start to end, or null.</summary>
		public List<GraphNode> FindPath(GraphNode start, GraphNode end)
		{
			int count = nodes.Length;
			var g = new float[count];
			var parent = new int[count];
			var closed = new bool[count];
			for (int i = 0; i < count; i++) { g[i] = float.PositiveInfinity; parent[i] = -1; }
			var open = new PriorityQueue<GraphNode, (float f, float h)>();
			g[start.index] = 0;
			open.Enqueue(start, (Heuristic(start, end), Heuristic(start, end)));
			while (open.Count > 0)
			{
				GraphNode n = open.Dequeue();
				if (closed[n.index]) continue;
				closed[n.index] = true;
				if (n == end)
				{
					var path = new List<GraphNode>();
					for (int i = n.index; i != -1; i = parent[i]) path.Add(nodes[i]);
					path.Reverse();
					return path;
				}
				for (int d = 0; d < 8; d++)
				{
					GraphNode m = Step(n, d);
					if (m == null || closed[m.index]) continue;
					float cost = g[n.index] + (d >= 4 ? Sqrt2 : 1f) * nodeSize;
					if (cost >= g[m.index]) continue;
					g[m.index] = cost;
					parent[m.index] = n.index;
					float h = Heuristic(m, end);
					open.Enqueue(m, (cost + h, h));
				}
			}
			return null;
		}
	}
}
