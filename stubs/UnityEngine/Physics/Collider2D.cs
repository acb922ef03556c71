// Stand-in for Unity's Collider2D: written for this project's headless build.
namespace UnityEngine
{
	/// <summary>The base of the 2D colliders: trigger flag and world bounds over its world shape.</summary>
	public abstract class Collider2D : Behaviour
	{
		[SerializeField] bool m_IsTrigger;

		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		/// <summary>The nearest Rigidbody2D on this object or up its parents.</summary>
		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					foreach (Component c in t.gameObject.components)
						if (c is Rigidbody2D rb && !rb.destroyed) return rb;
				return null;
			}
		}

		/// <summary>The world-space box around the shape (flat in z, at the object's z).</summary>
		public Bounds bounds
		{
			get
			{
				Shape2D s = WorldShape();
				Vector2 size = s.max - s.min;
				Vector2 mid = (s.min + s.max) * 0.5f;
				return new Bounds(new Vector3(mid.x, mid.y, transform.position.z), new Vector3(size.x, size.y, 0f));
			}
		}

		/// <summary>A local point of the collider in world space.</summary>
		internal Vector2 World(Vector2 local) { return transform.TransformPoint(local); }

		internal abstract Shape2D WorldShape();

		internal override void Added() { PhysicsWorld.Add(PhysicsWorld.colliders2D, this); }
		internal override void Removed() { PhysicsWorld.Remove(PhysicsWorld.colliders2D, this); }
	}
}
