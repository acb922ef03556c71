// Stand-in for Unity's BoxCollider2D: written for this project's headless build.
namespace UnityEngine
{
	/// <summary>A box of the given size, turned and scaled with the transform.</summary>
	public sealed class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = Vector2.one;

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		internal override Shape2D WorldShape()
		{
			float x = m_Size.x * 0.5f, y = m_Size.y * 0.5f;
			var corners = new[] { World(new Vector2(-x, -y)), World(new Vector2(x, -y)), World(new Vector2(x, y)), World(new Vector2(-x, y)) };
			return new Shape2D(new[] { corners }, World(Vector2.zero));
		}
	}
}
