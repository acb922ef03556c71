// Stand-in for Unity's CircleCollider2D: written for this project's headless build.
using System;

namespace UnityEngine
{
	public sealed class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = Math.Max(0f, value); } }

		internal override Shape2D WorldShape()
		{
			Vector3 s = transform.lossyScale;
			return new Shape2D(World(Vector2.zero), m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
		}
	}
}
