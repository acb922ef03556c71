// Stand-in for Unity's Time: a game clock advanced by the stand-in's loop, never the wall clock.
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		internal static bool inFixedStep;
		internal static double timeAsDouble, unscaledTimeAsDouble, fixedTimeAsDouble, realtimeSinceStartupAsDouble;
		static float frameDelta, unscaledFrameDelta;

		public static float time { get { return inFixedStep ? (float)fixedTimeAsDouble : (float)timeAsDouble; } }
		public static float unscaledTime { get { return (float)unscaledTimeAsDouble; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }
		public static float unscaledDeltaTime { get { return unscaledFrameDelta; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get { return (float)realtimeSinceStartupAsDouble; } }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0 ? 0 : value; }
		}

		internal static void BeginFrame(float unscaled)
		{
			frameCount++;
			unscaledFrameDelta = unscaled;
			frameDelta = unscaled * scale;
			unscaledTimeAsDouble += unscaled;
			// realtimeSinceStartup moves only here, by the frame's unscaled delta, so it holds
			// still within a frame; Unity's keeps counting real time between reads.
			realtimeSinceStartupAsDouble += unscaled;
			timeAsDouble += frameDelta;
		}

		internal static void Reset()
		{
			scale = 1f;
			inFixedStep = false;
			timeAsDouble = unscaledTimeAsDouble = fixedTimeAsDouble = realtimeSinceStartupAsDouble = 0;
			frameDelta = unscaledFrameDelta = 0;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
