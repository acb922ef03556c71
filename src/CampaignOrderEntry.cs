/*
 * Drives one button in the order list. Init fills in the icon and name, makes the button usable
 * only when canUse is true, tints it to match and stores two callbacks. UseOrder passes the order
 * to the select callback, while a click on a disabled button reports the order to the failure
 * callback. FlashArrow shows the pointing arrow when the given id matches this order and restarts
 * its delayed disable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CampaignOrderEntry : MonoBehaviour, IPointerClickHandler {

  public Image icon;
  public Text orderName;
  public CampaignOrder order;

  public Color availableColor;
  public Color unavailableColor;

  public GameObject pointingArrow;

  Action<CampaignOrder> selectCallback;
  Action<CampaignOrder> failureToSelectCallback;

  public void Init(CampaignOrder order, bool canUse, Action<CampaignOrder> selectCallback, Action<CampaignOrder> failureToSelectCallback) {
    gameObject.SetActive(true);

    icon.sprite = order.icon;
    this.order = order;
    orderName.text = order.orderName;
    GetComponentInChildren<Button>().interactable = canUse;
    this.selectCallback = selectCallback;
    this.failureToSelectCallback = failureToSelectCallback;

    GetComponent<Image>().color = canUse ? availableColor : unavailableColor;
  }

  public void OnPointerClick(PointerEventData eventData) {
    if (!GetComponent<Button>().interactable) {
      failureToSelectCallback(order);
    }
  }

  public void UseOrder() {
    selectCallback(order);
  }

  public void FlashArrow(string orderId) {
    if (order != null && order.orderId == orderId) {
      pointingArrow.SetActive(true);
      pointingArrow.GetComponentInChildren<DisableOnDelay>().Init();
    }
  }
}
