// The start: does the Unity player's part and no more. It registers the scenes with the objects they hold
// (by the names the game's code finds them), loads the first scene, "Splash", and runs the frame loop until
// the game quits or the time limit passes, printing the game's log.
using System;
using System.Globalization;
using UnityEngine;
using UnityStandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30f;
        Host.Echo = true;
        Host.Reset(null);
        Scenes.Register();
        Host.Start("Splash");
        Host.Run(seconds);
        PlayerPrefs.Save();
        Console.WriteLine(Host.QuitRequested ? "The game quit." : "Time limit reached; the active scene is " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ".");
        return 0;
    }
}
