// Stand-in for Unity's Collision2D: written for this project's headless build.
namespace UnityEngine
{
	/// <summary>What OnCollisionEnter2D is told: the other collider (collider) and the receiver's own (otherCollider).</summary>
	public class Collision2D
	{
		internal Collision2D(Collider2D own, Collider2D other)
		{
			otherCollider = own;
			collider = other;
			rigidbody = other.attachedRigidbody;
			otherRigidbody = own.attachedRigidbody;
			Vector2 v = rigidbody != null ? rigidbody.velocity : Vector2.zero;
			Vector2 w = otherRigidbody != null ? otherRigidbody.velocity : Vector2.zero;
			relativeVelocity = v - w;
		}

		public Collider2D collider { get; private set; }
		public Collider2D otherCollider { get; private set; }
		public Rigidbody2D rigidbody { get; private set; }
		public Rigidbody2D otherRigidbody { get; private set; }
		public Vector2 relativeVelocity { get; private set; }
		/// <summary>The other body's object, or the other collider's when it has no body.</summary>
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
		public Transform transform { get { return gameObject.transform; } }
	}
}
