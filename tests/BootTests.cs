using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>Boot — title screen, scene changes and start-up visuals (BOOT-*).</summary>
public class BootTests : HostTest
{
    [Fact]
    public void WhiteFlashRisesFromClearToOpaqueAndIgnoresRepeatedStart()
    {
        WhiteOut flash = null;
        Load("TitleScreen", () =>
        {
            flash = new GameObject("WhiteOut").AddComponent<WhiteOut>();
            flash.image = flash.gameObject.AddComponent<Image>();
            flash.fadeSpeed = 2f;
        });
        flash.Enable();
        Assert.Equal(0f, flash.image.color.a);
        Host.Run(0.25f);
        Assert.InRange(flash.image.color.a, 0.45f, 0.55f);
        flash.Enable();
        Assert.InRange(flash.image.color.a, 0.45f, 0.55f);
        Host.Run(0.3f);
        Assert.True(flash.image.color.a >= 1f);
        Assert.False(flash.fadeIn);
    }

    [Fact]
    public void KeptObjectSurvivesTheNextSceneLoad()
    {
        GameObject music = null, logo = null;
        Host.AddScene("MainMenu", () => new GameObject("Menu"));
        Load("TitleScreen", () =>
        {
            music = new GameObject("Music", typeof(DontDestroyMeOnLoad));
            logo = new GameObject("Logo");
        });
        SceneManager.LoadScene("MainMenu");
        Host.Step();
        Assert.True(logo == null);
        Assert.False(music == null);
        Assert.NotNull(GameObject.Find("Menu"));
    }

    [Fact]
    public void BusyIconRestartsClearPulsesForItsTimeThenFadesOut()
    {
        Image icon = null;
        Load("Options", () => icon = new GameObject("Loading Icon", typeof(Image), typeof(LoadingIcon)).GetComponent<Image>());
        Assert.Equal(0f, icon.color.a);
        var busy = icon.GetComponent<LoadingIcon>();
        busy.Enable(1f);
        Host.Run(0.5f);
        busy.Enable(2.5f);
        Assert.Equal(0f, icon.color.a);
        Host.Run(1f);
        Assert.InRange(icon.color.a, 0.9f, 1.05f);
        Host.Run(1f);
        Assert.InRange(icon.color.a, -0.05f, 0.1f);
        Host.Run(0.75f);
        Assert.InRange(icon.color.a, 0.05f, 0.4f);
        Host.Run(1f);
        Assert.InRange(icon.color.a, -0.05f, 0.02f);
    }
}
