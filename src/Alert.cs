/*
 * Animates a UI alert over its lifetime. Each frame, the elapsed fraction of timeToLive samples
 * three curves: two offset the alert from startPos and one sets the alpha of every child Graphic.
 * The object is destroyed once its time runs out, and a static game-client-end subscription pools
 * or destroys any alert still alive.
 */
using UnityEngine;
using UnityEngine.UI;

public class Alert : MonoBehaviour
{
    public AnimationCurve xPath;
    public AnimationCurve yPath;
    public AnimationCurve opacity;

    public float timeToLive;
    protected float timeLived;

    protected Vector2 startPos;

    protected virtual void Awake()
    {
        GameStateManager.OnGameClientEnd += Cleanup;
    }

    protected virtual void OnDestroy()
    {
        // Removes the static subscription so the event no longer calls Cleanup on a destroyed
        // alert.
        GameStateManager.OnGameClientEnd -= Cleanup;
    }

    protected void Update()
    {
        timeLived += Time.deltaTime;
        if (timeLived > timeToLive)
        {
            Destroy(gameObject);
        }
        else
        {
            // Fraction of lifetime in (0, 1]. For example, timeToLive 2 and timeLived 0.5 give
            // 0.25, and all three curves are sampled at that point.
            float percent = timeLived / timeToLive;
            ChangePosition(startPos + new Vector2(xPath.Evaluate(percent), yPath.Evaluate(percent)));
            ChangeAlpha(opacity.Evaluate(percent));
        }
    }

    protected virtual void ChangePosition(Vector2 anchorPos)
    {
        GetComponent<RectTransform>().anchoredPosition = anchorPos;
    }

    protected void ChangeAlpha(float newAlpha)
    {
        Graphic[] graphics = GetComponentsInChildren<Graphic>();
        foreach (Graphic graphic in graphics)
        {
            graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, newAlpha);
        }
    }

    protected void Cleanup()
    {
        if (GetComponent<PoolObject>() != null)
            GetComponent<PoolObject>().Cleanup();
        else
            Destroy(gameObject);
    }
}
