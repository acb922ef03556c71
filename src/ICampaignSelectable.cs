/*
 * Contract for campaign map objects that can be selected, offer and use orders per race, and track
 * remaining actions.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ICampaignSelectable
{
    List<CampaignOrder> GetOrders(Race.Type race);
    void UseOrder(CampaignOrder order, CampaignRace user);
    bool HasAction();
    void SetActionAvailable(bool available);
    Race.Type GetRace();
    Vector3 GetPosition();
    void Deselect();
    MapNode GetMapNode();
    void SetSelected(bool selected);
}
