/*
 * Asks the order panel to flash the configured order whenever enabled.
 */
using UnityEngine;

public class FlashCampaignOrderOnEnable : MonoBehaviour 
{
    public string orderId;

    private void OnEnable()
    {
        CampaignOrderManager.instance.orderPanel.FlashOrder(orderId);
    }
}
