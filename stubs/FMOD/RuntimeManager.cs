// Stand-in for FMODUnity's RuntimeManager: a sound device that plays nothing.
// Written for this project's headless build.
using System;
using System.Collections.Generic;

namespace FMODUnity
{
	public class RuntimeManager
	{
		/// <summary>Lengths in seconds of the events that stop by themselves, as start/ knows them from the banks;
		/// an event not listed plays until it is stopped.</summary>
		public static readonly Dictionary<string, float> eventLengths = new Dictionary<string, float>();

		static RuntimeManager()
		{
			UnityEngine.Host.ResetStatics += () => eventLengths.Clear();
		}

		public static FMOD.Studio.Bus GetBus(string path)
		{
			if (path == null) throw new ArgumentNullException(nameof(path));
			return new FMOD.Studio.Bus(path);
		}
	}
}
