/*
 * Jitters the camera's local position with a coroutine. Shake adds intensity scaled by a curve of
 * the rig's current zoom, and HandleShake drains it at reduceSpeed per second. Each frame it picks
 * a random offset from shakeAmountCurve until intensity falls below zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour 
{
	public float reduceSpeed;
	public AnimationCurve shakeAmountCurve;
	public AnimationCurve zoomIntensityCurve;

	private Transform _transform;
	private Vector3 startPosition;

	private float intensity;
	private bool shaking;

	void Awake()
	{
		this._transform = this.transform;
		this.startPosition = this._transform.localPosition;
	}

	public void Shake(float intensity)
	{
		this.intensity += intensity * this.zoomIntensityCurve.Evaluate(CameraRig.instance.currentZoom);
		// Only one coroutine runs at a time; further shakes just top up the intensity.
		if(!this.shaking && intensity > 0f)
		{
			this.StartCoroutine(this.HandleShake());
		}
	}

	public void Shake(Ship.Class shipClass)
	{
		// Adds 5 to the class enum value, e.g. value 2 gives 7.
		this.Shake((int)shipClass + 5f);
	}

	private IEnumerator HandleShake()
	{
		this.shaking = true;
		while(this.intensity >= 0f)
		{
			this.intensity -= this.reduceSpeed * Time.unscaledDeltaTime;
			var shakeAmount = this.shakeAmountCurve.Evaluate(this.intensity);
			this._transform.localPosition = startPosition + new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount));
			yield return null;
		}
		this.intensity = 0f;
		this.shaking = false;
		this._transform.localPosition = startPosition;
	}
}
