using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A treasure of Raid and Salvage. A side other than its owner alone inside builds control; at
/// amountToCapture the side takes it, the game mode scores the take and the treasure is removed.
/// </summary>
public class TreasureZone : OccupiableZone {
	public int defaultControllingFaction = -1;

	public void Reset() {
		controllingFaction = defaultControllingFaction;
		capturingFaction = -1;
		currentControl = 0f;
		capturing = false;
	}

	protected override void UpdateControl(int occupier, float change) {
		if (occupier == -1) {
			capturing = false;
			return;
		}

		// The owner's ships push back a capture in progress.
		if (occupier == controllingFaction) {
			capturing = false;
			currentControl = Mathf.Max(0f, currentControl - change);
			return;
		}

		if (capturingFaction != occupier) {
			capturingFaction = occupier;
			currentControl = 0f;
		}
		capturing = true;
		currentControl = Mathf.Min(amountToCapture, currentControl + change);
		if (currentControl >= amountToCapture) {
			Take(occupier);
		}
	}

	void Take(int faction) {
		controllingFaction = faction;
		capturing = false;

		RaiseEvent(faction == GetLocalFaction() ? GameEvent.Type.ScoreTreasure : GameEvent.Type.LoseTreasure);

		if (GameStateManager.instance != null && GameStateManager.instance.gameMode != null) {
			GameStateManager.instance.gameMode.Interact(gameObject);
		}
		NetworkServer.Destroy(gameObject);
	}
}
