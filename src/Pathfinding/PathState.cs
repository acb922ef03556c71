/*
 * Lists the lifecycle stages of a path request and, in PathCompleteState, how its search ended.
 */
using UnityEngine;

namespace Pathfinding {
	public enum PathState {
		/** Path has been created but is not in the queue or being calculated */
		Created,

		/** Path is in the path queue but has not yet been calculated. */
		PathQueue,

		/** Path has just now been calculated, but has not yet been cleaned up nor returned to the seeker */
		Processing,

		/** Path has been returned, processing completed. This is the state the path is in when it is sitting in a path pool waiting to be used again.
		 */
		ReturnQueue,

		/** Path has been calculated */
		Returned
	}

	/// <summary>
	/// This is kept apart from PathState because it records the search outcome, not where the path
	/// sits in the queue.
	/// </summary>
	public enum PathCompleteState {
		NotCalculated,
		Error,
		Complete,
		Partial
	}
}
