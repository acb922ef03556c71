// Stand-in for Unity's Quaternion: plain maths, written for this project's headless build.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Quaternion : IEquatable<Quaternion>
	{
		public const float kEpsilon = 0.000001f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public Vector3 eulerAngles
		{
			get
			{
				Quaternion q = NormalizeSafe(this);
				double qx = q.x, qy = q.y, qz = q.z, qw = q.w;
				double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
				double m02 = 2.0 * (qx * qz + qw * qy);
				double m10 = 2.0 * (qx * qy + qw * qz);
				double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
				double m12 = 2.0 * (qy * qz - qw * qx);
				double m20 = 2.0 * (qx * qz - qw * qy);
				double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);
				double sinX = Math.Max(-1.0, Math.Min(1.0, -m12));
				double ex = Math.Asin(sinX);
				double ey;
				double ez;
				if (Math.Abs(sinX) < 0.9999999)
				{
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				}
				else
				{
					ey = Math.Atan2(-m20, m00);
					ez = 0.0;
				}
				return new Vector3(MakePositive(ex), MakePositive(ey), MakePositive(ez));
			}
			set
			{
				this = Euler(value);
			}
		}

		private static float MakePositive(double radians)
		{
			double degrees = radians * (180.0 / Math.PI);
			degrees %= 360.0;
			if (degrees < 0.0)
				degrees += 360.0;
			float result = (float)degrees;
			if (result >= 360f)
				result -= 360f;
			return result;
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * (Math.PI / 360.0);
			double hy = y * (Math.PI / 360.0);
			double hz = z * (Math.PI / 360.0);
			double cx = Math.Cos(hx), sx = Math.Sin(hx);
			double cy = Math.Cos(hy), sy = Math.Sin(hy);
			double cz = Math.Cos(hz), sz = Math.Sin(hz);
			return new Quaternion(
				(float)(cy * sx * cz + sy * cx * sz),
				(float)(sy * cx * cz - cy * sx * sz),
				(float)(cy * cx * sz - sy * sx * cz),
				(float)(cy * cx * cz + sy * sx * sz));
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			double mag = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
			if (mag < 1e-6)
				return identity;
			double half = angle * (Math.PI / 360.0);
			double s = Math.Sin(half) / mag;
			return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			double fromMag = fromDirection.magnitude;
			double toMag = toDirection.magnitude;
			if (fromMag < 1e-6 || toMag < 1e-6)
				return identity;
			double fx = fromDirection.x / fromMag, fy = fromDirection.y / fromMag, fz = fromDirection.z / fromMag;
			double tx = toDirection.x / toMag, ty = toDirection.y / toMag, tz = toDirection.z / toMag;
			double dot = fx * tx + fy * ty + fz * tz;
			if (dot >= 1.0 - 1e-7)
				return identity;
			if (dot <= -1.0 + 1e-6)
			{
				Vector3 from = new Vector3((float)fx, (float)fy, (float)fz);
				Vector3 axis = Vector3.Cross(Vector3.right, from);
				if (axis.sqrMagnitude < 1e-6f)
					axis = Vector3.Cross(Vector3.up, from);
				return AngleAxis(180f, axis);
			}
			double cx = fy * tz - fz * ty;
			double cy = fz * tx - fx * tz;
			double cz = fx * ty - fy * tx;
			double qw = 1.0 + dot;
			double n = Math.Sqrt(cx * cx + cy * cy + cz * cz + qw * qw);
			return new Quaternion((float)(cx / n), (float)(cy / n), (float)(cz / n), (float)(qw / n));
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 zAxis = forward.normalized;
			// A zero forward silently gives identity here; Unity logs a message that the look
			// rotation viewing vector is zero.
			if (zAxis == Vector3.zero)
				return identity;
			Vector3 xAxis = Vector3.Cross(upwards, zAxis);
			if (xAxis.sqrMagnitude < 1e-12f)
				return FromToRotation(Vector3.forward, zAxis);
			xAxis = xAxis.normalized;
			Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
			double m00 = xAxis.x, m10 = xAxis.y, m20 = xAxis.z;
			double m01 = yAxis.x, m11 = yAxis.y, m21 = yAxis.z;
			double m02 = zAxis.x, m12 = zAxis.y, m22 = zAxis.z;
			double trace = m00 + m11 + m22;
			double qx, qy, qz, qw;
			if (trace > 0.0)
			{
				double s = Math.Sqrt(trace + 1.0) * 2.0;
				qw = 0.25 * s;
				qx = (m21 - m12) / s;
				qy = (m02 - m20) / s;
				qz = (m10 - m01) / s;
			}
			else if (m00 > m11 && m00 > m22)
			{
				double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
				qw = (m21 - m12) / s;
				qx = 0.25 * s;
				qy = (m01 + m10) / s;
				qz = (m02 + m20) / s;
			}
			else if (m11 > m22)
			{
				double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
				qw = (m02 - m20) / s;
				qx = (m01 + m10) / s;
				qy = 0.25 * s;
				qz = (m12 + m21) / s;
			}
			else
			{
				double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
				qw = (m10 - m01) / s;
				qx = (m02 + m20) / s;
				qy = (m12 + m21) / s;
				qz = 0.25 * s;
			}
			return NormalizeSafe(new Quaternion((float)qx, (float)qy, (float)qz, (float)qw));
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float n = Dot(rotation, rotation);
			if (n < kEpsilon)
				return identity;
			return new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			return SlerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
		{
			a = NormalizeSafe(a);
			b = NormalizeSafe(b);
			double dot = Dot(a, b);
			if (dot < 0.0)
			{
				b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
				dot = -dot;
			}
			if (dot > 0.9995)
				return LerpRaw(a, b, t);
			double theta = Math.Acos(Math.Min(1.0, dot));
			double sinTheta = Math.Sin(theta);
			double wa = Math.Sin((1.0 - t) * theta) / sinTheta;
			double wb = Math.Sin(t * theta) / sinTheta;
			return NormalizeSafe(new Quaternion(
				(float)(a.x * wa + b.x * wb),
				(float)(a.y * wa + b.y * wb),
				(float)(a.z * wa + b.z * wb),
				(float)(a.w * wa + b.w * wb)));
		}

		private static Quaternion LerpRaw(Quaternion a, Quaternion b, float t)
		{
			return NormalizeSafe(new Quaternion(
				a.x + (b.x - a.x) * t,
				a.y + (b.y - a.y) * t,
				a.z + (b.z - a.z) * t,
				a.w + (b.w - a.w) * t));
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		private static Quaternion NormalizeSafe(Quaternion q)
		{
			double mag = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
			if (mag < 1e-12)
				return identity;
			return new Quaternion((float)(q.x / mag), (float)(q.y / mag), (float)(q.z / mag), (float)(q.w / mag));
		}

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float x2 = rotation.x * 2f;
			float y2 = rotation.y * 2f;
			float z2 = rotation.z * 2f;
			float xx = rotation.x * x2;
			float yy = rotation.y * y2;
			float zz = rotation.z * z2;
			float xy = rotation.x * y2;
			float xz = rotation.x * z2;
			float yz = rotation.y * z2;
			float wx = rotation.w * x2;
			float wy = rotation.w * y2;
			float wz = rotation.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
				(xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
				(xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
		}

		/// <summary>
		/// Only this exact comparison exists: no == or != is declared here, whereas Unity's ==
		/// counts two rotations as equal when their dot product is greater than 1 - kEpsilon.
		/// </summary>
		public bool Equals(Quaternion other)
		{
			return x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
		}

		public override bool Equals(object other)
		{
			return other is Quaternion q && Equals(q);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}
	}
}
