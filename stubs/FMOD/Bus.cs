// Stand-in for FMOD Studio's Bus: a handle to a mixer bus; no sound is mixed.
// Written for this project's headless build.
namespace FMOD.Studio
{
	public struct Bus
	{
		internal string path;

		internal Bus(string path) { this.path = path; }

		public RESULT setFaderLevel(float level)
		{
			return path == null ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
		}
	}
}
