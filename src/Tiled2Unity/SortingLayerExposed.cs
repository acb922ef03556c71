/*
 * Declares an empty component type in the Tiled2Unity namespace with no behaviour of its own.
 */
using UnityEngine;

namespace Tiled2Unity
{

    public class SortingLayerExposed : MonoBehaviour
    {
    }

}
