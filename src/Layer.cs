using UnityEngine;

/// <summary>
/// Defines all of the layers of the game.
/// </summary>
public class Layer {
	/// <summary>
	/// The number factions.
	/// </summary>
	public const int numFactions = 4;

	/// <summary>
	/// The name of the background layer.
	/// </summary>
	public const string backgroundLayerName = "Background";

	/// <summary>
	/// The name of the touch layer.
	/// </summary>
	public const string touchLayerName = "Touch";

	/// <summary>
	/// The name of the movement blocker layer.
	/// </summary>
	public const string movementBlockerLayerName = "MovementBlocker";

	/// <summary>
	/// Gets the opposing ship layers.
	/// </summary>
	/// <returns>The opposing ship layers.</returns>
	/// <param name="faction">Faction.</param>
	public static LayerMask GetOpposingShipLayers(int faction) {
		// Unity builds one mask that holds every other faction's "Ship" layer. A layer name
		// missing from the project adds nothing to the mask.
		return LayerMask.GetMask(GetOpposingFactionLayers(faction, "Ship"));
	}

	/// <summary>
	/// Gets the opposing faction layers.
	/// </summary>
	/// <returns>The opposing faction layers.</returns>
	/// <param name="faction">Faction.</param>
	/// <param name="toAdd">To add.</param>
	public static string[] GetOpposingFactionLayers(int faction, string toAdd) {
		// There are numFactions - 1 slots, so faction must be in 0..numFactions-1. An out-of-range
		// faction matches no index, and the fourth write overruns the array.
		string[] layerNames = new string[numFactions - 1];
		int nextIndex = 0;

		for (int i = 0; i < numFactions; i++) {
			if (faction != i) {
				layerNames[nextIndex] = toAdd + i;
				nextIndex++;
			}
		}

		return layerNames;
	}

	public static LayerMask GetFactionLayer(int faction) {
		// NameToLayer gives a layer index, not a bit mask. The int becomes a LayerMask with that
		// value, so "Ship2" gives 2, not 1 << 2.
		return LayerMask.NameToLayer("Ship" + faction);
	}
}
