// Stand-in for Unity's EventSystems event data and handler interfaces: holders of the pointer's values; written for
// this project's headless build.

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Handler interfaces and pointer-event holders whose settable properties carry the pointer's
	/// state to handlers.
	/// </summary>
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public abstract class AbstractEventData
	{
	}

	public class BaseEventData : AbstractEventData
	{
		/// <summary>
		/// The event system is ignored here, unlike Unity, which keeps it for currentInputModule
		/// and selectedObject.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	/// <summary>What a raycast hit: the object, where in the world and on the screen, and how it sorts.</summary>
	public struct RaycastResult
	{
		public GameObject gameObject;
		public Vector3 worldPosition;
		public Vector2 screenPosition;
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			pointerId = -1;
			useDragThreshold = true;
		}

		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public bool eligibleForClick { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public bool useDragThreshold { get; set; }
		public bool dragging { get; set; }
		public GameObject pointerPress { get; set; }

		public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
	}
}
