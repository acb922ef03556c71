/*
 * Options for what the graph debug view colours nodes by: area, the A* G, H or F scores, penalty,
 * connections, or tags.
 */
namespace Pathfinding {
	/** Human readable names of the different options for what is being displayed by the second graph debugging mode.
	 *
	 * \see NodeColor
	 */
	public enum GraphDebugMode {
		Areas, /** Shows a color corresponding to area */

		// Uses uppercase on purpose
		// Names cannot contain numbers
		G, /** Shows the G score of the nodes. \see Pathfinding.PathNode.G */
		H, /** Shows the H score of the nodes. \see Pathfinding.PathNode.H */
		/// <summary>
		/// In A*, F is the sum of G, the cost from the start so far, and H, the heuristic estimate
		/// to the goal.
		/// </summary>
		F, /** Shows the F score of the nodes. \see Pathfinding.PathNode.F */
		Penalty, /** Shows the penalty assigned to nodes. \see Pathfinding.Seeker.tagPenalties */
		Connections, /** Shows the connections of each node */
		Tags /** Shows tags as a gradient from red to green */
	}
}
