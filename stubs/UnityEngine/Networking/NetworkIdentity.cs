// Stand-in for UNET's NetworkIdentity and NetworkConnection: the object's netId on the one local host, which
// registers it when it awakes or is spawned so that RPCs find it by netId.
namespace UnityEngine.Networking
{
	public sealed class NetworkIdentity : MonoBehaviour
	{
		internal NetworkInstanceId id;
		internal bool spawned;

		public NetworkInstanceId netId { get { return id; } }
		/// <summary>True for the player object added for the host's own connection (connectionId 0).</summary>
		public bool isLocalPlayer { get; internal set; }
		public NetworkConnection connectionToClient { get; internal set; }

		void Awake() { NetworkServer.Register(this); }

		internal override void Removed() { NetworkServer.Unregister(this); }
	}

	public class NetworkConnection
	{
		public int connectionId;

		public NetworkConnection(int connectionId) { this.connectionId = connectionId; }
	}
}
