/*
 * Swaps between two objects on map view changes, activating mapObject in map view and normalObject
 * otherwise; with no rig at Start it assumes game view.
 */
using UnityEngine;

public class SwitchObjectOnMapView : MonoBehaviour 
{
	public GameObject normalObject;
	public GameObject mapObject;

	void Awake()
	{
		CameraRig.OnMapChange += this.HandleMapSwitch;
	}

	void OnDestroy()
	{
		CameraRig.OnMapChange -= this.HandleMapSwitch;
	}
	
	void Start()
	{
		if(CameraRig.instance != null)
		{
			this.HandleMapSwitch(CameraRig.instance.inMapView);
		}
		else
		{
			this.HandleMapSwitch(false);
		}
	}

	private void HandleMapSwitch(bool mapOn)
	{
		this.normalObject.SetActive(!mapOn);
		this.mapObject.SetActive(mapOn);
	}
}
