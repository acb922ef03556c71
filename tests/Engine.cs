// Test helpers: a fresh stand-in engine for each test, seeded, with player data in a temporary folder.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
	readonly string data = Path.Combine(Path.GetTempPath(), "standin-test-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		Environment.SetEnvironmentVariable("STANDIN_DATA", data);
		Host.Reset();
		DropStaleHandlers();
		Host.throwExceptions = true;
		Seed(1);
		Scenes.Register();
	}

	/// <summary>Host.Reset forgets the last test's objects without OnDestroy, so their handlers stay on the game's
	/// static events (GameStateManager.OnGameStart and the like); they are taken off here.</summary>
	static void DropStaleHandlers()
	{
		foreach (Type type in typeof(GameStateManager).Assembly.GetTypes())
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!typeof(Delegate).IsAssignableFrom(field.FieldType) || field.IsLiteral || field.FieldType.ContainsGenericParameters) continue;
				var handlers = field.GetValue(null) as Delegate;
				if (handlers == null) continue;
				Delegate kept = null;
				foreach (Delegate d in handlers.GetInvocationList())
					if (!(d.Target is UnityEngine.Object o) || (o is Component c ? c != null && c.gameObject != null : o != null)) kept = Delegate.Combine(kept, d);
				field.SetValue(null, kept);
			}
	}

	/// <summary>Seeds the stand-in's Random, which nothing in src/ or start/ seeds.</summary>
	protected static void Seed(int seed)
	{
		typeof(UnityEngine.Random).GetField("s_Generator", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new System.Random(seed));
	}

	protected static GameObject Find(string name) { return GameObject.Find(name); }

	protected static Vector3 At(string name) { return GameObject.Find(name).transform.position; }

	public void Dispose()
	{
		Host.Reset();
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}
}
