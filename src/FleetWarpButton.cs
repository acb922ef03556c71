using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Responsible for determining whether we can warp our chosen ships out or not.
/// The panel tells us whether there are any more ships left to warp. If there are none,
/// then we're allowed to continue.
/// </summary>
public class FleetWarpButton : MonoBehaviour
{
    private FleetManagementPanel panel;

    /// <summary>
    /// Subscribes in Awake rather than OnEnable, so the button keeps listening while disabled and
    /// needs a FleetManagementPanel parent.
    /// </summary>
    void Awake()
    {
        panel = GetComponentInParent<FleetManagementPanel>();        
        panel.OnChangeValues += OnValueChanged;
    }

    void OnEnable()
    {
        // Starts disabled until the panel next reports a change, even if warping was allowed
        // before.
        GetComponent<Button>().interactable = false;
    }

    void OnDisable()
    {
        GetComponent<Button>().interactable = false;
    }

    void OnDestroy()
    {
        panel.OnChangeValues -= OnValueChanged;
    }

    private void OnValueChanged()
    {
        GetComponent<Button>().interactable = panel.CanWarpShips();
    }
}
