// Stand-in for Unity's Input: the console's `key` command holds a key, and `scroll` turns the mouse wheel, for one
// frame; the pointer commands go through the EventSystems stand-in, and while `tap` or `drag` holds the pointer it is
// seen here as the first touch and mouse button 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Space = 32, Escape = 27, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>();
		static readonly HashSet<string> pressed = new HashSet<string>();

		/// <summary>Holds a key (a KeyCode name or the key's own name, such as "1") for the next frame; false when the name
		/// is no key.</summary>
		public static bool Hold(string key)
		{
			KeyCode code = Parse(key);
			if (code == KeyCode.None) return false;
			held.Add(code.ToString());
			pressed.Add(code.ToString());
			return true;
		}

		static float scrollWheel;

		/// <summary>Turns the mouse wheel by amount for the next frame (the console's `scroll`).</summary>
		public static void Scroll(float amount) { scrollWheel = amount; }

		/// <summary>Lets go of every key, and of the wheel, after a frame.</summary>
		public static void ReleaseAll() { held.Clear(); pressed.Clear(); scrollWheel = 0; }

		/// <summary>The console's pointer while `tap` or `drag` holds it (EventSystems sets it); null when up.</summary>
		internal static Touch? pointer;

		internal static void Reset() { ReleaseAll(); pointer = null; }

		public static bool GetKey(KeyCode key) { return held.Contains(key.ToString()); }
		public static bool GetKey(string name) { return GetKey(Parse(name)); }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key.ToString()); }
		public static bool GetMouseButton(int button) { return button == 0 && pointer.HasValue && pointer.Value.phase != TouchPhase.Ended; }
		public static Vector3 mousePosition { get { return pointer.HasValue ? (Vector3)pointer.Value.position : Vector3.zero; } }
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scrollWheel : 0f; }
		public static Touch[] touches { get { return pointer.HasValue ? new[] { pointer.Value } : new Touch[0]; } }
		public static int touchCount { get { return pointer.HasValue ? 1 : 0; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		static KeyCode Parse(string name)
		{
			if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
			return Enum.TryParse(name, true, out KeyCode code) ? code : KeyCode.None;
		}
	}

	public enum CursorLockMode { None, Locked, Confined }

	public static class Cursor
	{
		public static bool visible = true;
		public static CursorLockMode lockState;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}
}
