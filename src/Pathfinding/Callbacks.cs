/*
 * Delegate types the pathfinding code passes around for scan progress, graph post-processing,
 * per-graph callbacks, finished paths and per-node iteration.
 */
using UnityEngine;
using Pathfinding;

namespace Pathfinding {
    /** Called every frame to scan graphs */
    public delegate void OnScanStatus(Progress progress);

    /** Called during scanning for post processing of graphs */
    public delegate void OnScanDelegate(AstarPath script);

    public delegate void OnGraphDelegate(NavGraph graph);

    /** Called when a path has been calculated.
	 * Use for handling the results of a path.
	 * \see \ref callbacks
	 */
    public delegate void OnPathDelegate(Path p);

    
    public delegate void GraphNodeDelegate(GraphNode node);

    
    /// <summary>
    /// Unlike GraphNodeDelegate this returns a bool; INavmesh.GetNodes takes this form.
    /// </summary>
    public delegate bool GraphNodeDelegateCancelable(GraphNode node);
}
