/*
 * Hides this object's own SpriteRenderer, if it has one, while the rig is in map view, and applies
 * the current state in Start.
 */
using UnityEngine;

public class DisableOnMapView : MonoBehaviour 
{
	void Awake()
	{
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
		if(this.GetComponent<SpriteRenderer>() != null)
		{
			this.GetComponent<SpriteRenderer>().enabled = !mapOn;
		}
	}
}
