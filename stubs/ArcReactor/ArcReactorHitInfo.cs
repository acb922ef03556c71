// Stand-in for ArcReactor's hit info, sent with the "ArcReactorTouch" message to what a launched ray hits.
using UnityEngine;

public class ArcReactorHitInfo
{
	public RaycastHit raycastHit;
}
