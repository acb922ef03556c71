/*
 * Enums that choose the physics test used for collision checks and, through RayDirection, which
 * way a ray-based check is cast.
 */
using UnityEngine;

namespace Pathfinding {
	public enum ColliderType {
		/** Uses Physics.CheckSphere for collision checking. \see http://docs.unity3d.com/Documentation/ScriptReference/Physics.CheckSphere.html */
		Sphere,

		/** Uses Physics.CheckCapsule for collision checking. \see http://docs.unity3d.com/Documentation/ScriptReference/Physics.CheckCapsule.html */
		Capsule,

		/** Uses Physics.Raycast for ray based collision checking. \see http://docs.unity3d.com/Documentation/ScriptReference/Physics.Raycast.html */
		Ray
	}

	/// <summary>
	/// Only relevant when the collider type is Ray.
	/// </summary>
	public enum RayDirection {
		Up,
		Down,
		Both
	}
}
