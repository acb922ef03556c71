// Stand-in for Unity's ScriptableObject, Resources, LayerMask and scene loading.
using System;
using System.Linq;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Serializer.InitFields(so);
			// An exception thrown in Awake or OnEnable escapes here, wrapped in a
			// TargetInvocationException, and the caller gets no instance; Unity catches such
			// exceptions and logs them.
			var awake = Messages.Find(type, "Awake");
			if (awake != null) awake.Invoke(so, null);
			var enable = Messages.Find(type, "OnEnable");
			if (enable != null) enable.Invoke(so, null);
			return so;
		}
	}

	public static class Resources
	{
		public static T[] LoadAll<T>(string path) where T : Object
		{
			path = path.TrimEnd('/');
			return Host.resources.Where(p => p.Key == path || p.Key.StartsWith(path + "/") || path == "")
				.SelectMany(p => p.Value).OfType<T>().Where(o => o).ToArray();
		}
	}

	[Serializable]
	public struct LayerMask
	{
		static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		static readonly string[] names = new string[32];

		[SerializeField] int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int value) { return new LayerMask { m_Mask = value }; }

		/// <summary>Names a layer, as the project's tag manager does.</summary>
		public static void SetName(int layer, string name) { names[layer] = name; }

		internal static void ResetNames()
		{
			for (int i = 0; i < 32; i++) names[i] = i < builtIn.Length ? builtIn[i] : "";
		}

		static LayerMask() { ResetNames(); }

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0) mask |= 1 << layer;
			}
			return mask;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
		public static Scene GetActiveScene() { return new Scene { name = Host.activeScene }; }
	}
}
