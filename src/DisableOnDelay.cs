/*
 * Deactivates its GameObject after delay seconds of unscaled time, counted by a coroutine started
 * from Init or, when callOnEnable is set, on enable. Calling Init while a countdown is running
 * resets timeLeft to delay instead of starting a second coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DisableOnDelay : MonoBehaviour {

    public float delay;

    public bool callOnEnable;

    bool countingDown;

    float timeLeft;

    void OnEnable()
    {
        if (countingDown){
            countingDown = false;
            gameObject.SetActive(false);
        } else if (callOnEnable)
        {
            Init();
        }
    }

    void OnDisable()
    {
        gameObject.SetActive(false);
        countingDown = false;
    }

	public void Init () {
        timeLeft = delay;
        if (gameObject.activeInHierarchy && !countingDown) {
            StartCoroutine(Disable());
        }
    }

    IEnumerator Disable()
    {
        countingDown = true;

        while (timeLeft > 0) {
            timeLeft -= Time.unscaledDeltaTime;
            yield return null;
        }

        countingDown = false;

        gameObject.SetActive(false);
    }

}
