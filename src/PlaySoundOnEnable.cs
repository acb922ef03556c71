/*
 * Plays the configured UI sound whenever this object is enabled, if SoundConfig.instance exists.
 */
using UnityEngine;

public class PlaySoundOnEnable : MonoBehaviour {
    public SoundConfig.Type type;

    private void OnEnable() {
        if (SoundConfig.instance != null) {
            SoundConfig.instance.PlayUiSound(type);
        }
    }
}
