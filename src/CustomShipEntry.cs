/*
 * A row for one custom ship in the fleet being built. Init reads the ship definition behind the
 * CustomShip to fill in its name, cost, description and icon. Edit and remove actions are reported
 * back through the callbacks, passing this row. The row also cycles the ship's control group,
 * writing straight into the CustomShip.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class CustomShipEntry : MonoBehaviour
{
	public CustomShip customShip {get; private set;}

    public Ship ship {get; private set;}

    public List<CustomShipWeapon> customWeapons {get; private set;}

	public Text shipName;
	
	public Text shipFleetCost;

    public Text shortDescription;

    public Image shipIcon;

	public Text groupText;

    Action<CustomShipEntry> destroyCallback;

    Action<CustomShipEntry> editCallback;

	public void Init (CustomShip customShip, Action<CustomShipEntry> destroyCallback, Action<CustomShipEntry> editCallback)
	{
		this.customShip = customShip;

        // The Ship is resolved once here, and all of the displayed fields are read from it.
        ship = customShip.GetShip();

        customWeapons = new List<CustomShipWeapon>();

		shipName.text = ship.shipName;
		
		shipFleetCost.text = ship.fleetCost.ToString();

		shortDescription.text = "- " + ship.shipShortDescription;

        // The icon comes from the sprite on the ship's map object, so that object must carry a
        // SpriteRenderer.
        shipIcon.sprite = ship.shipGraphics.mapObject.GetComponent<SpriteRenderer>().sprite;

		// The child UiFollowMouse gets RemoveEntry as its action.
		GetComponentInChildren<UiFollowMouse>().Init(RemoveEntry);

		UpdateControlGroupAppearance();

		this.destroyCallback = destroyCallback;

		this.editCallback = editCallback;
    }

    public void EditShip()
    {
        editCallback(this);
    }

    public void RemoveEntry()
    {
		SoundConfig.instance.PlayUiSound(SoundConfig.Type.OrderCancel);

        destroyCallback(this);
    }

    public void VisualCleanup()
    {
        gameObject.AddComponent<DetachAndShrinkLayoutElement>().Init(0.4f);
    }

	/// <summary>
	/// Control groups cycle from 0 to 4, where 0 means no group. For example, 4 goes to 5, which
	/// wraps back to 0.
	/// </summary>
	public void IncrementGroup()
	{
		customShip.controlGroup++;

		if (customShip.controlGroup > 4)
		{
			customShip.controlGroup = 0;
		}

		UpdateControlGroupAppearance();
	}

	void UpdateControlGroupAppearance()
	{
		if (customShip.controlGroup == 0)
		{
			groupText.text = "--";
		}
		else
		{
			groupText.text = customShip.controlGroup.ToString();
		}

		// The parent of groupText must have a CanvasGroup. It is dimmed to 0.4 when the ship has
		// no group and fully opaque otherwise.
		groupText.transform.parent.GetComponent<CanvasGroup>().alpha = (customShip.controlGroup == 0) ? 0.4f : 1;
	}
}
