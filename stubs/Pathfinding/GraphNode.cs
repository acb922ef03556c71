// Stand-in for A* Pathfinding's GraphNode (here always a grid cell); written for this project's headless build.
namespace Pathfinding
{
	public class GraphNode
	{
		public Int3 position;
		public bool Walkable;
		/// <summary>Connected region: nodes with the same area reach each other; 0 for unwalkable nodes.</summary>
		public int Area;
		internal int index, x, z;

		public override string ToString() { return "GraphNode (" + x + ", " + z + ")" + (Walkable ? "" : " blocked"); }
	}
}
