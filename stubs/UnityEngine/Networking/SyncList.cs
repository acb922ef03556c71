// Stand-in for UNET's SyncListInt and SyncListFloat: plain lists, since the one local host has no copies to sync.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class SyncListInt : List<int> { }
	public class SyncListFloat : List<float> { }
}
