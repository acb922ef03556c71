/*
 * Static helpers that turn pixel distances into screen fractions, pick a ±1 sign between two
 * angles, size an orthographic camera's view box at a point, and measure or normalise angles in
 * degrees.
 */
using UnityEngine;

public class MathHelper {

	public static Vector2 ScreenPercent(Vector3 pixelMove) {
		return ScreenPercent(new Vector2(pixelMove.x, pixelMove.y));
	}

	public static Vector2 ScreenPercent(Vector2 pixelMove) {
		return new Vector2(pixelMove.x / Screen.width, pixelMove.y / Screen.height);
	}

	/// <summary>
	/// Divides by the larger screen side, so 192 px on 1920x1080 gives 0.1.
	/// </summary>
	public static float ScreenPercent(float pixelMove) {
		return pixelMove / Mathf.Max(Screen.width, Screen.height);
	}

	/// <summary>
	/// Returns -1 or 1, never 0. Start 10 and target 30 give diff 20 and backwards 340, so -1.
	/// Target 300 gives diff 290 and backwards 70, so 1.
	/// </summary>
	public static float GetDirection(float start, float target) {
		float diff = target - start;
		float backwards = 360 - Mathf.Abs(diff);
		if (diff >= 0) {
			if (Mathf.Abs(diff) < Mathf.Abs(backwards)) {
				return -1;
			} else {
				return 1;
			}
		} else {
			if (Mathf.Abs(diff) < Mathf.Abs(backwards)) {
				return 1;
			} else {
				return -1;
			}
		}
	}

	/// <summary>
	/// Size 5 on 1920x1080 gives a 17.78 by 10 box around targetPos.
	/// </summary>
	public static Bounds GetCameraBoundsAtPosition(Camera cam, Vector3 targetPos) {
		float halfWidth = cam.orthographicSize * (float)Screen.width / Screen.height; // orthgraphic size is actually height/2 on vertical
		return new Bounds(targetPos, new Vector3(halfWidth*2,cam.orthographicSize*2,1));
	}

	public static Bounds GetCameraBoundsAtPosition(float orthographicSize, Vector3 targetPos) {
		float halfWidth = orthographicSize * (float)Screen.width / Screen.height; // orthgraphic size is actually height/2 on vertical
		return new Bounds(targetPos, new Vector3(halfWidth*2,orthographicSize*2,1));
	}

	public static float DetermineCurrentAngle(Transform target, Transform caller) {
		Vector3 vectorToTarget = target.transform.position - caller.transform.position;
		return Mathf.Atan2(vectorToTarget.y, vectorToTarget.x)*Mathf.Rad2Deg;
	}

	/// <summary>
	/// Only negatives change: -90 gives 270, while 400 stays 400.
	/// </summary>
	public static float ConvertAngleToPositive(float angle) {
		if (angle >= 0) {
			return angle;
		}

		return 360-Mathf.Abs(angle%360);
	}

}
