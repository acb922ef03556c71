// Stand-in for the Unity lobby sample's LobbyPlayer (Prototype.NetworkLobby): a seat in the local lobby.
using UnityEngine;

namespace Prototype.NetworkLobby
{
	public class LobbyPlayer : MonoBehaviour
	{
		/// <summary>The seat, from 0; seat 0 is the host's own player.</summary>
		public int playerNum;
	}
}
