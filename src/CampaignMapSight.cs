/*
 * Scales a range indicator to twice the given radius and shows it only while this object's fleet
 * isn't moving. Init must run before Update, which reads the fleet it stores.
 */
using UnityEngine;

public class CampaignMapSight : MonoBehaviour 
{
    public GameObject moveRangeObject;

    float moveRange;
    CampaignFleet campaignFleet;

    public void Init(float moveRange)
    {
        this.moveRange = moveRange;
        this.campaignFleet = GetComponent<CampaignFleet>();
        moveRangeObject.transform.localScale = Vector3.one * moveRange * 2;
    }

    void OnDestroy()
    {
        Destroy(moveRangeObject);
    }

    void Update()
    {
        moveRangeObject.SetActive(!campaignFleet.moving);
    }
}
