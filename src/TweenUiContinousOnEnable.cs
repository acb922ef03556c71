/*
 * Loops a UI element's anchored position along a curve, offset from the position captured on the
 * first enable, and restarts the loop from time zero on each enable.
 */
using UnityEngine;
using System.Collections;

public class TweenUiContinousOnEnable : MonoBehaviour 
{
    public bool initialized { get; private set; }
    public Vector2 tweenOffset;
    public AnimationCurve moveCurve;
    public float timeToLoop;
    private Vector2 startPos;

    #region Monobehaviour Functions

    void OnEnable()
    {
        // Captured once, so a later enable while the element is displaced cannot shift the rest
        // point.
        if (!initialized)
        {
            initialized = true;
            startPos = this.GetComponent<RectTransform>().anchoredPosition;
        }

        StartCoroutine(TweenOnEnable());
    }

    #endregion

    #region Private Functions

    private IEnumerator TweenOnEnable()
    {
        float timePassed = 0;

        SetPosition((timePassed / timeToLoop));
        yield return null;
    
        while (true)
        {
            // Unscaled time keeps the loop running while Time.timeScale is zero.
            timePassed += Time.unscaledDeltaTime;

            // percentDone grows past 1, e.g. 3 s into a 2 s loop it is 1.5, so repetition depends
            // on the curve's wrap mode.
            SetPosition((timePassed / timeToLoop));

            yield return null;
        }
    }

    private void SetPosition(float percentDone)
    {
        Vector2 newPos = startPos + tweenOffset * moveCurve.Evaluate(percentDone);
        var trans = GetComponent<RectTransform>();

        trans.anchoredPosition = newPos;
    }

    #endregion

    #region Public Functions

    public Vector2 GetStartPos()
    {
        return startPos;
    }

    #endregion
}
