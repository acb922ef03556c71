// Stand-in for RAIN namespaces that the game's files name in using lines but take nothing from; written for this project's headless build.
namespace RAIN.Entities { internal static class Marker { } }
namespace RAIN.Perception.Sensors { internal static class Marker { } }
namespace RAIN.Navigation.Graph { internal static class Marker { } }
namespace RAIN.Serialization { internal static class Marker { } }
