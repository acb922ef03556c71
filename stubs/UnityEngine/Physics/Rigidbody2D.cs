// Stand-in for Unity's Rigidbody2D: written for this project's headless build.
using System;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

	public enum ForceMode2D { Force = 0, Impulse = 1 }

	/// <summary>A body that moves its transform at each fixed step: a dynamic body by forces, gravity (scaled by
	/// gravityScale), drag and its velocity; a kinematic body by its velocity only; a static body not at all.</summary>
	public sealed class Rigidbody2D : Component
	{
		[SerializeField] float m_Mass = 1f;
		[SerializeField] float m_LinearDrag;
		[SerializeField] float m_AngularDrag = 0.05f;
		[SerializeField] float m_GravityScale = 1f;
		[SerializeField] RigidbodyType2D m_BodyType;
		[SerializeField] bool m_Simulated = true;

		Vector2 linearVelocity, force;
		float spin, torque;
		Vector2? targetPosition;
		float? targetRotation;

		public Vector2 velocity { get { return linearVelocity; } set { linearVelocity = value; } }
		/// <summary>Degrees per second, counter-clockwise.</summary>
		public float angularVelocity { get { return spin; } set { spin = value; } }
		public float mass { get { return m_Mass; } set { m_Mass = Math.Max(0.0001f, value); } }
		public float drag { get { return m_LinearDrag; } set { m_LinearDrag = Math.Max(0f, value); } }
		public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = Math.Max(0f, value); } }
		public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
		public RigidbodyType2D bodyType { get { return m_BodyType; } set { m_BodyType = value; } }
		public bool isKinematic { get { return m_BodyType == RigidbodyType2D.Kinematic; } set { m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public bool simulated { get { return m_Simulated; } set { m_Simulated = value; } }

		public Vector2 position
		{
			get { return transform.position; }
			set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
		}

		/// <summary>Degrees about z.</summary>
		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { transform.rotation = Quaternion.AngleAxis(value - rotation, Vector3.forward) * transform.rotation; }
		}

		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (m_BodyType != RigidbodyType2D.Dynamic) return;
			if (mode == ForceMode2D.Impulse) linearVelocity += force / m_Mass;
			else this.force += force;
		}

		public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }

		public void AddTorque(float torque, ForceMode2D mode)
		{
			if (m_BodyType != RigidbodyType2D.Dynamic) return;
			if (mode == ForceMode2D.Impulse) spin += torque / Inertia() * Mathf.Rad2Deg;
			else this.torque += torque;
		}

		/// <summary>The body is put there at the next fixed step.</summary>
		public void MovePosition(Vector2 position) { targetPosition = position; }
		public void MoveRotation(float angle) { targetRotation = angle; }

		// The moment of inertia, roughly that of a box as large as the first collider on the body.
		float Inertia()
		{
			Collider2D c = GetComponent<Collider2D>();
			if (c == null) return m_Mass;
			Vector3 e = c.bounds.extents;
			return Math.Max(1e-4f, m_Mass * (e.x * e.x + e.y * e.y) / 3f);
		}

		internal bool Live() { return !destroyed && m_Simulated && gameObject.inScene && gameObject.activeInHierarchy; }

		internal void Step(float dt)
		{
			if (m_BodyType == RigidbodyType2D.Static) { linearVelocity = Vector2.zero; spin = 0; }
			if (m_BodyType == RigidbodyType2D.Dynamic)
			{
				Vector2 acceleration = force / m_Mass;
				if (m_GravityScale != 0) acceleration += PhysicsWorld.gravity2D * m_GravityScale;
				linearVelocity = (linearVelocity + acceleration * dt) * (1f / (1f + dt * m_LinearDrag));
				if (torque != 0) spin += torque / Inertia() * Mathf.Rad2Deg * dt;
				spin *= 1f / (1f + dt * m_AngularDrag);
			}
			force = Vector2.zero;
			torque = 0;
			if (targetPosition.HasValue) { position = targetPosition.Value; targetPosition = null; }
			else if (linearVelocity != Vector2.zero) position += linearVelocity * dt;
			if (targetRotation.HasValue) { rotation = targetRotation.Value; targetRotation = null; }
			else if (spin != 0) transform.rotation = Quaternion.AngleAxis(spin * dt, Vector3.forward) * transform.rotation;
		}

		internal override void Added() { PhysicsWorld.Add(PhysicsWorld.bodies2D, this); }
		internal override void Removed() { PhysicsWorld.Remove(PhysicsWorld.bodies2D, this); }
	}
}
