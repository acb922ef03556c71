/*
 * Turns a two-finger gesture reported by TouchManager into either a selection drag or a pinch
 * zoom. The first DoubleTouch frame classifies the gesture, and later frames feed it to the
 * multi-select panel or to CameraRig.Zoom. Both modes clear once TouchManager leaves DoubleTouch.
 * Gesture start and release also reset the rig's target and Rigidbody2D velocity through
 * TouchManager's static events.
 */
using UnityEngine;

public class CameraTouchControls : MonoBehaviour {
	public static CameraTouchControls instance;
	
	public float screenPercentForSelectDrag;
	public float moveRate;
	public float zoomRate;
	public float zoomMoveRate;

	public MultiSelectPanel multiSelectPanel;

	private CameraRig camRig;

	private Vector3 lastMousePos;
	private Vector2 lastMoveDelta;
	private bool dragging;
	private bool zooming;

	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start () 
	{
		this.camRig = this.GetComponent<CameraRig>();

		TouchManager.OnReleasedDoubleTouch += this.ReleasedCameraMove;
		TouchManager.OnStartDoubleTouch += this.StartedCameraMove;
	}

	void OnDestroy()
	{
		TouchManager.OnReleasedDoubleTouch -= this.ReleasedCameraMove;
		TouchManager.OnStartDoubleTouch -= this.StartedCameraMove;
	}

	void ReleasedCameraMove()
	{
		// lastMoveDelta is only ever assigned zero in this class, so release passes a zero
		// velocity.
		this.camRig.SetVelocity(this.lastMoveDelta);
	}

	void StartedCameraMove()
	{
		this.camRig.ResetTarget();
		this.camRig.SetVelocity(Vector2.zero);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(TouchManager.instance.state == TouchManager.State.DoubleTouch)
		{
			this.HandleInput();
		}
		else
		{
			// Clearing both flags makes the next two-finger gesture be classified afresh.
			this.zooming = false;
			this.dragging = false;
		}

		this.lastMousePos = Input.mousePosition;
	}

	private void HandleInput()
	{
		this.HandleTouchControls();
	}

	private void HandleMouseControls()
	{
		if(!this.zooming && !this.dragging)
		{
			this.dragging = true;
			this.multiSelectPanel.OnBeginDrag(TouchManager.GetCenterPixelTouch());
		}
		else
		{
			this.multiSelectPanel.OnDrag(TouchManager.GetCenterPixelTouch());
		}
	}

	private void HandleTouchControls()
	{
		if(!this.zooming && !this.dragging)
		{
			this.DetermineType();
		}
		else
		{
			if(Input.touchCount >= 2)
			{
				Vector2 deltaPos1 = Input.touches[0].deltaPosition;
				Vector2 deltaPos2 = Input.touches[1].deltaPosition;
				
				// Fingers moving the same way continue a drag, and opposite ways continue a zoom;
				// a mismatched motion does nothing that frame.
				if(Vector2.Dot(deltaPos1, deltaPos2) > 0f && this.dragging)
				{
					this.HandleTouchMove();
				}
				else if(Vector2.Dot(deltaPos1, deltaPos2) < 0f && this.zooming)
				{
					this.HandleTouchZoom();
				}
			}
		}
	}

	private void DetermineType()
	{
		var distancePercent = TouchHelper.ScreenPercent(Input.touches[0].position - Input.touches[1].position);
		var deltaPos1 = Input.touches[0].deltaPosition;
		var deltaPos2 = Input.touches[1].deltaPosition;

		Debug.Log("distance between two fingers: " + distancePercent.magnitude);

		// A drag needs finger motions that do not oppose and fingers no further apart than
		// screenPercentForSelectDrag of the screen; anything else locks into zooming.
		if(Vector2.Dot(deltaPos1, deltaPos2) >= 0 && distancePercent.magnitude <= this.screenPercentForSelectDrag)
		{
			this.dragging = true;
			this.multiSelectPanel.OnBeginDrag(TouchManager.instance.initialDoubleTouch);
		}
		else
		{
			this.zooming = true;
		}
	}

	private void HandleTouchMove()
	{
		this.multiSelectPanel.OnDrag(TouchManager.GetCenterPixelTouch());
	}
	
	private void HandleTouchZoom()
	{
		Touch firstTouch = Input.GetTouch(0);
		Touch secondTouch = Input.GetTouch(1);
		
		Vector2 prevLoc1 = (firstTouch.position - firstTouch.deltaPosition);
		Vector2 prevLoc2 = (secondTouch.position - secondTouch.deltaPosition);
		var prevDist = TouchHelper.ScreenPercent(prevLoc1 - prevLoc2).magnitude;
		var currDist = TouchHelper.ScreenPercent(firstTouch.position - secondTouch.position).magnitude;
		
		// Positive when the fingers close, e.g. spacing going from 0.30 to 0.25 with zoomRate 10
		// gives Zoom(0.5), a larger zoom value.
		float deltaMagnitudeDiff = prevDist - currDist;
		this.camRig.Zoom(deltaMagnitudeDiff * this.zoomRate);
		this.lastMoveDelta = Vector2.zero;
	}
}
