// Stand-in for Unity's renderers, sprites, materials and textures: holders of their values; nothing is drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Every name gives a new shader here; Unity gives null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Color color = Color.white;

		public Material(Shader shader) { }

		public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; }
		/// <summary>
		/// The name is ignored: every property reads the one color.
		/// </summary>
		public Color GetColor(string propertyName) { return color; }
	}

	/// <summary>Missing art is a blank sprite: a name and a size.</summary>
	public sealed class Sprite : Object
	{
		public Rect rect = new Rect(0, 0, 100, 100);
		public float pixelsPerUnit = 100;

		public static Sprite Blank(string name) { return new Sprite { name = name }; }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
	}

	public class Renderer : Component
	{
		[SerializeField] bool isEnabled = true;
		[SerializeField] Material ownMaterial;
		public int sortingOrder;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public Material material { get { return ownMaterial ?? (ownMaterial = new Material((Shader)null)); } set { ownMaterial = value; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = sprite == null ? Vector3.zero : Vector3.Scale(sprite.bounds.size, transform.lossyScale);
				return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), 0));
			}
		}
	}
}
