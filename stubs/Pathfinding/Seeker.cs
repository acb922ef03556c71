// Stand-in for A* Pathfinding's Seeker: requests paths from AstarPath and hands them, through its modifiers, to its callbacks on a later frame; written for this project's headless build.
using System.Linq;
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
	/// <summary>Called with every path this seeker gets back, after the path's own callback.</summary>
	public OnPathDelegate pathCallback;

	Path path;

	/// <summary>Queues a path; it is computed and delivered on a later frame. A path still pending is cancelled and
	/// never delivered.</summary>
	public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback = null)
	{
		if (path != null && !path.IsDone())
		{
			path.Error("Canceled path because a new one was requested.");
			path.state = PathState.Returned;
		}
		path = new Path(start, end, callback) { seeker = this, requestFrame = Time.frameCount, state = PathState.PathQueue };
		if (AstarPath.active == null)
		{
			Debug.LogError("There is no AstarPath object in the scene or it has not been initialized yet.");
			path.Error("No AstarPath object found in the scene.");
			path.state = PathState.Returned;
			return path;
		}
		AstarPath.active.Enqueue(path);
		return path;
	}

	internal void OnPathComplete(Path p)
	{
		if (p != path || this == null) return;
		if (!p.error)
		{
			var modifiers = GetComponents<MonoModifier>().Where(m => m.enabled).OrderBy(m => m.Order).ToArray();
			foreach (MonoModifier m in modifiers) m.PreProcess(p);
			foreach (MonoModifier m in modifiers) m.Apply(p);
		}
		p.state = PathState.Returned;
		if (p.callback != null) p.callback(p);
		if (pathCallback != null) pathCallback(p);
	}
}
