/*
 * Places an alert over a map node. Init sets the start position to the node plus offset, sets the
 * text and an optional icon, and applies the path and opacity values for time 0. ChangePosition
 * converts a world point through the main camera into the canvas position. CreateAlert creates the
 * prefab under the primary canvas and calls Init on it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignMapAlert : Alert {
  public Image icon;
  public Text text;
  public Vector3 offset;

  protected override void Awake() {
    // intentionally left empty
  }

  protected override void OnDestroy() {
    // intentionally left empty
  }

  public void Init(MapNode mapNode, string textToUse, Sprite spriteToUse = null) {
    startPos = mapNode.position + offset;
    text.text = textToUse;
    if (spriteToUse != null && icon != null) {
      icon.sprite = spriteToUse;
    }
    // The path curves give an offset from startPos; at time 0 this sets the first position.
    ChangePosition(startPos + new Vector2(xPath.Evaluate(0f), yPath.Evaluate(0f)));
    ChangeAlpha(opacity.Evaluate(0f));
  }

  protected override void ChangePosition(Vector2 anchorPos) {
    Vector3 screenPos = Camera.main.WorldToScreenPoint(anchorPos);
    GetComponent<RectTransform>().anchoredPosition = CameraHelper.GetCanvasPosition(screenPos);
  }

  public static void CreateAlert(GameObject prefab, MapNode node, string value, Sprite icon = null) {
    GameObject alertObject = Instantiate(prefab);
    alertObject.transform.SetParent(PrimaryCanvas.canvas.transform, false);
    alertObject.GetComponent<CampaignMapAlert>().Init(node, value, icon);
  }
}
