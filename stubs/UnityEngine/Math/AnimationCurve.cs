// Stand-in for Unity's AnimationCurve: plain maths, written for this project's headless build.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] private Keyframe[] m_Curve;
		[SerializeField] private WrapMode m_PostInfinity;

		public AnimationCurve()
		{
			m_Curve = new Keyframe[0];
			m_PostInfinity = WrapMode.ClampForever;
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			m_PostInfinity = WrapMode.ClampForever;
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Curve.Clone(); }
			set
			{
				Keyframe[] copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
				m_Curve = copy;
			}
		}

		public WrapMode postWrapMode { get { return m_PostInfinity; } set { m_PostInfinity = value; } }

		public float Evaluate(float time)
		{
			int count = m_Curve.Length;
			if (count == 0)
				return 0f;
			if (count == 1)
				return m_Curve[0].value;
			float start = m_Curve[0].time;
			float end = m_Curve[count - 1].time;
			float span = end - start;
			if (time < start)
				return m_Curve[0].value;
			if (time > end)
			{
				if (span <= 0f || !IsWrapping(m_PostInfinity))
					return m_Curve[count - 1].value;
				time = Wrap(m_PostInfinity, time - start, span) + start;
			}
			int i = 0;
			while (i < count - 2 && time >= m_Curve[i + 1].time)
				i++;
			return Interpolate(m_Curve[i], m_Curve[i + 1], time);
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, tangent),
				new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		private static bool IsWrapping(WrapMode mode)
		{
			return mode == WrapMode.Loop || mode == WrapMode.PingPong;
		}

		private static float Wrap(WrapMode mode, float t, float span)
		{
			if (mode == WrapMode.PingPong)
				return Mathf.PingPong(t, span);
			return Mathf.Repeat(t, span);
		}

		private static float Interpolate(Keyframe k0, Keyframe k1, float time)
		{
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k0.value;
			float m0 = k0.outTangent;
			float m1 = k1.inTangent;
			if (float.IsInfinity(m0) || float.IsInfinity(m1))
				return time >= k1.time ? k1.value : k0.value;
			float t = Mathf.Clamp01((time - k0.time) / dt);
			float t2 = t * t;
			float t3 = t2 * t;
			float h00 = 2f * t3 - 3f * t2 + 1f;
			float h10 = t3 - 2f * t2 + t;
			float h01 = -2f * t3 + 3f * t2;
			float h11 = t3 - t2;
			// Plain cubic Hermite from the tangents alone: keyframe weights play no part here,
			// while Unity shapes the segment by them for keys set to a weighted mode.
			return h00 * k0.value + h10 * dt * m0 + h01 * k1.value + h11 * dt * m1;
		}
	}
}
