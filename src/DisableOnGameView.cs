/*
 * Shows child sprite renderers only in map view, the inverse of DisableAllOnMapView; it caches
 * them in Awake and syncs to the rig's state in Start.
 */
using UnityEngine;

public class DisableOnGameView : MonoBehaviour 
{
	private SpriteRenderer[] renderers;

	void Awake()
	{
		this.renderers = this.GetComponentsInChildren<SpriteRenderer>();
		CameraRig.OnMapChange += this.HandleMapChange;
	}
	
	void Start()
	{
		this.HandleMapChange(CameraRig.instance.inMapView);
	}
	
	void OnDestroy()
	{
		CameraRig.OnMapChange -= this.HandleMapChange;
	}
	
	private void HandleMapChange(bool mapOn)
	{
		for(var i = 0; i < this.renderers.Length; i++)
		{
			if(this.renderers[i] != null)
			{
				this.renderers[i].enabled = mapOn;
			}
		}
	}
}
