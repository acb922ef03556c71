// Stand-in for Unity's 2D collision geometry (Box2D's shapes): written for this project's headless build.
using System;

namespace UnityEngine
{
	/// <summary>A collider's shape in world space: a circle, or polygons (closed loops of points, even-odd filled).</summary>
	internal sealed class Shape2D
	{
		/// <summary>
		/// Here shapes count as touching within this tolerance. Box2D instead gives each polygon
		/// shape a skin of b2_polygonRadius (0.01) around its outline.
		/// </summary>
		const float Touch = 1e-5f;

		internal readonly bool isCircle;
		internal readonly Vector2 center;
		internal readonly float radius;
		/// <summary>
		/// Each loop may be any closed outline, convex or not, and is tested whole by even-odd
		/// filling. Box2D's polygon shapes, by contrast, are convex and have at most eight
		/// vertices, and Unity splits concave paths into several of them.
		/// </summary>
		internal readonly Vector2[][] loops;
		internal readonly Vector2 min, max;
		readonly bool empty;

		internal Shape2D(Vector2 center, float radius)
		{
			isCircle = true;
			this.center = center;
			this.radius = Math.Abs(radius);
			min = new Vector2(center.x - this.radius, center.y - this.radius);
			max = new Vector2(center.x + this.radius, center.y + this.radius);
		}

		/// <summary>Polygons; where is the point that stands for an empty shape's bounds.</summary>
		internal Shape2D(Vector2[][] loops, Vector2 where)
		{
			this.loops = loops;
			float x0 = float.PositiveInfinity, y0 = float.PositiveInfinity, x1 = float.NegativeInfinity, y1 = float.NegativeInfinity;
			foreach (Vector2[] loop in loops)
				foreach (Vector2 p in loop)
				{
					x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y);
					x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y);
				}
			empty = x0 > x1;
			if (empty) { min = max = center = where; return; }
			min = new Vector2(x0, y0);
			max = new Vector2(x1, y1);
			center = (min + max) * 0.5f;
		}

		internal static Shape2D Rect(Vector2 a, Vector2 b)
		{
			Vector2 lo = Vector2.Min(a, b), hi = Vector2.Max(a, b);
			return new Shape2D(new[] { new[] { lo, new Vector2(hi.x, lo.y), hi, new Vector2(lo.x, hi.y) } }, lo);
		}

		static float Cross(Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

		internal bool AabbOverlaps(Vector2 lo, Vector2 hi)
		{
			return !empty && min.x <= hi.x + Touch && lo.x <= max.x + Touch && min.y <= hi.y + Touch && lo.y <= max.y + Touch;
		}

		internal bool Contains(Vector2 p)
		{
			if (isCircle) return (p - center).sqrMagnitude <= radius * radius + Touch;
			if (!AabbOverlaps(p, p)) return false;
			bool inside = false;
			foreach (Vector2[] loop in loops)
				for (int i = 0, j = loop.Length - 1; i < loop.Length; j = i++)
				{
					Vector2 a = loop[i], b = loop[j];
					if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
				}
			return inside || (p - BoundaryPoint(p)).sqrMagnitude <= Touch * Touch;
		}

		static Vector2 OnSegment(Vector2 p, Vector2 a, Vector2 b)
		{
			Vector2 e = b - a;
			float len = e.sqrMagnitude;
			if (len <= 0) return a;
			float t = Mathf.Clamp01(Vector2.Dot(p - a, e) / len);
			return a + e * t;
		}

		/// <summary>The nearest point of the outline (of a polygon; the circle's rim for a circle).</summary>
		Vector2 BoundaryPoint(Vector2 p)
		{
			if (isCircle)
			{
				Vector2 d = p - center;
				return center + (d.sqrMagnitude > 0 ? d.normalized : Vector2.right) * radius;
			}
			Vector2 best = center;
			float bestSq = float.PositiveInfinity;
			foreach (Vector2[] loop in loops)
				for (int i = 0; i < loop.Length; i++)
				{
					Vector2 q = OnSegment(p, loop[i], loop[(i + 1) % loop.Length]);
					float sq = (p - q).sqrMagnitude;
					if (sq < bestSq) { bestSq = sq; best = q; }
				}
			return best;
		}

		/// <summary>The point itself when inside, else the nearest point of the shape.</summary>
		internal Vector2 ClosestPoint(Vector2 p)
		{
			if (empty || Contains(p)) return empty ? center : p;
			return BoundaryPoint(p);
		}

		internal float Distance(Vector2 p)
		{
			if (empty) return float.PositiveInfinity;
			if (isCircle) return Math.Max(0f, (p - center).magnitude - radius);
			return Contains(p) ? 0f : (p - BoundaryPoint(p)).magnitude;
		}

		internal bool OverlapsCircle(Vector2 c, float r)
		{
			if (!AabbOverlaps(new Vector2(c.x - r, c.y - r), new Vector2(c.x + r, c.y + r))) return false;
			if (isCircle) return (c - center).sqrMagnitude <= (r + radius) * (r + radius) + Touch;
			return Distance(c) <= r + Touch;
		}

		static float SegmentDistanceSq(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
		{
			float d1 = Cross(q2 - q1, p1 - q1), d2 = Cross(q2 - q1, p2 - q1);
			float d3 = Cross(p2 - p1, q1 - p1), d4 = Cross(p2 - p1, q2 - p1);
			if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return 0f;
			return Math.Min(Math.Min((p1 - OnSegment(p1, q1, q2)).sqrMagnitude, (p2 - OnSegment(p2, q1, q2)).sqrMagnitude),
				Math.Min((q1 - OnSegment(q1, p1, p2)).sqrMagnitude, (q2 - OnSegment(q2, p1, p2)).sqrMagnitude));
		}

		internal bool Overlaps(Shape2D other)
		{
			if (empty || other.empty || !AabbOverlaps(other.min, other.max)) return false;
			if (isCircle) return other.OverlapsCircle(center, radius);
			if (other.isCircle) return OverlapsCircle(other.center, other.radius);
			foreach (Vector2[] la in loops)
				for (int i = 0; i < la.Length; i++)
					foreach (Vector2[] lb in other.loops)
						for (int j = 0; j < lb.Length; j++)
							if (SegmentDistanceSq(la[i], la[(i + 1) % la.Length], lb[j], lb[(j + 1) % lb.Length]) <= Touch * Touch) return true;
			foreach (Vector2[] la in loops) if (la.Length > 0 && other.Contains(la[0])) return true;
			foreach (Vector2[] lb in other.loops) if (lb.Length > 0 && Contains(lb[0])) return true;
			return false;
		}

		static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
		{
			Vector2 m = o - c;
			float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - r * r;
			t = 0;
			if (cc <= 0) return true;
			if (b > 0) return false;
			float disc = b * b - cc;
			if (disc < 0) return false;
			t = -b - (float)Math.Sqrt(disc);
			return true;
		}

		static bool RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out float t)
		{
			Vector2 e = b - a;
			float denom = Cross(d, e);
			t = 0;
			if (Math.Abs(denom) < 1e-12f) return false;
			t = Cross(a - o, e) / denom;
			float u = Cross(a - o, d) / denom;
			return t >= 0 && u >= -Touch && u <= 1 + Touch;
		}

		/// <summary>Where a ray from outside (d of unit length) first meets the outline.</summary>
		internal bool Raycast(Vector2 o, Vector2 d, out float t)
		{
			t = float.PositiveInfinity;
			if (empty) return false;
			if (isCircle) return RayCircle(o, d, center, radius, out t);
			bool any = false;
			foreach (Vector2[] loop in loops)
				for (int i = 0; i < loop.Length; i++)
				{
					Vector2 a = loop[i], b = loop[(i + 1) % loop.Length];
					if (!RaySegment(o, d, a, b, out float s) || s >= t) continue;
					any = true;
					t = s;
				}
			return any;
		}

		/// <summary>How far a circle of radius r moves from o along d (unit length) before it touches the shape.</summary>
		internal bool CircleCast(Vector2 o, float r, Vector2 d, out float t)
		{
			t = float.PositiveInfinity;
			if (empty) return false;
			if (isCircle) return RayCircle(o, d, center, radius + r, out t);
			bool any = false;
			foreach (Vector2[] loop in loops)
				for (int i = 0; i < loop.Length; i++)
				{
					Vector2 a = loop[i], b = loop[(i + 1) % loop.Length];
					float s;
					if (RayCircle(o, d, a, r, out s) && s < t) { t = s; any = true; }
					Vector2 e = b - a;
					if (e.sqrMagnitude <= 0) continue;
					Vector2 n = new Vector2(-e.y, e.x).normalized * r;
					if (RaySegment(o, d, a + n, b + n, out s) && s < t) { t = s; any = true; }
					if (RaySegment(o, d, a - n, b - n, out s) && s < t) { t = s; any = true; }
				}
			return any;
		}
	}
}
