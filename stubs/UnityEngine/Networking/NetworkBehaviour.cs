// Stand-in for UNET's NetworkBehaviour: on the one local host it is server, client and authority at once; SyncVars
// are plain fields with dirty bits, and the weaver-made RPC code that src defines is delivered locally by netId.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		// UNET's message type of a ClientRpc, as the weaver-made CallRpc code writes it.
		const short RpcMessage = 2;

		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		static readonly Dictionary<int, (Type type, CmdDelegate func)> rpcs = new Dictionary<int, (Type, CmdDelegate)>();

		uint dirtyBits;

		NetworkIdentity identity { get { return GetComponent<NetworkIdentity>(); } }

		public bool isServer { get { return NetworkServer.active; } }
		public bool hasAuthority { get { return true; } }
		public bool isLocalPlayer { get { var i = identity; return i != null && i.isLocalPlayer; } }
		public NetworkConnection connectionToClient { get { var i = identity; return i != null ? i.connectionToClient : null; } }

		protected uint syncVarDirtyBits { get { return dirtyBits; } }

		public void SetDirtyBit(uint dirtyBit) { dirtyBits |= dirtyBit; }

		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
		{
			if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
			SetDirtyBit(dirtyBit);
			fieldValue = value;
		}

		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

		/// <summary>The [NetworkSettings] channel, as the weaver would write it; 0 without the attribute.</summary>
		public virtual int GetNetworkChannel() { return Settings()?.channel ?? 0; }
		public virtual float GetNetworkSendInterval() { return Settings()?.sendInterval ?? 0.1f; }

		NetworkSettingsAttribute Settings()
		{
			return (NetworkSettingsAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NetworkSettingsAttribute));
		}

		public virtual void OnStartServer() { }
		public virtual void OnStartClient() { }
		public virtual void OnStartAuthority() { }
		public virtual void OnStartLocalPlayer() { }

		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			rpcs[cmdHash] = (invokeClass, func);
		}

		/// <summary>Hands the message to the local client at once: skips the size and type, reads the RPC hash and
		/// the netId, and calls the registered delegate on that object's behaviour with the reader at the arguments.</summary>
		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			if (!isServer) { Debug.LogWarning("ClientRpc " + rpcName + " called on a client."); return; }
			writer.FinishMessage();
			var reader = new NetworkReader(writer.ToArray());
			reader.ReadUInt16();
			short type = reader.ReadInt16();
			if (type != RpcMessage) { Debug.LogError("ClientRpc " + rpcName + ": message type " + type + " is not an RPC."); return; }
			int hash = (int)reader.ReadPackedUInt32();
			NetworkInstanceId id = reader.ReadNetworkId();
			NetworkIdentity target = NetworkServer.Find(id);
			if (target == null) { Debug.LogWarning("ClientRpc " + rpcName + ": no object with netId " + id + "."); return; }
			if (!rpcs.TryGetValue(hash, out var invoker)) { Debug.LogError("ClientRpc " + rpcName + ": no receiver registered for hash " + hash + "."); return; }
			foreach (NetworkBehaviour b in target.GetComponents<NetworkBehaviour>())
				if (invoker.type.IsInstanceOfType(b))
				{
					invoker.func(b, reader);
					return;
				}
			Debug.LogError("ClientRpc " + rpcName + ": " + target.name + " has no " + invoker.type.Name + ".");
		}
	}
}
