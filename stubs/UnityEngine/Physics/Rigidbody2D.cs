// Stand-in for Unity's Rigidbody2D: written for this project's headless build.
using System;

namespace UnityEngine
{
	/// <summary>A dynamic body that moves its transform at each fixed step by gravity (scaled by gravityScale), drag
	/// and its velocity.</summary>
	public sealed class Rigidbody2D : Component
	{
		[SerializeField] float m_Mass = 1f;
		[SerializeField] float m_LinearDrag;
		[SerializeField] float m_GravityScale = 1f;

		Vector2 linearVelocity;

		public Vector2 velocity { get { return linearVelocity; } set { linearVelocity = value; } }
		public float mass { get { return m_Mass; } set { m_Mass = Math.Max(0.0001f, value); } }
		public float drag { get { return m_LinearDrag; } set { m_LinearDrag = Math.Max(0f, value); } }
		public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }

		internal bool Live() { return !destroyed && gameObject.inScene && gameObject.activeInHierarchy; }

		internal void Step(float dt)
		{
			linearVelocity = (linearVelocity + PhysicsWorld.gravity2D * m_GravityScale * dt) * (1f / (1f + dt * m_LinearDrag));
			if (linearVelocity != Vector2.zero) transform.position += (Vector3)(linearVelocity * dt);
		}

		internal override void Added() { PhysicsWorld.Add(PhysicsWorld.bodies2D, this); }
		internal override void Removed() { PhysicsWorld.Remove(PhysicsWorld.bodies2D, this); }
	}
}
