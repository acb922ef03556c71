// Stand-in for FMOD's low-level RESULT codes, as far as this project's FMOD stand-in answers them.
namespace FMOD
{
	public enum RESULT { OK, ERR_INVALID_HANDLE }
}
