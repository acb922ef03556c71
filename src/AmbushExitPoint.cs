/// <summary>
/// Ambush mode's way out: escaped turns true once the escaping faction's mothership reaches it.
/// </summary>
public class AmbushExitPoint : ExitPoint {

	protected override bool Escapes(Ship ship) {
		return ship.shipClass == Ship.Class.Mothership;
	}
}
