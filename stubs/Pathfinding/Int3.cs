// Stand-in for A* Pathfinding's Int3: an integer position, 1000 per world unit; written for this project's headless build.
using System;
using UnityEngine;

namespace Pathfinding
{
	/// <summary>
	/// Integer position at 1000 units per world unit, made from a Vector3 by rounding each axis and
	/// turned back by scaling.
	/// </summary>
	public struct Int3
	{
		public const float FloatPrecision = 1000f;
		public const float PrecisionFactor = 0.001f;

		public int x, y, z;

		public Int3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }

		public static explicit operator Int3(Vector3 v)
		{
			return new Int3((int)Math.Round(v.x * FloatPrecision), (int)Math.Round(v.y * FloatPrecision), (int)Math.Round(v.z * FloatPrecision));
		}

		public static explicit operator Vector3(Int3 i) { return new Vector3(i.x * PrecisionFactor, i.y * PrecisionFactor, i.z * PrecisionFactor); }

		public static bool operator ==(Int3 a, Int3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator !=(Int3 a, Int3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Int3 i && this == i; }
		public override int GetHashCode() { return x * 73856093 ^ y * 19349663 ^ z * 83492791; }
		public override string ToString() { return "( " + x + ", " + y + ", " + z + ")"; }
	}
}
