// Stand-in for Unity's Canvas and CanvasGroup: holders of their values; nothing is drawn. CanvasGroup.interactable
// is honoured by the UI's Selectables. Written for this project's headless build.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
		public bool blocksRaycasts = true;
	}
}
