/*
 * Shows its child UI graphics whenever a campaign save completes, then fades them out over
 * timeToFade seconds of unscaled time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SavePopup : MonoBehaviour
{
	public float timeToFade;
	Graphic[] graphics;
	float timePassed;
	bool fading;

	void OnEnable()
	{
		graphics = GetComponentsInChildren<Graphic>();
		for(int i = 0; i < graphics.Length; i++)
			graphics[i].enabled = false;
		CampaignSaveHandler.OnSave += ShowSave;
	}

	void OnDisable()
	{
		CampaignSaveHandler.OnSave -= ShowSave;
		// Deactivating the object stops its coroutines, so fading is reset here; otherwise
		// ShowSave would never start a fade again.
		fading = false;
	}

	void ShowSave()
	{
		timePassed = 0f;
		// A save during a fade resets the timer instead of starting a second coroutine, so the
		// popup simply stays up longer.
		if(!fading)
			StartCoroutine(Fade());
	}

	IEnumerator Fade()
	{
		fading = true;
		for(int i = 0; i < graphics.Length; i++)
			graphics[i].enabled = true;
		while(timePassed < timeToFade)
		{
			timePassed += Time.unscaledDeltaTime;
			for(int i = 0; i < graphics.Length; i++)
			{
				Color color = graphics[i].color;
				// Alpha falls linearly: with timeToFade at 2, alpha is 0.75 after 0.5 seconds.
				color.a = 1f - timePassed / timeToFade;
				graphics[i].color = color;
			}
			yield return null;
		}
		for(int i = 0; i < graphics.Length; i++)
			graphics[i].enabled = false;
		fading = false;
	}
}
