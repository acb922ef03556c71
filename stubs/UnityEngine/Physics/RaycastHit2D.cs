// Stand-in for Unity's RaycastHit2D: written for this project's headless build.
namespace UnityEngine
{
	/// <summary>One hit of a 2D cast; true as a bool when it hit a collider.</summary>
	public struct RaycastHit2D
	{
		Collider2D m_Collider;
		Vector2 m_Point;
		float m_Distance;

		internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
		{
			m_Collider = collider; m_Point = point; m_Distance = distance;
		}

		public Collider2D collider { get { return m_Collider; } }
		public Vector2 point { get { return m_Point; } set { m_Point = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
	}
}
