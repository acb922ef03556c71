using UnityEngine;

/// <summary>
/// Base of the fittable parts of a ship (weapons and carrier bays). Init joins the part to its
/// ship and side; only the instance with control acts.
/// </summary>
public abstract class ShipComponent : MonoBehaviour, IShipComponent {

	public enum Type {
		Weapon,
		Carrier
	}

	public Ship ship { get; protected set; }
	public int faction { get; protected set; }
	public int playerNum { get; protected set; }
	public bool hasControl { get; protected set; }
	public bool initialized { get; protected set; }

	public virtual void Init(int faction, int playerNum, bool hasControl) {
		this.faction = faction;
		this.playerNum = playerNum;
		this.hasControl = hasControl;
		ship = GetComponentInParent<Ship>();
		initialized = true;
	}

	public virtual void Init(int faction, int playerNum, bool hasControl, float experienceBonus) {
		Init(faction, playerNum, hasControl);
	}

	public abstract Type GetComponentType();

	public abstract string GetDisplayName();
}
