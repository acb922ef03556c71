// The host's part: registers the scenes that start/ builds in code, loads the first one and runs the console loop.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.Register();
		ConsoleScreen.cameraNote = () => CameraRig.instance == null ? "" : ", map view " + (CameraRig.instance.inMapView ? "on" : "off");
		string scene = args.FirstOrDefault(a => Host.sceneNames.Contains(a)) ?? Scenes.First;
		string file = args.FirstOrDefault(a => a != scene && File.Exists(a));
		string unknown = args.FirstOrDefault(a => a != scene && a != file);
		if (unknown != null)
		{
			Console.WriteLine("no scene or command file '" + unknown + "'; scenes: " + string.Join(", ", Host.sceneNames));
			Environment.Exit(2);
		}
		Host.LoadScene(scene);
		Host.Frame();
		Console.WriteLine("scene " + scene + " loaded; type commands (help lists them)");
		if (file != null)
			using (var reader = new StreamReader(file)) ConsoleScreen.Run(reader, true);
		else
			ConsoleScreen.Run(Console.In, Console.IsInputRedirected);
	}
}
