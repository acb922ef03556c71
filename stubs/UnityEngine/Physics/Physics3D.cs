// Stand-in for Unity's 3D physics (Rigidbody, colliders, RaycastHit, Physics): written for this project's headless build.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>A 3D body: at each fixed step gravity (when useGravity) and its velocity move it.</summary>
	public sealed class Rigidbody : Component
	{
		[SerializeField] float m_Mass = 1f;
		[SerializeField] bool m_UseGravity = true;
		Vector3 linearVelocity;

		public Vector3 velocity { get { return linearVelocity; } set { linearVelocity = value; } }
		public float mass { get { return m_Mass; } set { m_Mass = Math.Max(1e-7f, value); } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }

		/// <summary>
		/// Only gravity and the body's own velocity move it. There is no drag and no collision
		/// response, so a body passes straight through solid colliders, unlike Unity, where a
		/// dynamic Rigidbody is stopped by colliders that are not triggers.
		/// </summary>
		internal void Step(float dt)
		{
			if (m_UseGravity) linearVelocity += PhysicsWorld.gravity3D * dt;
			if (linearVelocity != Vector3.zero) transform.position += linearVelocity * dt;
		}

		internal override void Added() { PhysicsWorld.Add(PhysicsWorld.bodies3D, this); }
		internal override void Removed() { PhysicsWorld.Remove(PhysicsWorld.bodies3D, this); }
	}

	public abstract class Collider : Component
	{
		[SerializeField] bool m_IsTrigger;

		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		internal Rigidbody Body()
		{
			for (Transform t = transform; t != null; t = t.parent)
				foreach (Component c in t.gameObject.components)
					if (c is Rigidbody rb && !rb.destroyed) return rb;
			return null;
		}

		internal abstract Shape3D WorldShape();

		internal override void Added() { PhysicsWorld.Add(PhysicsWorld.colliders3D, this); }
		internal override void Removed() { PhysicsWorld.Remove(PhysicsWorld.colliders3D, this); }
	}

	public sealed class SphereCollider : Collider
	{
		[SerializeField] float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override Shape3D WorldShape()
		{
			Vector3 s = transform.lossyScale;
			return Shape3D.Sphere(transform.position, Math.Abs(m_Radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))));
		}
	}

	public sealed class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override Shape3D WorldShape()
		{
			Vector3 s = transform.lossyScale;
			var half = new Vector3(Math.Abs(s.x * m_Size.x) * 0.5f, Math.Abs(s.y * m_Size.y) * 0.5f, Math.Abs(s.z * m_Size.z) * 0.5f);
			return Shape3D.Box(transform.position, transform.rotation, half);
		}
	}

	/// <summary>One hit of a 3D ray.</summary>
	public struct RaycastHit
	{
		internal RaycastHit(Collider collider, Vector3 point, float distance)
		{
			this.collider = collider; this.point = point; this.distance = distance;
		}

		public Collider collider { get; private set; }
		public Vector3 point { get; set; }
		public float distance { get; set; }
	}

	/// <summary>Queries over the enabled 3D colliders of the scene; a collider counts when its object's layer is in
	/// the mask.</summary>
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		static Physics() { PhysicsWorld.Init(); }

		/// <summary>
		/// As with the 2D queries, shapes come from the transform at query time rather than from
		/// the last simulation step.
		/// </summary>
		static IEnumerable<(Collider collider, Shape3D shape)> Candidates(int layerMask)
		{
			var list = PhysicsWorld.colliders3D;
			for (int i = 0; i < list.Count; i++)
			{
				Collider c = list[i];
				if (c.destroyed || ((1 << c.gameObject.layer) & layerMask) == 0 || !PhysicsWorld.Live(c)) continue;
				yield return (c, c.WorldShape());
			}
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			Shape3D sphere = Shape3D.Sphere(position, radius);
			return Candidates(layerMask).Where(p => p.shape.Overlaps(sphere)).Select(p => p.collider).ToArray();
		}

		/// <summary>The nearest collider that the ray enters within maxDistance; colliders around the origin are not hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			if (direction.sqrMagnitude <= 0) return false;
			Vector3 d = direction.normalized;
			bool any = false;
			foreach (var (c, s) in Candidates(layerMask))
				if (s.Raycast(origin, d, out float t) && t <= maxDistance && (!any || t < hitInfo.distance))
				{
					any = true;
					hitInfo = new RaycastHit(c, origin + d * t, t);
				}
			return any;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}
	}

	/// <summary>A 3D collider's shape in world space: a sphere or a turned box.</summary>
	internal sealed class Shape3D
	{
		internal bool isSphere;
		internal Vector3 center;
		internal float radius;
		internal Vector3[] axes;
		internal float[] half;

		internal static Shape3D Sphere(Vector3 center, float radius) { return new Shape3D { isSphere = true, center = center, radius = Math.Abs(radius) }; }

		internal static Shape3D Box(Vector3 center, Quaternion rotation, Vector3 half)
		{
			return new Shape3D { center = center, axes = new[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward }, half = new[] { half.x, half.y, half.z } };
		}

		Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 d = p - center, q = center;
			for (int i = 0; i < 3; i++) q += axes[i] * Mathf.Clamp(Vector3.Dot(d, axes[i]), -half[i], half[i]);
			return q;
		}

		internal bool Overlaps(Shape3D o)
		{
			if (isSphere && o.isSphere) return (center - o.center).sqrMagnitude <= (radius + o.radius) * (radius + o.radius);
			if (isSphere) return (o.ClosestPoint(center) - center).sqrMagnitude <= radius * radius;
			if (o.isSphere) return (ClosestPoint(o.center) - o.center).sqrMagnitude <= o.radius * o.radius;
			// Two boxes: separating axis test over the 15 axes.
			Vector3 between = o.center - center;
			var tests = new List<Vector3>(axes.Concat(o.axes));
			foreach (Vector3 a in axes)
				foreach (Vector3 b in o.axes)
				{
					Vector3 c = Vector3.Cross(a, b);
					if (c.sqrMagnitude > 1e-8f) tests.Add(c.normalized);
				}
			foreach (Vector3 axis in tests)
				if (Math.Abs(Vector3.Dot(between, axis)) > Extent(axis) + o.Extent(axis) + 1e-5f) return false;
			return true;
		}

		float Extent(Vector3 axis)
		{
			float e = 0;
			for (int i = 0; i < 3; i++) e += half[i] * Math.Abs(Vector3.Dot(axes[i], axis));
			return e;
		}

		/// <summary>Where a ray from outside (d of unit length) enters; false when it misses or starts inside.</summary>
		internal bool Raycast(Vector3 o, Vector3 d, out float t)
		{
			t = 0;
			if (isSphere)
			{
				Vector3 m = o - center;
				float b = Vector3.Dot(m, d), c = m.sqrMagnitude - radius * radius;
				if (c <= 0 || b > 0) return false;
				float disc = b * b - c;
				if (disc < 0) return false;
				t = -b - (float)Math.Sqrt(disc);
				return true;
			}
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			Vector3 p = center - o;
			for (int i = 0; i < 3; i++)
			{
				float e = Vector3.Dot(axes[i], p), f = Vector3.Dot(axes[i], d);
				if (Math.Abs(f) < 1e-9f)
				{
					if (-e - half[i] > 0 || -e + half[i] < 0) return false;
					continue;
				}
				float t1 = (e + half[i]) / f, t2 = (e - half[i]) / f;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > enter) enter = t1;
				exit = Math.Min(exit, t2);
				if (enter > exit || exit < 0) return false;
			}
			if (enter < 0) return false;
			t = enter;
			return true;
		}
	}
}
