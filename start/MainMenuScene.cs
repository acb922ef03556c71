// The MainMenu scene: its objects, wired as the scene holds them.
using UnityEngine;

public static class MainMenuScene
{
	public static void Build()
	{
		Make.MainCamera();
		Make.SceneState(true);
	}
}
