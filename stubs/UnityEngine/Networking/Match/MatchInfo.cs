// Stand-in for UNET's matchmaking namespaces (UnityEngine.Networking.Match and .Types), which src only names in using
// lines: the local lobby makes no matches.
namespace UnityEngine.Networking.Types { internal static class Marker { } }
namespace UnityEngine.Networking.Match { internal static class Marker { } }
