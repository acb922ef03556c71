// Stand-in for UNET's matchmaking types (UnityEngine.Networking.Match and .Types), which src only names in using
// lines: the local lobby makes no matches.
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
	public enum NetworkID : ulong { Invalid = ulong.MaxValue }
}

namespace UnityEngine.Networking.Match
{
	public class MatchInfo
	{
		public NetworkID networkId = NetworkID.Invalid;
	}
}
