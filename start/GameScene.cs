// The Game scene: its objects, wired as the scene holds them.
using UnityEngine;

public static class GameScene
{
	public static void Build()
	{
		Make.MainCamera();
		Make.SceneState(false);
	}
}
