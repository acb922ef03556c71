// The battle camera's view: zooming out to the map view swaps the zone graphics for their icons, scales the ships'
// touch areas and the effects' reach with the zoom; the contrast stretch flickers on its call.
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MapViewTests : BattleTest
{
	[Fact]
	public void ZoomingOutSwitchesTheMapViewObjectsAndScalesTouchAreasAndEffects()
	{
		StartMatch();
		// The first spawned capture point and an ambush exit's icon are watched as the map view
		// switches.
		GameObject point = Host.Scene().First(g => g.name == "CapturePoint(Clone)");
		GameObject bar = point.transform.Find("CaptureBar").gameObject, icon = point.transform.Find("CaptureIcon").gameObject;
		var exitIcon = Object.Instantiate(GameData.ambushExitPrefab).transform.Find("AmbushExitIcon").GetComponent<SpriteRenderer>();
		Transform touch = ShipsOf(Human)[0].transform.Find("Touch");
		Host.Frame();
		Assert.True(point.GetComponent<SpriteRenderer>().enabled && bar.activeSelf && !icon.activeSelf && !exitIcon.enabled);
		Assert.Equal(1.44f, touch.localScale.x, 2);

		Do("scroll 1");
		// The zoom target is checked right after the scroll, before any frame moves the camera.
		Assert.False(float.IsNaN(CameraRig.instance.zoomPosTarget.x));
		Host.Run(1.5f);
		Assert.True(CameraRig.instance.inMapView);
		Assert.True(!point.GetComponent<SpriteRenderer>().enabled && !bar.activeSelf && icon.activeSelf && exitIcon.enabled);
		float zoom = CameraRig.instance.currentZoom;
		// Touch areas grow linearly with zoom, starting from 1 at zoom 1 and adding 2/9 per step.
		// At zoom 5.5 the scale is 2.
		Assert.Equal(1 + 2 * (zoom - 1) / 9, touch.localScale.x, 3);
		// The sound emitters' minimum distance follows half the visible width: orthographic size
		// is half the view's height, and multiplying by the aspect ratio turns it into half the
		// width.
		Assert.Equal(Camera.main.orthographicSize * Screen.width / Screen.height, StudioEventEmitter.MIN_DISTANCE, 2);

		Do("scroll -1");
		Host.Run(1.5f);
		Assert.True(point.GetComponent<SpriteRenderer>().enabled && bar.activeSelf && !icon.activeSelf && !exitIcon.enabled);
	}

	[Fact]
	public void TheContrastStretchFlickersOnTheBattleCamera()
	{
		var contrast = Camera.main.GetComponent<ContrastEnhance>();
		Assert.False(contrast.enabled);
		Camera.main.GetComponent<FlickerContrastStretch>().Flicker();
		// After 0.25 s the stretch is on and strong. By 0.65 s it has turned itself off.
		Host.Run(0.25f);
		Assert.True(contrast.enabled);
		Assert.True(contrast.intensity > 0.8f);
		Host.Run(0.4f);
		Assert.False(contrast.enabled);
	}
}
