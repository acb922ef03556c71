using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ui helper.
/// </summary>
public class UiHelper {
	/// <summary>
	/// Resizes horizontal grids to have a certain number of child prefabs with the initial width of the prefab
	/// </summary>
	/// <param name="grid">Grid.</param>
	/// <param name="prefab">Prefab.</param>
	/// <param name="count">Count.</param>
	public static void ResizeHorizontalGrid(GameObject grid, GameObject prefab, int count, float extraSpace = 0f) {
		// Each child takes its minWidth plus spacing, so there is one spare spacing at the end.
		// Padding is not counted here, unlike the vertical version.
		float finalSpacing = prefab.GetComponent<LayoutElement>().minWidth + grid.GetComponent<HorizontalLayoutGroup>().spacing;
		Vector2 normalSize = grid.GetComponent<RectTransform>().sizeDelta;
		normalSize.x = finalSpacing * count + extraSpace;
		grid.GetComponent<RectTransform>().sizeDelta = normalSize;
	}

	public static void ResizeVerticalGrid(GameObject grid, GameObject prefab, int count, float extraSpace = 0f) {
		float finalSpacing = prefab.GetComponent<LayoutElement>().minHeight + grid.GetComponent<VerticalLayoutGroup>().spacing;
		Vector2 normalSize = grid.GetComponent<RectTransform>().sizeDelta;
		normalSize.y = finalSpacing * count + extraSpace + grid.GetComponent<VerticalLayoutGroup>().padding.top + grid.GetComponent<VerticalLayoutGroup>().padding.bottom;
		grid.GetComponent<RectTransform>().sizeDelta = normalSize;
	}

	/// <summary>
	/// Sums the element size and spacing of each visible child of a grid, then sets the height to fit that size.
	/// </summary>
	/// <param name="grid">Grid.</param>
	public static void ResetVerticalGrid(GameObject grid) {
		// Only active children with a LayoutElement that does not ignore layout are counted. The
		// larger of min and preferred height is used, plus spacing for each.
		float newHeight = grid.GetComponent<VerticalLayoutGroup>().padding.top + grid.GetComponent<VerticalLayoutGroup>().padding.bottom;
		for (int i = 0; i < grid.transform.childCount; i++) {
			if (grid.transform.GetChild(i).gameObject.activeSelf && grid.transform.GetChild(i).GetComponent<LayoutElement>() != null && !grid.transform.GetChild(i).GetComponent<LayoutElement>().ignoreLayout) {
				newHeight += Mathf.Max(grid.transform.GetChild(i).GetComponent<LayoutElement>().minHeight, grid.transform.GetChild(i).GetComponent<LayoutElement>().preferredHeight);
				newHeight += grid.GetComponent<VerticalLayoutGroup>().spacing;
			}
		}

		Vector2 normalSize = grid.GetComponent<RectTransform>().sizeDelta;
		normalSize.y = newHeight;
		grid.GetComponent<RectTransform>().sizeDelta = normalSize;

		Vector2 newPos = grid.GetComponent<RectTransform>().anchoredPosition;
		// Scrolls the content back to the top after resizing.
		newPos.y = 0;
		grid.GetComponent<RectTransform>().anchoredPosition = newPos;
	}

	/// <summary>
	/// Calculates the orthografic size needed for a camera to fit a bounds on screen
	/// </summary>
	/// <returns>The othagraphic size needed.</returns>
	public static float CalculateOrthoForBounds(Bounds worldBounds) {
		// A tall bounds fits by height. A wide bounds converts its width through height/width and
		// still fits its height. For a width of 20 and a height up to 11.25 on 16:9, the size is 5.625.
		if (worldBounds.size.y >= worldBounds.size.x) {
			return worldBounds.size.y/2;
		} else {
			float aspectRatio = (float)Screen.height / (float)Screen.width;
			return Mathf.Max(worldBounds.size.x * aspectRatio, worldBounds.size.y)/2;
		}
	}

	/// <summary>
	/// Calculates the relative zoom needed to reach a given camera size based on known curve data
	/// </summary>
	/// <returns>The relative zoom.</returns>
	/// <param name="zoomCurve">Zoom curve.</param>
	/// <param name="orthoTarget">Ortho target.</param>
	public static float CalculateZoomForOrtho(AnimationCurve zoomCurve, float orthoTarget) {
		Keyframe endPoint = zoomCurve.keys[0];
		Keyframe midPoint = zoomCurve.keys[1];
		// Straight-line fit through the first two keys only, so curvature after key 1 is ignored.
		// The curve needs at least 2 keys with different times.
		float slope = (midPoint.value - endPoint.value)/(midPoint.time - endPoint.time);
		return (orthoTarget - endPoint.value)/slope;
	}
}
