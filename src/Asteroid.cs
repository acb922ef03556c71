/// <summary>
/// Solid terrain: it blocks movement and sight until destroyed.
/// </summary>
public class Asteroid : TerrainPiece {
}
