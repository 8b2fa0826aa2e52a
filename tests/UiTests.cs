using ProgressBar;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>UI — widgets and small components (UI-*).</summary>
public class UiTests : HostTest
{
    [Fact]
    public void DropdownOpenFlagFollowsSelectionAtEndOfFrameAndHoverAtOnce()
    {
        AmISelected flag = null;
        Load("Options", () =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            flag = new GameObject("Dropdown").AddComponent<AmISelected>();
        });
        EventSystem.current.SetSelectedGameObject(flag.gameObject);
        Host.Step();
        Assert.True(flag.selected);
        EventSystem.current.SetSelectedGameObject(null);
        Host.Step();
        Assert.False(flag.selected);
        flag.OnPointerEnter(null);
        Assert.True(flag.pointerOnMe);
        flag.OnPointerExit(null);
        Assert.False(flag.pointerOnMe);
    }

    [Fact]
    public void HideOnPlatformHidesOnlyForSteam()
    {
        GameObject steam = null, store = null;
        Load("MainMenu", () =>
        {
            steam = new GameObject("Store Button");
            steam.AddComponent<HideOnPlatform>().steam = true;
            store = new GameObject("Xbox Button");
            store.AddComponent<HideOnPlatform>().xbox = true;
        });
        Assert.False(steam.activeSelf);
        Assert.True(store.activeSelf);
    }

    [Fact]
    public void AlertTextFadesInHoldsAndFadesOut()
    {
        UITextFader fader = null;
        Load("Lab", () => fader = new GameObject("Alert Text", typeof(Text)).AddComponent<UITextFader>());
        Assert.Equal(0f, fader.text.color.a);
        fader.FadeIn("Wave 2", 2f);
        Host.Run(1.05f);
        Assert.Equal("Wave 2", fader.text.text);
        Assert.True(fader.text.color.a >= 1f);
        Host.Run(1.9f);
        Assert.True(fader.text.enabled);
        Assert.True(fader.text.color.a >= 1f);
        Host.Run(1.2f);
        Assert.False(fader.text.enabled);
    }

    [Fact]
    public void AlertTextWithoutTextHidesItself()
    {
        GameObject go = null;
        Load("Lab", () => go = new GameObject("Alert").AddComponent<UITextFader>().gameObject);
        Assert.False(go.activeSelf);
    }

    [Fact]
    public void RandomTipReplacesLineBreakTags()
    {
        Text tip = null;
        Load("Credits", () =>
        {
            tip = new GameObject("Tip").AddComponent<Text>();
            var switcher = new GameObject("Tips").AddComponent<UITextSwitcher>();
            switcher.text = new[] { "Reload<BR>often" };
            switcher.textUI = tip;
        });
        Assert.Equal("Reload\noften", tip.text);
    }

    [Fact]
    public void SpriteFlipbookShowsNextFrameEverySpeedSeconds()
    {
        Image image = null;
        var frames = new[] { new Sprite(), new Sprite(), new Sprite() };
        Load("Lab", () =>
        {
            image = new GameObject("Spinner").AddComponent<Image>();
            image.gameObject.AddComponent<AnimateUI>().frames = frames;
        });
        Assert.Same(frames[1], image.sprite);
        Host.Run(0.25f);
        Assert.Same(frames[2], image.sprite);
        Host.Run(0.25f);
        Assert.Same(frames[0], image.sprite);
    }

    [Fact]
    public void RadialProgressEasesToValueAndCompletesOnce()
    {
        ProgressRadialBehaviour bar = null;
        Text label = null;
        int completed = 0;
        Load("Lab", () =>
        {
            bar = new GameObject("Progress", typeof(Image)).AddComponent<ProgressRadialBehaviour>();
            label = new GameObject("Label").AddComponent<Text>();
            Set(bar, "m_AttachedText", label);
            bar.ProgressSpeed = 1f;
            bar.TriggerOnComplete = true;
            var done = new ProgressBar.Utils.OnCompleteEvent();
            done.AddListener(() => completed++);
            Set(bar, "OnCompleteMethods", done);
        });
        bar.Value = 50f;
        Host.Run(0.25f);
        Assert.Equal(0.25f, bar.GetComponent<Image>().fillAmount, 1);
        bar.IncrementValue(80f);
        Host.Run(1f);
        Assert.Equal(1f, bar.GetComponent<Image>().fillAmount);
        Assert.Equal("100 %", label.text);
        Assert.Equal(1, completed);
        bar.DecrementValue(150f);
        Host.Run(1.1f);
        Assert.Equal(0f, bar.GetComponent<Image>().fillAmount);
    }

    [Fact]
    public void AnimatorSpeedIsSetBeforeAutoDestroyReadsIt()
    {
        GameObject blast = null;
        Load("Lab", () =>
        {
            blast = new GameObject("Blast");
            var animator = blast.AddComponent<Animator>();
            animator.stateInfo = new AnimatorStateInfo { length = 1f };
            blast.AddComponent<AnimationConfig>().speed = 2f;
            blast.AddComponent<AnimationAutoDestroy>().delay = 0.25f;
        });
        Assert.Equal(2f, blast.GetComponent<Animator>().speed);
        Host.Run(0.7f);
        Assert.False(blast == null);
        Host.Run(0.1f);
        Assert.True(blast == null);
    }

    [Fact]
    public void FogFilterFeedsItsMaterialAndBlits()
    {
        CameraFilterPack_3D_Fog_Smoke fog = null;
        var matrix = new Texture2D();
        Host.AddResource("CameraFilterPack_3D_Matrix1", matrix);
        Load("Lab", () =>
        {
            var cam = new GameObject("Main Camera").AddComponent<Camera>();
            cam.farClipPlane = 500f;
            fog = cam.gameObject.AddComponent<CameraFilterPack_3D_Fog_Smoke>();
            fog.SCShader = Shader.Find("CameraFilterPack/3D_Fog_Smoke");
            fog.MatrixSpeed = 1.5f;
        });
        Call(fog, "OnRenderImage", new RenderTexture { width = 640, height = 360 }, new RenderTexture());
        var material = Get<Material>(fog, "SCMaterial");
        Assert.Equal(3f, material.floats["_MatrixSpeed"]);
        Assert.Equal(2f, material.floats["_FarCamera"]);
        Assert.Same(matrix, material.textures["_MainTex2"]);
        Assert.Equal(DepthTextureMode.Depth, fog.GetComponent<Camera>().depthTextureMode);
        fog.enabled = false;
        Assert.True(material == null);
    }

    [Fact]
    public void DemoCameraOrbitsTheOriginLookingAtIt()
    {
        Transform cam = null;
        Load("Demo", () => cam = new GameObject("Camera").AddComponent<SENBDLCameraAnimation>().transform);
        Host.Run(1f);
        float distance = cam.position.magnitude;
        Assert.InRange(distance, 15f, 50f);
        Assert.True((cam.forward + cam.position / distance).magnitude < 0.01f);
    }

    [Fact]
    public void DecalGrowsThenFadesAndIsDestroyed()
    {
        SpriteExpander decal = null;
        Load("Lab", () =>
        {
            decal = new GameObject("Blood Pool", typeof(SpriteRenderer)).AddComponent<SpriteExpander>();
            decal.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
            decal.newScale = new Vector3(1f, 1f, 1f);
            decal.timeTilFadeout = 1f;
            decal.fadeSpeed = 1f;
        });
        Host.Run(0.5f);
        Assert.InRange(decal.transform.localScale.x, 0.2f, 0.95f);
        Host.Run(1f);
        Assert.InRange(decal.GetComponent<SpriteRenderer>().color.a, 0.01f, 0.99f);
        Host.Run(1f);
        Assert.True(decal == null);
    }

    [Fact]
    public void GamepadHintShowsOnlyWhileAJoystickIsPluggedIn()
    {
        GameObject hint = null;
        Load("MainMenu", () => hint = new GameObject("Gamepad Hint", typeof(GamePadUI)));
        Assert.False(hint.activeSelf);
        var pad = RewiredInput.ConnectJoystick();
        Assert.True(hint.activeSelf);
        RewiredInput.DisconnectJoystick(pad);
        Assert.False(hint.activeSelf);
        pad = RewiredInput.ConnectJoystick();
        Object.Destroy(hint);
        Host.Step();
        RewiredInput.DisconnectJoystick(pad);
        Assert.True(hint.activeSelf);
    }

    [Fact]
    public void SteamLayoutMovesTheElementKeepingItsDepth()
    {
        Transform steam = null, store = null;
        Load("MainMenu", () =>
        {
            var moved = new GameObject("Quit Button", typeof(Button)).AddComponent<RepositionOnPlatform>();
            moved.transform.localPosition = new Vector3(1f, 2f, 5f);
            moved.steam = true;
            moved.steamX = 40f;
            moved.steamY = -80f;
            steam = moved.transform;
            store = new GameObject("Store Button").AddComponent<RepositionOnPlatform>().transform;
            store.localPosition = new Vector3(1f, 2f, 5f);
        });
        Assert.Equal(new Vector3(40f, -80f, 5f), steam.localPosition);
        Assert.Equal(new Vector3(1f, 2f, 5f), store.localPosition);
    }

    [Fact]
    public void CanvasReferenceResolutionFollowsTheCameraAspect()
    {
        Camera cam = null;
        CanvasScaler hud = null, map = null, remap = null;
        Load("Lab", () =>
        {
            cam = new GameObject("Main Camera").AddComponent<Camera>();
            hud = new GameObject("HUD").AddComponent<CanvasScaler>();
            map = new GameObject("Map Canvas").AddComponent<CanvasScaler>();
            map.tag = "Map";
            remap = new GameObject("Canvas").AddComponent<CanvasScaler>();
            remap.transform.SetParent(new GameObject("ControlMapper").transform);
            new GameObject("UI Scaler").AddComponent<ScaleCanvas>();
        });
        Assert.Equal(new Vector2(1280f, 720f), hud.referenceResolution);
        cam.aspect = 2.4f;
        Host.Step();
        Assert.Equal(new Vector2(1920f, 1080f), hud.referenceResolution);
        cam.aspect = 32f / 9f;
        Host.Step();
        Assert.Equal(new Vector2(2560f, 1440f), hud.referenceResolution);
        Assert.Equal(new Vector2(800f, 600f), map.referenceResolution);
        Assert.Equal(new Vector2(800f, 600f), remap.referenceResolution);
    }

    [Fact]
    public void TypeProxyRestartsItsTypewriter()
    {
        Text line = null;
        TypeProxy proxy = null;
        Load("Splash", () =>
        {
            line = new GameObject("Caption").AddComponent<Text>();
            line.text = "Day one";
            line.gameObject.AddComponent<TypeWriter.Typewriter>();
            proxy = new GameObject("Screen 1").AddComponent<TypeProxy>();
            proxy.typeWriter = line.gameObject;
        });
        Host.Run(1f);
        Assert.Equal("Day one", line.text);
        proxy.StartMessage();
        Assert.Equal("", line.text);
        Host.Run(0.1f);
        Assert.InRange(line.text.Length, 1, 6);
    }

    [Fact]
    public void BloodSplatTurnsToBloodFadesAndGoesAfterTwoSeconds()
    {
        _2dxFX_Blood blood = null;
        Load("Lab", () =>
        {
            blood = new GameObject("Splat").AddComponent<_2dxFX_Blood>();
            blood.Blood = 1f;
            var fx = blood.gameObject.AddComponent<BloodFXSpriteAnimate>();
            fx.bloodDistortionSpeed = 2f;
            fx.turnToBloodSpeed = 0.3f;
        });
        Host.Run(1f);
        Assert.InRange(blood.TurnToBlood, 0.29f, 0.32f);
        Assert.Equal(0f, blood.Blood);
        Assert.InRange(blood._Alpha, 0.58f, 0.62f);
        Host.Run(0.9f);
        Assert.Equal(0.43f, blood.TurnToBlood);
        Assert.False(blood == null);
        Host.Run(0.1f);
        Assert.True(blood == null);
    }
}
