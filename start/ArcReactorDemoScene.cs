// The ArcReactorDemo scene: the ArcReactor asset's demo scripts, seen from the side (the launchers fire along +x):
// the gun with three launchers that keys pick and the mouse button fires, the auto shooter, the shooter that aims at
// the end of a letter's arc, the orbit sphere with the camera that follows it, and the teleport zone with a drifter
// that enters it. What an arc hits reports the hit (ArcReactorDemo_touchTest).
using UnityEngine;

public static class ArcReactorDemoScene
{
	public static void Build()
	{
		Make.MainCamera(10);

		Target("Target", new Vector3(8, 4, 0), new Vector3(1, 6, 1));
		var gun = Make.Component<ArcReactorDemoGunController>("Gun");
		gun.transform.position = new Vector3(-8, 4, 0);
		gun.launchers = new[] { Launcher("Launcher1", gun.transform, 2), Launcher("Launcher2", gun.transform, 0), Launcher("Launcher3", gun.transform, -2) };
		gun.rechargeRate = 1;

		Target("AutoTarget", new Vector3(8, -1, 0), new Vector3(1, 2, 1));
		var auto = Make.Component<ArcReactorDemoAutoShooter>("AutoShooter");
		auto.transform.position = new Vector3(-8, -1, 0);
		auto.launchers = new[] { Launcher("AutoLauncher1", auto.transform, 0.5f), Launcher("AutoLauncher2", auto.transform, -0.5f) };

		var letter = Make.Component<ArcReactor_Arc>("LetterA");
		letter.shapeTransforms = new[] { Make.Object("LetterStart", null, new Vector3(2, -4, 0)).transform,
			Make.Object("LetterTop", null, new Vector3(3, -2, 0)).transform, Target("LetterEnd", new Vector3(4, -4, 0), new Vector3(0.5f, 0.5f, 0.5f)).transform };
		var shooter = Make.Component<ArcReactorDemoScene2Shooter>("Scene2Shooter");
		shooter.aLetter = letter;
		shooter.aLauncher = Launcher("LetterLauncher", shooter.transform, 0);
		shooter.aLauncher.transform.position = new Vector3(-2, -3, 0);
		shooter.period = 1;

		var sphere = Make.Object("OrbitSphere");
		Make.Sprite(sphere);
		var orbit = sphere.AddComponent<ArcReactorDemoOrbitSphere>();
		orbit.center = new Vector3(-6, -5, 0);
		orbit.radius = 2;
		orbit.angularSpeed = 90;
		sphere.transform.position = new Vector3(-6, -5, 2);
		var followCamera = Make.Object("FollowCamera", null, new Vector3(-6, -2, -6));
		followCamera.AddComponent<Camera>();
		followCamera.AddComponent<ArcReactorDemo_FollowCamera>().followTransform = sphere.transform;

		var zone = Make.Object("TeleportZone", null, new Vector3(8, -8, 0));
		var trigger = zone.AddComponent<BoxCollider>();
		trigger.size = new Vector3(1, 2, 2);
		trigger.isTrigger = true;
		zone.AddComponent<ArcReactorDemoTeleportZone>().teleportTo = new Vector3(-8, -8, 0);
		var drifter = Make.Object("Drifter", null, new Vector3(-8, -8, 0));
		Make.Sprite(drifter);
		drifter.AddComponent<SphereCollider>().radius = 0.5f;
		var body = drifter.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.velocity = new Vector3(4, 0, 0);
	}

	// A launcher aimed along +x, whose arc shows (a blank sprite) from the launcher for its lifetime.
	static ArcReactor_Launcher Launcher(string name, Transform parent, float y)
	{
		var launcher = Make.Component<ArcReactor_Launcher>(name, parent);
		launcher.transform.localPosition = new Vector3(0, y, 0);
		launcher.transform.rotation = Quaternion.LookRotation(Vector3.right);
		launcher.distance = 30;
		ArcReactor_Arc arc = null;
		Host.Assets(() =>
		{
			arc = Make.Component<ArcReactor_Arc>(name + "Arc");
			Make.Sprite(arc.gameObject);
			arc.lifetime = 0.5f;
		});
		launcher.arcPrefab = arc;
		return launcher;
	}

	// What the arcs hit: a 3D box that reports each touch.
	static GameObject Target(string name, Vector3 position, Vector3 size)
	{
		var go = Make.Object(name, null, position);
		Make.Sprite(go);
		go.AddComponent<BoxCollider>().size = size;
		go.AddComponent<ArcReactorDemo_touchTest>();
		return go;
	}
}
