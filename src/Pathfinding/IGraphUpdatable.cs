/*
 * Interfaces that graphs implement to take updates at runtime and to say, for each update, which
 * thread the work may run on. INavmesh lets callers walk a navmesh graph's nodes.
 */
using UnityEngine;

namespace Pathfinding {
	/** Interface for updating graphs.
	 * Classes implementing this interface can be identified by the AstarPath.OnUpdate function.
	 * A class may choose to give different implementations depending on the step.
	 * The implementation may choose to ignore certain steps in that case just set
	 * \code if (stepNumber != *Step Identifier here*) return; \endcode
	 * at the top of the UpdateArea function.
	 * Only use for graphs.
	 *
	 * \see AstarPath.UpdateGraphs
	 */
	public interface IUpdatableGraph {
		/** Called for every #GraphUpdateObject.
		 * First check if the GraphUpdateObject affects any nodes, if it does then the graph
		 * is usually updated using IUpdatableGraph.UpdatePrepared and IUpdatableGraph.RevertFromBackup.
		 *
		 * \note It is assumed that the second call to guo.Apply does not change the result compared to the
		 * first call to guo.Apply.
		 *
		 * \see AstarPath.UpdateGraphs
		 */
		void UpdateArea (GraphUpdateObject o);

		/** Called once before any IUpdatableGraph.UpdateArea calls that will be done this frame */
		void UpdateAreaInit (GraphUpdateObject o);
		/// <summary>
		/// Lets each graph decide per update object whether work runs on the Unity thread, a
		/// separate thread, or a separate thread with initialisation on the Unity thread.
		/// </summary>
		GraphUpdateThreading CanUpdateAsync (GraphUpdateObject o);
	}

	/** The step at which a graph is being updated. */
	public enum GraphUpdateThreading {
		/** Update must be done on Unity thread with AstarPath::UpdateGraphs() */
		UnityThread = 0,
		/// <summary>
		/// The update work may run off the Unity thread.
		/// </summary>
		SeparateThread = 1,
		/// <summary>
		/// Separate-thread work that also needs an initialisation step on the Unity thread.
		/// </summary>
		SeparateAndUnityInit = 2
	}

	public interface INavmesh {
		/// <summary>
		/// Calls del for the graph's nodes.
		/// </summary>
		void GetNodes (GraphNodeDelegateCancelable del);
	}
}
