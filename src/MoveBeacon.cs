using UnityEngine;

public class MoveBeacon : MonoBehaviour, IOffScreenUser 
{
    public GameObject moveOrder;
    public GameObject hideOrder;
    public GameObject attackOrder;

    #region Monobehaviour Functions

    /// <summary>
    /// Runs on every enable, so a pooled beacon gets a new indicator each time it is reused.
    /// </summary>
    void OnEnable()
    {
        GameObject indicatorPrefabInstance = PoolManager.instance.SpawnPrefab(
            TutorialConfig.instance.beaconIndicatorPrefab, transform.position, transform.rotation);

        indicatorPrefabInstance.GetComponentInChildren<OffscreenIndicator>().Init(this, float.MaxValue);
    }

    #endregion

    #region Public Functions

    public void Init(bool move, bool hide = false, bool attack = false)
    {
        moveOrder.SetActive(move);
        hideOrder.SetActive(hide);
        attackOrder.SetActive(attack);
    }

    public GameObject GetGameObject()
    {
        // WE HAVE TO CHECK FOR NULL IN THIS WAY BECAUSE THIS GAME OBJECT COULD BE POOLED IMMEDIATELY FOLLOWING THIS FUNCTION CALL!!!
        if (this == null)
        {
            return null;
        }

        return this.gameObject;
    }

    public Sprite GetSprite()
    {
        //So we don't draw any icons if we are using our icon thing
        return null;
    }

    public Vector3 GetTargetPosition()
    {
        return this.transform.position;
    }

    public bool ShowIndicator()
    {
        // WE HAVE TO CHECK FOR NULL IN THIS WAY BECAUSE THIS GAME OBJECT COULD BE POOLED IMMEDIATELY FOLLOWING THIS FUNCTION CALL!!!
        if (this == null)
        {
            return false;
        }

        // Viewport coordinates run from 0 to 1 on screen; any axis outside that range means the
        // beacon is off-screen and the indicator should show.
        Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);
        return (pos.x < 0.0f || pos.x > 1.0f || pos.y < 0.0f || pos.y > 1.0f);
    }

    #endregion

}
