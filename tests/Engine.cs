// Test helpers: a fresh stand-in engine for each test, seeded, with player data in a temporary folder.
using System;
using System.IO;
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
		Host.throwExceptions = true;
		UnityEngine.Random.InitState(1);
		Scenes.Register();
	}

	protected static GameObject Find(string name) { return GameObject.Find(name); }

	protected static Vector3 At(string name) { return GameObject.Find(name).transform.position; }

	public void Dispose()
	{
		Host.Reset();
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}
}
