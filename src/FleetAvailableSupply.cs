/*
 * Shows the controlling player's max fleet size as supply, refreshed on Start and on each
 * OnChangeValues from the parent panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class FleetAvailableSupply : MonoBehaviour
{
    public const string AVAILABLE_TEXT = "Supply: ";

    FleetManagementPanel panel;

    void Start()
    {
        UpdateText();
    }

    void Awake()
    {
        panel = GetComponentInParent<FleetManagementPanel>();

        panel.OnChangeValues += UpdateText;
    }

    /// <summary>
    /// Unsubscribes so the panel does not call into a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        if (panel != null)
        {
            panel.OnChangeValues -= UpdateText;
        }
    }

    void UpdateText()
    {
        int supply = PlayerManager.instance.controllingPlayer.fleet.maxFleetSize;

        GetComponent<Text>().text = AVAILABLE_TEXT + supply.ToString();
    }
}
