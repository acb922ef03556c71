using System.Collections;
using UnityEngine;

/// <summary>
/// A dust cloud: terrain that ships can hide in. A temporary one, made by a power, disperses after
/// its time.
/// </summary>
public class DustCloud : TerrainPiece {

	public void SetTemporary(float duration) {
		StartCoroutine(DisperseAfter(duration));
	}

	IEnumerator DisperseAfter(float duration) {
		yield return new WaitForSeconds(duration);
		HandleDestruction();
	}
}
