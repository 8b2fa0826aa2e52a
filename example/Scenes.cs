// The scenes of the build settings, made as the editor's scene files would hold them: the objects, names,
// components and inspector fields that the game's code looks up.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

public static class Scenes
{
    public static void Register()
    {
        Host.AddScene("Splash", Splash);
    }

    /// <summary>The first scene: the game's scripts, the Steam objects and the splash slide show.</summary>
    static void Splash()
    {
        var scripts = new GameObject("GameScripts");
        var gameManager = scripts.AddComponent<GameManager>();
        gameManager.photonView = scripts.AddComponent<PhotonView>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("SteamManager").AddComponent<SteamManager>();
        new GameObject("SteamScript").AddComponent<SteamScript>();
        new GameObject("SteamStatsAndAchievements").AddComponent<SteamStatsAndAchievements>();
        new GameObject("SteamInventoryService").AddComponent<SteamInventoryService>();

        var logo = new GameObject("Logo", typeof(Image));
        var intro = new GameObject("Intro Text", typeof(Text));
        intro.GetComponent<Text>().text = "A co-op survival game.";
        intro.AddComponent<TypeWriter.Typewriter>();
        var splash = new GameObject("Splash Image", typeof(Image), typeof(AudioSource));
        splash.AddComponent<SplashFader>().splashScreens = new[]
        {
            new SplashFader.SplashScreen { elements = new[] { logo }, timer = 2f },
            new SplashFader.SplashScreen { elements = new[] { intro }, timer = 3f },
        };
    }
}
