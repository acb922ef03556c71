// Part of the Unity stand-in: the console is the screen. It reads commands, one a line, and runs them against the
// frame loop. Other stand-ins (UI, EventSystems) add their commands and what `screen` shows of them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class ConsoleScreen
	{
		/// <summary>Commands by name; each takes the words after the name.</summary>
		public static readonly Dictionary<string, Action<string[]>> commands = new Dictionary<string, Action<string[]>>();

		/// <summary>Lines that `screen` prints, section by section.</summary>
		public static readonly List<Func<IEnumerable<string>>> sections = new List<Func<IEnumerable<string>>>();

		static ConsoleScreen()
		{
			commands["screen"] = args => Print();
			commands["wait"] = args => Host.Run(float.Parse(args[0], CultureInfo.InvariantCulture));
			commands["key"] = args => { if (!Input.Hold(args[0])) { Console.WriteLine("unknown key: " + args[0]); return; } Host.Frame(); Input.ReleaseAll(); };
			commands["scroll"] = args => { Input.Scroll(Number(args[0])); Host.Frame(); Input.ReleaseAll(); };
			commands["help"] = args => Console.WriteLine("commands: " + string.Join(", ", commands.Keys.OrderBy(k => k)) + ", quit");
			sections.Add(CameraLine);
			EventSystems.PointerConsole.Register();
			sections.Add(Sprites);
			sections.Add(LineRenderers);
		}

		/// <summary>What the host adds to the camera's line: the game's own view of it, such as a map view.</summary>
		public static Func<string> cameraNote = () => "";

		public static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

		static string F(float v) { return v.ToString("0.00", CultureInfo.InvariantCulture); }

		/// <summary>A colour's name where it has one, else its components.</summary>
		public static string ColorName(Color c)
		{
			var names = new Dictionary<string, Color> { { "green", Color.green }, { "red", Color.red }, { "cyan", Color.cyan }, { "magenta", Color.magenta },
				{ "yellow", Color.yellow }, { "white", Color.white }, { "black", Color.black }, { "grey", Color.grey } };
			foreach (var pair in names)
				if (pair.Value == c) return pair.Key;
			return F(c.r) + " " + F(c.g) + " " + F(c.b) + " " + F(c.a);
		}

		public static void Print()
		{
			Console.WriteLine("== scene " + Host.activeScene + " at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s ==");
			foreach (var section in sections)
				foreach (string line in section()) Console.WriteLine(line);
		}

		static IEnumerable<string> CameraLine()
		{
			Camera cam = Camera.main;
			if (cam == null) yield break;
			Vector3 p = cam.transform.position;
			yield return "camera at " + F(p.x) + " " + F(p.y) + " size " + F(cam.orthographicSize) + cameraNote();
		}

		static IEnumerable<string> Sprites()
		{
			foreach (GameObject go in Host.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				var sr = go.GetComponent<SpriteRenderer>();
				// A renderer with no sprite draws nothing; a sprite named other than its object is named too.
				if (sr == null || !sr.enabled || sr.sprite == null) continue;
				Vector3 p = go.transform.position;
				// A sprite whose width alone is scaled down is a bar: its fill shows.
				Vector3 s = go.transform.localScale;
				string fill = s.x < s.y ? " fill " + Mathf.RoundToInt(100 * s.x / s.y) + "%" : "";
				yield return "sprite " + go.name + (sr.sprite.name != go.name ? " (" + sr.sprite.name + ")" : "") + " at " + F(p.x) + " " + F(p.y) + fill;
			}
		}

		static IEnumerable<string> LineRenderers()
		{
			foreach (GameObject go in Host.SceneObjects())
			{
				var lr = go.GetComponent<LineRenderer>();
				if (lr == null || !lr.enabled || !go.activeInHierarchy || lr.positionCount < 2) continue;
				yield return "line " + go.name + " (" + ColorName(lr.startColor) + "): " + string.Join(" to ", Enumerable.Range(0, lr.positionCount).Select(i => F(lr.GetPosition(i).x) + " " + F(lr.GetPosition(i).y)));
			}
		}

		/// <summary>Runs one command line; false when it asks to quit.</summary>
		public static bool Execute(string line)
		{
			string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return true;
			if (words[0] == "quit") return false;
			if (!commands.TryGetValue(words[0], out var command)) { Console.WriteLine("unknown command: " + words[0] + " (try help)"); return true; }
			try { command(words.Skip(1).ToArray()); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("usage error in: " + line.Trim()); }
			return !Host.quitRequested;
		}

		/// <summary>Reads and runs commands until quit or the end of the input.</summary>
		public static void Run(TextReader input, bool echo)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				if (echo) Console.WriteLine("> " + line.Trim());
				if (!Execute(line)) break;
			}
		}
	}
}
