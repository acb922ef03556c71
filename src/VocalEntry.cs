/*
 * One voice line: it collects the FMOD event emitters under it and plays one when asked, either
 * the one at the race index or the only one. CanUse applies a cooldown measured in unscaled time,
 * which is off when delayBetweenCalls is not positive, and StopOtherSound tells a caller that one
 * of its emitters is still playing and may not be cut off.
 */
using UnityEngine;

public class VocalEntry : MonoBehaviour {
	public LineName type;
	public float chance = 1.0f;
	public float delayBetweenCalls = -1.0f;
    public bool ignorable;
    public bool suppressOnCheck;

    private float lastCall = 0;

    public FMODUnity.StudioEventEmitter[] eventEmitters {
        get; private set;
    }

	public void PlayVocals(int raceId) {		
        lastCall = Time.unscaledTime;
        // With several emitters raceId indexes them directly, so it must be below their count;
        // with one, every race shares it.
        if (eventEmitters.Length > 1) {
            eventEmitters[raceId].Play();
        } else {
            eventEmitters[0].Play();
        }
    }

	public bool CanUse() {
        // With suppressOnCheck, even a check that does not lead to playing restarts the cooldown.
        if (suppressOnCheck) {
            bool usable = !(delayBetweenCalls > 0 && Time.unscaledTime - lastCall < delayBetweenCalls);
            lastCall = Time.unscaledTime;
            return usable;
        } else {
            return !(delayBetweenCalls > 0 && Time.unscaledTime - lastCall < delayBetweenCalls);
        }
	}

    public bool StopOtherSound() {
        if (ignorable) {
            return false;
        }
        for (int i = 0; i < eventEmitters.Length; i++) {
            if (eventEmitters[i].IsPlaying()) {
                return true;
            }
        }
        return false;
    }

    private void Awake() {
        eventEmitters = GetComponentsInChildren<FMODUnity.StudioEventEmitter>();
    }

    public enum LineName {
        AttackOrder = 0,
        CaptureOrder,
        EnemyContact,
        MothershipAttacked,
        MoveOrder,
        ObjectiveCaptured,
        ObjectiveCapturing,
        ObjectiveLosing,
        ObjectiveLost,
        UnderAttack,
		UnitSelected,
        ComLayMines,
        ComShieldsToFull,
        ComWeaponsToFull,
        DeiEmpPulse,
        DeiConcentrateFirepower,
        DeiWarpAssault,
        DeiWarpGate,
        InsSabotage,
        InsHack,
        InsVentEngines,
        ScrAdrenalGlands,
        ScrSpreadingWeb,
        ScrDrones,
        EnemyCapturingObjective,
		CommandReady
    }
}
