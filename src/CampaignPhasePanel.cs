/*
 * Shows a phase message as a timed fade-in, hold and fade-out, then hides it. Each new ShowPhase
 * call stops any running sequence and removes leftover fade components first.
 */
using UnityEngine;
using System.Collections;
using VectorMath = Vectrosity.VectorMath;
using Vectrosity;
using UnityEngine.UI;

public class CampaignPhasePanel : MonoBehaviour {

  public GameObject displayObject;
  public Text phaseText;

  /// <summary>
  /// Displays the text for a given amount of seconds and fades in and out
  /// </summary>
  /// <param name="text">Text.</param>
  /// <param name="timeToShow">Time to show.</param>
  public void ShowPhase(string text, float timeToShow = 2f) {
    phaseText.text = text;
    StopAllCoroutines();
    Clean();
    StartCoroutine(DisplayPhase(timeToShow));
  }

  IEnumerator DisplayPhase(float timeToShow) {
    displayObject.SetActive(true);

    FadeGraphicEffect fader = displayObject.AddComponent<FadeGraphicEffect>();
    fader.Init(0f, 1f, timeToShow * 0.25f);

    // The fade-in takes the first quarter of timeToShow; the extra 0.01 s lets it complete. With
    // timeToShow 2, the fade-out starts at 1.51 s and the object hides at about 2.02 s.
    yield return new WaitForSeconds(timeToShow * 0.75f + 0.01f);

    Clean();
    fader = displayObject.AddComponent<FadeGraphicEffect>();
    fader.Init(1f, 0f, timeToShow * 0.25f);

    yield return new WaitForSeconds(timeToShow * 0.25f + 0.01f);

    Clean();
    displayObject.SetActive(false);
  }

  void Clean() {
    // Passing true includes inactive children, so faders on hidden objects are removed too.
    FadeGraphicEffect[] effects = displayObject.GetComponentsInChildren<FadeGraphicEffect>(true);
    for (int i = 0; i < effects.Length; i++) {
      Destroy(effects[i]);
    }
  }
}
