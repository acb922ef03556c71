// Stand-in for 2dxFX's EnergyBar sprite effect: a holder of its values; nothing is drawn.
using UnityEngine;

public class _2dxFX_EnergyBar : MonoBehaviour
{
	public float BarProgress;
}
