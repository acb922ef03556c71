/*
 * Links audio to zoom: each zoom change from the rig sets the SFX bus fader from a curve times the
 * SFX volume, and rescales emitter attenuation distances.
 */
using UnityEngine;
using FMOD;
using FMOD.Studio;
using FMODUnity;

public class CameraAudioProbe : MonoBehaviour 
{	
	public AnimationCurve zDepthOnZoom;
	public AnimationCurve zoomTo3DVolume;
	public Transform audioProbe;

	private FMOD.Studio.Bus sfxBus;
	private float aspectRatio;
	
	void Awake() 
	{
		this.aspectRatio = (float)Screen.width / (float)Screen.height;
	}

	void OnEnable()
	{
		CameraRig.OnZoomChange += this.ChangeZoom;
	}

	void OnDisable()
	{
		CameraRig.OnZoomChange -= this.ChangeZoom;
	}

	void Start()
	{
		this.sfxBus = RuntimeManager.GetBus("bus:/SFX");
	}

	void ChangeZoom(float newZoom)
	{
		this.sfxBus.setFaderLevel(this.zoomTo3DVolume.Evaluate(newZoom) * SoundConfig.sfxVolume);     

		// Orthographic size times aspect ratio is half the visible width, e.g. size 10 at 16:9
		// gives about 17.8; the max distance is double that.
		StudioEventEmitter.MIN_DISTANCE = Camera.main.orthographicSize * this.aspectRatio;
		StudioEventEmitter.MAX_DISTANCE = StudioEventEmitter.MIN_DISTANCE * 2f;
	}
}
