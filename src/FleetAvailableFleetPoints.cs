/*
 * Shows the controlling player's fleet points left after the warp cost, and refreshes whenever the
 * parent FleetManagementPanel raises OnChangeValues.
 */
using UnityEngine;
using UnityEngine.UI;

public class FleetAvailableFleetPoints : MonoBehaviour
{
    public const string AVAILABLE_TEXT = "Resources: ";

    FleetManagementPanel panel;

    void Start()
    {
        UpdateText();
    }

    /// <summary>
    /// Awake finds the panel and subscribes before Start does the first update, so the panel must
    /// be an ancestor.
    /// </summary>
    void Awake()
    {
        panel = GetComponentInParent<FleetManagementPanel>();

        panel.OnChangeValues += UpdateText;
    }

    void OnDestroy()
    {
        if (panel != null)
        {
            panel.OnChangeValues -= UpdateText;
        }
    }

    void UpdateText()
    {
        int cost = panel.WarpFleetCost();

        // Fleet points are floored, so 49.9 counts as 49.
        int available = Mathf.FloorToInt(PlayerManager.instance.controllingPlayer.fleet.fleetPoints);

        GetComponent<Text>().text = AVAILABLE_TEXT + (available - cost).ToString();

        // The text is white only when points strictly exceed the cost. With 50 available and a
        // cost of 50, it shows 0 in red.
        GetComponent<Text>().color = available > cost ? Color.white : Color.red;
    }
}
