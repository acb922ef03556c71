// Stand-in for FMOD Studio's Bus: a handle to a mixer bus whose settings RuntimeManager keeps; no sound is mixed.
// Written for this project's headless build.
namespace FMOD.Studio
{
	public struct Bus
	{
		internal string path;

		internal Bus(string path) { this.path = path; }

		public RESULT setFaderLevel(float level)
		{
			if (path == null) return RESULT.ERR_INVALID_HANDLE;
			FMODUnity.RuntimeManager.faderLevels[path] = level;
			return RESULT.OK;
		}

		public RESULT getFaderLevel(out float level)
		{
			level = 0;
			if (path == null) return RESULT.ERR_INVALID_HANDLE;
			if (!FMODUnity.RuntimeManager.faderLevels.TryGetValue(path, out level)) level = 1;
			return RESULT.OK;
		}
	}
}
