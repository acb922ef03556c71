// Stand-in for 2dxFX's Teleportation sprite effect: a holder of its values; nothing is drawn.
using UnityEngine;

public class _2dxFX_Teleportation : MonoBehaviour
{
	public float Teleportation;
}
