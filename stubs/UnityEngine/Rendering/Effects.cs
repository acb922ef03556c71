// Stand-in for Unity's LineRenderer, TrailRenderer, ParticleSystem and TextMesh: holders of their values; nothing is
// drawn or simulated. Written for this project's headless build.
using System;

namespace UnityEngine
{
	public sealed class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] positions = new Vector3[2];
		public Color startColor = Color.white;
		public Color endColor = Color.white;
		public float widthMultiplier = 1f;

		public int positionCount
		{
			get { return positions.Length; }
			set { Array.Resize(ref positions, Mathf.Max(0, value)); }
		}

		public void SetVertexCount(int count) { positionCount = count; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
			positions[index] = position;
		}

		public Vector3 GetPosition(int index) { return index >= 0 && index < positions.Length ? positions[index] : Vector3.zero; }
	}

	public sealed class TrailRenderer : Renderer
	{
		public float time = 5f;
		public Color startColor = Color.white;
		public Color endColor = Color.white;
	}

	/// <summary>Holds whether it plays and the values set on it; no particles are made.</summary>
	public sealed class ParticleSystem : Component
	{
		[SerializeField] Color legacyStartColor = Color.white;
		[SerializeField] float shapeRadius = 1f;
		[NonSerialized] bool playing;

		public bool isPlaying { get { return playing; } }

		public Color startColor { get { return legacyStartColor; } set { legacyStartColor = value; } }
		public ShapeModule shape { get { return new ShapeModule(this); } }

		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = true; }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = false; }

		ParticleSystem[] Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }

		/// <summary>Writes through to the system that it came from, as Unity's modules do.</summary>
		public struct ShapeModule
		{
			readonly ParticleSystem system;
			internal ShapeModule(ParticleSystem system) { this.system = system; }
			public float radius { get { return system.shapeRadius; } set { system.shapeRadius = value; } }
		}
	}

	public sealed class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}
}
