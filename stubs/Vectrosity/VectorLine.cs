// Stand-in for Vectrosity's VectorLine: a holder of the line's points and looks; nothing is drawn, but `screen` lists
// the active lines of the scene. Written for this project's headless build.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete, Points }

	public enum Joins { Fill, Weld, None }

	public enum EndCap { Front, Back, Both, None }

	public class VectorLine
	{
		// The lines not yet destroyed, with the scene each was made in.
		static readonly List<VectorLine> live = new List<VectorLine>();

		static VectorLine()
		{
			Host.ResetStatics += () => live.Clear();
			ConsoleScreen.sections.Add(Shown);
		}

		// What `screen` shows: each active line of the active scene, its colour and its points.
		static IEnumerable<string> Shown()
		{
			foreach (VectorLine line in live.ToArray())
			{
				if (!line.active || line.scene != Host.activeScene || line.points3 == null || line.points3.Count < 2) continue;
				yield return "line " + line.name + " (" + ConsoleScreen.ColorName(line.color) + "): " + string.Join(" to ", line.points3.Select(p => F(p.x) + " " + F(p.y)));
			}
		}

		static string F(float v) { return v.ToString("0.00", CultureInfo.InvariantCulture); }

		public string name;
		public List<Vector3> points3;
		public Color color = Color.white;
		public float lineWidth;
		public Texture texture;
		public float textureScale;
		public string endCap;
		public int layer;
		public bool active = true;
		public LineType lineType { get; private set; }
		bool destroyed;
		readonly string scene;

		public VectorLine(string name, List<Vector3> points, float width) : this(name, points, width, LineType.Discrete, Joins.None) { }
		public VectorLine(string name, List<Vector3> points, float width, LineType lineType) : this(name, points, width, lineType, Joins.None) { }

		public VectorLine(string name, List<Vector3> points, float width, LineType lineType, Joins joins)
		{
			this.name = name;
			points3 = points;
			lineWidth = width;
			this.lineType = lineType;
			scene = Host.activeScene;
			live.Add(this);
		}

		// A destroyed line compares equal to null, as its GameObject would.
		public static bool operator ==(VectorLine a, VectorLine b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(VectorLine a, VectorLine b) { return !(a == b); }

		public void SetColor(Color color) { this.color = color; }

		public void SetWidth(float width) { lineWidth = width; }

		public void Draw() { }

		public void Draw3D() { }

		public void Draw3DAuto() { }

		public void StopDrawing3DAuto() { }

		/// <summary>Puts a rectangle in the XY plane with the given opposite corners into the line's points: a
		/// closed outline of five points, or four two-point segments for a discrete line.</summary>
		public void MakeRect(Vector3 corner1, Vector3 corner2)
		{
			float z = corner1.z;
			var a = new Vector3(corner1.x, corner1.y, z);
			var b = new Vector3(corner2.x, corner1.y, z);
			var c = new Vector3(corner2.x, corner2.y, z);
			var d = new Vector3(corner1.x, corner2.y, z);
			if (points3 == null) points3 = new List<Vector3>();
			points3.Clear();
			if (lineType == LineType.Discrete)
				points3.AddRange(new[] { a, b, b, c, c, d, d, a });
			else
				points3.AddRange(new[] { a, b, c, d, a });
		}

		public static void SetEndCap(string name, EndCap capType, params Texture2D[] textures) { }

		public static void SetEndCap(string name, EndCap capType, float offsetFront, float offsetBack, float scaleFront, float scaleBack, params Texture2D[] textures) { }

		public static void Destroy(ref VectorLine line)
		{
			if (!ReferenceEquals(line, null)) line.Kill();
			line = null;
		}

		public static void Destroy(List<VectorLine> lines)
		{
			if (lines == null) return;
			for (int i = 0; i < lines.Count; i++)
				if (!ReferenceEquals(lines[i], null)) lines[i].Kill();
		}

		void Kill()
		{
			destroyed = true;
			active = false;
			live.Remove(this);
		}
	}
}
