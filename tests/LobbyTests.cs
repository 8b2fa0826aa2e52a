using System;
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
    const string Plain = "Load Screen|Room Options Background|Character Choice|Scenario Choices|Difficulty Choices|Character Choices|Consumables Better|Consumable Choices|Consumable Weapon|ConsumableAmmo|ConsumableHealing|WeaponChoice|AmmoChoice|HealingChoice|None Weapon|None Ammo|None Healing|Exit Weapon|Exit Ammo|Exit Healing|Player Inventory|ConnectingFader|Connecting Cancel|Auto Join|Refresh Browser|Back to Main|Create Server|Create Private|Join Server|Create Background|Join Background|Server Browser Text|Games Not Found Text|Leave Game|Scenario Background|Character Background|Difficulty Background|Filter Background|Options Background|Player Options Background|Event Log";
    const string Texts = "Load Text|Scenario Name|Scenario Description|Character Name|Character Description|Difficulty Name|Difficulty Description|Server To Join Name|Server Players Number Text|DuplicateCharWarning|Event List Text|Mute Player|Handgun|Handgun B|Handgun C|Handgun D|Magnum|Shotgun A|Shotgun B|Assault Rifle A|Assault Rifle B|Knife|Axe|Pick|Handgun Bullets|Shotgun Shells|Assault Rifle Rounds|Magnum Rounds|Grenade Launcher A|Grenade Launcher B|Grenade Rounds|Green Salve|Red Salve|Blue Salve|Purple Salve|Gold Salve|First Aid Spray";

    static T Find<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    static string Log { get { return Find<Text>("Event List Text").text; } }

    static NetworkManager Nm { get { return UnityEngine.Object.FindObjectOfType<NetworkManager>(); } }

    // The row of a table the lobby keeps (hidden tables are not found by name): "playerListview2" or "ListView2".
    static Datum Row(string table, int i) { return Get<Table>(Nm, table).data[i]; }

    // The "GameScripts" object with the GameManager, as every scene holds it, with the event system and the fader.
    static GameManager Scripts()
    {
        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("Fader", typeof(Image), typeof(Fader));
        new GameObject("SteamInventoryService", typeof(SteamInventoryService));
        var gm = new GameObject("GameScripts").AddComponent<GameManager>();
        gm.photonView = gm.gameObject.AddComponent<PhotonView>();
        return gm;
    }

    // Registers the "GameSetup" scene with the objects NetworkManager looks up and the UI events the scene wires to
    // it, and the voice prefab it spawns; extra adds objects a test needs.
    static void AddLobby(Action<NetworkManager> extra = null)
    {
        Host.Prefab("PhotonVoicePrefab", go =>
        {
            go.AddComponent<PhotonView>();
            go.AddComponent<AudioSource>();
            go.AddComponent<PhotonVoiceRecorder>();
            go.AddComponent<PhotonVoiceSpeaker>();
            go.AddComponent<SpeakerStateFromCache>();
        });
        Host.AddScene("GameSetup", () =>
        {
            Scripts();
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
        Assert.True(PhotonVoiceSettings.Instance.AutoDisconnect);
        Assert.Equal("Empty", Row("playerListview2", 3).elements[2].value);
        Assert.Equal("<color=yellow>Scenario:</color> Tutorial", Find<Text>("Scenario Name").text);
        Assert.Equal("<color=yellow>Difficulty:</color> Normal", Find<Text>("Difficulty Name").text);
        Assert.Null(GameObject.Find("Start Game"));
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
    public void JoinByNameNeedsAnExistingRoomAndAutoJoinPicksAListedOne()
    {
        AddRoom("Alpha", 0, 0, "Ann");
        Lobby();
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
}
