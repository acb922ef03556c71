// Stand-in for Unity's AnimationCurve: plain maths, written for this project's headless build.
using System;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] private Keyframe[] m_Curve;
		[SerializeField] private WrapMode m_PreInfinity;
		[SerializeField] private WrapMode m_PostInfinity;

		public AnimationCurve()
		{
			m_Curve = new Keyframe[0];
			m_PreInfinity = WrapMode.ClampForever;
			m_PostInfinity = WrapMode.ClampForever;
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			m_PreInfinity = WrapMode.ClampForever;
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

		public int length { get { return m_Curve.Length; } }

		public Keyframe this[int index] { get { return m_Curve[index]; } }

		public WrapMode preWrapMode { get { return m_PreInfinity; } set { m_PreInfinity = value; } }
		public WrapMode postWrapMode { get { return m_PostInfinity; } set { m_PostInfinity = value; } }

		public int AddKey(float time, float value)
		{
			int index = AddKey(new Keyframe(time, value));
			if (index >= 0 && m_Curve.Length > 1)
			{
				Keyframe key = m_Curve[index];
				float slope;
				if (index == 0)
					slope = Slope(m_Curve[0], m_Curve[1]);
				else if (index == m_Curve.Length - 1)
					slope = Slope(m_Curve[index - 1], m_Curve[index]);
				else
					slope = 0.5f * (Slope(m_Curve[index - 1], m_Curve[index]) + Slope(m_Curve[index], m_Curve[index + 1]));
				key.inTangent = slope;
				key.outTangent = slope;
				m_Curve[index] = key;
			}
			return index;
		}

		public int AddKey(Keyframe key)
		{
			for (int i = 0; i < m_Curve.Length; i++)
				if (m_Curve[i].time == key.time)
					return -1;
			int index = 0;
			while (index < m_Curve.Length && m_Curve[index].time < key.time)
				index++;
			Keyframe[] next = new Keyframe[m_Curve.Length + 1];
			Array.Copy(m_Curve, 0, next, 0, index);
			next[index] = key;
			Array.Copy(m_Curve, index, next, index + 1, m_Curve.Length - index);
			m_Curve = next;
			return index;
		}

		public int MoveKey(int index, Keyframe key)
		{
			if (index < 0 || index >= m_Curve.Length)
				throw new ArgumentException("Index out of bounds.");
			RemoveKey(index);
			int newIndex = AddKey(key);
			if (newIndex < 0)
			{
				for (int i = 0; i < m_Curve.Length; i++)
				{
					if (m_Curve[i].time == key.time)
					{
						m_Curve[i] = key;
						return i;
					}
				}
			}
			return newIndex;
		}

		public void RemoveKey(int index)
		{
			if (index < 0 || index >= m_Curve.Length)
				throw new ArgumentException("Index out of bounds.");
			Keyframe[] next = new Keyframe[m_Curve.Length - 1];
			Array.Copy(m_Curve, 0, next, 0, index);
			Array.Copy(m_Curve, index + 1, next, index, m_Curve.Length - index - 1);
			m_Curve = next;
		}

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
			{
				if (span <= 0f || !IsWrapping(m_PreInfinity))
					return m_Curve[0].value;
				time = Wrap(m_PreInfinity, time - start, span) + start;
			}
			else if (time > end)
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

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, 0f),
				new Keyframe(timeEnd, valueEnd, 0f, 0f));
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

		private static float Slope(Keyframe a, Keyframe b)
		{
			float dt = b.time - a.time;
			return dt == 0f ? 0f : (b.value - a.value) / dt;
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
			return h00 * k0.value + h10 * dt * m0 + h01 * k1.value + h11 * dt * m1;
		}
	}
}
