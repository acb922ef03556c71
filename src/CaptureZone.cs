using UnityEngine;

/// <summary>
/// A capture point. capturing is true while a side other than the owner is alone inside: it first
/// drains the other side's control, then builds its own; at amountToCapture it owns the zone and a
/// turret of its race is built there. The owner's turret counts as its presence, so an enemy must
/// destroy it before taking the zone.
/// </summary>
public class CaptureZone : OccupiableZone {
	private GameObject turret;
	private bool hasTurret;

	private int lastControllingFaction = -1;
	private bool lastEnemyCapturing;
	private bool lastCapturing;

	void Start() {
		if (ZoneManager.instance != null) {
			ZoneManager.instance.RegisterZone(this);
		}
		lastControllingFaction = controllingFaction;
	}

	void OnDestroy() {
		if (ZoneManager.instance != null) {
			ZoneManager.instance.UnregisterZone(this);
		}
	}

	protected override void Update() {
		base.Update();
		CheckEvents();
	}

	public GameObject GetTurret() {
		return turret;
	}

	/// <summary>
	/// Server: the zone's owner as a match starts; an owner gets its turret at once.
	/// </summary>
	public void SetDefaultOwner(int faction) {
		controllingFaction = faction;
		capturingFaction = faction;
		currentControl = faction == -1 ? 0f : amountToCapture;
		capturing = false;
		lastControllingFaction = faction;
		lastEnemyCapturing = false;
		if (faction != -1) {
			SpawnTurret(faction);
		}
	}

	protected override void UpdateControl(int occupier, float change) {
		if (occupier == -1) {
			capturing = false;
			return;
		}

		if (occupier == controllingFaction) {
			capturingFaction = controllingFaction;
			capturing = false;
			currentControl = Mathf.Min(amountToCapture, currentControl + change);
			return;
		}

		capturing = true;
		if (capturingFaction != occupier && currentControl > 0f) {
			currentControl = Mathf.Max(0f, currentControl - change);
			if (currentControl <= 0f) {
				controllingFaction = -1;
				capturingFaction = occupier;
			}
			return;
		}

		capturingFaction = occupier;
		currentControl = Mathf.Min(amountToCapture, currentControl + change);
		if (currentControl >= amountToCapture) {
			controllingFaction = occupier;
			capturing = false;
			SpawnTurret(occupier);
		}
	}

	void SpawnTurret(int faction) {
		if (PlayerManager.instance == null) {
			return;
		}
		Player owner = PlayerManager.instance.GetPlayerFromFaction(faction);
		if (owner != null) {
			turret = owner.fleet.SpawnTurret(transform.position);
			hasTurret = turret != null;
		}
	}

	/// <summary>
	/// Each peer alerts its own player to the zone's changes of hands.
	/// </summary>
	void CheckEvents() {
		int localFaction = GetLocalFaction();

		if (controllingFaction != lastControllingFaction) {
			if (controllingFaction == localFaction) {
				RaiseEvent(GameEvent.Type.Capture);
				VocalManager.instance.PlayVocals(VocalEntry.LineName.ObjectiveCaptured);
			} else if (lastControllingFaction == localFaction) {
				RaiseEvent(GameEvent.Type.LosePoint);
				VocalManager.instance.PlayVocals(VocalEntry.LineName.ObjectiveLost);
			} else if (controllingFaction != -1) {
				RaiseEvent(GameEvent.Type.EnemyCapture);
			}
			lastControllingFaction = controllingFaction;
		}

		bool enemyCapturing = capturing && controllingFaction == localFaction;
		if (enemyCapturing && !lastEnemyCapturing) {
			RaiseEvent(GameEvent.Type.EnemyCapturingYourPoint);
			VocalManager.instance.PlayVocals(VocalEntry.LineName.ObjectiveLosing);
		}
		lastEnemyCapturing = enemyCapturing;

		bool localCapturing = capturing && capturingFaction == localFaction && controllingFaction != localFaction;
		if (localCapturing && !lastCapturing) {
			VocalManager.instance.PlayVocals(VocalEntry.LineName.ObjectiveCapturing);
		}
		lastCapturing = localCapturing;

		if (hasTurret && turret == null) {
			hasTurret = false;
			if (controllingFaction == localFaction) {
				RaiseEvent(GameEvent.Type.TurretDestroyed);
			}
		}
	}
}
