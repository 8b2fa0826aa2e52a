using System.IO;
using Steamworks;
using UnityStandIn;
using UnityEngine;
using Xunit;

/// <summary>Platform — the Steam launch gate and start-up clean-up (BOOT-1, BOOT-16).</summary>
public class PlatformTests : HostTest
{
    [Fact]
    public void SteamGateNamesThePlayerWhenTheGameIsOwned()
    {
        SteamApps.s_Owned = true;
        Load("TitleScreen", () => new GameObject("Steam").AddComponent<SteamScript>());
        string persona = SteamFriends.GetPersonaName();
        Assert.False(Host.QuitRequested);
        Assert.Equal(System.Math.Min(15, persona.Length), PhotonNetwork.player.name.Length);
        Assert.StartsWith(PhotonNetwork.player.name, persona);
    }

    [Fact]
    public void SteamGateQuitsWhenTheGameIsNotOwned()
    {
        Load("TitleScreen", () => new GameObject("Steam").AddComponent<SteamScript>());
        Assert.True(Host.QuitRequested);
        Assert.Equal("", PhotonNetwork.player.name);
    }

    [Fact]
    public void SteamGateDeletesAnAppIdFileAndQuits()
    {
        SteamApps.s_Owned = true;
        File.WriteAllText("steam_appid.txt", "0");
        Load("TitleScreen", () => new GameObject("Steam").AddComponent<SteamScript>());
        Assert.False(File.Exists("steam_appid.txt"));
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void StartUpClearsStoredNotices()
    {
        string[] keys = { "welcomeMessage.txt", "errorType.txt", "errorTitle.txt", "errorText.txt" };
        foreach (string key in keys) PlayerPrefs.SetString(key, "1");
        PlayerPrefs.SetInt("quality.txt", 1);
        Load("Splash", () => new GameObject("Cleanup").AddComponent<ErrorCleanup>());
        foreach (string key in keys) Assert.False(PlayerPrefs.HasKey(key));
        Assert.True(PlayerPrefs.HasKey("quality.txt"));
    }
}
