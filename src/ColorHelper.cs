using UnityEngine;

public static class ColorHelper {

	/// <summary>
	/// The same colour with its alpha replaced.
	/// </summary>
	public static Color ChangeAlpha(Color color, float alpha) {
		color.a = alpha;
		return color;
	}

	public static void ChangeAlpha(SpriteRenderer renderer, float alpha) {
		renderer.color = ChangeAlpha(renderer.color, alpha);
	}

	/// <summary>
	/// The colour's red, green and blue scaled by amount, its alpha kept: 0.5 gives half
	/// brightness.
	/// </summary>
	public static Color ChangeColor(Color color, float amount) {
		return new Color(color.r * amount, color.g * amount, color.b * amount, color.a);
	}
}
