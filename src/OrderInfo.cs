using UnityEngine;

/// <summary>
/// How an order type is announced: the popup's colour, icon and text, and its vocal line.
/// </summary>
[System.Serializable]
public class OrderInfo {
	public Color color = Color.white;
	public Sprite icon;
	public string actionText;
	public bool useVocals;
	public VocalEntry.LineName vocalLine;
}
