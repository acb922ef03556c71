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
			commands["key"] = args => { Input.Hold(args[0]); Host.Frame(); Input.ReleaseAll(); };
			commands["scroll"] = args => { Input.Scroll(Number(args[0])); Host.Frame(); Input.ReleaseAll(); };
			commands["help"] = args => Console.WriteLine("commands: " + string.Join(", ", commands.Keys.OrderBy(k => k)) + ", quit");
			EventSystems.PointerConsole.Register();
			sections.Add(Sprites);
		}

		public static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

		public static void Print()
		{
			Console.WriteLine("== scene " + Host.activeScene + " at " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s ==");
			foreach (var section in sections)
				foreach (string line in section()) Console.WriteLine(line);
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
				yield return "sprite " + go.name + (sr.sprite.name != go.name ? " (" + sr.sprite.name + ")" : "") + " at " + p.x.ToString("0.00", CultureInfo.InvariantCulture) + " " + p.y.ToString("0.00", CultureInfo.InvariantCulture);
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
