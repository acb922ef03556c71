using UnityEngine;

/// <summary>
/// The weapon a custom ship carries in one slot: the weapon's id, the slot index and the
/// WeaponComponent.Direction as an int. WeaponInfo is the same data sent over the network.
/// </summary>
[System.Serializable]
public class CustomShipWeapon
{
	public string weaponId;
	public int weaponIndex;
	public int weaponDirection;

	public CustomShipWeapon(string weaponId, int weaponIndex, int weaponDirection)
	{
		this.weaponId = weaponId;
		this.weaponIndex = weaponIndex;
		this.weaponDirection = weaponDirection;
	}

	public Weapon GetWeapon()
	{
		return WeaponConfig.instance.GetWeapon(weaponId);
	}

	/// <summary>
	/// The component's own weapon in its own slot, used when nothing is saved for it.
	/// </summary>
	public static CustomShipWeapon GetCustomShipWeapon(WeaponComponent weaponComponent)
	{
		return new CustomShipWeapon(weaponComponent.weapon.weaponId, weaponComponent.weaponSlot.index, (int)weaponComponent.direction);
	}

	/// <summary>
	/// The default for any saveable component: a weapon slot or a carrier bay (which has no slot
	/// index, so it uses 0 with the Carrier direction). Other components have none.
	/// </summary>
	public static CustomShipWeapon GetSavedComponent(Component component)
	{
		WeaponComponent weaponComponent = component as WeaponComponent;
		if (weaponComponent != null)
			return GetCustomShipWeapon(weaponComponent);
		CarrierBayHandler carrierBayHandler = component as CarrierBayHandler;
		if (carrierBayHandler != null)
			return new CustomShipWeapon(carrierBayHandler.weapon.weaponId, 0, (int)WeaponComponent.Direction.Carrier);
		return null;
	}
}
