// Stand-in for Unity's EventSystem and UIBehaviour: the current event system; the console's pointer commands
// (PointerConsole) do the input module's work. Written for this project's headless build.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();
		static EventSystem() { Host.ResetStatics += () => systems.Clear(); }

		public int pixelDragThreshold = 10;

		public static EventSystem current { get { return systems.Count > 0 ? systems[0] : null; } }

		void OnEnable() { systems.Add(this); }
		void OnDisable() { systems.Remove(this); }
	}
}
