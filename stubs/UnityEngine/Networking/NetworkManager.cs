// Stand-in for UNET's NetworkManager: the holder of the one local session; the first manager to wake while none
// lives is the singleton, and Shutdown lets it go; written for this project's headless build.
namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		static NetworkManager() { Host.ResetStatics += () => singleton = null; }

		void Awake() { InitializeSingleton(); }

		internal void InitializeSingleton()
		{
			if (singleton != null) return;
			singleton = this;
			DontDestroyOnLoad(gameObject);
		}

		public virtual NetworkClient StartHost()
		{
			InitializeSingleton();
			return new NetworkClient();
		}

		public void StopHost() { }

		public static void Shutdown()
		{
			singleton = null;
		}
	}
}
