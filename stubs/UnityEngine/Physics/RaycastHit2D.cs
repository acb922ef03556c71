// Stand-in for Unity's RaycastHit2D: written for this project's headless build.
namespace UnityEngine
{
	/// <summary>One hit of a 2D cast; true as a bool when it hit a collider.</summary>
	public struct RaycastHit2D
	{
		Collider2D m_Collider;
		Vector2 m_Point, m_Normal, m_Centroid;
		float m_Distance, m_Fraction;

		internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, Vector2 centroid, float distance, float fraction)
		{
			m_Collider = collider; m_Point = point; m_Normal = normal; m_Centroid = centroid; m_Distance = distance; m_Fraction = fraction;
		}

		public Collider2D collider { get { return m_Collider; } }
		public Vector2 point { get { return m_Point; } set { m_Point = value; } }
		public Vector2 normal { get { return m_Normal; } set { m_Normal = value; } }
		/// <summary>Where the cast shape's centre was at the hit (the point itself for a ray).</summary>
		public Vector2 centroid { get { return m_Centroid; } set { m_Centroid = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public float fraction { get { return m_Fraction; } set { m_Fraction = value; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
	}
}
