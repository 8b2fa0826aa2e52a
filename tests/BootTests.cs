using ExitGames.Client.Photon;
using Rewired.UI.ControlMapper;
using TypeWriter;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>Boot — splash and story slides, title screen, main menu, scene changes and start-up visuals (BOOT-*).</summary>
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

    GameManager gm;
    Fader fader;
    GraphicRaycaster ray;
    MainMenu menu;
    GameObject fadeout, errorLog, startGame;
    Text title, text, logText, caption;

    // What every menu scene holds: "GameScripts" (GameManager and its PhotonView), an EventSystem, a canvas raycaster and the Fader's overlay.
    void Basics()
    {
        gm = Scenes.Scripts();
        gm.clickSFX = new AudioClip();
        ray = new GameObject("Canvas").AddComponent<GraphicRaycaster>();
        fader = new GameObject("Fader", typeof(Image)).AddComponent<Fader>();
    }

    void Title()
    {
        Basics();
        menu = new GameObject("Menu").AddComponent<MainMenu>();
        new GameObject("Begin Game").AddComponent<Button>().onClick.AddListener(menu.ExitTitleScreen);
        new GameObject("Bell Audio", typeof(AudioSource));
    }

    void Menu()
    {
        Basics();
        menu = new GameObject("Menu").AddComponent<MainMenu>();
        fadeout = new GameObject("Error Fadeout");
        errorLog = new GameObject("Error Log");
        startGame = new GameObject("Start Game");
        title = Txt("Error Title");
        text = Txt("Error Text");
        logText = Txt("Error Log Actual Text");
        new GameObject("Error OK").AddComponent<Button>().onClick.AddListener(menu.CloseErrorDialog);
        menu.scrollButtonObj = new GameObject("Scroll Up", typeof(Image));
        menu.scrollButton2Obj = new GameObject("Scroll Down", typeof(Image));
        menu.scrollButtonTextObj = Txt("Scroll Text").gameObject;
    }

    // A level as GameManager.Start and the Fader look it up; registered at no game build index, so the game itself is not set up.
    void Level()
    {
        Basics();
        caption = Txt("Load Text");
        new GameObject("Load Spinner");
        Scenes.Hud();
    }

    static Text Txt(string name) { return new GameObject(name).AddComponent<Text>(); }

    static GameObject Keep(string name)
    {
        var go = new GameObject(name);
        Object.DontDestroyOnLoad(go);
        return go;
    }

    static AudioSource Music()
    {
        var music = new GameObject("Music").AddComponent<AudioSource>();
        music.tag = "Audio";
        return music;
    }

    static SplashFader.SplashScreen Slide(float timer, params GameObject[] elements) { return new SplashFader.SplashScreen { timer = timer, elements = elements }; }

    static void Tap(string action)
    {
        RewiredInput.Press(action);
        Host.Step();
        RewiredInput.Release(action);
    }

    static void Tap(KeyCode key)
    {
        Host.Press(key);
        Host.Step();
        Host.Release(key);
    }

    static string Scene() { return SceneManager.GetActiveScene().name; }

    [Fact]
    public void SplashShowsEachScreenInTurnThenLoadsMainMenu()
    {
        SplashFader splash = null;
        GameObject logo = null, studio = null;
        Host.AddScene("MainMenu", null);
        Load("Splash", () =>
        {
            splash = new GameObject("Overlay", typeof(Image), typeof(AudioSource)).AddComponent<SplashFader>();
            splash.GetComponent<AudioSource>().clip = new AudioClip();
            splash.fadeSpeed = 2f;
            logo = new GameObject("Logo");
            studio = new GameObject("Studio");
            splash.splashScreens = new[] { Slide(1f, logo), Slide(1f, studio) };
        });
        var overlay = splash.GetComponent<Image>();
        Assert.Equal(1f, overlay.color.a);
        Assert.False(studio.activeSelf);
        Host.Run(1f);
        Assert.True(overlay.color.a <= 0f);
        Host.Run(1.5f);
        Assert.False(logo.activeSelf);
        Assert.True(studio.activeSelf);
        Assert.True(splash.GetComponent<AudioSource>().isPlaying);
        Tap(KeyCode.Space);
        Host.Run(0.5f);
        Assert.True(overlay.color.a <= 0.01f);
        Tap(KeyCode.Space);
        Host.Run(0.6f);
        Assert.Equal("MainMenu", Scene());
    }

    [Fact]
    public void StoryFirstVisitFinishesTheTextThenFadesToMainMenuOnPresses()
    {
        SplashFader story = null;
        Text line = null;
        Host.AddScene("MainMenu", null);
        Load("Story", () =>
        {
            story = new GameObject("Overlay", typeof(Image)).AddComponent<SplashFader>();
            story.fadeSpeed = 2f;
            story.sceneToLoad = "Credits";
            line = new GameObject("Line", typeof(Text), typeof(Typewriter)).GetComponent<Text>();
            line.text = new string('a', 600);
            story.splashScreens = new[] { Slide(1f, line.gameObject) };
        });
        Assert.Equal(1, PlayerPrefs.GetInt("story.txt"));
        Host.Run(5f);
        Assert.Equal("Story", Scene());
        Assert.InRange(line.text.Length, 1, 599);
        Tap(KeyCode.Space);
        Assert.Equal(600, line.text.Length);
        Tap(KeyCode.Space);
        Host.Run(1f);
        Assert.Equal("Story", Scene());
        Tap(KeyCode.Space);
        Host.Run(0.6f);
        Assert.Equal("MainMenu", Scene());
    }

    [Fact]
    public void TitleScreenAppliesTheSavedSettings()
    {
        PlayerPrefs.SetInt("quality.txt", 1);
        PlayerPrefs.SetInt("vsync.txt", 0);
        PlayerPrefs.SetFloat("globalAudio.txt", 0.9f);
        PlayerPrefs.SetInt("defaultRegion.txt", 1);
        Load("TitleScreen", Title);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(0.3f, AudioListener.volume, 3);
        Assert.Equal("Begin Game", EventSystem.current.currentSelectedGameObject.name);
        Assert.Equal("DontDestroyOnLoad", GameObject.Find("Bell Audio").scene.name);
        PhotonNetwork.ConnectToBestCloudServer("1");
        Assert.Equal(CloudRegionCode.asia, PhotonNetwork.networkingPeer.CloudRegion);
    }

    [Fact]
    public void TitleScreenSavesDefaultsForMissingOrBadSettings()
    {
        PlayerPrefs.SetInt("quality.txt", 5);
        QualitySettings.SetQualityLevel(0);
        QualitySettings.vSyncCount = 0;
        Load("TitleScreen", Title);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(2, PlayerPrefs.GetInt("quality.txt"));
        Assert.Equal(1, QualitySettings.vSyncCount);
        Assert.Equal(1, PlayerPrefs.GetInt("vsync.txt"));
        Assert.Equal(0.167f, AudioListener.volume, 3);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("globalAudio.txt"));
    }

    [Fact]
    public void LeavingTheTitleFlashesWhiteAndOpensTheStoryOnTheFirstVisit()
    {
        WhiteOut flash = null;
        Host.AddScene("Story", null);
        Load("TitleScreen", () =>
        {
            Title();
            flash = new GameObject("White").AddComponent<WhiteOut>();
            flash.image = flash.gameObject.AddComponent<Image>();
        });
        GameObject.Find("Begin Game").GetComponent<Button>().onClick.Invoke();
        Assert.True(flash.fadeIn);
        Host.Run(0.5f);
        Assert.Equal("Story", Scene());
        Assert.NotNull(GameObject.Find("Bell Audio"));
    }

    [Fact]
    public void LeavingTheTitleAfterTheStoryOpensMainMenu()
    {
        PlayerPrefs.SetInt("story.txt", 1);
        Host.AddScene("MainMenu", null);
        Load("TitleScreen", Title);
        menu.ExitTitleScreen();
        Host.Run(0.5f);
        Assert.Equal("MainMenu", Scene());
    }

    [Fact]
    public void EscapeOnTheTitleFadesToBlackAtTheFaderSpeedThenQuits()
    {
        Load("TitleScreen", Title);
        fader.fadeOutSpeed = 1f;
        Host.Run(0.5f);
        Assert.False(fader.GetComponent<Image>().enabled);
        Tap("Escape");
        Assert.False(EventSystem.current.sendNavigationEvents);
        Assert.False(ray.enabled);
        Host.Run(0.1f);
        Assert.False(Host.QuitRequested);
        Host.Run(0.1f);
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void MenuDropsLeftoverVoiceAndNetworkAndPlaysItsMusic()
    {
        PhotonVoiceRecorder mic = null;
        AudioSource music = null;
        PhotonNetwork.offlineMode = true;
        Load("TitleScreen", () =>
        {
            Title();
            mic = new GameObject("Voice", typeof(PhotonView), typeof(PhotonVoiceSpeaker)).AddComponent<PhotonVoiceRecorder>();
            mic.Transmit = true;
            music = Music();
        });
        Assert.True(mic.gameObject == null);
        Assert.False(mic.Transmit || mic.enabled);
        Assert.False(PhotonNetwork.connected);
        Assert.True(music.isPlaying);
        Assert.Equal("DontDestroyOnLoad", music.gameObject.scene.name);
    }

    [Fact]
    public void MenuMusicStopsWhenAmbientIsOffAndIsLeftAloneWhenThereAreTwo()
    {
        AudioSource music = null, second = null;
        PlayerPrefs.SetInt("ambientAudio.txt", 0);
        Host.AddScene("MainMenu", () => { Menu(); second = Music(); });
        Load("TitleScreen", () => { Title(); music = Music(); music.Play(); });
        Assert.False(music.isPlaying);
        PlayerPrefs.SetInt("ambientAudio.txt", 1);
        SceneManager.LoadScene("MainMenu");
        Host.Step();
        Assert.False(music.isPlaying || second.isPlaying);
        Assert.NotEqual("DontDestroyOnLoad", second.gameObject.scene.name);
    }

    [Fact]
    public void MainMenuShowsAStoredKickNoticeOnceAndOkClosesIt()
    {
        PlayerPrefs.SetInt("errorType.txt", 0);
        PlayerPrefs.SetString("errorTitle.txt", "Kicked");
        PlayerPrefs.SetString("errorText.txt", "The host removed you.");
        Load("MainMenu", Menu);
        Assert.True(fadeout.activeSelf);
        Assert.Equal("Error OK", EventSystem.current.currentSelectedGameObject.name);
        Assert.Equal("Kicked", title.text);
        Assert.Equal("The host removed you.", text.text);
        Assert.False(errorLog.activeSelf);
        Assert.False(menu.scrollButtonObj.GetComponent<Image>().enabled);
        Assert.False(PlayerPrefs.HasKey("errorType.txt") || PlayerPrefs.HasKey("errorTitle.txt") || PlayerPrefs.HasKey("errorText.txt"));
        GameObject.Find("Error OK").GetComponent<Button>().onClick.Invoke();
        Assert.False(fadeout.activeSelf);
        Assert.Same(startGame, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void LongNoticeGoesToTheScrollingLog()
    {
        PlayerPrefs.SetInt("errorType.txt", 1);
        PlayerPrefs.SetString("errorTitle.txt", "Disconnected");
        PlayerPrefs.SetString("errorText.txt", "Cause: timeout");
        Load("MainMenu", Menu);
        Assert.Equal("Cause: timeout", logText.text);
        Assert.False(text.gameObject.activeSelf);
        Assert.True(errorLog.activeSelf);
    }

    [Fact]
    public void FirstVisitToMainMenuWelcomesOnceThenSelectsStartGame()
    {
        Load("MainMenu", Menu);
        Assert.Equal(1, PlayerPrefs.GetInt("welcomeMessage.txt"));
        Assert.True(fadeout.activeSelf);
        Assert.StartsWith("Welcome to ", title.text);
        Assert.Contains("Game: v1.0 - Multiplayer: v1.0PC - 1/17/2017", logText.text);
        Assert.False(text.gameObject.activeSelf);
        SceneManager.LoadScene("MainMenu");
        Host.Step();
        Assert.False(fadeout.activeSelf);
        Assert.Same(startGame, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void EscapeClosesTheMenuDialogThenGoesBackToTheTitle()
    {
        Host.AddScene("TitleScreen", null);
        Load("MainMenu", Menu);
        Tap("Escape");
        Assert.False(fadeout.activeSelf);
        Assert.Same(startGame, EventSystem.current.currentSelectedGameObject);
        Host.Run(0.5f);
        Assert.Equal("MainMenu", Scene());
        Tap("Cancel");
        Assert.Equal(new[] { gm.clickSFX }, gm.GetComponent<AudioSource>().oneShots);
        Host.Run(0.5f);
        Assert.Equal("TitleScreen", Scene());
    }

    [Fact]
    public void MenuToALevelDropsMenuAudioAndFadesOutBeforeLoading()
    {
        GameObject background = null, bell = null;
        Host.AddScene("Lab", null);
        Load("SinglePlayer", () =>
        {
            Basics();
            background = Keep("BackgroundAudio");
            bell = Keep("Bell Audio");
        });
        Host.Run(0.5f);
        gm.LoadLevel("Lab");
        Host.Step();
        Assert.True(background == null);
        Assert.False(EventSystem.current.sendNavigationEvents);
        Assert.False(ray.enabled);
        Host.Run(0.1f);
        Assert.InRange(fader.GetComponent<Image>().color.a, 0.6f, 0.8f);
        Assert.Equal("SinglePlayer", Scene());
        Host.Run(0.2f);
        Assert.Equal("Lab", Scene());
        Assert.True(bell == null);
    }

    [Fact]
    public void LeavingALevelForMainMenuClearsTheLoadoutAndErasesTheTilesOnce()
    {
        Host.AddScene("MainMenu", null);
        PhotonNetwork.offlineMode = true;
        Load("Lab", Level);
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "ew", "Knife" }, { "ea", "Bullets" }, { "eh", "Aid" }, { "chr", 2 } });
        gm.LoadLevel("MainMenu");
        Assert.Equal(new object[] { "chr" }, PhotonNetwork.player.customProperties.Keys);
        Host.Run(0.5f);
        Assert.Equal("MainMenu", Scene());
        Assert.Equal(1, SpriteTile.Tile.s_Erasures);
    }

    [Fact]
    public void LevelCaptionStaysUntilTheManagerIsSetUpThenTheOverlayFadesOut()
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("Offline");
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "Level", "Lab" }, { "TileLevel", "enkindle" }, { "dif", 1 }, { "chr", 0 } });
        Load("Outside", () => { Level(); Scenes.Level(gm, "enkindle", "Mason2"); });
        GameObject spinner = GameObject.Find("Load Spinner");
        Assert.Equal("Loading <color=yellow>Lab</color>\non <color=yellow>Hard</color>", caption.text);
        Host.Run(2f);
        Assert.False(gm.firstTimeSetupDone);
        Assert.True(caption.gameObject.activeSelf && spinner.activeSelf);
        Assert.Equal(1f, fader.GetComponent<Image>().color.a);
        Host.AddScene("Title", null);
        Host.AddScene("Lab", () => { Level(); Scenes.Level(gm, "enkindle", "Mason2"); });
        SceneManager.LoadScene("Lab");
        Host.Run(1.1f);
        Assert.True(gm.firstTimeSetupDone);
        Assert.False(caption.gameObject.activeSelf || GameObject.Find("Load Spinner") != null);
        Host.Run(0.3f);
        Assert.False(fader.GetComponent<Image>().enabled);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EscapeLeavesSimpleScenesDirectly()
    {
        Host.AddScene("StoryEnd", () => { Basics(); new GameObject("Esc", typeof(EscapePressed)); });
        Host.AddScene("StoryMenu", () =>
        {
            Basics();
            new GameObject("Esc", typeof(EscapePressed));
            var slides = new GameObject("Overlay", typeof(Image)).AddComponent<SplashFader>();
            slides.splashScreens = new[] { Slide(10f) };
            slides.sceneToLoad = "Credits";
        });
        Host.AddScene("Credits", () => { Basics(); new GameObject("Esc", typeof(EscapePressed)); });
        Host.AddScene("MainMenu", null);
        Host.Start("StoryEnd");
        foreach (string next in new[] { "StoryMenu", "Credits", "MainMenu" })
        {
            var clicks = gm.GetComponent<AudioSource>().oneShots;
            Tap("Escape");
            Host.Step();
            Assert.Equal(next, Scene());
            Assert.Single(clicks);
        }
    }

    [Fact]
    public void ControllerRemapSceneHidesTheOldControlsAndOpensTheMapper()
    {
        ControlMapper mapper = null;
        GameObject[] old = null;
        Load("ControllerRemap", () =>
        {
            new GameObject("Remap", typeof(ControllerRemapMenu));
            mapper = new GameObject("ControlMapper").AddComponent<ControlMapper>();
            old = new[] { new GameObject("Back to Main"), new GameObject("ControllerDiagramXB1"), new GameObject("B Button") };
        });
        Assert.True(mapper.isOpen);
        Assert.All(old, o => Assert.False(o.activeSelf));
    }

    [Fact]
    public void FaderHoldsAHandedLoadUntilItsFadeEnds()
    {
        Host.AddScene("Credits", null);
        Load("Options", Basics);
        var pad = RewiredInput.ConnectJoystick();
        gm.VibrateController(5f, 1f, 1f);
        Host.Run(0.35f);
        var overlay = fader.GetComponent<Image>();
        float alpha = overlay.color.a;
        var load = SceneManager.LoadSceneAsync("Credits");
        load.allowSceneActivation = false;
        fader.LoadAsync(load);
        Host.Step();
        Assert.True(overlay.color.a > alpha);
        Assert.Equal("Options", Scene());
        Host.Run(0.3f);
        Assert.True(load.isDone);
        Assert.Equal("Credits", Scene());
        Assert.Equal(0f, RewiredInput.Vibration(pad, 0));
    }
}
