// Stand-in for Unity Standard Assets' ContrastEnhance image effect: a holder of its values; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ContrastEnhance : MonoBehaviour
	{
		public float intensity = 0.5f;
	}
}
