using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ship helper.
/// </summary>
public class ShipHelper {

	/// <summary>
	/// The minimum x offset for a ship spawned in a carrier. 
	/// Note that in the future, we should be going off of the carrier size and adjusting accordingly
	/// </summary>
	public const float MIN_X = 3f;

	/// <summary>
	/// The minimum y offset for a ship spawned in a carrier.
	/// </summary>
	public const float MIN_Y = 3f;

	/// <summary>
	/// Gets the valid spawn location.
	/// </summary>
	/// <returns>The valid spawn location.</returns>
	/// <param name="slot">Slot.</param>
	public static Vector3 GetValidSpawnLocation(GameObject mothership, GameObject shipToSpawn, int slot = 0) {
		// Width uses the sprite's height and height uses its width, with at least 3 units on each.
		// The offset is in the mothership's local frame, and the rotation is applied below.
		Vector3 spacing = new Vector3(Mathf.Max(MIN_X, mothership.GetComponent<Ship>().shipGraphics.normalObject.GetComponent<SpriteRenderer>().bounds.size.y),
			Mathf.Max(MIN_Y, mothership.GetComponent<Ship>().shipGraphics.normalObject.GetComponent<SpriteRenderer>().bounds.size.x), 
			0);
		Vector3 direction = GetOffsetDirection(slot);
		float multiplier = GetOffsetMagnitude(slot);
		// Slot 9 is direction (1,1) with magnitude 2.1, so the offset is (2.1*x, 2.1*y) before
		// rotation.
		Vector3 offset = new Vector3(direction.x * spacing.x, direction.y * spacing.y, 0) * multiplier;
		offset = mothership.transform.rotation * offset;
		return mothership.transform.position + offset;
	}

	/// <summary>
	/// Gets the offset direction per group of 8 for ship spawning.
	/// </summary>
	/// <returns>The offset direction.</returns>
	/// <param name="slot">Slot.</param>
	public static Vector3 GetOffsetDirection(int slot) {
		// Eight compass directions run clockwise from up. Every 8 slots start a new, farther ring.
		// A negative slot gives a negative remainder and falls through to (1,0).
		int slotInRing = slot % 8;
		switch (slotInRing) {
			case 0:
				return new Vector3(0, 1, 0);
			case 1:
				return new Vector3(1, 1, 0);
			case 2:
				return new Vector3(1, 0, 0);
			case 3:
				return new Vector3(1, -1, 0);
			case 4:
				return new Vector3(0, -1, 0);
			case 5:
				return new Vector3(-1, -1, 0);
			case 6:
				return new Vector3(-1, 0, 0);
			case 7:
				return new Vector3(-1, 1, 0);
		}
		// Shouldn't get here...
		return new Vector3(1, 0, 0);
	}

	/// <summary>
	/// Gets the offset magnitude.
	/// </summary>
	/// <returns>The offset magnitude.</returns>
	/// <param name="slot">Slot.</param>
	public static float GetOffsetMagnitude (int slot) {
		// The ring index plus 1.1. Slots 0-7 give 1.1 and slots 8-15 give 2.1. The extra 0.1 keeps
		// ships just beyond the sprite's extent.
		return Mathf.Floor(slot/8f) + 1 + 0.1f;
	}

	/// <summary>
	/// Searches upward to find the next location a mothership could spawn a ship in, if it exists
	/// </summary>
	/// <returns>The next valid spawn position.</returns>
	/// <param name="mothership">Mothership.</param>
	/// <param name="shipPrefab">Ship prefab.</param>
	/// <param name="newSpawnPos">New spawn position.</param>
	public static int GetNextValidSpawnPosition(GameObject mothership, GameObject shipPrefab, int newSpawnPos) {
		int currentPosition = newSpawnPos;
		bool positionFound = false;
		// At most 32 slots are tried, which is 4 rings. If all of them are blocked, the requested
		// slot is returned anyway, even though it is occupied.
		while (currentPosition < 32 && !positionFound) {
			Vector3 shipSpawnPosition = GetValidSpawnLocation(mothership, shipPrefab, currentPosition);
			if (Physics2D.OverlapPoint(shipSpawnPosition, LayerConfig.instance.spawnBlockingLayers) != null) { // If something in the way...
				currentPosition++;
			} else {
				positionFound = true;
			}
		}

		if (positionFound) {
			return currentPosition;
		}
		return newSpawnPos;
	}

	/// <summary>
	/// Find the ships within a given range.
	/// </summary>
	/// <param name="position">Position.</param>
	/// <param name="range">Range.</param>
	public static List<Ship> GetShipsInRange(Vector3 position, float range) {
		Collider2D[] nearbyColliders = Physics2D.OverlapCircleAll(position, range, LayerConfig.instance.shipLayers);
		List<Ship> ships = new List<Ship>();
		for (int i = 0; i < nearbyColliders.Length; i++) {
			// Only colliders whose own GameObject has a Ship count. Colliders on child objects are
			// skipped.
			if (nearbyColliders[i].gameObject.GetComponent<Ship>() != null) {
				ships.Add(nearbyColliders[i].gameObject.GetComponent<Ship>());
			}
		}
		return ships;
	}

	/// <summary>
	/// Find the strikecraft within a given range.
	/// </summary>
	/// <returns>The strikecraft in range.</returns>
	/// <param name="position">Position.</param>
	/// <param name="range">Range.</param>
	public static List<Strikecraft> GetStrikecraftInRange(Vector3 position, float range) {
		Collider2D[] nearbyColliders = Physics2D.OverlapCircleAll(position, range, LayerConfig.instance.strikecraftLayers);
		List<Strikecraft> strikecraft = new List<Strikecraft>();
		for (int i = 0; i < nearbyColliders.Length; i++) {
			// As with ships, the Strikecraft must be on the same object as the collider.
			if (nearbyColliders[i].gameObject.GetComponent<Strikecraft>() != null) {
				strikecraft.Add(nearbyColliders[i].gameObject.GetComponent<Strikecraft>());
			}
		}
		return strikecraft;
	}
}
