/*
 * Lists the distance estimates A* can use and, separately, how a heuristic scale may be tuned by
 * sampling nodes. For a step of dx 3 and dz 4, Manhattan gives 7 and Euclidean gives 5. The
 * diagonal form gives 4 + (√2 − 1) × 3 ≈ 5.24. The explicit values fix each heuristic's integer.
 */
using UnityEngine;

namespace Pathfinding {
	/** Different heuristics for the A* pathfinding algorithm */
	public enum Heuristic {
		/** Manhatten heuristic. Looks for the shortest grid-aligned distance */
		Manhattan = 0,

		/** Diagonal/Octile heuristic for a 8-connected grid. Slightly better than Euclidean for pathfinding on a grid.
		 * \see http://theory.stanford.edu/~amitp/GameProgramming/Heuristics.html.
		 */
		DiagonalManhattan = 1,

		/** Euclidean heuristic. Uses pythagoras theorem to find the shortest distance between two points */
		Euclidean = 2,

		/** Use no heuristic at all. Dijkstras algorithm */
		None = 3,
	}

	/// <summary>
	/// Picks the sampling strategy used to compute the heuristic scale; None is listed first and so
	/// is the default value.
	/// </summary>
	public enum HeuristicOptimizationMode {
		None,
		/** Random nodes will be selected and the distance from those nodes to the end node will be calculated, the minimum distances will then be used to calculate the heuristic scale. */
		Random,

		/** Random points spread out on the nodes will be sampled to calculate the optimal scale. */
		RandomSpreadOut,

		/** Custom function which is called for each node. \see CustomHeuristicOptimization */
		Custom
	}
}
