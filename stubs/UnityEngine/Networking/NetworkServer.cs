// Stand-in for UNET's NetworkServer, NetworkClient and NetworkCRC: one local host, in process, always up; Spawn
// registers the object and starts its behaviours, Destroy destroys it; written for this project's headless build.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public static class NetworkServer
	{
		static readonly Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
		static uint nextId = 1;

		static NetworkServer() { Host.ResetStatics += () => { objects.Clear(); nextId = 1; }; }

		public static bool active { get { return true; } }

		internal static void Register(NetworkIdentity identity)
		{
			if (identity.id.IsEmpty()) identity.id = new NetworkInstanceId(nextId++);
			objects[identity.id] = identity;
		}

		internal static void Unregister(NetworkIdentity identity)
		{
			if (objects.TryGetValue(identity.id, out var known) && ReferenceEquals(known, identity)) objects.Remove(identity.id);
		}

		internal static NetworkIdentity Find(NetworkInstanceId id)
		{
			return objects.TryGetValue(id, out var identity) && identity ? identity : null;
		}

		/// <summary>Registers the object and sends its behaviours OnStartServer, OnStartClient, OnStartAuthority and,
		/// for the local player, OnStartLocalPlayer, as the host does for an object it spawns.</summary>
		public static void Spawn(GameObject obj)
		{
			if (obj == null) { Debug.LogError("NetworkServer.Spawn: the object is null."); return; }
			var identity = obj.GetComponent<NetworkIdentity>();
			if (identity == null) { Debug.LogError("NetworkServer.Spawn: " + obj.name + " has no NetworkIdentity."); return; }
			Register(identity);
			if (identity.spawned) return;
			identity.spawned = true;
			foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>()) b.OnStartServer();
			foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>()) b.OnStartClient();
			foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>()) b.OnStartAuthority();
			if (identity.isLocalPlayer)
				foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>()) b.OnStartLocalPlayer();
		}

		public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
		{
			Spawn(obj);
			return obj != null && obj.GetComponent<NetworkIdentity>() != null;
		}

		/// <summary>Makes the object the connection's player and spawns it; on connection 0, the host's own, it is the
		/// local player.</summary>
		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
		{
			var identity = player == null ? null : player.GetComponent<NetworkIdentity>();
			if (identity == null) { Debug.LogError("NetworkServer.AddPlayerForConnection: the player object has no NetworkIdentity."); return false; }
			identity.connectionToClient = conn;
			identity.isLocalPlayer = conn != null && conn.connectionId == 0;
			Spawn(player);
			return true;
		}

		public static void Destroy(GameObject obj)
		{
			if (obj != null) Object.Destroy(obj);
		}
	}

	public class NetworkClient
	{
		public static bool active { get { return NetworkServer.active; } }
	}

	public class NetworkCRC
	{
		static readonly Dictionary<string, int> scripts = new Dictionary<string, int>();

		public static void RegisterBehaviour(string name, int channel) { scripts[name] = channel; }
	}
}
