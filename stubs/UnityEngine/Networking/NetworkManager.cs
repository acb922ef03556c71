// Stand-in for UNET's NetworkManager: the holder of the one local session; the first manager to wake while none
// lives is the singleton, and Shutdown lets it go; written for this project's headless build.
namespace UnityEngine.Networking
{
	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public bool dontDestroyOnLoad = true;
		public bool isNetworkActive;

		static NetworkManager() { Host.ResetStatics += () => singleton = null; }

		void Awake() { InitializeSingleton(); }

		internal void InitializeSingleton()
		{
			if (singleton != null) return;
			singleton = this;
			if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
		}

		public virtual NetworkClient StartHost()
		{
			InitializeSingleton();
			isNetworkActive = true;
			return new NetworkClient();
		}

		public void StopHost() { isNetworkActive = false; }

		public static void Shutdown()
		{
			if (singleton == null) return;
			singleton.isNetworkActive = false;
			singleton = null;
		}
	}
}
