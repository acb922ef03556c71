// Stand-in for 2dxFX's DestroyedFX sprite effect: a holder of its values; nothing is drawn.
using UnityEngine;

public class _2dxFX_DestroyedFX : MonoBehaviour
{
	public float Destroyed;
	public float Seed;
}
