// Part of the Unity stand-in: the engine's side. It keeps the scene's objects, sends Unity's messages in Unity's
// order, runs the frame loop with fixed steps, defers destroys to the end of the frame and loads the scenes that the
// host program registers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class Host
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Component> pendingAwake = new List<Component>();
		static readonly List<Object> endOfFrameDestroys = new List<Object>();
		static readonly List<(Object obj, double time)> timedDestroys = new List<(Object, double)>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static string pendingScene;
		internal static readonly Dictionary<string, List<Object>> resources = new Dictionary<string, List<Object>>();
		static double fixedAccumulator;

		internal static int buildingAssets;
		internal static int deferAwake;

		/// <summary>Unscaled seconds that one frame of the loop takes.</summary>
		public static float frameTime = 1f / 60f;

		/// <summary>When set, an exception in a message is thrown to the caller of Frame instead of logged (tests).</summary>
		public static bool throwExceptions;

		/// <summary>Called after each fixed step's FixedUpdate messages: the physics stand-ins simulate here.</summary>
		public static event Action<float> physicsStep;

		public static string activeScene { get; private set; } = "";

		/// <summary>Set by Application.Quit; the console loop stops.</summary>
		public static bool quitRequested;
		public static IEnumerable<string> sceneNames { get { return scenes.Keys; } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>Objects made inside build are assets (prefabs): kept out of the scene, sent no messages.</summary>
		public static void Assets(Action build)
		{
			buildingAssets++;
			try { build(); } finally { buildingAssets--; }
		}

		/// <summary>Builds objects the way a scene load does: their Awake and OnEnable run once all are made.</summary>
		public static void Build(Action build)
		{
			deferAwake++;
			try { build(); } finally { deferAwake--; }
			FlushAwake();
		}

		/// <summary>Loads a scene at once, as the start of the program or a test does.</summary>
		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out Action build)) throw new ArgumentException("Scene '" + name + "' is not registered.");
			foreach (GameObject go in objects.ToArray())
				if (go.inScene && go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
			activeScene = name;
			Build(build);
		}

		internal static void RequestScene(string name)
		{
			if (!scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings."); return; }
			pendingScene = name;
		}

		/// <summary>Forgets every object, scene and setting: a fresh engine for the next test.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear(); behaviours.Clear(); pendingAwake.Clear();
			endOfFrameDestroys.Clear(); timedDestroys.Clear(); pendingScene = null; fixedAccumulator = 0;
			buildingAssets = deferAwake = 0;
			activeScene = "";
			quitRequested = false;
			resources.Clear();
			LayerMask.ResetNames();
			Time.Reset();
			Input.Reset();
			ResetStatics?.Invoke();
		}

		/// <summary>The stand-ins' own static state to clear on Reset.</summary>
		public static event Action ResetStatics;

		/// <summary>Serves an asset to Resources.Load and LoadAll under a path such as "CampaignOrders/Move".</summary>
		public static void AddResource(string path, Object asset)
		{
			if (!resources.TryGetValue(path, out var list)) resources[path] = list = new List<Object>();
			list.Add(asset);
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => g.inScene).ToArray(); }

		/// <summary>Every object of the loaded scenes, root first, in the order they were made.</summary>
		public static GameObject[] Scene() { return SceneObjects().ToArray(); }

		internal static void ComponentAdded(Component c)
		{
			c.Added();
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			if (deferAwake > 0) pendingAwake.Add(c);
			else Awake(c);
		}

		internal static void FlushAwake()
		{
			if (deferAwake > 0) return;
			var list = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (Component c in list) Awake(c);
		}

		static void Awake(Component c)
		{
			if (!(c is Behaviour b) || b.awoken || c.destroyed || !c.gameObject.inScene || !c.gameObject.activeInHierarchy) return;
			b.awoken = true;
			SendMessage(b, "Awake");
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) SendMessage(b, "OnEnable");
		}

		internal static void SendMessage(Behaviour b, string message)
		{
			var m = Messages.Find(b.GetType(), message);
			if (m != null) Messages.Invoke(b, m, null);
		}

		internal static List<(GameObject go, bool active)> ActiveStates(GameObject root)
		{
			return root.transform.GetComponentsInChildren<Transform>(true).Select(t => (t.gameObject, t.gameObject.activeInHierarchy)).ToList();
		}

		internal static void ApplyActiveChanges(List<(GameObject go, bool active)> before)
		{
			foreach (var (go, was) in before)
			{
				if (go.destroyed || !go.inScene) continue;
				bool now = go.activeInHierarchy;
				if (now == was) continue;
				foreach (Component c in go.components.ToArray())
				{
					if (!(c is Behaviour b) || c.destroyed) continue;
					if (now)
					{
						if (deferAwake > 0) { if (!pendingAwake.Contains(c)) pendingAwake.Add(c); }
						else if (!b.awoken) Awake(b);
						else if (b.enabled) SendMessage(b, "OnEnable");
					}
					else
					{
						if (b.awoken && b.enabled) SendMessage(b, "OnDisable");
						if (b is MonoBehaviour mb) mb.StopAllCoroutines();
					}
				}
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (delay <= 0) { if (!endOfFrameDestroys.Contains(obj)) endOfFrameDestroys.Add(obj); }
			else timedDestroys.Add((obj, Time.timeAsDouble + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				foreach (Transform t in go.transform.GetComponentsInChildren<Transform>(true))
				{
					GameObject g = t.gameObject;
					bool live = g.inScene && g.activeInHierarchy;
					foreach (Component c in g.components.ToArray())
						if (c is Behaviour b && b.awoken && !c.destroyed)
						{
							if (live && b.enabled) SendMessage(b, "OnDisable");
							SendMessage(b, "OnDestroy");
						}
				}
				foreach (Transform t in go.transform.GetComponentsInChildren<Transform>(true))
				{
					foreach (Component c in t.gameObject.components) Forget(c);
					t.gameObject.destroyed = true;
					objects.Remove(t.gameObject);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				if (c is Behaviour b && b.awoken)
				{
					if (b.isActiveAndEnabled && c.gameObject.inScene) SendMessage(b, "OnDisable");
					SendMessage(b, "OnDestroy");
				}
				Forget(c);
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		static void Forget(Component c)
		{
			if (c is MonoBehaviour mb) mb.StopAllCoroutines();
			c.destroyed = true;
			c.Removed();
		}

		internal static void Report(Exception e)
		{
			if (throwExceptions) ExceptionDispatchInfo.Capture(e).Throw();
			Debug.LogException(e);
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			behaviours.RemoveAll(b => b.destroyed);
			return behaviours.ToArray().Where(b => b.awoken && !b.destroyed && b.isActiveAndEnabled && b.gameObject.inScene);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in Live())
				if (!mb.started && !mb.destroyed && mb.isActiveAndEnabled)
				{
					mb.started = true;
					SendMessage(mb, "Start");
				}
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in Live())
				if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
				{
					var m = Messages.Find(mb.GetType(), message);
					if (m != null) Messages.Invoke(mb, m, null);
				}
		}

		static void StepCoroutines(Coroutine.Wait phase)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.destroyed || mb.coroutines.Count == 0) continue;
				foreach (Coroutine co in mb.coroutines.ToArray())
					if (co.Ready(phase) && (phase != Coroutine.Wait.Frame || co.steppedFrame < Time.frameCount)) co.Step();
			}
		}

		/// <summary>Runs one frame: Start, fixed steps with physics, Update, coroutines, LateUpdate, end of frame,
		/// destroys, then a requested scene load.</summary>
		public static void Frame()
		{
			Time.BeginFrame(frameTime);
			foreach (var d in timedDestroys.ToArray())
				if (d.time <= Time.timeAsDouble) { timedDestroys.Remove(d); ScheduleDestroy(d.obj, 0); }
			RunStarts();
			fixedAccumulator += Time.deltaTime;
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					Time.fixedTimeAsDouble += Time.fixedDeltaTime;
					Broadcast("FixedUpdate");
					physicsStep?.Invoke(Time.fixedDeltaTime);
					StepCoroutines(Coroutine.Wait.FixedUpdate);
				}
				finally { Time.inFixedStep = false; }
			}
			RunStarts();
			Broadcast("Update");
			StepCoroutines(Coroutine.Wait.Frame);
			Broadcast("LateUpdate");
			StepCoroutines(Coroutine.Wait.EndOfFrame);
			while (endOfFrameDestroys.Count > 0)
			{
				var list = endOfFrameDestroys.ToArray();
				endOfFrameDestroys.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
		}

		/// <summary>Runs frames until the given seconds of game time (unscaled when time is stopped) have passed.</summary>
		public static void Run(float seconds)
		{
			double end = Time.unscaledTimeAsDouble + seconds;
			while (Time.unscaledTimeAsDouble < end - 1e-9) Frame();
		}
	}
}
