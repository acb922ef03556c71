/*
 * Plays the FMOD emitter one frame after Start and on each later enable, and stops it on disable;
 * initialized keeps an OnEnable before that first frame from playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(FMODUnity.StudioEventEmitter))]
public class PlayFModEmitterOnEnable : MonoBehaviour
{
    bool initialized = false;
    private void OnEnable()
    {
        if (initialized)
        {
            GetComponent<FMODUnity.StudioEventEmitter>().Play();
        }
    }

    IEnumerator Start()
    {
        yield return null;
        initialized = true;

        GetComponent<FMODUnity.StudioEventEmitter>().Play();

    }

    private void OnDisable()
    {
        initialized = true;
        GetComponent<FMODUnity.StudioEventEmitter>().Stop();
    }
}
