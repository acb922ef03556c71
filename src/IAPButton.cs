/*
 * Button handler that logs an analytics event, then asks StoreManager to buy productId.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class IAPButton : MonoBehaviour
{
    public string productId;

    public void OnClick()
    {
        Analytics.CustomEvent("remove ads clicked");
        StoreManager.instance.BuyProductID(productId);
    }
}
