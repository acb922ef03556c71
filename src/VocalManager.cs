/*
 * Plays voice lines by LineName for the local player while a game is in progress. Init maps each
 * child VocalEntry by its type, keeping the first of any duplicates. PlayVocals rolls the entry's
 * chance and checks its cooldown, gives up if any entry is playing a non-ignorable line, and
 * otherwise stops every emitter before playing the new line for the local fleet's race.
 */
using System.Collections.Generic;
using UnityEngine;

public class VocalManager : MonoBehaviour {
    public static VocalManager instance;

    private Dictionary<VocalEntry.LineName, VocalEntry> vocalDict;
	private VocalEntry[] vocalEntries;

    // Nothing else calls Init, and PlayVocals needs it from the first frame of a match.
    void Awake() {
        Init();
    }

    public void Init() {
        instance = this;
        vocalEntries = GetComponentsInChildren<VocalEntry>();
        vocalDict = new Dictionary<VocalEntry.LineName, VocalEntry>();
        foreach (VocalEntry ve in vocalEntries) {
            if (vocalDict.ContainsKey(ve.type)) {
                Debug.LogError("duplicate sound for key: " + ve.type);
            } else {
                vocalDict.Add(ve.type, ve);
            }
        }
    }

    public void PlayVocals(VocalEntry.LineName type) {
        if (!GameStateManager.instance.gameInProgress) {
            return;
        }
        if (!vocalDict.ContainsKey(type)) {
			Debug.LogError("trying to play a vocal that isn't in the vocal dict of type: " + type);
			return;
        }
        // CanUse runs only after the chance roll passes, so a suppressOnCheck cooldown is
        // restarted even when an important line then blocks playback.
        if (Random.value <= vocalDict[type].chance && vocalDict[type].CanUse()) {
            if (PlayingImportantVocals()) {
                return;
            }
            MuteOtherVocals();
			vocalDict[type].PlayVocals(PlayerManager.instance.controllingPlayer.fleet.raceId); 
        }
    }

    private bool PlayingImportantVocals() {
        for (int i = 0; i < vocalEntries.Length; i++) {
            if (vocalEntries[i].StopOtherSound()) {
                return true;
            }
        }
        return false;
    }

    private void MuteOtherVocals() {
        for (int i = 0; i < vocalEntries.Length; i++) {
            for (int j = 0; j < vocalEntries[i].eventEmitters.Length; j++) {
                vocalEntries[i].eventEmitters[j].Stop();
            }
        }
    }
}
