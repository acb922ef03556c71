// Stand-in for Unity's renderers, sprites, materials and textures: holders of their values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 4, height = 4;
	}

	public class Texture2D : Texture
	{
		public Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public sealed class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		[SerializeField] List<string> floatNames = new List<string>();
		[SerializeField] List<float> floatValues = new List<float>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; floatNames.AddRange(source.floatNames); floatValues.AddRange(source.floatValues); name = source.name; }
		Material() { }

		public void SetFloat(string propertyName, float value)
		{
			int i = floatNames.IndexOf(propertyName);
			if (i < 0) { floatNames.Add(propertyName); floatValues.Add(value); } else floatValues[i] = value;
		}

		public float GetFloat(string propertyName) { int i = floatNames.IndexOf(propertyName); return i < 0 ? 0 : floatValues[i]; }
		public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; }
		public Color GetColor(string propertyName) { return color; }
	}

	/// <summary>Missing art is a blank sprite: a name and a size.</summary>
	public sealed class Sprite : Object
	{
		public Rect rect = new Rect(0, 0, 100, 100);
		public float pixelsPerUnit = 100;
		public Texture2D texture;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
		public static Sprite Blank(string name) { return new Sprite { name = name }; }
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
	}

	public class Renderer : Component
	{
		[SerializeField] bool isEnabled = true;
		[SerializeField] Material ownMaterial;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public int sortingLayerID;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public bool isVisible { get { return isEnabled && gameObject.activeInHierarchy; } }
		public Material material { get { return ownMaterial ?? (ownMaterial = new Material((Shader)null)); } set { ownMaterial = value; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX, flipY;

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
