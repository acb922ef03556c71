/*
 * Contract through which navmesh nodes reach their graph's vertex storage and tile layout.
 * Vertices are addressed by index, and tiles by index mapped to x and z coordinates.
 */
using UnityEngine;
namespace Pathfinding {
	public interface INavmeshHolder {
		/// <summary>
		/// Looks up a vertex by its index i.
		/// </summary>
		Int3 GetVertex (int i);

		/** Internal index to an internal array where the vertex data is stored.
		 * since it is stored in a flattened array it is not just 0,1,2,3,4,5 ... n */
		int GetVertexArrayIndex (int index);

		/** Used to get the coordinates of tile number i. Returns the x and z coordinates.
		 * Example:
		 * \code
int x, z;
graph.GetTileCoordinates (5, out x, out z);
int index = x + z*graph.TileCount;
TriangleMeshNode node = graph.GetNode (index) as TriangleMeshNode;
if (node != null) print ("Node 5 has position "+node.position);
		 * \endcode
		*/
		void GetTileCoordinates (int tileIndex, out int x, out int z);
	}
}
