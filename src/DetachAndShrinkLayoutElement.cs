/*
 * Animates a UI list entry out. Init starts a coroutine that makes the entry non-interactive,
 * fades out and removes its visual child, and shrinks the LayoutElement height to zero so
 * neighbouring entries close the gap, then destroys the entry. Disabling the object at any point
 * also destroys it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DetachAndShrinkLayoutElement : MonoBehaviour {

    float timeToDisappear;

	public void Init(float timeToDisappear) {
        this.timeToDisappear = timeToDisappear;
        StartCoroutine(DetachAndShrink());
    }

    IEnumerator DetachAndShrink()
    {
        gameObject.GetComponent<CanvasGroup>().interactable = false;
        gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
        float timePassed = 0;
        // Starts from the larger of the two constraints, and both are lerped down together below,
        // because either one left high would keep the entry tall.
        float startHeight = Mathf.Max(GetComponent<LayoutElement>().preferredHeight, GetComponent<LayoutElement>().minHeight);
        GameObject visualComponent = GetComponentInChildren<UiFollowMouse>().gameObject;
        Destroy(GetComponentInChildren<UiFollowMouse>());
        visualComponent.AddComponent<FadeGraphicEffect>().Init(1, 0, timeToDisappear/2f);
        visualComponent.AddComponent<DestroyAfterDelay>().timeToLive = timeToDisappear/2f;
        while (timePassed < timeToDisappear) {
            timePassed += Time.unscaledDeltaTime;
            GetComponent<LayoutElement>().preferredHeight = Mathf.Lerp(startHeight, 0, timePassed/timeToDisappear);
            GetComponent<LayoutElement>().minHeight = Mathf.Lerp(startHeight, 0, timePassed/timeToDisappear);

            yield return null;
        }
        Destroy(gameObject);
    }

    void OnDisable()
    {
        if (gameObject != null) {
            Destroy(gameObject);
        }
    }
}
