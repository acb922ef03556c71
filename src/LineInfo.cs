using System;
using UnityEngine;
using Vectrosity;

/// <summary>
/// The look of a drawn line: width, colour, texture and end cap.
/// </summary>
[Serializable]
public class LineInfo {
	public float lineWidth;
	public Color color = Color.white;
	public Texture texture;
	public float textureScale;

	/// <summary>
	/// The name the end cap is registered under with VectorLine.SetEndCap; empty for none.
	/// </summary>
	public string endCap;
	public EndCap endCapType = EndCap.None;
	public Texture2D[] endCapTextures;

	/// <summary>
	/// The width, scaled with the battle UI's zoom scale when asked.
	/// </summary>
	public float GetWidth(bool scaleWithZoom) {
		if (scaleWithZoom && UIConfig.instance != null) {
			return lineWidth * UIConfig.instance.GetUITouchScale();
		}
		return lineWidth;
	}

	/// <summary>
	/// Applies this look to a line; the end cap only when asked.
	/// </summary>
	public void SetupLine(VectorLine line, bool useEndCap = true) {
		line.color = color;
		line.texture = texture;
		line.textureScale = textureScale;
		if (useEndCap) {
			line.endCap = endCap;
		}
	}

	/// <summary>
	/// Registers the end cap, once per scene, before lines use it.
	/// </summary>
	public void SetupEndCap() {
		if (!string.IsNullOrEmpty(endCap)) {
			VectorLine.SetEndCap(endCap, endCapType, endCapTextures ?? new Texture2D[0]);
		}
	}
}
