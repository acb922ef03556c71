/*
 * Eases a uniform X/Y scale toward a target size, leaving Z at 1. Init sets the size instantly.
 * LerpToSize changes the target and starts a coroutine only if none is running; that coroutine
 * moves currentSize a speed-dependent fraction of the gap each frame and snaps to the target once
 * within 0.05.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SizeEffect : MonoBehaviour {

    float speed;

    bool changing;

    float targetSize;

    float currentSize;

    public void Init(float speed, float size)
    {
        this.currentSize = size;
        this.targetSize = size;

        transform.localScale = new Vector3(1 * currentSize, 1 * currentSize, 1f);

        this.speed = speed;
    }

    public void LerpToSize(float size)
    {
        this.targetSize = size;

        if (!changing) {
            StartCoroutine(ChangeSize());
        }
    }

    IEnumerator ChangeSize()
    {
        changing = true;

        while (Mathf.Abs(targetSize - currentSize) > 0.05f) { 
            currentSize = Mathf.Lerp(currentSize, targetSize, Time.deltaTime * speed);
            transform.localScale = new Vector3(1 * currentSize, 1 * currentSize, 1f);
            yield return null;
        }

        currentSize = targetSize;
        transform.localScale = new Vector3(1 * currentSize, 1 * currentSize, 1f);

        changing = false;
    }
}
