using UnityEngine;

/// <summary>
/// Conversions between the screen and the primary canvas.
/// </summary>
public static class CameraHelper
{
	/// <summary>
	/// A screen position as an anchored position on the primary canvas, measured from its centre.
	/// </summary>
	public static Vector2 GetCanvasPosition(Vector3 screenPos)
	{
		RectTransform canvasRect = PrimaryCanvas.canvas.GetComponent<RectTransform>();
		Vector2 viewportPos = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height);
		return new Vector2(viewportPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f,
			viewportPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);
	}
}
