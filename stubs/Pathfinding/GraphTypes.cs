// Stand-in for A* Pathfinding's small graph types that the first commit's interfaces and delegates name; written for this project's headless build.
namespace Pathfinding
{
	public abstract class NavGraph
	{
	}

	public struct Progress
	{
	}

	public class GraphUpdateObject
	{
	}

	public struct GraphHitInfo
	{
	}
}
