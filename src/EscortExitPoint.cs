/// <summary>
/// Escort mode's way out: escaped turns true once the escaping faction's convoy ship reaches it.
/// </summary>
public class EscortExitPoint : ExitPoint {

	protected override bool Escapes(Ship ship) {
		return ship.shipId == ShipConfig.instance.convoyPrefab.GetComponent<Ship>().shipId;
	}
}
