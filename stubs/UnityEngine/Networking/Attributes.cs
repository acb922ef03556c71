// Stand-in for UNET's attributes: plain markers, since the one local host runs RPCs and commands as plain calls.
using System;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SyncVarAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Method)] public sealed class CommandAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ClientRpcAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class NetworkSettingsAttribute : Attribute
	{
		public int channel = 0;
		public float sendInterval = 0.1f;
	}
}
