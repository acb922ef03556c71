// The scene registry: each scene's builder, under the name SceneStateManager's fields give it, and the project's
// layer names (Unity's tag manager).
using UnityEngine;

public static class Scenes
{
	public const string MainMenu = "MainMenu", Lobby = "Lobby", Game = "Game", Campaign = "Campaign";

	/// <summary>The scene the program starts in when it is given none.</summary>
	public static string First = MainMenu;

	static readonly string[] layers = { "Ship0", "Ship1", "Ship2", "Ship3", "Bullet0", "Bullet1", "Bullet2", "Bullet3", "Terrain", "MovementBlocker", "Background", "MapGraphics", "Zone", "Ordnance", "Strikecraft", "StrikecraftShot", "Cloud" };

	public static void Register()
	{
		for (int i = 0; i < layers.Length; i++) LayerMask.SetName(8 + i, layers[i]);
		Host.RegisterScene(MainMenu, MainMenuScene.Build);
		Host.RegisterScene(Lobby, LobbyScene.Build);
		Host.RegisterScene(Game, GameScene.Build);
		Host.RegisterScene(Campaign, CampaignScene.Build);
		Host.RegisterScene("Steering", SteeringScene.Build);
		Host.RegisterScene("ArcReactorDemo", ArcReactorDemoScene.Build);
	}
}
