// Stand-in for Unity's Collision2D: written for this project's headless build.
namespace UnityEngine
{
	/// <summary>What OnCollisionEnter2D is told: the other collider.</summary>
	public class Collision2D
	{
		internal Collision2D(Collider2D other) { collider = other; }

		public Collider2D collider { get; private set; }
	}
}
