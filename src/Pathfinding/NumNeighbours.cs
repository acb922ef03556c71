using UnityEngine;

namespace Pathfinding {
	/** Number of neighbours for a single grid node.
	 * Either four, six or eight.
	 * \since Since 3.6.1 this also dictates the connectivity between nodes in all graphs (not recast/navmesh though)
	 */
	public enum NumNeighbours {
		/** Wants four neighbours per node.
		 * Expect axis aligned paths (unless string pulled)
		 */
		Four,

		/** Wants eight neighbours per node.
		 * Expect 45-degree angle paths in the world (unless string pulled)
		 */
		Eight,

		/** Wants six neighbours per node (hexagonal).
		 * Expect arbitrarily oriented paths (unless string pulled)
		 */
		Six
	}
}
