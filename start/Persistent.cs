// The objects that live across scene loads (DontDestroyOnLoad). Every scene holds them, as the game's scenes each
// hold the persistent prefab; a copy that finds one already alive removes itself in its Awake.
using UnityEngine;

public static class Persistent
{
	public static void Build()
	{
		Make.Component<GameSetupData>("GameSetupData");
		Make.Component<SoundConfig>("SoundConfig");
	}
}
