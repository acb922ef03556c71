/*
 * Drives a 2D orthographic camera rig by chasing two targets each frame. One is a position target,
 * nudged back so the view stays inside the cameraBounds collider; the other is a zoom value that
 * eases toward zoomTarget. Input code changes only the targets, through Move, Zoom, SetTarget and
 * the mode switches. Update then lerps the transform and calls SetZoom, which resizes every child
 * camera through zoomOrthoCurve and raises OnZoomChange. SetZoom also raises OnMapChange when the
 * zoom crosses cutOffForMapView. The static instance is set in Awake, so other components must
 * reach it after that.
 */
using UnityEngine;

public class CameraRig : MonoBehaviour 
{
	/// <summary>
	/// Zoom stops easing once it is within this gap of zoomTarget, so the final zoom can rest up to
	/// 0.2 short of the target.
	/// </summary>
	private const float ZOOM_FUZZ = .2f;
	public static CameraRig instance;
	
	/// <summary>
	/// Both events start as empty lambdas, so raising them with no subscribers needs no null check.
	/// </summary>
	public static System.Action<float> OnZoomChange = (x) => { };
	public static System.Action<bool> OnMapChange = (a) => { };
	public bool inMapView { get; private set; }
	
	public float dragMod;
	public float zoomMod;
	public float minZoom;
	public float maxZoom;
	public float mapViewZoom;
	public float inGameZoom;
	public float cutOffForMapView;
	public AnimationCurve zoomDragMod;
	public AnimationCurve zoomOrthoCurve;
	public float cameraSpeed;
	public float zoomedCameraSpeed;
	public float zoomSpeed;
	public Vector2 screenDragPer;
	public Vector3 zoomPosTarget;
	public float currentZoom;
	public float startZoom { get; private set; }
	public float zoomTarget { get; private set; }
	public Collider2D cameraBounds;
	public Vector2 cameraSnapBounds;
	public CameraShake cameraShake;

	public float optionsSelectionShipMod { get; private set; }
	public float optionsSelectionOrderMod { get; private set; }

	private Camera[] cams;
	public Vector3 target;
	private FlickerContrastStretch flicker;

	void Awake()
	{
		instance = this;
		this.cams = this.GetComponentsInChildren<Camera>();
		this.target = this.transform.position;
		this.startZoom = this.currentZoom;
		this.zoomTarget = this.currentZoom;
		this.flicker = this.GetComponentInChildren<FlickerContrastStretch>();
		this.cameraShake = this.GetComponentInChildren<CameraShake>();
		// The sensitivity pref defaults to 0.5, which gives 1 for both mods; a pref of 1 gives 1.5
		// for ships and 1.25 for orders, and a pref of 0 gives 0.5 and 0.75.
		this.optionsSelectionShipMod = 1f - (.5f - PlayerPrefs.GetFloat("game_selection_sensitivy", .5f));
		this.optionsSelectionOrderMod = 1f - (.5f - PlayerPrefs.GetFloat("game_selection_sensitivy", .5f)) / 2f;
	}

	void Start()
	{
		this.SetOrthographicSize(this.zoomOrthoCurve.Evaluate(this.currentZoom));
	}

	void Update()
	{
		// Flattens the target to z = 0 each frame, since SetTarget accepts any z.
		this.target.z = 0;
		
		//Determine if we need to nudge the target towards the playable area
		Vector3 realTarget = this.DetermineValidTarget(this.target, MathHelper.GetCameraBoundsAtPosition(this.cams[0], this.target));
		// When the view at the target pokes outside the bounds, the stored target eases toward the
		// corrected point, while the transform below always chases the corrected point.
		if(realTarget != this.target)
		{
			this.target = Vector3.Lerp(this.target, realTarget, this.zoomedCameraSpeed * Time.unscaledDeltaTime);
		}

		//Move Camera
		this.transform.position = Vector3.Lerp(this.transform.position, realTarget, this.cameraSpeed * Time.unscaledDeltaTime);

		//Zoom
		if(Mathf.Abs(this.zoomTarget - this.currentZoom) > ZOOM_FUZZ)
		{
			// Eases by a fraction of the remaining gap each frame, e.g. current 2, target 4,
			// zoomSpeed 5 and dt 0.02 give 2.2.
			this.SetZoom(Mathf.Lerp(this.currentZoom, this.zoomTarget, this.zoomSpeed * Time.unscaledDeltaTime));
		}
	}

	public void SnapToTargetIfOutsideViewingBox(Vector3 position)
	{
		var viewportPos = Camera.main.WorldToViewportPoint(position);
		var centerPos = new Vector3(.5f, .5f, viewportPos.z);

		// Shifts the viewport centre by however far the point sits beyond the margin, e.g. margin
		// 0.2 and a point at x 0.1 give centre x 0.4, which puts the point back on the margin.
		if(viewportPos.x < this.cameraSnapBounds.x)
		{
			centerPos.x += viewportPos.x - this.cameraSnapBounds.x;
		}
		else if(viewportPos.x > 1f - this.cameraSnapBounds.x)
		{
			centerPos.x += viewportPos.x - (1f - this.cameraSnapBounds.x);
		}

		if(viewportPos.y < this.cameraSnapBounds.y)
		{
			centerPos.y += viewportPos.y - this.cameraSnapBounds.y;
		}
		else if(viewportPos.y > 1f - this.cameraSnapBounds.y)
		{
			centerPos.y += viewportPos.y - (1f - this.cameraSnapBounds.y);
		}

		var newTarget = Camera.main.ViewportToWorldPoint(centerPos);
		// Skips retargeting for shifts of 0.05 world units or less.
		if(Vector3.Distance(newTarget, this.transform.position) > .05f)
		{
			this.SetTarget(newTarget);
		}
	}

	private void SetOrthographicSize(float amount)
	{
		foreach(var cam in this.cams)
		{
			cam.orthographicSize = amount;
		}
	}

	private float GetOrthographicSize()
	{
		return this.cams[0].orthographicSize;
	}

	public void Move(Vector2 moveDir)
	{
		this.target += new Vector3(moveDir.x, moveDir.y, 0f) * this.dragMod * this.zoomDragMod.Evaluate(this.GetOrthographicSize());
	}

	/// <summary>
	/// Moves instantly with no easing, setting target and transform together so Update has nothing
	/// to chase.
	/// </summary>
	private void SetCameraPosition(Vector3 newTarget)
	{
		var updatedTarget = newTarget;
		updatedTarget.z = 0;

		this.target = updatedTarget;
		this.transform.position = updatedTarget;
	}

	public void Zoom(float zoomAmount)
	{
		if(Mathf.Abs(zoomAmount) < .01f)
			return;

		// Mathf.Sign returns 1 for zero, so with no pending zoom a positive amount adds to
		// zoomTarget. A reversed direction restarts from currentZoom, e.g. current 2, target 4,
		// zoomMod 1 and amount -0.5 give target 1.5 rather than 3.5.
		if(Mathf.Sign(zoomAmount) != Mathf.Sign(this.zoomTarget - this.currentZoom))
		{
			this.zoomTarget = Mathf.Clamp(this.currentZoom + zoomAmount * this.zoomMod, this.minZoom, this.maxZoom);
		}
		else
		{
			this.zoomTarget = Mathf.Clamp(this.zoomTarget + zoomAmount * this.zoomMod, this.minZoom, this.maxZoom);
		}
	}

	private void SetZoom(float newZoom)
	{
		this.currentZoom = newZoom;
		// OnMapChange fires only when the zoom crosses cutOffForMapView, not on every zoom step.
		if((this.currentZoom < this.cutOffForMapView && this.inMapView) ||
		   (this.currentZoom >= this.cutOffForMapView && !this.inMapView))
		{
			this.SetMapView(this.currentZoom >= this.cutOffForMapView);
		}
		this.SetOrthographicSize(this.zoomOrthoCurve.Evaluate(this.currentZoom));
		OnZoomChange(this.currentZoom);
	}

	public void SetVelocity(Vector2 moveDir)
	{
		if(this.GetComponent<Rigidbody2D>() != null)
		{
			this.GetComponent<Rigidbody2D>().velocity = moveDir * this.dragMod * this.zoomDragMod.Evaluate(this.GetOrthographicSize());
		}
	}

	public void ResetTarget()
	{
		this.target = this.transform.position;
	}

	public void CheckMoveCamera(Vector2 screenPos)
	{
		// TouchHelper decides the edge amount, and a zero vector leaves the target alone; the new
		// target is offset from the current transform position, not added to the previous target.
		var onEdgePercent = TouchHelper.CheckOnEdge(screenPos, this.screenDragPer);
		if(onEdgePercent != Vector2.zero)
		{
			this.target = this.transform.position + TouchHelper.GetWorldMoveVector(onEdgePercent, this.cams[0]);
		}
	}

	private void MoveTowards(Vector3 moveTarget, float lerpChange)
	{
		this.target = Vector3.Lerp(this.target, moveTarget, lerpChange);
	}

	public float ConvertToShipZoom(float defaultValue)
	{
		// Uses UIConfig when it exists and CampaignUiConfig otherwise.
		if(UIConfig.instance != null)
		{
			return defaultValue * 
				UIConfig.instance.shipTouchScaleCurve.Evaluate(this.currentZoom) * 
				this.optionsSelectionShipMod;
		}
		else
		{
			return defaultValue * 
				CampaignUiConfig.instance.shipTouchScaleCurve.Evaluate(this.currentZoom) * 
				this.optionsSelectionShipMod;
		}
	}

	public void SetStartingPosition(Vector3 pos)
	{
		// Sets zoomTarget first so Update does not ease back toward an old target after the
		// instant zoom.
		this.zoomTarget = this.startZoom;
		this.SetZoom(this.startZoom);
		this.SetCameraPosition(pos);
	}

	private void SetMapView(bool state)
	{
		this.inMapView = state;
		OnMapChange(this.inMapView);
	}

	private Vector3 DetermineValidTarget(Vector3 targetPos, Bounds targetBounds)
	{
		var newTarget = targetPos;
		// Each push is how far the view edge at the target lies outside the matching bounds edge,
		// e.g. bounds min.x 0 and view min.x -2 give pushedRight 2, which shifts the target 2 to
		// the right.
		var pushedRight = this.cameraBounds.bounds.min.x <= targetBounds.min.x ? 
			0f : Mathf.Abs(this.cameraBounds.bounds.min.x - targetBounds.min.x);
		var pushedLeft = this.cameraBounds.bounds.max.x >= targetBounds.max.x  ? 
			0f : Mathf.Abs(this.cameraBounds.bounds.max.x - targetBounds.max.x);
		var pushedUp = this.cameraBounds.bounds.min.y <= targetBounds.min.y ? 
			0f : Mathf.Abs(this.cameraBounds.bounds.min.y - targetBounds.min.y);
		var pushedDown = this.cameraBounds.bounds.max.y >= targetBounds.max.y ? 
			0f : Mathf.Abs(this.cameraBounds.bounds.max.y - targetBounds.max.y);
		
		// A view wider than the bounds cannot fit, so it is centred on the bounds instead.
		if(targetBounds.size.x > this.cameraBounds.bounds.size.x)
		{
			newTarget.x = this.cameraBounds.bounds.center.x;
		}
		else
		{
			newTarget.x = newTarget.x + pushedRight - pushedLeft;
		}
		
		if(targetBounds.size.y > this.cameraBounds.bounds.size.y)
		{
			newTarget.y = this.cameraBounds.bounds.center.y;
		}
		else
		{
			newTarget.y = newTarget.y + pushedUp - pushedDown;
		}
		
		return newTarget;
	}

	private float GetZoomPercent(float amount)
	{
		return Mathf.Abs(amount / (this.maxZoom - this.minZoom));
	}

	private void ZoomToMapView()
	{
		this.target = this.cameraBounds.bounds.center;
		this.zoomTarget = this.mapViewZoom;
	}

	public void SnapToMapView(float newZoom)
	{
		// Unlike ZoomToMapView, places the transform and applies the zoom at once.
		this.target = this.cameraBounds.bounds.center;
		this.zoomTarget = newZoom;
		this.transform.position = this.target;
		this.SetZoom(this.zoomTarget);
	}

	private void ZoomToTargetPosition(Vector3 targetPosition)
	{
		// Clamps using the view size at inGameZoom plus ZOOM_FUZZ, the level where easing stops
		// when zooming in from a larger zoom value.
		this.target = this.DetermineValidTarget(targetPosition, 
			MathHelper.GetCameraBoundsAtPosition(this.zoomOrthoCurve.Evaluate(this.inGameZoom + ZOOM_FUZZ), targetPosition));
		this.zoomTarget = this.inGameZoom;
	}

	public void SwitchMode(Vector3 worldPos)
	{
		if(SelectionManager.instance != null)
		{
			SelectionManager.instance.SetSelected(null, true, false);
		}

		// A zoomTarget below the cutoff means the in-game view, so this toggles: the in-game view
		// goes to map view, and map view zooms to worldPos.
		if(this.zoomTarget < this.cutOffForMapView)
		{
			this.ZoomToMapView();
		}
		else
		{
			this.ZoomToTargetPosition(worldPos);
		}
	}

	public void SetTarget(Vector3 newTarget)
	{
		this.target = newTarget;
	}

	public void SetZoomTarget(float zoomTarget)
	{
		this.zoomTarget = zoomTarget;
	}
}
