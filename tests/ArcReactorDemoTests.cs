using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ArcReactorDemoTests : EngineTest
{
	public ArcReactorDemoTests() { Host.LoadScene("ArcReactorDemo"); }

	static ArcReactor_Launcher Launcher(string name) { return Find(name).GetComponent<ArcReactor_Launcher>(); }

	[Fact]
	public void ShootersFireAndTheTouchTestReportsTheHit()
	{
		var log = new List<string>();
		var output = Debug.output;
		Debug.output = log.Add;
		try
		{
			ConsoleScreen.Execute("key 2");
			Assert.Equal(1, Find("Gun").GetComponent<ArcReactorDemoGunController>().selectedLauncher);
			ConsoleScreen.Execute("tap 0 0");
			Assert.Null(Launcher("Launcher1").lastHit);
			Assert.Equal("Target", Launcher("Launcher2").lastHit.raycastHit.collider.name);
			Assert.Contains(new Vector3(7.5f, 4, 0).ToString(), log);

			// Recharging: a second press within rechargeRate does not fire; after it, it does.
			ConsoleScreen.Execute("key 3");
			ConsoleScreen.Execute("tap 0 0");
			Assert.Null(Launcher("Launcher3").lastHit);
			ConsoleScreen.Execute("wait 1");
			ConsoleScreen.Execute("tap 0 0");
			Assert.True(Vector3.Distance(new Vector3(7.5f, 2, 0), Launcher("Launcher3").lastHit.raycastHit.point) < 1e-4f);

			// The auto shooter fires on its own; the letter shooter aims at the letter's end once a period.
			ConsoleScreen.Execute("wait 3");
			Assert.True(Launcher("AutoLauncher1").lastHit != null || Launcher("AutoLauncher2").lastHit != null);
			Assert.Equal("LetterEnd", Launcher("LetterLauncher").lastHit.raycastHit.collider.name);
			Assert.InRange(log.FindAll(l => l == new Vector3(3.75f, -4, 0).ToString()).Count, 4, 5);
		}
		finally { Debug.output = output; }
	}

	[Fact]
	public void OrbitFollowAndTeleportMoveWhatTheyShould()
	{
		Host.Run(1);
		// A quarter turn a second, in the XZ plane around the centre, at the sphere's own height.
		Vector3 sphere = At("OrbitSphere");
		Assert.True(Vector3.Distance(sphere, new Vector3(-4, -5, 0)) < 0.1f);
		Vector3 look = Find("FollowCamera").transform.forward;
		Assert.True(Vector3.Angle(look, sphere - At("FollowCamera")) < 1f);

		// The drifter enters the zone near x 7 after about 3.75 s and is moved back to the start.
		Host.Run(2.6f);
		Assert.True(At("Drifter").x > 6);
		Host.Run(0.3f);
		Assert.True(At("Drifter").x < -7);
		Assert.Equal(-8, At("Drifter").y);
	}
}
