/*
 * Plays the configured UI sound when this object is clicked, unless it carries a Button that is
 * currently not interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlaySoundOnClick : MonoBehaviour, IPointerClickHandler {
    public SoundConfig.Type type;

    public void OnPointerClick(PointerEventData eventData) {
        if (GetComponent<Button>() == null || GetComponent<Button>().interactable) {
            SoundConfig.instance.PlayUiSound(type);
        }
    }
}
