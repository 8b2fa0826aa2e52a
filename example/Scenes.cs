// The scenes of the build settings, made as the editor's scene files would hold them: the objects, names,
// components and inspector fields that the game's code looks up.
using UnityEngine;
using UnityStandIn;

public static class Scenes
{
    public static void Register()
    {
        Host.AddScene("Splash", Splash);
    }

    static void Splash()
    {
        new GameObject("GameScripts");
        new GameObject("SteamManager").AddComponent<SteamManager>();
        new GameObject("SteamScript").AddComponent<SteamScript>();
        new GameObject("SteamStatsAndAchievements");
        new GameObject("SteamInventoryService");
        new GameObject("Splash Image");
    }
}
