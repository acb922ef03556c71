// Stand-in for Unity's Random: plain maths, written for this project's headless build.
namespace UnityEngine
{
	public static class Random
	{
		/// <summary>
		/// Numbers come from an unseeded System.Random, so sequences differ from Unity's own
		/// generator.
		/// </summary>
		private static System.Random s_Generator = new System.Random();

		public static float value
		{
			get { return (float)(s_Generator.Next() / (double)(int.MaxValue - 1)); }
		}

		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (maxExclusive <= minInclusive)
				return minInclusive;
			return s_Generator.Next(minInclusive, maxExclusive);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f)
						return v;
				}
			}
		}
	}
}
