/*
 * Classifies touch input as no touch, single touch or double touch for the rest of the camera
 * code. When a first touch arrives, a coroutine waits up to doubleTouchDelay for a second finger,
 * then fixes the state from the touch count. Two fingers raise OnStartDoubleTouch. Later frames
 * drop the state once the needed fingers lift, raising OnReleasedDoubleTouch when a double touch
 * is lost. The mouse wheel zooms CameraRig directly each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TouchManager : MonoBehaviour 
{
	public static TouchManager instance;
	public static System.Action OnReleasedDoubleTouch = () => {};
	public static System.Action OnStartDoubleTouch = () => {};

	public float doubleTouchDelay = .1f;
	public float zoomSpeed;

	public Vector2 initialDoubleTouch { get; private set; }
	public State state { get; private set; }
	public State debugState;
	public bool deciding { get; private set; }

	public enum State
	{
		NoTouch,
		SingleTouch,
		DoubleTouch
	}

	public float zoomMoveSpeed;

	// Use this for initialization
	void Awake () 
	{
		TouchManager.instance = this;
		this.state = State.NoTouch;
		this.deciding = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(this.state == State.NoTouch && !this.deciding)
		{
			this.CheckStartDeciding();
		}
		else if(this.state != State.NoTouch)
		{
			this.CheckMaintainState();
		}

		if(Input.GetAxis("Mouse ScrollWheel") != 0f)
		{
			CameraRig.instance.Zoom(Input.GetAxis("Mouse ScrollWheel") * this.zoomSpeed);
			CameraRig.instance.zoomPosTarget = GetCenterTouch();
		}

		// Zero touches also clears deciding, which ends a running WatchForDoubleTouch loop early.
		if(Input.touchCount == 0)
		{
			this.state = State.NoTouch;
			this.deciding = false;
		}

		this.debugState = this.state;
	}

	private void CheckStartDeciding()
	{
		if(Input.touchCount > 0)
		{
			this.StartCoroutine(this.WatchForDoubleTouch());
		}
	}

	private void CheckMaintainState()
	{
		if(this.state == State.DoubleTouch)
		{
			if(!this.CheckDoubleTouch())
			{
				this.state = State.NoTouch;
				OnReleasedDoubleTouch();
			}
		}
		else if(this.state == State.SingleTouch)
		{
			if(!this.CheckSingleTouch())
			{
				this.state = State.NoTouch;
			}
		}
	}

	private IEnumerator WatchForDoubleTouch()
	{
		this.deciding = true;
		this.initialDoubleTouch = TouchManager.GetCenterPixelTouch();
		var timePassed = 0f;
		// Leaves without yielding as soon as a second finger lands, so the state is set that same
		// frame.
		while(timePassed < this.doubleTouchDelay && this.deciding)
		{
			timePassed += Time.unscaledDeltaTime;
			if(Input.touchCount >= 2)
			{
				this.deciding = false;
			}
			else
			{
				yield return null;
			}
		}
		
		// Three or more touches match no branch and leave the state at NoTouch, so deciding
		// restarts the next frame.
		if(Input.touchCount == 0)
		{
			this.state = State.NoTouch;
		}
		else if(Input.touchCount == 1)
		{
			this.state = State.SingleTouch;
		}
		else if(Input.touchCount == 2)
		{
			// The zoom anchor is the world-space midpoint of the fingers.
			CameraRig.instance.zoomPosTarget = GetCenterTouch();
			this.state = State.DoubleTouch;
			OnStartDoubleTouch();
		}
		this.deciding = false;
	}

	private IEnumerator WatchMouseDown()
	{
		this.deciding = true;
		var timePassed = 0f;
		while(timePassed < this.doubleTouchDelay)
		{
			timePassed += Time.unscaledDeltaTime;
			yield return null;
		}
		
		// With the mouse, the left button plus Space is treated as a double touch once the full
		// delay has passed.
		if(Input.GetMouseButton(0) && Input.GetKey(KeyCode.Space))
		{
			this.state = State.DoubleTouch;
			OnStartDoubleTouch();
			CameraRig.instance.zoomPosTarget = GetCenterTouch();
		}
		else if(Input.GetMouseButton(0))
		{
			this.state = State.SingleTouch;
		}
		else
		{
			this.state = State.NoTouch;
		}
		this.deciding = false;
	}

	private bool CheckDoubleTouch()
	{
		if(Input.touchCount >= 2)
			return true;

		// The left button plus Space keeps a double touch alive.
		if(Input.GetMouseButton(0) && Input.GetKey(KeyCode.Space))
			return true;

		return false;
	}

	private bool CheckSingleTouch()
	{
		if(Input.touchCount >= 1)
			return true;
		
		if(Input.GetMouseButton(0))
			return true;
		
		return false;
	}

	public static Vector3 GetCenterTouch()
	{
		Vector3 center = Vector3.zero;
		
		foreach(var touch in Input.touches)
		{
			center += Camera.main.ScreenToWorldPoint(touch.position);
		}
		
		// With no touches (the mouse wheel on desktop) the mouse pointer is the centre.
		center = Input.touches.Length == 0 ? Camera.main.ScreenToWorldPoint(Input.mousePosition) : center / Input.touches.Length;
		center.z = 0;
		return center;
	}

	public static Vector2 GetCenterPixelTouch()
	{
		// Average pixel position of the current touches.
		var center = Vector2.zero;
		foreach(var touch in Input.touches)
		{
			center += touch.position;
		}
		center /= Input.touches.Length;

		return center;
	}
}
