// Stand-in for Unity's Physics2D queries: written for this project's headless build.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Casts and overlap tests against the enabled 2D colliders of the scene, exact for circles, turned boxes
	/// and polygons; a collider counts when its object's layer is in the mask.</summary>
	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		static Physics2D() { PhysicsWorld.Init(); }

		internal static void ResetSettings() { Array.Clear(ignoredLayers, 0, 32); }

		// The layer collision matrix: a bit per pair of layers whose colliders never touch.
		static readonly int[] ignoredLayers = new int[32];

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { ignoredLayers[layer1] |= 1 << layer2; ignoredLayers[layer2] |= 1 << layer1; }
			else { ignoredLayers[layer1] &= ~(1 << layer2); ignoredLayers[layer2] &= ~(1 << layer1); }
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (ignoredLayers[layer1] & (1 << layer2)) != 0; }

		/// <summary>
		/// Each shape is built from the transform at the moment of the query, so a move made this
		/// frame is seen at once. Unity, with autoSyncTransforms off, sees such a move only after
		/// the next simulation step or a call to Physics2D.SyncTransforms.
		/// </summary>
		static IEnumerable<(Collider2D collider, Shape2D shape)> Candidates(int layerMask)
		{
			var list = PhysicsWorld.colliders2D;
			for (int i = 0; i < list.Count; i++)
			{
				Collider2D c = list[i];
				if (c.destroyed || ((1 << c.gameObject.layer) & layerMask) == 0 || !PhysicsWorld.Live(c)) continue;
				yield return (c, c.WorldShape());
			}
		}

		// Every hit of a ray (radius 0) or a circle moved from origin along direction, nearest first.
		static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			var hits = new List<RaycastHit2D>();
			float length = direction.magnitude;
			Vector2 dir = length > 1e-12f ? direction / length : Vector2.zero;
			if (float.IsNaN(distance) || distance < 0) distance = 0;
			foreach (var (c, s) in Candidates(layerMask))
			{
				bool inside = radius > 0 ? s.Distance(origin) <= radius : s.Contains(origin);
				if (inside)
				{
					hits.Add(new RaycastHit2D(c, radius > 0 ? s.ClosestPoint(origin) : origin, 0f));
					continue;
				}
				if (dir == Vector2.zero) continue;
				float t;
				if (radius > 0)
				{
					if (!s.CircleCast(origin, radius, dir, out t) || t > distance) continue;
					hits.Add(new RaycastHit2D(c, s.ClosestPoint(origin + dir * t), t));
				}
				else
				{
					if (!s.Raycast(origin, dir, out t) || t > distance) continue;
					hits.Add(new RaycastHit2D(c, origin + dir * t, t));
				}
			}
			return hits.OrderBy(h => h.distance).ToList();
		}

		static RaycastHit2D First(List<RaycastHit2D> hits) { return hits.Count > 0 ? hits[0] : default(RaycastHit2D); }

		static int Fill<T>(List<T> found, T[] results)
		{
			int n = Math.Min(found.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = found[i];
			return n;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return First(Cast(origin, 0f, direction, distance, layerMask));
		}

		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Fill(Cast(origin, 0f, direction, distance, layerMask), results);
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			return First(Cast(start, 0f, end - start, (end - start).magnitude, layerMask));
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return First(Cast(origin, Math.Max(radius, 1e-6f), direction, distance, layerMask));
		}

		static List<Collider2D> Overlap(Func<Shape2D, bool> test, int layerMask)
		{
			var found = new List<Collider2D>();
			foreach (var (c, s) in Candidates(layerMask)) if (test(s)) found.Add(c);
			return found;
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(s => s.Contains(point), layerMask).FirstOrDefault();
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(s => s.Contains(point), layerMask).ToArray();
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(s => s.OverlapsCircle(point, radius), layerMask).FirstOrDefault();
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(s => s.OverlapsCircle(point, radius), layerMask).ToArray();
		}

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			return Fill(Overlap(s => s.OverlapsCircle(point, radius), layerMask), results);
		}

		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			Shape2D area = Shape2D.Rect(pointA, pointB);
			return Overlap(s => s.Overlaps(area), layerMask).ToArray();
		}
	}
}
