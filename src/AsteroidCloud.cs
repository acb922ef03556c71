/// <summary>
/// A field of small asteroids: terrain that ships avoid.
/// </summary>
public class AsteroidCloud : TerrainPiece {
}
