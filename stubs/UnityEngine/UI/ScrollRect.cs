// Stand-in for Unity's UI ScrollRect: it holds its content and scroll position and follows pointer drags by moving
// the content; no inertia or elasticity is simulated. Written for this project's headless build.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();

		Vector2 pointerStart, contentStart;
		bool dragging;

		RectTransform viewRect { get { return viewport != null ? viewport : transform as RectTransform; } }

		// The content's size beyond the view, the distance that it can scroll.
		Vector2 Overflow()
		{
			if (content == null) return Vector2.zero;
			Vector2 view = viewRect != null ? viewRect.sizeDelta : Vector2.zero;
			return new Vector2(Mathf.Max(0, content.sizeDelta.x - view.x), Mathf.Max(0, content.sizeDelta.y - view.y));
		}

		// 0 at the left and bottom, 1 at the right and top, with the content's top edge held at the view's top at 1.
		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
		}

		public float horizontalNormalizedPosition
		{
			get { float o = Overflow().x; return o <= 0 ? 0 : Mathf.Clamp01(-content.anchoredPosition.x / o); }
			set { SetContent(0, -Mathf.Clamp01(value) * Overflow().x); }
		}

		public float verticalNormalizedPosition
		{
			get { float o = Overflow().y; return o <= 0 ? 1 : Mathf.Clamp01(1 - content.anchoredPosition.y / o); }
			set { SetContent(1, (1 - Mathf.Clamp01(value)) * Overflow().y); }
		}

		void SetContent(int axis, float position)
		{
			if (content == null) return;
			Vector2 p = content.anchoredPosition;
			if (p[axis] == position) return;
			p[axis] = position;
			content.anchoredPosition = p;
			onValueChanged.Invoke(normalizedPosition);
		}

		public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsActive() || content == null) return;
			pointerStart = eventData.position;
			contentStart = content.anchoredPosition;
			dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!dragging || !IsActive() || content == null) return;
			Vector2 target = contentStart + (eventData.position - pointerStart);
			Vector2 overflow = Overflow();
			if (horizontal) SetContent(0, Mathf.Clamp(target.x, -overflow.x, 0));
			if (vertical) SetContent(1, Mathf.Clamp(target.y, 0, overflow.y));
		}

		public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }
	}
}
