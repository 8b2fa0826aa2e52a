using System;
using System.Linq;
using ExitGames.Client.Photon;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>SET — settings screens.</summary>
public class SettingsTests : HostTest
{
    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        if (parent) go.transform.SetParent(parent);
        return go;
    }

    static T W<T>(string name, Transform parent = null) where T : Component { return Make(name, parent, typeof(T)).GetComponent<T>(); }

    // Any scene object by name, hidden ones included.
    static GameObject Obj(string name) { return GameObject.Live(false).Last(g => g.name == name); }

    static T Find<T>(string name) { return Obj(name).GetComponent<T>(); }

    static GameManager GM { get { return UnityEngine.Object.FindObjectOfType<GameManager>(); } }

    static void Tap(string action)
    {
        RewiredInput.Press(action);
        Host.Step();
        RewiredInput.Release(action);
    }

    // What every scene with the game manager holds: event system, "GameScripts", fader, busy icon.
    static GameManager Scripts()
    {
        var gm = Scenes.Scripts();
        gm.clickSFX = new AudioClip();
        new GameObject("Fader", typeof(Image), typeof(Fader));
        new GameObject("Load Text", typeof(Text));
        new GameObject("Loading Icon", typeof(Image), typeof(LoadingIcon));
        Host.AddScene("MainMenu", () => new GameObject("Menu"));
        return gm;
    }

    static readonly string[] SliderNames = { "BrightnessSlider", "VoiceSlider", "VolumeSlider", "TurnSlider" };
    static readonly float[] Defaults = { 0.03f, 1f, 0.5f, 0.35f };

    static float[] Sliders() { return SliderNames.Select(n => Find<Slider>(n).value).ToArray(); }

    static float[] Saved() { return new[] { "brightness.txt", "voiceAudio.txt", "globalAudio.txt", "turnSensitivity.txt" }.Select(k => PlayerPrefs.GetFloat(k)).ToArray(); }

    // The widgets both options screens share; the quality dropdown reports when its list is open.
    static void Widgets(Transform parent)
    {
        foreach (string n in SliderNames) W<Slider>(n, parent);
        foreach (string n in new[] { "AmbientAudioToggle", "FullscreenToggle", "VSyncToggle" }) W<Toggle>(n, parent);
        W<Dropdown>("ResolutionDropdown", parent);
        W<Dropdown>("QualityDropdown", parent).gameObject.AddComponent<AmISelected>();
    }

    // The main menu's "Options" scene, its widgets wired to the screen as in the inspector.
    static Options Menu()
    {
        Options o = null;
        Load("Options", () =>
        {
            Scripts();
            new GameObject("Load Screen");
            new GameObject("Music", typeof(AudioSource)).tag = "Audio";
            o = new GameObject("Options").AddComponent<Options>();
            Widgets(null);
            W<Dropdown>("CharacterDropdown").onValueChanged.AddListener(o.InitiateDefaultCharacterChange);
            W<Dropdown>("RegionDropdown").onValueChanged.AddListener(o.InitiateDefaultRegion);
            Find<Slider>("BrightnessSlider").onValueChanged.AddListener(o.InitiateBrightnessChange);
            Find<Slider>("VoiceSlider").onValueChanged.AddListener(o.InitiateVoiceAudioChange);
            Find<Slider>("VolumeSlider").onValueChanged.AddListener(o.InitiateGlobalAudioChange);
            Find<Slider>("TurnSlider").onValueChanged.AddListener(o.InitiateTurnSensitivityChange);
            Find<Toggle>("AmbientAudioToggle").onValueChanged.AddListener(o.InitiateAmbientAudioChange);
            Find<Toggle>("FullscreenToggle").onValueChanged.AddListener(o.InitiateFullscreenChange);
            Find<Toggle>("VSyncToggle").onValueChanged.AddListener(o.InitiateVSyncChange);
            Find<Dropdown>("ResolutionDropdown").onValueChanged.AddListener(o.InitiateResolutionChange);
            Find<Dropdown>("QualityDropdown").onValueChanged.AddListener(o.InitiateQualityChange);
        });
        return o;
    }

    // A level with the three overlays, as GM.InitializeGame leaves it: the local player handed to them, setup done.
    static GameManager Game()
    {
        GameManager gm = null;
        Load("Lab", () =>
        {
            gm = Scripts();
            gm.firstTimeSetupDone = true;
            new GameObject("Spawn").tag = "Spawn";
            Scenes.Hud();
            Scenes.Map();
            new GameObject("Rain", typeof(AudioSource), typeof(AmbientRain));

            var view = new GameObject("OptionsView").transform;
            foreach (string n in new[] { "Back to Main", "Back to Defaults", "ApplyVideoButton", "ApplyAudioButton", "ApplyUserButton", "Controls" }) W<Button>(n, view);
            Widgets(view);
            var controlsView = new GameObject("ControlsView").transform;
            var mapper = W<ControlMapper>("ControlMapper", controlsView);
            var lobby = new GameObject("LobbyView").transform;
            foreach (string n in new[] { "Exit Lobby", "Cancel Lobby", "ReturnToMultiplayerLobby" }) W<Button>(n, lobby);
            W<Text>("Game Information Text", lobby);
            for (int i = 1; i <= 4; i++)
            {
                var bg = Make("Player" + i + "Background", lobby).transform;
                W<Button>("PKick", bg);
                W<Text>("Label", W<Button>("PMute", bg).transform);
                var health = Make("Player Health Background", bg).transform;
                W<Image>("PVitalSigns", health);
                W<Image>("PVitalSignsDead", health);
                W<Text>("PHealthText", health);
                W<Text>("PlayerNameText", bg);
                for (int j = 1; j <= 8; j++)
                {
                    var slot = W<Image>("PSlot" + j, bg).transform;
                    W<Text>("PSlot" + j + "Name", slot);
                    W<Text>("PSlot" + j + "Count", slot);
                    W<Image>("PSlot" + j + "Image", slot);
                }
            }

            var overlays = new GameObject("Overlays");
            var options = overlays.AddComponent<OptionsController>();
            var controls = overlays.AddComponent<ControlsController>();
            var ingame = overlays.AddComponent<IngameOptionsController>();
            mapper.ScreenClosedEvent += controls.ExitButton;

            // The local player and the overlays this job does not use, as placed objects whose scripts do not run here.
            var held = new GameObject("Held");
            held.SetActive(false);
            gm.curPlayer = held.AddComponent<Player>();
            options.curPlayerScript = controls.curPlayerScript = ingame.curPlayerScript = gm.curPlayer;
            options.curPlayer = controls.curPlayer = ingame.curPlayer = gm.curPlayer.player;
            gm.inventoryController = held.AddComponent<InventoryController>();
            gm.lockController = held.AddComponent<LockController>();
            gm.noteController = held.AddComponent<NoteController>();
            gm.gameOverController = held.AddComponent<GameOverController>();
            gm.victoryController = held.AddComponent<VictoryController>();
        });
        return gm;
    }

    static void Offline()
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("Offline");
    }

    // This client makes a room online, which the named players then join; each is given a spawn/colour, and
    // each level holds the voice prefab.
    static PhotonPlayer[] Online(params string[] others)
    {
        Host.Prefab("PhotonVoicePrefab", go =>
        {
            go.AddComponent<PhotonView>();
            go.AddComponent<AudioSource>();
            go.AddComponent<PhotonVoiceSpeaker>();
            go.AddComponent<PhotonVoiceRecorder>();
        });
        PhotonNetwork.ConnectToBestCloudServer("1");
        Host.Run(0.1f);
        PhotonNetwork.player.name = "Me";
        PhotonNetwork.CreateRoom("Room");
        Host.Run(0.1f);
        var players = others.Select(PhotonServer.AddPlayer).ToArray();
        Host.Run(0.1f);
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++) PhotonNetwork.room.SetCustomProperties(new Hashtable { { PhotonNetwork.playerList[i].ID + "SP", i } });
        return players;
    }

    [Fact]
    public void SettingsScreenShowsSavedValuesAndDefaultsForTheRest()
    {
        PlayerPrefs.SetInt("vsync.txt", 0);
        PlayerPrefs.SetFloat("brightness.txt", 0.2f);
        PlayerPrefs.SetFloat("voiceAudio.txt", 0.6f);
        PlayerPrefs.SetInt("ambientAudio.txt", 0);
        PlayerPrefs.SetInt("defaultCharacter.txt", 3);
        PlayerPrefs.SetInt("defaultRegion.txt", 9);
        Menu();
        Assert.False(Obj("Load Screen").activeSelf);
        Assert.False(Obj("Load Text").activeSelf);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.False(Find<Toggle>("VSyncToggle").isOn);
        Assert.True(Find<Toggle>("FullscreenToggle").isOn);
        Assert.Equal(0.2f, Find<Slider>("BrightnessSlider").value);
        Assert.Equal(0.6f, Find<Slider>("VoiceSlider").value);
        Assert.Equal(0.5f, Find<Slider>("VolumeSlider").value);
        Assert.Equal(0.35f, Find<Slider>("TurnSlider").value);
        Assert.False(Find<Toggle>("AmbientAudioToggle").isOn);
        Assert.Equal(3, Find<Dropdown>("CharacterDropdown").value);
        Assert.Equal(9, Find<Dropdown>("RegionDropdown").value);
        var resolution = Find<Dropdown>("ResolutionDropdown");
        Assert.Equal(new[] { "1280x720", "1600x900", "1920x1080", "2560x1440" }, resolution.options.Select(o => o.text));
        Assert.Equal(2, resolution.value);
        Assert.Equal(2, Find<Dropdown>("QualityDropdown").value);
    }

    [Fact]
    public void ApplyVideoSavesQualityVsyncBrightnessAndChangesTheScreenFramesLater()
    {
        var options = Menu();
        Find<Dropdown>("ResolutionDropdown").value = 0;
        Find<Dropdown>("QualityDropdown").value = 0;
        Find<Toggle>("FullscreenToggle").isOn = false;
        Find<Toggle>("VSyncToggle").isOn = false;
        Find<Slider>("BrightnessSlider").value = 0.1f;
        options.ApplyVideo();
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.Equal(0, PlayerPrefs.GetInt("quality.txt"));
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(0, PlayerPrefs.GetInt("vsync.txt", 1));
        Assert.Equal(0.1f, PlayerPrefs.GetFloat("brightness.txt"));
        Assert.Equal(1920, Screen.width);
        Host.Run(0.2f);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Screen.height);
        Assert.False(Screen.fullScreen);
        Assert.Equal(0, Find<Dropdown>("ResolutionDropdown").value);
        Assert.True(Find<Image>("Loading Icon").color.a > 0f);
    }

    [Fact]
    public void ApplyAudioSetsListenerVolumeStopsOrPlaysMenuMusicAndSaves()
    {
        var options = Menu();
        var music = GameObject.FindWithTag("Audio").GetComponent<AudioSource>();
        music.Play();
        Find<Slider>("VolumeSlider").value = 0.9f;
        Find<Slider>("VoiceSlider").value = 0.4f;
        Find<Toggle>("AmbientAudioToggle").isOn = false;
        options.ApplyAudio();
        Assert.Equal(0.3f, AudioListener.volume, 4);
        Assert.False(music.isPlaying);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("voiceAudio.txt"));
        Assert.Equal(0.9f, PlayerPrefs.GetFloat("globalAudio.txt"));
        Assert.Equal(0, PlayerPrefs.GetInt("ambientAudio.txt", 1));
        Find<Toggle>("AmbientAudioToggle").isOn = true;
        options.ApplyAudio();
        Assert.True(music.isPlaying);
        Assert.Equal(1, PlayerPrefs.GetInt("ambientAudio.txt"));
    }

    [Fact]
    public void ApplyPlayerSavesCharacterTurnAndRegionAndTheNextConnectionUsesTheRegion()
    {
        var options = Menu();
        Find<Dropdown>("CharacterDropdown").value = 2;
        Find<Slider>("TurnSlider").value = 0.6f;
        Find<Dropdown>("RegionDropdown").value = 9;
        options.ApplyPlayer();
        Assert.Equal(2, PlayerPrefs.GetInt("defaultCharacter.txt"));
        Assert.Equal(0.6f, PlayerPrefs.GetFloat("turnSensitivity.txt"));
        Assert.Equal(9, PlayerPrefs.GetInt("defaultRegion.txt"));
        PhotonNetwork.ConnectToBestCloudServer("1");
        Assert.Equal(CloudRegionCode.us, PhotonNetwork.networkingPeer.CloudRegion);
    }

    [Fact]
    public void ResetPutsEveryWidgetAndSavedSettingBackToDefaults()
    {
        PlayerPrefs.SetInt("vsync.txt", 0);
        PlayerPrefs.SetFloat("brightness.txt", 0.5f);
        PlayerPrefs.SetFloat("voiceAudio.txt", 0.2f);
        PlayerPrefs.SetFloat("globalAudio.txt", 0.9f);
        PlayerPrefs.SetInt("ambientAudio.txt", 0);
        PlayerPrefs.SetInt("defaultCharacter.txt", 3);
        PlayerPrefs.SetFloat("turnSensitivity.txt", 0.8f);
        PlayerPrefs.SetInt("defaultRegion.txt", 4);
        QualitySettings.SetQualityLevel(0);
        Screen.SetResolution(1280, 720, false);
        Menu().ResetToDefaults();
        Host.Run(0.2f);
        Assert.Equal(2, Find<Dropdown>("QualityDropdown").value);
        Assert.True(Find<Toggle>("FullscreenToggle").isOn);
        Assert.True(Find<Toggle>("VSyncToggle").isOn);
        Assert.True(Find<Toggle>("AmbientAudioToggle").isOn);
        Assert.Equal(Defaults, Sliders());
        Assert.Equal(0, Find<Dropdown>("CharacterDropdown").value);
        Assert.Equal(0, Find<Dropdown>("RegionDropdown").value);
        Assert.Equal(new[] { 2, 1, 1, 0, 0 }, new[] { "quality.txt", "vsync.txt", "ambientAudio.txt", "defaultCharacter.txt", "defaultRegion.txt" }.Select(k => PlayerPrefs.GetInt(k, -1)));
        Assert.Equal(Defaults, Saved());
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.True(Screen.fullScreen);
    }

    [Fact]
    public void EscapeLeavesSettingsForMainMenuButNotWhileADropdownIsOpen()
    {
        Menu();
        EventSystem.current.SetSelectedGameObject(Obj("QualityDropdown"));
        Host.Step();
        Tap("Escape");
        Host.Run(0.5f);
        Assert.Equal("Options", SceneManager.GetActiveScene().name);
        EventSystem.current.SetSelectedGameObject(Obj("VoiceSlider"));
        Host.Step();
        var clicks = GM.GetComponent<AudioSource>().oneShots;
        Tap("Cancel");
        Assert.Equal(new[] { GM.clickSFX }, clicks);
        Host.Run(0.5f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void InGameOptionsOpenBlockThePlayerAndCloseWithBackButNotEscapeOverAnOpenDropdown()
    {
        Offline();
        var gm = Game();
        var player = gm.curPlayer.player;
        Tap("Options");
        Assert.True(Obj("OptionsView").activeSelf);
        Assert.True(gm.optionsController.inUse);
        Assert.True(player.blockPlayerAction);
        Assert.Same(Obj("Back to Main"), EventSystem.current.currentSelectedGameObject);
        EventSystem.current.SetSelectedGameObject(Obj("QualityDropdown"));
        Host.Step();
        Tap("Escape");
        Assert.True(gm.optionsController.inUse);
        Find<Button>("Back to Main").onClick.Invoke();
        Assert.False(Obj("OptionsView").activeSelf);
        Assert.False(gm.optionsController.inUse);
        Assert.False(player.blockPlayerAction);
        Assert.Equal(0.5f, gm.curPlayer.useCooldown);
    }

    [Fact]
    public void InGameApplyVideoLightsTheLevelAtOnce()
    {
        Offline();
        Game();
        Tap("Options");
        Find<Slider>("BrightnessSlider").value = 0.4f;
        Find<Toggle>("VSyncToggle").isOn = false;
        Find<Button>("ApplyVideoButton").onClick.Invoke();
        Assert.Equal(new Color(0.4f, 0.4f, 0.4f), RenderSettings.ambientLight);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("brightness.txt"));
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal(0, PlayerPrefs.GetInt("vsync.txt", 1));
    }

    [Fact]
    public void InGameApplyAudioSetsVolumesStopsRainAndDangerMusicAndRestartsRain()
    {
        var ann = Online("Ann")[0];
        var gm = Game();
        Voices(ann);
        var rain = Obj("Rain").GetComponents<AudioSource>();
        gm.monsterMusic.music = new[] { new AudioClip() };
        gm.monsterMusic.StartRising();
        Tap("Options");
        Find<Slider>("VolumeSlider").value = 0.6f;
        Find<Slider>("VoiceSlider").value = 0.3f;
        Find<Toggle>("AmbientAudioToggle").isOn = false;
        Find<Button>("ApplyAudioButton").onClick.Invoke();
        Assert.Equal(0.2f, AudioListener.volume, 4);
        Assert.Equal(0.3f, Obj("Ann Voice").GetComponent<AudioSource>().volume);
        Assert.All(rain, s => Assert.False(s.isPlaying));
        Assert.False(Get<bool>(gm.monsterMusic, "musicRising"));
        Assert.Equal(0, PlayerPrefs.GetInt("ambientAudio.txt", 1));
        Assert.Equal(0.6f, PlayerPrefs.GetFloat("globalAudio.txt"));
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("voiceAudio.txt"));
        Find<Toggle>("AmbientAudioToggle").isOn = true;
        Find<Button>("ApplyAudioButton").onClick.Invoke();
        Assert.All(rain, s => Assert.True(s.isPlaying));
    }

    [Fact]
    public void InGameApplyUserSetsThePlayersTurnSensitivity()
    {
        Offline();
        var gm = Game();
        Tap("Options");
        Find<Slider>("TurnSlider").value = 0.6f;
        Find<Button>("ApplyUserButton").onClick.Invoke();
        Assert.Equal(0.6f, gm.curPlayer.turnSensitivity);
        Assert.Equal(0.6f, PlayerPrefs.GetFloat("turnSensitivity.txt"));
    }

    [Fact]
    public void InGameBackToDefaultsResetsWidgetsPlayerLightAndSavedSettings()
    {
        PlayerPrefs.SetFloat("brightness.txt", 0.5f);
        PlayerPrefs.SetFloat("turnSensitivity.txt", 0.8f);
        PlayerPrefs.SetFloat("globalAudio.txt", 0.9f);
        PlayerPrefs.SetInt("ambientAudio.txt", 0);
        PlayerPrefs.SetInt("vsync.txt", 0);
        QualitySettings.SetQualityLevel(1);
        Offline();
        var gm = Game();
        Tap("Options");
        Find<Button>("Back to Defaults").onClick.Invoke();
        Assert.Equal(2, Find<Dropdown>("QualityDropdown").value);
        Assert.True(Find<Toggle>("VSyncToggle").isOn);
        Assert.True(Find<Toggle>("AmbientAudioToggle").isOn);
        Assert.Equal(Defaults, Sliders());
        Assert.Equal(0.35f, gm.curPlayer.turnSensitivity);
        Assert.Equal(new Color(0.03f, 0.03f, 0.03f), RenderSettings.ambientLight);
        Assert.Equal(new[] { 2, 1, 1 }, new[] { "quality.txt", "vsync.txt", "ambientAudio.txt" }.Select(k => PlayerPrefs.GetInt(k, -1)));
        Assert.Equal(Defaults, Saved());
    }

    [Fact]
    public void ControlsOpenTheRemapperAndClosingItReturnsToOptions()
    {
        Offline();
        var gm = Game();
        var mapper = Find<ControlMapper>("ControlMapper");
        Tap("Options");
        Find<Button>("Controls").onClick.Invoke();
        Assert.False(Obj("OptionsView").activeSelf);
        Assert.True(Obj("ControlsView").activeSelf);
        Assert.True(mapper.isOpen);
        Assert.True(gm.controlsController.inUse);
        Assert.True(gm.curPlayer.player.blockPlayerAction);
        mapper.Close(true);
        Assert.False(Obj("ControlsView").activeSelf);
        Assert.False(gm.controlsController.inUse);
        Assert.True(Obj("OptionsView").activeSelf);
        Assert.True(gm.optionsController.inUse);
    }

    [Fact]
    public void LobbyOverlayOpensOnLobbyAndClosesWithCancel()
    {
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "chr", 1 } });
        Offline();
        var gm = Game();
        gm.gameScenario = 2;
        gm.gameDifficulty = 1;
        Tap("Lobby");
        Assert.True(Obj("LobbyView").activeSelf);
        Assert.True(gm.ingameOptionsController.inUse);
        Assert.True(gm.curPlayer.player.blockPlayerAction);
        Assert.Same(Obj("Cancel Lobby"), EventSystem.current.currentSelectedGameObject);
        Assert.Equal("<color=yellow>Scenario:</color> Chasmal     <color=yellow>Difficulty:</color> Hard", Find<Text>("Game Information Text").text);
        Assert.Equal("Alendra", Obj("Player1Background").transform.Find("PlayerNameText").GetComponent<Text>().text);
        Assert.False(Obj("Player2Background").activeSelf);
        Assert.False(Obj("ReturnToMultiplayerLobby").activeSelf);
        Find<Button>("Cancel Lobby").onClick.Invoke();
        Assert.False(Obj("LobbyView").activeSelf);
        Assert.False(gm.ingameOptionsController.inUse);
        Assert.False(gm.curPlayer.player.blockPlayerAction);
        Assert.Same(Obj("Exit Lobby"), EventSystem.current.currentSelectedGameObject);
    }

    static Text Label(int player, string child) { return Obj("Player" + player + "Background").transform.Find(child).GetComponentInChildren<Text>(); }

    static Button Row(int player, string button) { return Obj("Player" + player + "Background").transform.Find(button).GetComponent<Button>(); }

    [Fact]
    public void RosterShowsEachPlayersStateSlotsAndTeamColourAndFollowsChanges()
    {
        var others = Online("Ann", "Bob");
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "chr", 0 }, { "Health", 100 }, { "Slot0Name", 1 }, { "Slot0Count", 12 } });
        others[0].SetCustomProperties(new Hashtable { { "chr", 1 }, { "Health", 20 }, { "MaxHealth", 100 }, { "Poison", 0 }, { "Slot0Name", 2 }, { "Slot0Count", 30 } });
        others[1].SetCustomProperties(new Hashtable { { "chr", 3 }, { "Health", 0 }, { "MaxHealth", 100 }, { "Poison", 0 } });
        var gm = Game();
        gm.gameScenario = 2;
        gm.inputFieldBackground = new Sprite();
        gm.transparentSprite = new Sprite();
        Tap("Lobby");
        Assert.Equal("<color=yellow>Scenario:</color> Chasmal     <color=yellow>Difficulty:</color> Normal", Find<Text>("Game Information Text").text);
        Assert.Equal(new[] { "Fine", "Danger", "Dead" }, new[] { 1, 2, 3 }.Select(i => Label(i, "Player Health Background/PHealthText").text));
        Assert.Equal("<color=red>Mason</color>\n<color=green>*</color><Color=yellow>Me</color>", Label(1, "PlayerNameText").text);
        Assert.Equal("<color=blue>Alendra</color>\nAnn", Label(2, "PlayerNameText").text);
        Assert.Equal("<color=green>Quies</color>\nBob", Label(3, "PlayerNameText").text);
        Assert.Equal("12", Label(1, "PSlot1/PSlot1Count").text);
        Assert.Equal("30", Label(2, "PSlot1/PSlot1Count").text);
        Assert.Same(gm.inputFieldBackground, Obj("Player3Background").transform.Find("PSlot6").GetComponent<Image>().sprite);
        Assert.Same(gm.transparentSprite, Obj("Player3Background").transform.Find("PSlot7").GetComponent<Image>().sprite);
        Assert.False(Obj("Player4Background").activeSelf);
        Assert.False(Row(1, "PKick").interactable);
        Assert.True(Row(2, "PKick").interactable);
        Assert.True(Find<Button>("ReturnToMultiplayerLobby").interactable);
        others[0].SetCustomProperties(new Hashtable { { "Health", 60 } });
        Host.Run(3f);
        Assert.Equal("Warning", Label(2, "Player Health Background/PHealthText").text);
        PhotonServer.RemovePlayer(others[1]);
        Host.Run(0.1f);
        Assert.False(Obj("Player3Background").activeSelf);
    }

    static PhotonVoiceRecorder Voices(PhotonPlayer other)
    {
        var ann = new GameObject("Ann Voice", typeof(AudioSource), typeof(PhotonVoiceSpeaker));
        ann.AddComponent<PhotonView>().ownerId = other.ID;
        var mine = new GameObject("My Voice", typeof(AudioSource), typeof(PhotonVoiceSpeaker));
        mine.AddComponent<PhotonView>().ownerId = PhotonNetwork.player.ID;
        var rec = mine.AddComponent<PhotonVoiceRecorder>();
        rec.Transmit = true;
        return rec;
    }

    [Fact]
    public void MuteTogglesOthersVoiceVolumeAndOwnMicrophone()
    {
        PlayerPrefs.SetFloat("voiceAudio.txt", 0.7f);
        var ann = Online("Ann")[0];
        Game();
        var rec = Voices(ann);
        var voice = Obj("Ann Voice").GetComponent<AudioSource>();
        Tap("Lobby");
        Assert.Equal(0.7f, voice.volume);
        Assert.Equal("Mute", Label(2, "PMute").text);
        Row(2, "PMute").onClick.Invoke();
        Assert.Equal(0f, voice.volume);
        Assert.Equal(1, PhotonNetwork.player.customProperties["spk2"]);
        Assert.Equal("Unmute", Label(2, "PMute").text);
        Row(2, "PMute").onClick.Invoke();
        Assert.Equal(0.7f, voice.volume);
        Assert.Equal(0, PhotonNetwork.player.customProperties["spk2"]);
        Assert.Equal("Mute", Label(2, "PMute").text);
        Row(1, "PMute").onClick.Invoke();
        Assert.False(rec.Transmit);
        Assert.Equal(1, PhotonNetwork.player.customProperties["mtr"]);
        Assert.Equal("Unmute", Label(1, "PMute").text);
    }

    [Fact]
    public void HostKicksAnotherPlayerAndTheKickedPlayerLandsOnMainMenuWithANotice()
    {
        var ann = Online("Ann")[0];
        var gm = Game();
        Tap("Lobby");
        Row(1, "PKick").onClick.Invoke();
        Row(2, "PKick").onClick.Invoke();
        Assert.Equal(new[] { (ann, gm.photonView, "KickPlayer") }, PhotonServer.Sent.Select(r => (r.to, r.view, r.method)));
        PhotonServer.RPC(ann, gm.photonView, "KickPlayer");
        Host.Run(0.1f);
        Assert.True(PhotonNetwork.inRoom);
        PhotonServer.SetMasterClient(ann);
        Host.Run(0.1f);
        Row(2, "PKick").onClick.Invoke();
        Assert.Single(PhotonServer.Sent);
        PhotonServer.RPC(ann, gm.photonView, "KickPlayer");
        Host.Run(0.5f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(PhotonNetwork.connected);
        Assert.Equal(0, PlayerPrefs.GetInt("errorType.txt", -1));
        Assert.Equal("Kicked from Game", PlayerPrefs.GetString("errorTitle.txt"));
        Assert.Equal("You have been kicked from the game by the server administrator.", PlayerPrefs.GetString("errorText.txt"));
    }

    [Fact]
    public void NewMasterRecreatesTheVoiceRecorderKeepingItMuted()
    {
        var ann = Online("Ann")[0];
        var gm = Game();
        gm.ingameOptionsController.RestartRecorder();
        var old = UnityEngine.Object.FindObjectOfType<PhotonVoiceRecorder>();
        Assert.True(old.Transmit);
        Tap("Lobby");
        Row(1, "PMute").onClick.Invoke();
        PhotonServer.SetMasterClient(ann);
        Host.Run(0.1f);
        Assert.True(old == null);
        var rec = Assert.Single(UnityEngine.Object.FindObjectsOfType<PhotonVoiceRecorder>());
        Assert.True(rec.photonView.isMine);
        Assert.False(rec.Transmit);
        Assert.False(rec.toTransmit);
    }

    [Fact]
    public void ExitLobbyLeavesTheGameForMainMenuWithoutADisconnectNotice()
    {
        var ann = Online("Ann")[0];
        Game();
        var mine = Voices(ann).gameObject;
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "kills", 5 } });
        Tap("Lobby");
        Find<Button>("Exit Lobby").onClick.Invoke();
        Host.Run(0.5f);
        Assert.True(mine == null);
        Assert.Equal(0, PhotonNetwork.player.customProperties["kills"]);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(PhotonNetwork.connected);
        Assert.False(PlayerPrefs.HasKey("errorTitle.txt"));
    }

    [Fact]
    public void HostTakesThePartyBackToGameSetup()
    {
        Host.AddScene("GameSetup", () => new GameObject("Setup"));
        Online("Ann");
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "Level", "Lab" }, { "bg", 1 } });
        Game();
        Tap("Lobby");
        Find<Button>("ReturnToMultiplayerLobby").onClick.Invoke();
        var room = PhotonNetwork.room.customProperties;
        Assert.Null(room["Level"]);
        Assert.Equal(1, room["rst"]);
        Assert.Equal(0, room["bg"]);
        Host.Run(0.5f);
        Assert.Equal("GameSetup", SceneManager.GetActiveScene().name);
    }
}
