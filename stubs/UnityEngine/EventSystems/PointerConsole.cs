// Part of the EventSystems stand-in: the console's pointer commands (click, set, tap, drag) and the UI lines that
// `screen` prints. It does the work of Unity's input module and Physics2DRaycaster: pointer events go to the first
// handler up the parents of what the pointer is over, in the input module's order. Written for this project's
// headless build.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public static class PointerConsole
	{
		/// <summary>Seconds that a drag holds its press before it moves, as a finger does.</summary>
		public static float dragHold = 0.2f;

		public static void Register()
		{
			ConsoleScreen.commands["click"] = args => { if (args.Length == 0) throw new FormatException(); Click(string.Join(" ", args)); };
			ConsoleScreen.commands["set"] = args => Set(args[0], string.Join(" ", args.Skip(1)));
			ConsoleScreen.commands["tap"] = args => Tap(new Vector2(ConsoleScreen.Number(args[0]), ConsoleScreen.Number(args[1])));
			ConsoleScreen.commands["drag"] = args =>
			{
				// drag X1 Y1 X2 Y2 [STEPS] [HOLD] at world points (HOLD: seconds held before moving), or drag NAME DX DY
				// [STEPS]: a UI object by a screen delta.
				if (!float.TryParse(args[0], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
				{
					DragUi(args[0], new Vector2(ConsoleScreen.Number(args[1]), ConsoleScreen.Number(args[2])), args.Length > 3 ? int.Parse(args[3], CultureInfo.InvariantCulture) : 5);
					return;
				}
				Drag(new Vector2(ConsoleScreen.Number(args[0]), ConsoleScreen.Number(args[1])),
					new Vector2(ConsoleScreen.Number(args[2]), ConsoleScreen.Number(args[3])), args.Length > 4 ? int.Parse(args[4], CultureInfo.InvariantCulture) : 5,
					args.Length > 5 ? ConsoleScreen.Number(args[5]) : dragHold);
			};
			ConsoleScreen.sections.Add(Lines);
		}

		static string F(float v) { return v.ToString("0.00", CultureInfo.InvariantCulture); }

		// ---- events, as Unity's ExecuteEvents sends them ----

		static T[] Handlers<T>(GameObject go) where T : class
		{
			if (go == null || !go.activeInHierarchy) return new T[0];
			return go.GetComponents<Component>().Where(c => !(c is Behaviour b) || b.isActiveAndEnabled).OfType<T>().ToArray();
		}

		static GameObject HandlerOf<T>(GameObject go) where T : class
		{
			for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
				if (Handlers<T>(t.gameObject).Length > 0) return t.gameObject;
			return null;
		}

		static bool Execute<T>(GameObject target, Action<T> call) where T : class
		{
			T[] handlers = Handlers<T>(target);
			foreach (T h in handlers)
			{
				if (h is Object o && o == null) continue;
				try { call(h); }
				catch (Exception e) { Host.Report(e); }
			}
			return handlers.Length > 0;
		}

		static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> call) where T : class
		{
			for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
				if (Execute(t.gameObject, call)) return t.gameObject;
			return null;
		}

		static string Names<T>(GameObject go) where T : class
		{
			return string.Join(", ", Handlers<T>(go).Select(h => h.GetType().Name));
		}

		// ---- the pointer: press, move, release ----

		static PointerEventData NewPointer(RaycastResult hit)
		{
			var ped = new PointerEventData(EventSystem.current) { pointerId = 0, position = hit.screenPosition };
			ped.pointerCurrentRaycast = hit;
			return ped;
		}

		static void Press(PointerEventData ped)
		{
			GameObject over = ped.pointerCurrentRaycast.gameObject;
			ped.eligibleForClick = true;
			ped.delta = Vector2.zero;
			ped.dragging = false;
			ped.useDragThreshold = true;
			ped.pressPosition = ped.position;
			ped.pointerPressRaycast = ped.pointerCurrentRaycast;
			GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(over, h => h.OnPointerDown(ped));
			if (pressed == null) pressed = HandlerOf<IPointerClickHandler>(over);
			ped.pointerPress = pressed;
			ped.pointerDrag = HandlerOf<IDragHandler>(over);
			if (ped.pointerDrag != null) Execute<IInitializePotentialDragHandler>(ped.pointerDrag, h => h.OnInitializePotentialDrag(ped));
		}

		static void Move(PointerEventData ped, RaycastResult hit)
		{
			ped.delta = hit.screenPosition - ped.position;
			ped.position = hit.screenPosition;
			ped.pointerCurrentRaycast = hit;
			if (!ped.IsPointerMoving() || ped.pointerDrag == null) return;
			if (!ped.dragging)
			{
				float threshold = EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 10;
				if (!ped.useDragThreshold || (ped.pressPosition - ped.position).sqrMagnitude >= threshold * threshold)
				{
					Execute<IBeginDragHandler>(ped.pointerDrag, h => h.OnBeginDrag(ped));
					ped.dragging = true;
				}
			}
			if (!ped.dragging) return;
			if (ped.pointerPress != ped.pointerDrag)
			{
				Execute<IPointerUpHandler>(ped.pointerPress, h => h.OnPointerUp(ped));
				ped.eligibleForClick = false;
				ped.pointerPress = null;
			}
			Execute<IDragHandler>(ped.pointerDrag, h => h.OnDrag(ped));
		}

		/// <summary>Up, then a click if the press is still eligible and its object takes the click here, then the end of a
		/// drag: Unity's order, with dragging still true until the end.</summary>
		static void Release(PointerEventData ped)
		{
			GameObject over = ped.pointerCurrentRaycast.gameObject;
			Execute<IPointerUpHandler>(ped.pointerPress, h => h.OnPointerUp(ped));
			if (ped.pointerPress != null && ped.pointerPress == HandlerOf<IPointerClickHandler>(over) && ped.eligibleForClick)
				Execute<IPointerClickHandler>(ped.pointerPress, h => h.OnPointerClick(ped));
			ped.eligibleForClick = false;
			ped.pointerPress = null;
			if (ped.pointerDrag != null && ped.dragging) Execute<IEndDragHandler>(ped.pointerDrag, h => h.OnEndDrag(ped));
			ped.dragging = false;
			ped.pointerDrag = null;
		}

		// ---- the raycast at a world point, as a Physics2DRaycaster on the main camera would make it ----

		static RaycastResult Raycast(Vector2 world)
		{
			Camera cam = Camera.main;
			Vector3 screen = cam != null ? cam.WorldToScreenPoint(new Vector3(world.x, world.y, 0)) : new Vector3(world.x, world.y, 0);
			var result = new RaycastResult { screenPosition = new Vector2(screen.x, screen.y) };
			float camZ = cam != null ? cam.transform.position.z : -10f;
			Collider2D best = null;
			int bestOrder = 0;
			float bestDistance = 0;
			foreach (Collider2D col in Physics2D.OverlapPointAll(world, cam != null ? cam.cullingMask : -1))
			{
				var sr = col.GetComponent<SpriteRenderer>();
				int order = sr != null ? sr.sortingOrder : 0;
				float distance = col.transform.position.z - camZ;
				if (best == null || order > bestOrder || (order == bestOrder && distance < bestDistance))
				{
					best = col; bestOrder = order; bestDistance = distance;
				}
			}
			if (best == null) return result;
			result.gameObject = best.gameObject;
			// A 2D hit's point is a Vector2, so the world position lies at z 0 whatever the collider's depth.
			result.worldPosition = new Vector3(world.x, world.y, 0);
			return result;
		}

		// ---- the commands ----

		static bool TakesRaycasts(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
				foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
				{
					if (!group.enabled) continue;
					if (!group.blocksRaycasts) return false;
				}
			return true;
		}

		// The active scene object of that name (or path), preferring one that takes the event. NAME#N is the Nth active
		// object of that name (or path) in the order that `screen` lists them: one row of several alike.
		static GameObject FindActive(string name, Func<GameObject, bool> prefer)
		{
			int hash = name.LastIndexOf('#');
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int n))
			{
				string[] path = name.Substring(0, hash).Trim('/').Split('/');
				List<GameObject> roots = Host.SceneObjects().Where(g => g.transform.parent == null).ToList();
				return Host.SceneObjects().Where(g => g.activeInHierarchy && OnPath(g.transform, path))
					.OrderBy(g => ScreenOrder(g.transform, roots), Comparer<List<int>>.Create(Lexically)).Skip(n - 1).FirstOrDefault();
			}
			if (name.Contains("/")) return GameObject.Find(name);
			var found = Host.SceneObjects().Where(g => g.name == name && g.activeInHierarchy).ToArray();
			return found.FirstOrDefault(prefer) ?? found.FirstOrDefault();
		}

		static bool OnPath(Transform t, string[] path)
		{
			for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
				if (t == null || t.name != path[i]) return false;
			return true;
		}

		// The root's place, then the sibling index at each level down: the order of `screen`'s walk.
		static List<int> ScreenOrder(Transform t, List<GameObject> roots)
		{
			var key = new List<int>();
			for (; t.parent != null; t = t.parent) key.Insert(0, t.GetSiblingIndex());
			key.Insert(0, roots.IndexOf(t.gameObject));
			return key;
		}

		static int Lexically(List<int> a, List<int> b)
		{
			for (int i = 0; i < a.Count && i < b.Count; i++)
				if (a[i] != b[i]) return a[i].CompareTo(b[i]);
			return a.Count.CompareTo(b.Count);
		}

		/// <summary>Clicks the active object of that name as a pointer pressed and released on it would, then runs a frame.</summary>
		public static void Click(string name)
		{
			GameObject go = FindActive(name, g => HandlerOf<IPointerClickHandler>(g) != null || HandlerOf<IPointerDownHandler>(g) != null);
			if (go == null || !TakesRaycasts(go)) { Console.WriteLine("nothing to click: " + name); return; }
			Vector3 p = go.transform.position;
			Camera cam = Camera.main;
			Vector3 screen = go.transform is RectTransform || cam == null ? p : cam.WorldToScreenPoint(p);
			var ped = NewPointer(new RaycastResult { gameObject = go, worldPosition = p, screenPosition = new Vector2(screen.x, screen.y) });
			GameObject clickTarget = HandlerOf<IPointerClickHandler>(go);
			Selectable selectable = clickTarget != null ? clickTarget.GetComponent<Selectable>() : null;
			bool off = selectable != null && (!selectable.IsActive() || !selectable.IsInteractable());
			if (clickTarget == null) Console.WriteLine("clicked " + go.name + ": no click handler");
			else Console.WriteLine("clicked " + go.name + ": " + Names<IPointerClickHandler>(clickTarget) + (clickTarget != go ? " on " + clickTarget.name : "") + (off ? " (not interactable)" : ""));
			Press(ped);
			Release(ped);
			Host.Frame();
		}

		/// <summary>Moves the Slider, types into the InputField (then ends the edit) or sets the Toggle of that name, then
		/// runs a frame.</summary>
		public static void Set(string name, string value)
		{
			GameObject go = FindActive(name, g => g.GetComponentInChildren<Selectable>() != null);
			Selectable target = go == null ? null : go.GetComponentsInChildren<Selectable>().FirstOrDefault(s => s is Slider || s is InputField || s is Toggle);
			if (target == null) { Console.WriteLine("nothing to set: " + name); return; }
			if (!target.IsActive() || !target.IsInteractable()) { Console.WriteLine(target.name + " is not interactable"); return; }
			switch (target)
			{
				case Slider slider:
					slider.value = ConsoleScreen.Number(value);
					Console.WriteLine("slider " + slider.name + ": " + F(slider.value));
					break;
				case InputField input:
					input.text = value;
					Console.WriteLine("input " + input.name + ": " + input.text);
					break;
				case Toggle toggle:
					string v = value.ToLowerInvariant();
					if (v != "on" && v != "off" && v != "true" && v != "false" && v != "1" && v != "0") throw new FormatException();
					toggle.isOn = v == "on" || v == "true" || v == "1";
					Console.WriteLine("toggle " + toggle.name + ": " + (toggle.isOn ? "on" : "off"));
					break;
			}
			Host.Frame();
		}

		/// <summary>Presses and releases a touch at a world point: down, a frame, up and click, a frame.</summary>
		public static void Tap(Vector2 world)
		{
			RaycastResult hit = Raycast(world);
			var ped = NewPointer(hit);
			Console.WriteLine("tap " + F(world.x) + " " + F(world.y) + ": " + (hit.gameObject == null ? "nothing there" : "hit " + hit.gameObject.name));
			try
			{
				Touch(ped, TouchPhase.Began);
				Press(ped);
				Host.Frame();
				Touch(ped, TouchPhase.Ended);
				Release(ped);
				Host.Frame();
			}
			finally { Input.pointer = null; }
		}

		/// <summary>Presses at one world point, holds for hold seconds (dragHold unless given), moves to the other in steps
		/// with a frame after each, and lets go: down, potential drag, begin drag, drags, up, end drag.</summary>
		public static void Drag(Vector2 from, Vector2 to, int steps, float hold = -1)
		{
			RaycastResult hit = Raycast(from);
			Console.WriteLine("drag " + F(from.x) + " " + F(from.y) + " to " + F(to.x) + " " + F(to.y) + ": "
				+ (hit.gameObject == null ? "nothing there" : "from " + hit.gameObject.name));
			Gesture(hit, t => Raycast(Vector2.Lerp(from, to, t)), steps, hold);
		}

		/// <summary>Drags the active UI object of that name (or path) by a screen delta, as a finger on it would: the
		/// pointer stays over the object, and the events go to the first handlers up its parents.</summary>
		public static void DragUi(string name, Vector2 delta, int steps)
		{
			GameObject go = FindActive(name, g => HandlerOf<IDragHandler>(g) != null);
			if (go == null || !TakesRaycasts(go)) { Console.WriteLine("nothing to drag: " + name); return; }
			GameObject dragged = HandlerOf<IDragHandler>(go);
			Console.WriteLine("drag " + go.name + " by " + F(delta.x) + " " + F(delta.y) + ": "
				+ (dragged == null ? "no drag handler" : Names<IDragHandler>(dragged) + (dragged != go ? " on " + dragged.name : "")));
			Vector3 p = go.transform.position;
			Func<float, RaycastResult> at = t => new RaycastResult { gameObject = go, worldPosition = p, screenPosition = new Vector2(p.x, p.y) + delta * t };
			Gesture(at(0), at, steps);
		}

		// Down, a hold of hold seconds (dragHold when negative), moves in steps with a frame after each (at(t) for t up
		// to 1), then up.
		static void Gesture(RaycastResult hit, Func<float, RaycastResult> at, int steps, float hold = -1)
		{
			steps = Math.Max(1, steps);
			var ped = NewPointer(hit);
			try
			{
				Touch(ped, TouchPhase.Began);
				Press(ped);
				Host.Frame();
				double end = Time.unscaledTimeAsDouble + (hold >= 0 ? hold : dragHold);
				while (Time.unscaledTimeAsDouble < end - 1e-9)
				{
					Touch(ped, TouchPhase.Stationary);
					Host.Frame();
				}
				// A finger passes the drag threshold on its way to the first step, so the drag begins there, near the
				// press, as in Unity.
				float threshold = EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 10;
				float first = (at(1f / steps).screenPosition - ped.pressPosition).magnitude;
				float begin = first > threshold + 1 ? (threshold + 1) / first / steps : 0;
				for (int i = begin > 0 ? 0 : 1; i <= steps; i++)
				{
					Vector2 before = ped.position;
					Move(ped, at(i == 0 ? begin : (float)i / steps));
					Touch(ped, TouchPhase.Moved, ped.position - before);
					Host.Frame();
				}
				Touch(ped, TouchPhase.Ended);
				Release(ped);
				Host.Frame();
			}
			finally { Input.pointer = null; }
		}

		// What Input shows of the pointer: the first touch, and mouse button 0.
		static void Touch(PointerEventData ped, TouchPhase phase, Vector2 delta = default(Vector2))
		{
			Input.pointer = new Touch { position = ped.position, deltaPosition = delta, phase = phase };
		}

		// ---- what `screen` shows of the UI ----

		static IEnumerable<string> Lines()
		{
			var lines = new List<string>();
			foreach (GameObject root in Host.SceneObjects().Where(g => g.transform.parent == null)) Walk(root, lines);
			return lines;
		}

		static string OneLine(string s) { return (s ?? "").Replace("\r", "").Replace("\n", " / ").Trim(); }

		static void Walk(GameObject go, List<string> lines)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.GetComponents<Component>())
			{
				string off = c is Selectable s && !s.IsInteractable() ? " (disabled)" : "";
				switch (c)
				{
					case Button b when b.enabled:
						Text label = b.GetComponentInChildren<Text>();
						lines.Add("button " + go.name + (label != null && label.enabled && OneLine(label.text) != "" ? ": " + OneLine(label.text) : "") + off);
						break;
					case Toggle t when t.enabled:
						lines.Add("toggle " + go.name + ": " + (t.isOn ? "on" : "off") + off);
						break;
					case Slider sl when sl.enabled:
						lines.Add("slider " + go.name + ": " + F(sl.value) + off);
						break;
					case InputField input when input.enabled:
						lines.Add("input " + go.name + ": " + OneLine(input.text) + off);
						break;
					case Text text when text.enabled && OneLine(text.text) != "" && !IsPartOfControl(text):
						lines.Add("text " + go.name + ": " + OneLine(text.text));
						break;
					// A graphic that takes clicks itself, without a control: a button all the same.
					case Image image when image.enabled && go.GetComponent<Selectable>() == null && Handlers<IPointerClickHandler>(go).Length > 0:
						lines.Add("button " + go.name);
						break;
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) Walk(child.gameObject, lines);
		}

		// A Button's label is shown on the button's line, an InputField's text on the input's line.
		static bool IsPartOfControl(Text text)
		{
			foreach (Button b in text.GetComponentsInParent<Button>())
				if (b.enabled && b.GetComponentInChildren<Text>() == text) return true;
			foreach (InputField input in text.GetComponentsInParent<InputField>())
				if (input.enabled && input.textComponent == text) return true;
			return false;
		}
	}
}
