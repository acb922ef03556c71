// Stand-in for Unity's PolygonCollider2D: written for this project's headless build.
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Paths of local points (offset applied), turned and scaled with the transform; a point inside an
	/// odd number of paths is inside the collider.</summary>
	public sealed class PolygonCollider2D : Collider2D
	{
		[Serializable]
		internal sealed class Path
		{
			public Vector2[] points = new Vector2[0];
		}

		[SerializeField] Path[] m_Paths = new Path[0];

		public int pathCount
		{
			get { return m_Paths.Length; }
			set
			{
				var paths = new Path[Math.Max(0, value)];
				for (int i = 0; i < paths.Length; i++) paths[i] = i < m_Paths.Length ? m_Paths[i] : new Path();
				m_Paths = paths;
			}
		}

		/// <summary>The first path.</summary>
		public Vector2[] points
		{
			get { return m_Paths.Length > 0 ? (Vector2[])m_Paths[0].points.Clone() : new Vector2[0]; }
			set { pathCount = 1; SetPath(0, value); }
		}

		public Vector2[] GetPath(int index)
		{
			if (index < 0 || index >= m_Paths.Length) throw new ArgumentOutOfRangeException(nameof(index), "Path " + index + " does not exist.");
			return (Vector2[])m_Paths[index].points.Clone();
		}

		public void SetPath(int index, Vector2[] points)
		{
			if (index < 0) throw new ArgumentOutOfRangeException(nameof(index));
			if (index >= m_Paths.Length) pathCount = index + 1;
			m_Paths[index] = new Path { points = points == null ? new Vector2[0] : (Vector2[])points.Clone() };
		}

		internal override Shape2D WorldShape()
		{
			return new Shape2D(m_Paths.Select(p => p.points.Select(World).ToArray()).ToArray(), World(Vector2.zero));
		}
	}
}
