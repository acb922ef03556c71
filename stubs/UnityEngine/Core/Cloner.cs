// Part of the Unity stand-in: Instantiate's copy of an object, its hierarchy and its serialized fields.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Copies objects for Instantiate: an object outside any GameObject gets a new instance with
	/// its fields copied; a hierarchy is rebuilt, then its fields are copied with references inside
	/// it remapped to the copies, and Awake is deferred until done.
	/// </summary>
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				Serializer.CopyFields(original, copy, o => o);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			Host.deferAwake++;
			GameObject clone;
			try
			{
				clone = CloneTree(source, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c && !(pair.Key is Transform && !(pair.Key is RectTransform)))
						Serializer.CopyFields(c, pair.Value, o => map.TryGetValue(o, out Object m) ? m : o);
				clone.name = source.name + "(Clone)";
				Transform t = clone.transform;
				if (parent != null) t.SetParent(parent, false);
				if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
				else if (parent != null && worldSpace) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
			}
			finally { Host.deferAwake--; }
			Host.FlushAwake();
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			go.tag = source.tag;
			go.layer = source.layer;
			if (!source.activeSelf) go.SetActive(false);
			Transform st = source.transform, t = go.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[source] = go;
			map[st] = t;
			foreach (Component c in source.components.Skip(1))
			{
				if (c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				if (c is Behaviour b) ((Behaviour)copy).SetEnabledQuietly(b.enabled);
				go.components.Add(copy);
				map[c] = copy;
				Host.ComponentAdded(copy);
			}
			foreach (Transform child in st.children)
				CloneTree(child.gameObject, map).transform.SetParent(t, false);
			return go;
		}
	}
}
