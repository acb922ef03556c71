/*
 * Destroys its game object once ads are off. This happens at Start if they are already off;
 * otherwise it happens on the first purchase event after which StoreManager reports ads disabled.
 */
using UnityEngine;

public class DestroyOnAdsRemoved : MonoBehaviour
{
    bool watching;

    void Start()
    {
        if (StoreManager.instance.adsOn)
        {
            StoreManager.OnPurchaseSuccessful += AttemptCleanup;
            watching = true;
        }
        else
            Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        if (watching)
            StoreManager.OnPurchaseSuccessful -= AttemptCleanup;
    }

    void AttemptCleanup()
    {
        if (StoreManager.instance.adsOn == false)
        {
            Destroy(this.gameObject);
        }
    }
}
