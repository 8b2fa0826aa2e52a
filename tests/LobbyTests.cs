using System;
using System.Linq;
using ExitGames.Client.Photon;
using LORMETRO.Widgets.Table;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>MP — multiplayer lobby, chat and voice.</summary>
public class LobbyTests : HostTest
{
    const string Plain = "Load Screen|Room Options Background|Character Choice|Scenario Choices|Difficulty Choices|Character Choices|Consumables Better|Consumable Choices|Consumable Weapon|ConsumableAmmo|ConsumableHealing|WeaponChoice|AmmoChoice|HealingChoice|None Weapon|None Ammo|None Healing|Exit Weapon|Exit Ammo|Exit Healing|Player Inventory|ConnectingFader|Connecting Cancel|Back to Main|Create Background|Join Background|Server Browser Text|Games Not Found Text|Scenario Background|Character Background|Difficulty Background|Filter Background|Options Background|Player Options Background|Event Log";
    const string Texts = "Load Text|Scenario Name|Scenario Description|Character Name|Character Description|Difficulty Name|Difficulty Description|Server To Join Name|Server Players Number Text|DuplicateCharWarning|Event List Text|Mute Player|Handgun|Handgun B|Handgun C|Handgun D|Magnum|Shotgun A|Shotgun B|Assault Rifle A|Assault Rifle B|Knife|Axe|Pick|Handgun Bullets|Shotgun Shells|Assault Rifle Rounds|Magnum Rounds|Grenade Launcher A|Grenade Launcher B|Grenade Rounds|Green Salve|Red Salve|Blue Salve|Purple Salve|Gold Salve|First Aid Spray";

    static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    static string Log { get { return Find<Text>("Event List Text").text; } }

    static NetworkManager Nm { get { return UnityEngine.Object.FindObjectOfType<NetworkManager>(); } }

    // The row of a table the lobby keeps (hidden tables are not found by name): "playerListview2" or "ListView2".
    static Datum Row(string table, int i) { return Get<Table>(Nm, table).data[i]; }

    // Registers the "GameSetup" scene with the objects NetworkManager looks up and the UI events the scene wires to
    // it, and the voice prefab it spawns; extra adds objects a test needs.
    static void AddLobby(Action<NetworkManager> extra = null)
    {
        Host.Prefab("PhotonVoicePrefab", go =>
        {
            foreach (Type t in new[] { typeof(PhotonView), typeof(AudioSource), typeof(PhotonVoiceRecorder), typeof(PhotonVoiceSpeaker), typeof(SpeakerStateFromCache) }) go.AddComponent(t);
        });
        Host.AddScene("GameSetup", () =>
        {
            Scenes.Scripts();
            new GameObject("Fader", typeof(Image), typeof(Fader));
            new GameObject("SteamInventoryService", typeof(SteamInventoryService));
            foreach (string n in Plain.Split('|')) new GameObject(n);
            foreach (string n in Texts.Split('|')) new GameObject(n, typeof(Text));
            for (int i = 1; i <= 4; i++) new GameObject("Item" + i + "Image", typeof(Image));
            new GameObject("ListView2", typeof(Table), typeof(TableNavigate));
            new GameObject("PlayerListview2", typeof(Table), typeof(TableNavigate));
            new GameObject("Scrollbar Vertical", typeof(Scrollbar));
            Filter("FilterMapDropdown", "Any|Tutorial|Chasmal");
            Filter("FilterDifficultyDropdown", "Any|Normal|Hard|Biohazard");
            Filter("FilterPlayerDropdown", "Any|1|2|3|4");
            var nm = new GameObject("NetworkManager").AddComponent<NetworkManager>();
            nm.photonView = nm.gameObject.AddComponent<PhotonView>();
            new GameObject("VisibleToggle").AddComponent<Toggle>().onValueChanged.AddListener(nm.InitiatePrivateChange);
            new GameObject("Server Name").AddComponent<InputField>().onEndEdit.AddListener(nm.ServerNameEntered);
            new GameObject("Join Server Name").AddComponent<InputField>().onEndEdit.AddListener(t => nm.JoinServerNameEntered());
            new GameObject("Chat Input").AddComponent<InputField>().onEndEdit.AddListener(nm.MessageEntered);
            Wire("Create Server", () => nm.StartServer(false));
            Wire("Create Private", () => nm.StartServer(true));
            Wire("Join Server", nm.JoinServerButton);
            Wire("Join By Server Name", nm.JoinServer);
            Wire("Auto Join", nm.AutoJoinRoom);
            Wire("Refresh Browser", nm.UpdateRoomsListBrowserWindow);
            Wire("Leave Game", nm.LeaveRoom);
            Wire("Start Game", nm.InitiateStartGame);
            Wire("Kick Player", nm.KickPlayer);
            Wire("Mute Player", nm.MutePlayer);
            Wire("Scenario Choice", nm.OpenScenarioMenu);
            Wire("Difficulty Choice", nm.OpenDifficultyMenu);
            extra?.Invoke(nm);
        });
    }

    // Gives the named object (made here if the scene lacks it) a button that calls action.
    static void Wire(string name, UnityEngine.Events.UnityAction action)
    {
        GameObject go = GameObject.Find(name) ?? new GameObject(name);
        (go.GetComponent<Button>() ?? go.AddComponent<Button>()).onClick.AddListener(action);
    }

    // A choice button inside a menu panel.
    static void Choice(string panel, string name, UnityEngine.Events.UnityAction pick)
    {
        new GameObject(name).transform.SetParent(GameObject.Find(panel).transform);
        Wire(name, pick);
    }

    static void Click(string name) { Find<Button>(name).onClick.Invoke(); }

    static void Type(string field, string text)
    {
        var f = Find<InputField>(field);
        f.text = text;
        f.onEndEdit.Invoke(text);
    }

    // A button of the old input system pressed for one frame.
    static void Press(string button)
    {
        Input.s_ButtonsDown.Add(button);
        Host.Step();
    }

    static Room AddRoom(string name, int scn, int dif, params string[] players)
    {
        var options = new RoomOptions { maxPlayers = 4, customRoomProperties = new Hashtable { { "scn", scn }, { "dif", dif } }, customRoomPropertiesForLobby = new[] { "scn", "dif" } };
        return PhotonServer.AddRoom(name, options, players);
    }

    // Another player's voice object, as their client instantiates it on joining.
    static GameObject Voice(PhotonPlayer owner)
    {
        var go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("PhotonVoicePrefab"));
        go.GetComponent<PhotonView>().ownerId = owner.ID;
        go.GetComponent<PhotonView>().m_Instantiated = true;
        return go;
    }

    // A level's chat box with the log and the chat field; the GameManager's own level set-up (GM-3) is left out.
    static ChatboxController Chatbox()
    {
        ChatboxController chat = null;
        Load("Lab", () =>
        {
            Scenes.Scripts().enabled = false;
            var log = new GameObject("Event Log");
            new GameObject("Event List Text", typeof(Text)).transform.SetParent(log.transform);
            new GameObject("Scrollbar Vertical", typeof(Scrollbar)).transform.SetParent(log.transform);
            new GameObject("Chat Input", typeof(InputField));
            chat = new GameObject("Chatbox").AddComponent<ChatboxController>();
            chat.photonView = chat.gameObject.AddComponent<PhotonView>();
        });
        return chat;
    }

    // The local player ("Me") joins another client's room.
    static void Online()
    {
        PhotonNetwork.ConnectToBestCloudServer("1.0PC");
        Host.Run(0.1f);
        PhotonServer.AddRoom("Room", null, "Ann");
        PhotonNetwork.player.name = "Me";
        PhotonNetwork.JoinRoom("Room");
        Host.Run(0.1f);
    }

    // The local player ("Me") hosts a room in the lobby.
    static NetworkManager Hosting(Action<NetworkManager> extra = null)
    {
        NetworkManager nm = Lobby(extra);
        PhotonNetwork.player.name = "Me";
        Click("Create Server");
        Host.Run(0.1f);
        return nm;
    }

    static void Filter(string name, string options)
    {
        var d = new GameObject(name, typeof(AmISelected)).AddComponent<Dropdown>();
        foreach (string o in options.Split('|')) d.options.Add(new Dropdown.OptionData(o));
    }

    // Opens the lobby and lets it connect to the server's lobby.
    static NetworkManager Lobby(Action<NetworkManager> extra = null)
    {
        AddLobby(extra);
        Host.Start("GameSetup");
        Host.Run(0.1f);
        return Nm;
    }

    [Fact]
    public void LobbyStartsMusicEmptyRosterSearchViewAndConnects()
    {
        AudioSource music = null;
        AddLobby(nm =>
        {
            music = new GameObject("Music").AddComponent<AudioSource>();
            music.tag = "Audio";
        });
        Host.Start("GameSetup");
        Assert.True(music.isPlaying);
        Assert.Equal("DontDestroyOnLoad", music.gameObject.scene.name);
        Assert.False(PhotonVoiceSettings.Instance.AutoTransmit);
        Assert.Equal("Empty", Row("playerListview2", 3).elements[2].value);
        Assert.Equal("<color=yellow>Scenario:</color> Tutorial", Find<Text>("Scenario Name").text);
        Assert.Null(GameObject.Find("Start Game"));
        Assert.Contains(Host.Log, l => l.StartsWith("Timed item drop success!"));
        Assert.True(PhotonNetwork.connecting);
        Host.Run(0.1f);
        Assert.True(PhotonNetwork.insideLobby);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void LobbyShowsRegionAndCountsAndGoesToMenuWhenTheConnectionDrops()
    {
        Host.AddScene("MainMenu", null);
        AddRoom("Alpha", 0, 0, "Ann", "Bob");
        Lobby();
        Assert.Null(GameObject.Find("ConnectingFader"));
        Assert.Same(GameObject.Find("Auto Join"), EventSystem.current.currentSelectedGameObject);
        Assert.StartsWith("<color=yellow>Connected to the network on eu.</color>\n", Log);
        Assert.Equal("<color=yellow>3 player(s)</color> online with <color=yellow>2 player(s)</color> currently in <color=yellow>1 game(s)</color>", Find<Text>("Server Players Number Text").text);
        PhotonNetwork.Disconnect();
        Host.Run(1f);
        Assert.Equal("Disconnected from Game", PlayerPrefs.GetString("errorTitle.txt"));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BrowserListsRoomsWithScenarioAndFiltersThem()
    {
        AddRoom("Alpha", 2, 1, "Ann", "Bob");
        AddRoom("Beta", 0, 0, "Cy");
        PhotonServer.AddRoom("Unlisted", null);
        Lobby();
        Assert.Equal(2, Get<Table>(Nm, "ListView2").data.Count);
        Assert.Equal(new[] { "Alpha", "<color=white>Chasmal</color>", "<color=white>Hard</color>", "<color=white>2/4</color>" }, Row("ListView2", 0).elements.ConvertAll(e => e.value));
        Find<Dropdown>("FilterPlayerDropdown").value = 2;
        Click("Refresh Browser");
        Assert.Equal("Alpha", Assert.Single(Get<Table>(Nm, "ListView2").data).elements[0].value);
        Find<Dropdown>("FilterPlayerDropdown").value = 0;
        Find<Dropdown>("FilterMapDropdown").value = 1;
        Click("Refresh Browser");
        Find<Table>("ListView2").SetSelected(0, 0, true);
        Assert.Equal("<color=yellow>Server Selected:</color> Beta", Find<Text>("Server To Join Name").text);
        Assert.Null(GameObject.Find("Games Not Found Text"));
    }

    [Fact]
    public void HostingMakesTheNamedPrivateRoomAndMasksFoulNames()
    {
        AddLobby();
        Host.Start("GameSetup");
        Click("Create Server");
        Assert.StartsWith("<color=red>Wait to connect to the service before making a server.</color>", Log);
        Host.Run(0.1f);
        Type("Server Name", "crap place");
        Assert.StartsWith("<color=yellow>You cannot use foul language in a server name.</color>", Log);
        Assert.EndsWith(" Server", Find<InputField>("Server Name").text);
        Type("Server Name", "Night Shift");
        Click("Create Private");
        Assert.Equal("Creating game 'Night Shift'...", Find<Text>("Load Text").text);
        Host.Run(0.1f);
        Room room = PhotonNetwork.room;
        Assert.Equal("Night Shift", room.name);
        Assert.False(room.visible);
        Assert.Equal(1, room.customProperties["prv"]);
        Assert.Equal(4, room.maxPlayers);
        Assert.Equal(0, room.customProperties["dif"]);
        Assert.StartsWith("<color=green>Successfully joined game: Night Shift.</color>", Log);
        Assert.True(Find<PhotonVoiceRecorder>("PhotonVoicePrefab(Clone)").Transmit);
        Assert.NotNull(GameObject.Find("Start Game"));
    }

    [Fact]
    public void JoiningTheSelectedRoomEntersItsRoomView()
    {
        AddRoom("Alpha", 0, 0, "Ann");
        Lobby();
        Click("Join Server");
        Assert.StartsWith("<color=red>You must select a valid room in the browser before trying to join.</color>", Log);
        Find<Table>("ListView2").SetSelected(0, 0, true);
        Click("Join Server");
        Assert.Equal("Attempting to join game...", Find<Text>("Load Text").text);
        Host.Run(0.1f);
        Assert.Equal("Alpha", PhotonNetwork.room.name);
        Assert.Null(GameObject.Find("Load Screen"));
        Assert.StartsWith("<color=green>Successfully joined game: Alpha.</color>", Log);
        Assert.True(Find<PhotonView>("PhotonVoicePrefab(Clone)").isMine);
        Assert.NotNull(GameObject.Find("Leave Game"));
        Assert.Null(GameObject.Find("Create Server"));
    }

    [Fact]
    public void CreateOrJoinByNameFailsBackToTheBrowserAndAutoJoinPicksAListedOne()
    {
        AddRoom("Alpha", 0, 0, "Ann");
        Lobby();
        Type("Server Name", "Alpha");
        Click("Create Server");
        Host.Run(0.1f);
        Assert.StartsWith("<color=red>Failed to create game.</color>", Log);
        Click("Join By Server Name");
        Assert.StartsWith("<color=red>Enter a valid server name to join.</color>", Log);
        Type("Join Server Name", "Nowhere");
        Click("Join By Server Name");
        Host.Run(0.1f);
        Assert.StartsWith("<color=red>Failed to join game.</color>", Log);
        Assert.Null(GameObject.Find("Load Screen"));
        Assert.NotNull(GameObject.Find("Create Server"));
        Click("Auto Join");
        Assert.Equal("Finding a game...", Find<Text>("Load Text").text);
        Host.Run(0.1f);
        Assert.Equal("Alpha", PhotonNetwork.room.name);
    }

    [Fact]
    public void RosterShowsHostNamesAndCharactersAsPlayersComeAndGo()
    {
        PlayerPrefs.SetInt("defaultCharacter.txt", 2);
        AddRoom("Alpha", 0, 0, "Ann").m_Players[0].customProperties["chr"] = 2;
        Lobby();
        PhotonNetwork.player.name = "Me";
        PhotonNetwork.JoinRoom("Alpha");
        Host.Run(0.1f);
        Assert.Equal(new[] { "1", "2", "<color=white>Ann</color>", "<color=green>Ethan</color>" }, Row("playerListview2", 0).elements.ConvertAll(e => e.value));
        Assert.Equal("<color=yellow>Me</color>", Row("playerListview2", 1).elements[2].value);
        Assert.Equal(0, PhotonNetwork.player.customProperties["chr"]);
        Assert.False(Find<Button>("Start Game").interactable);
        PhotonPlayer bob = PhotonServer.AddPlayer("Bob");
        Host.Step();
        Host.Step();
        Assert.StartsWith("<color=yellow>Player Bob has joined!</color>", Log);
        Assert.Equal("<color=white>Bob</color>", Row("playerListview2", 2).elements[2].value);
        PhotonServer.RemovePlayer(PhotonNetwork.playerList[0]);
        Host.Step();
        Host.Step();
        Assert.StartsWith("<color=yellow>Player Ann has left.</color>", Log);
        Assert.Equal("1", Row("playerListview2", 0).elements[0].value);
        Assert.True(Find<Button>("Start Game").interactable);
    }

    [Fact]
    public void HostPicksScenarioDifficultyAndCharacterAndSeesDuplicateCharacters()
    {
        var axe = new Sprite();
        Hosting(nm =>
        {
            Find<GameManager>("GameScripts").axeSprite = axe;
            Choice("Scenario Choices", "Chasmal", () => { nm.InitiateScenarioChange(2); nm.CloseScenarioMenu(); });
            Choice("Difficulty Choices", "Hard", () => { nm.InitiateDifficultyChange(1); nm.CloseDifficultyMenu(); });
            Choice("Character Choices", "Quies", () => { nm.InitiatePlayerChange(3); nm.CloseCharacterMenu(); });
            Wire("Character Choice", nm.OpenCharacterMenu);
        });
        Click("Scenario Choice");
        Click("Chasmal");
        Assert.Same(GameObject.Find("Scenario Choice"), EventSystem.current.currentSelectedGameObject);
        Assert.Equal(2, PhotonNetwork.room.customProperties["lscn"]);
        Assert.Equal("<color=yellow>Scenario:</color> Chasmal", Find<Text>("Scenario Name").text);
        Click("Difficulty Choice");
        Click("Hard");
        Assert.Equal(1, PhotonNetwork.room.customProperties["dif"]);
        Assert.Equal("<color=yellow>Difficulty:</color> Hard", Find<Text>("Difficulty Name").text);
        Click("Character Choice");
        Click("Quies");
        Assert.Equal(3, PhotonNetwork.player.customProperties["lchr"]);
        Assert.Equal("<color=yellow>Character:</color> Quies", Find<Text>("Character Name").text);
        Assert.Equal("<color=green>Quies</color>", Row("playerListview2", 0).elements[3].value);
        Assert.Same(axe, Find<Image>("Item1Image").sprite);
        PhotonPlayer ann = PhotonServer.AddPlayer("Ann");
        Host.Run(0.05f);
        ann.SetCustomProperties(new Hashtable { { "chr", 3 } });
        Host.Step();
        Assert.Equal("<color=red>Two or more players selected same character</color>", Find<Text>("DuplicateCharWarning").text);
    }

    [Fact]
    public void PrivateToggleHidesTheRoomAndOtherClientsFollowTheHost()
    {
        Hosting();
        Find<Toggle>("VisibleToggle").isOn = true;
        Assert.False(PhotonNetwork.room.visible);
        Assert.Equal(1, PhotonNetwork.room.customProperties["prv"]);
        PhotonPlayer ann = PhotonServer.AddPlayer("Ann");
        Host.Run(0.05f);
        PhotonServer.SetMasterClient(ann);
        Host.Run(0.05f);
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "prv", 0 }, { "scn", 4 } });
        Assert.False(Find<Toggle>("VisibleToggle").isOn);
        Assert.False(PhotonNetwork.room.visible);
        Assert.Equal("<color=yellow>Scenario:</color> Enkindle", Find<Text>("Scenario Name").text);
    }

    [Fact]
    public void HostStartsTheMatchOnlyWithTwoPlayersOfDifferentCharacters()
    {
        Host.AddScene("Tutorial", null);
        Hosting();
        Click("Start Game");
        Assert.StartsWith("<color=yellow>Two or more players are required to start.</color>", Log);
        PhotonPlayer ann = PhotonServer.AddPlayer("Ann");
        Host.Run(0.05f);
        ann.SetCustomProperties(new Hashtable { { "chr", 0 } });
        Click("Start Game");
        Assert.StartsWith("<color=yellow>All players must select a unique character!</color>", Log);
        ann.SetCustomProperties(new Hashtable { { "chr", 1 } });
        Click("Start Game");
        Room room = PhotonNetwork.room;
        Assert.False(room.open || room.visible);
        Assert.Equal("tutorial", room.customProperties["TileLevel"]);
        Assert.Equal(1, room.customProperties[ann.ID + "SP"]);
        Text load = Find<Text>("Load Text");
        Assert.Equal("Starting...", load.text);
        Host.Run(1.5f);
        Assert.Equal("Loading <color=yellow>Tutorial</color>\non <color=yellow>Normal</color>", load.text);
        Assert.False(PhotonNetwork.isMessageQueueRunning);
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CancelClosesTheOpenMenuThenLeavesTheRoomThenTheLobby()
    {
        Host.AddScene("MainMenu", null);
        Hosting();
        Click("Scenario Choice");
        Press("Cancel");
        Assert.Null(GameObject.Find("Scenario Choices"));
        EventSystem.current.SetSelectedGameObject(GameObject.Find("Chat Input"));
        Press("Cancel");
        Assert.True(PhotonNetwork.inRoom);
        EventSystem.current.SetSelectedGameObject(null);
        Press("Quit");
        Assert.StartsWith("<color=yellow>You have left the game.</color>", Log);
        Assert.False(PhotonNetwork.inRoom);
        Assert.NotNull(GameObject.Find("ConnectingFader"));
        Assert.NotNull(GameObject.Find("Create Server"));
        Assert.Null(GameObject.Find("PhotonVoicePrefab(Clone)"));
        Host.Run(0.1f);
        Assert.True(PhotonNetwork.insideLobby);
        Press("Cancel");
        Host.Run(1f);
        Assert.False(PhotonNetwork.connected);
        Assert.False(PlayerPrefs.HasKey("errorType.txt"));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BackFromAMatchTheHostReopensTheRoomAndVoiceRestartsOnceAllAreBack()
    {
        foreach (string n in new[] { "Splash", "TitleScreen", "MainMenu" }) Host.AddScene(n, null);
        AddLobby();
        Host.Start("MainMenu");
        PhotonNetwork.ConnectToBestCloudServer("1.0PC");
        Host.Run(0.1f);
        PhotonNetwork.CreateRoom("Night", new RoomOptions { maxPlayers = 4, isVisible = false, customRoomProperties = new Hashtable { { "prv", 1 }, { "lscn", 2 }, { "ldif", 1 }, { "rst", 1 } } }, null);
        Host.Run(0.1f);
        PhotonPlayer ann = PhotonServer.AddPlayer("Ann");
        Host.Run(0.1f);
        PhotonNetwork.room.open = false;
        SceneManager.LoadScene("GameSetup");
        Host.Step();
        Room room = PhotonNetwork.room;
        Assert.True(room.open);
        Assert.False(room.visible);
        Assert.True(Find<Toggle>("VisibleToggle").isOn);
        Assert.Equal(new object[] { 2, 1, 0 }, new[] { room.customProperties["scn"], room.customProperties["dif"], room.customProperties["rst"] });
        Assert.Equal(0, PhotonNetwork.player.customProperties["kills"]);
        Assert.Equal(1, PhotonNetwork.player.customProperties["lobby"]);
        ann.SetCustomProperties(new Hashtable { { "lobby", 1 } });
        Host.Step();
        Assert.Equal(0, PhotonNetwork.player.customProperties["lobby"]);
        Assert.Null(GameObject.Find("PhotonVoicePrefab(Clone)"));
        Host.Run(1.6f);
        Assert.True(Find<PhotonVoiceRecorder>("PhotonVoicePrefab(Clone)").Transmit);
    }

    [Fact]
    public void HostCanKickOnlyAnotherSelectedPlayer()
    {
        Hosting();
        PhotonPlayer ann = PhotonServer.AddPlayer("Ann");
        Host.Run(0.05f);
        Voice(ann);
        Host.Step();
        var roster = Find<Table>("PlayerListview2");
        roster.SetSelected(0, 0, true);
        Assert.False(Find<Button>("Kick Player").interactable);
        roster.SetSelected(1, 0, true);
        Assert.True(Find<Button>("Kick Player").interactable);
        Click("Kick Player");
        Assert.Contains(PhotonServer.Sent, s => s.to == ann && s.method == "KickMe");
        Assert.False(Find<Button>("Kick Player").interactable);
        Assert.False(Find<Button>("Mute Player").interactable);
        Assert.Same(GameObject.Find("Leave Game"), EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void KickedPlayerLeavesWithANoticeForTheMainMenu()
    {
        Host.AddScene("MainMenu", null);
        AddRoom("Alpha", 0, 0, "Ann", "Bob");
        NetworkManager nm = Lobby();
        PhotonNetwork.JoinRoom("Alpha");
        Host.Run(0.1f);
        PhotonServer.RPC(PhotonNetwork.otherPlayers[1], nm.photonView, "KickMe");
        Host.Run(0.1f);
        Assert.True(PhotonNetwork.inRoom);
        PhotonServer.RPC(PhotonNetwork.otherPlayers[0], nm.photonView, "KickMe");
        Host.Run(1f);
        Assert.Equal("Kicked from Game", PlayerPrefs.GetString("errorTitle.txt"));
        Assert.Equal("You have been kicked from the game by the server administrator.", PlayerPrefs.GetString("errorText.txt"));
        Assert.False(PhotonNetwork.connected);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RosterShowsVoiceStateAndMuteTogglesOwnMicAndOthersVolume()
    {
        PlayerPrefs.SetFloat("voiceAudio.txt", 0.5f);
        Hosting();
        PhotonPlayer ann = PhotonServer.AddPlayer("Ann");
        Host.Run(0.05f);
        AudioSource annVoice = Voice(ann).GetComponent<AudioSource>();
        Host.Step();
        Assert.Equal("3", Row("playerListview2", 0).elements[1].value);
        Assert.Equal("2", Row("playerListview2", 1).elements[1].value);
        var roster = Find<Table>("PlayerListview2");
        roster.SetSelected(0, 0, true);
        Assert.Equal("Mute", Find<Text>("Mute Player").text);
        Click("Mute Player");
        Assert.Equal("Unmute", Find<Text>("Mute Player").text);
        Assert.Equal(1, PhotonNetwork.player.customProperties["mtr"]);
        Host.Step();
        Assert.Equal("4", Row("playerListview2", 0).elements[1].value);
        roster.SetSelected(1, 0, true);
        Click("Mute Player");
        Assert.Equal(0f, annVoice.volume);
        Assert.Equal(1, PhotonNetwork.player.customProperties["spk" + ann.ID]);
        Click("Mute Player");
        Assert.Equal(0.5f, annVoice.volume);
        Func<PhotonVoiceRecorder> mine = () => UnityEngine.Object.FindObjectsOfType<PhotonVoiceRecorder>().Single(r => r.photonView.isMine);
        PhotonVoiceRecorder old = mine();
        PhotonServer.SetMasterClient(ann);
        Host.Run(1.6f);
        Assert.NotSame(old, mine());
        Assert.False(mine().Transmit);
    }

    [Fact]
    public void LobbyChatPostsFilteredLinesAndRefusesLongOrRichText()
    {
        Hosting();
        Type("Chat Input", "well damn");
        Assert.StartsWith("<color=white>well ****</color> <color=green>:(Me)</color>\n", Log);
        Assert.Equal("", Find<InputField>("Chat Input").text);
        Type("Chat Input", new string('a', 201));
        Assert.StartsWith("<color=red>Error:</color> Message entered is too long. Max is 200 characters!\n", Log);
        Type("Chat Input", "<color=red>hi</color>");
        Assert.StartsWith("<color=red>Error:</color> Rich text is unsupported in messages!\n<color=red>Error:</color> Message", Log);
    }

    [Fact]
    public void LoadoutCountsOwnedItemsAndEquipsOnlyThose()
    {
        Steamworks.SteamInventory.Add(new Steamworks.SteamItemDef_t(100), 1);
        Steamworks.SteamInventory.Add(new Steamworks.SteamItemDef_t(100), 1);
        var icon = new Sprite();
        Hosting(nm =>
        {
            Find<GameManager>("GameScripts").handgunSprite = icon;
            Wire("WeaponChoice", nm.OpenWeaponChoice);
            Wire("Handgun", () => nm.SetEquipWeapon("Handgun"));
            Wire("Magnum", () => nm.SetEquipWeapon("Magnum"));
        });
        Assert.Equal("<color=yellow>x2</color>", Find<Text>("Handgun").text);
        Click("WeaponChoice");
        Assert.NotNull(GameObject.Find("Consumable Weapon"));
        Click("Magnum");
        Assert.Null(PhotonNetwork.player.customProperties["ew"]);
        Assert.Null(GameObject.Find("Consumable Weapon"));
        Click("WeaponChoice");
        Click("Handgun");
        Assert.Equal("Handgun", PhotonNetwork.player.customProperties["ew"]);
        Assert.Same(icon, Find<Image>("Item2Image").sprite);
    }

    [Fact]
    public void SavedMuteSilencesAVoiceAndOthersPlayAtTheSavedLevel()
    {
        PlayerPrefs.SetFloat("voiceAudio.txt", 0.4f);
        Hosting();
        PhotonPlayer ann = PhotonServer.AddPlayer("Ann"), bob = PhotonServer.AddPlayer("Bob");
        Host.Run(0.05f);
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "spk" + ann.ID, 1 } });
        AudioSource annVoice = Voice(ann).GetComponent<AudioSource>(), bobVoice = Voice(bob).GetComponent<AudioSource>();
        Host.Step();
        Assert.True(annVoice.ignoreListenerVolume);
        Assert.Equal(0f, annVoice.volume);
        Assert.Equal(0.4f, bobVoice.volume);
    }

    [Fact]
    public void ChatBoxShowsOnlyOnlineAndTracksTyping()
    {
        ChatboxController chat = Chatbox();
        Assert.Same(chat, Find<GameManager>("GameScripts").chatBoxController);
        Assert.Null(GameObject.Find("Event Log"));
        Assert.Null(GameObject.Find("Chat Input"));
        Online();
        chat.SetVisibility(true);
        Assert.NotNull(GameObject.Find("Event Log"));
        EventSystem.current.SetSelectedGameObject(chat.chatInput);
        Host.Step();
        Assert.True(chat.inUse);
        chat.SetVisibility(false);
        Assert.Null(GameObject.Find("Chat Input"));
    }

    [Fact]
    public void InGameChatPostsTypedLinesAndRefusesLongOrRichText()
    {
        Online();
        Chatbox();
        Text log = Find<Text>("Event List Text");
        EventSystem.current.SetSelectedGameObject(GameObject.Find("Chat Input"));
        Type("Chat Input", "run, damn it");
        Assert.Equal("<color=white>run, **** it</color> <color=green>:(Me)</color>\n", log.text);
        Assert.Equal("", Find<InputField>("Chat Input").text);
        Assert.Null(EventSystem.current.currentSelectedGameObject);
        Type("Chat Input", " ");
        Type("Chat Input", new string('a', 201));
        Type("Chat Input", "<color=red>x</color>");
        Assert.StartsWith("<color=red>Error:</color> Rich text is unsupported in messages!\n<color=red>Error:</color> Message entered is too long. Max is 200 characters!\n<color=white>run", log.text);
    }

    [Fact]
    public void EventLogPrependsLinesAndDropsTheOldestPastTheLimit()
    {
        Online();
        ChatboxController chat = Chatbox();
        Text log = Find<Text>("Event List Text");
        Find<Scrollbar>("Scrollbar Vertical").value = 0f;
        string line = "<color=white>" + new string('x', 87) + "</color>\n";
        for (int i = 0; i < 19; i++) chat.PostEventLogNetwork(line.TrimEnd('\n'));
        Assert.Equal(1f, Find<Scrollbar>("Scrollbar Vertical").value);
        chat.PostEventLog("new");
        Assert.Equal("new\n" + string.Concat(Enumerable.Repeat(line, 10)), log.text);
        log.text = new string('y', 2100);
        chat.PostEventLog("b");
        Assert.Equal("b\n" + new string('y', 1024), log.text);
    }
}
