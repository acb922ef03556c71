using UnityEngine;

/// <summary>
/// Input manager.
/// </summary>
public class TouchHelper {
	/// <summary>
	/// Translates a pixel value to the percentage of the screen that pixel value takes up
	/// </summary>
	/// <returns>The screen percent.</returns>
	public static Vector2 ScreenPercent(Vector2 pixelValue) {
		return new Vector2(pixelValue.x/Screen.width, pixelValue.y/Screen.height);
	}

	/// <summary>
	/// Gets a new value with added buffer to the distance to the screen edge
	/// </summary>
	/// <returns>The on edge.</returns>
	/// <param name="pixelValue">Pixel value.</param>
	/// <param name="screenEdge">Screen edge.</param>
	public static Vector2 CheckOnEdge(Vector2 pixelValue, Vector2 screenEdge) {
		float percentX = pixelValue.x/Screen.width;
		float percentY = pixelValue.y/Screen.height;
		float toIncreaseHor = 0;
		float toIncreaseVer = 0;
		if (percentX < screenEdge.x) {
			toIncreaseHor = screenEdge.x - percentX;
		} else {
			if (percentX > (1 - screenEdge.x)) {
				toIncreaseHor = (1 - screenEdge.x) - percentX;
			}
		}
		if(percentY < screenEdge.y) {
			toIncreaseVer = screenEdge.y - percentY;
		} else {
			if (percentY > (1 - screenEdge.y)) {
				toIncreaseVer = (1 - screenEdge.y) - percentY;
			}
		}
		return new Vector2((toIncreaseHor + toIncreaseHor) * -1, (toIncreaseVer + toIncreaseVer) * -1);
	}

	/// <summary>
	/// Gets a vector representing the direction a show should move in world space
	/// </summary>
	/// <returns>The world move vector.</returns>
	/// <param name="touchVector">Touch vector.</param>
	/// <param name="cam">Cam.</param>
	public static Vector3 GetWorldMoveVector(Vector2 screenPercent, Camera cam) {
		// Turns a screen fraction into world units. X is scaled by the aspect, since
		// orthographicSize covers half the height. Full screen percents give half the view size.
		float screenAspectRatio = (float)Screen.width/Screen.height;
		float worldX = screenPercent.x * screenAspectRatio * cam.orthographicSize;
		float worldY = screenPercent.y * cam.orthographicSize;
		return new Vector3(worldX, worldY, 0);
	}
}
