/*
 * Hides every child renderer and stops every child particle system while the rig is in map view,
 * restarting them on return. Awake caches the children and subscribes, and Start applies the
 * current state once.
 */
using UnityEngine;

public class DisableAllOnMapView : MonoBehaviour 
{
	private Renderer[] renderers;
	private ParticleSystem[] particleSystems;

	void Awake()
	{
		this.renderers = this.GetComponentsInChildren<Renderer>();
		this.particleSystems = this.GetComponentsInChildren<ParticleSystem>();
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
			// Null checks cover children destroyed after caching.
			if(this.renderers[i] != null)
			{
				this.renderers[i].enabled = !mapOn;
			}
		}

		for(var i = 0; i < this.particleSystems.Length; i++)
		{
			if(this.particleSystems[i] != null)
			{
				if(mapOn)
				{
					this.particleSystems[i].Stop();
				}
				else
				{
					this.particleSystems[i].Play();
				}
			}
		}
	}
}
