using UnityEngine;

/// <summary>
/// Marks the scene's main UI canvas, which map alerts are placed on.
/// </summary>
public class PrimaryCanvas : MonoBehaviour
{
	public static Canvas canvas;

	void Awake()
	{
		canvas = GetComponent<Canvas>();
	}

	void OnDestroy()
	{
		if (canvas == GetComponent<Canvas>())
			canvas = null;
	}
}
