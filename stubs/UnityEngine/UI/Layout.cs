// Stand-in for Unity's UI layout components (layout groups, LayoutElement) and RectOffset: holders of their values;
// the children are not moved. Written for this project's headless build.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding = new RectOffset();
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing = Vector2.zero;
		public int constraintCount = 2;
	}

	[RequireComponent(typeof(RectTransform))]
	public class LayoutElement : UIBehaviour
	{
		public bool ignoreLayout;
		public float minWidth = -1, minHeight = -1;
		public float preferredHeight = -1;
	}
}

namespace UnityEngine
{
	[Serializable]
	public class RectOffset
	{
		public int top, bottom;

		public RectOffset() { }

		public int vertical { get { return top + bottom; } }
	}
}
