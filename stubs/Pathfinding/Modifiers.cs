// Stand-in for A* Pathfinding's path modifiers on a Seeker's object: RaycastModifier drops points that a clear cast skips, SimpleSmoothModifier subdivides and smooths; written for this project's headless build.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public abstract class MonoModifier : MonoBehaviour, IPathModifier
	{
		public abstract int Order { get; }
		public virtual void PreProcess(Path p) { }
		public abstract void Apply(Path p);
	}

	public class RaycastModifier : MonoModifier
	{
		public LayerMask mask = -1;
		public bool thickRaycast;
		public float thickRaycastRadius;

		public override int Order { get { return 40; } }

		/// <summary>Keeps a point only where the cast from the last kept point to the one after it is blocked.</summary>
		public override void Apply(Path p)
		{
			List<Vector3> v = p.vectorPath;
			if (v == null || v.Count <= 2) return;
			var result = new List<Vector3> { v[0] };
			Vector3 last = v[0];
			for (int i = 1; i < v.Count - 1; i++)
			{
				if (Clear(last, v[i + 1])) continue;
				result.Add(v[i]);
				last = v[i];
			}
			result.Add(v[v.Count - 1]);
			p.vectorPath = result;
		}

		bool Clear(Vector3 a, Vector3 b)
		{
			if (thickRaycast && thickRaycastRadius > 0)
			{
				Vector2 d = (Vector2)b - (Vector2)a;
				return !Physics2D.CircleCast(a, thickRaycastRadius, d.normalized, d.magnitude, mask);
			}
			return !Physics2D.Linecast(a, b, mask);
		}
	}

	public class SimpleSmoothModifier : MonoModifier
	{
		public int iterations = 2;
		public float strength = 0.5f;
		public float maxSegmentLength = 2f;

		public override int Order { get { return 50; } }

		/// <summary>Splits segments longer than maxSegmentLength, then moves each inner point toward the middle of its
		/// neighbours, iterations times; the ends stay.</summary>
		public override void Apply(Path p)
		{
			List<Vector3> v = p.vectorPath;
			if (v == null || v.Count <= 2) return;
			var points = new List<Vector3> { v[0] };
			for (int i = 1; i < v.Count; i++)
			{
				int pieces = maxSegmentLength > 0 ? Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(v[i - 1], v[i]) / maxSegmentLength)) : 1;
				for (int k = 1; k <= pieces; k++) points.Add(Vector3.Lerp(v[i - 1], v[i], (float)k / pieces));
			}
			Vector3[] current = points.ToArray();
			for (int it = 0; it < iterations; it++)
			{
				var next = (Vector3[])current.Clone();
				for (int i = 1; i < current.Length - 1; i++)
					next[i] = Vector3.Lerp(current[i], (current[i - 1] + current[i + 1]) * 0.5f, strength);
				current = next;
			}
			p.vectorPath = new List<Vector3>(current);
		}
	}
}
