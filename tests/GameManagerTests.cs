using System;
using System.Linq;
using ExitGames.Client.Photon;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>GM — level start and in-level services.</summary>
public class GameManagerTests : HostTest
{
    GameManager gm;

    static GameObject Make(string name, params Type[] components) { return new GameObject(name, components); }

    // "GameScripts" with its view, clips, event system and fader, as every scene holds them.
    void Scripts()
    {
        gm = Scenes.Scripts();
        gm.clickSFX = new AudioClip();
        gm.waveStartSFX = new AudioClip();
        gm.waveEndSFX = new AudioClip();
        Make("Fader", typeof(Image)).AddComponent<Fader>();
    }

    // A level at game build index 2 (after MainMenu and GameSetup), started offline unless already in a room:
    // the HUD, map, navigation, camera and "Spawn" GameManager looks up, the controllers it wires (idle), the
    // tile map and the characters' prefabs; run for a frame, so the player has started.
    void Level(string scene = "Chasmal", int chr = 0, int dif = 0, Action extra = null)
    {
        if (!PhotonNetwork.inRoom)
        {
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom("Offline");
        }
        var set = new Hashtable { { "scn", 2 }, { "Level", scene }, { "TileLevel", "chasmal" }, { "dif", dif }, { "chr", chr } };
        PhotonNetwork.player.SetCustomProperties(set);
        PhotonNetwork.room.SetCustomProperties(set);
        Host.AddScene("MainMenu", null);
        Host.AddScene("GameSetup", null);
        Host.AddResource("chasmal", new TextAsset("tiles"));
        Host.Prefab("PhotonVoicePrefab", go => { go.AddComponent<PhotonView>(); go.AddComponent<PhotonVoiceRecorder>(); });
        Host.Prefab("Magazine", go => go.AddComponent<Item>().photonView = go.AddComponent<PhotonView>());
        foreach (string c in new[] { "Mason2", "Alendra2", "Ethan2", "Quies2", "Mason" }) Host.Prefab(c, Character);
        Load(scene, () =>
        {
            Scripts();
            var idle = Make("Views");
            idle.SetActive(false);
            foreach (var f in typeof(GameManager).GetFields().Where(f => f.Name.EndsWith("Controller") && f.Name != "chatBoxController" && f.Name != "mapController")) f.SetValue(gm, idle.AddComponent(f.FieldType));
            Set(gm.ingameOptionsController, "gameManager", gm);
            Make("Load Text", typeof(Text));
            Scenes.Hud();
            Scenes.Map();
            Make("Main Camera", typeof(Camera)).tag = "MainCamera";
            Spawn(3f, 4f);
            extra?.Invoke();
        });
        Host.Step();
    }

    static void Spawn(float x, float y)
    {
        var s = Make("Spawn");
        s.tag = "Spawn";
        s.transform.position = new Vector3(x, y, 0f);
    }

    // A character prefab: Player and its view, eight empty slots, the children Player looks up.
    static void Character(GameObject go)
    {
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<TORVATRA.DMMapIcon>();
        Scenes.PlayerBody(go);
    }

    // Connects and enters a room with other players: this client's own (it is master) or the host's; each player
    // gets spawn point 0 and 100 health, as the lobby gives them.
    static PhotonPlayer[] Online(bool master, params string[] others)
    {
        PhotonNetwork.ConnectToBestCloudServer("1");
        Host.Run(0.1f);
        if (master) PhotonNetwork.CreateRoom("Room");
        else PhotonNetwork.JoinRoom(PhotonServer.AddRoom("Room", null).name);
        Host.Run(0.1f);
        PhotonPlayer[] added = others.Select(PhotonServer.AddPlayer).ToArray();
        Host.Run(0.1f);
        foreach (PhotonPlayer p in PhotonNetwork.playerList)
        {
            PhotonNetwork.room.SetCustomProperties(new Hashtable { { p.ID + "SP", 0 } });
            p.SetCustomProperties(new Hashtable { { "Health", 100 } });
        }
        return added;
    }

    // The note panel and the chat box, with the objects their controllers look up.
    static void NotePanel()
    {
        foreach (string n in new[] { "Note Content", "Previous Page Text", "Next Page Text" }) Make(n, typeof(Text));
        foreach (string n in new[] { "NoteView", "Previous Page", "Next Page", "Exit Note" }) Make(n, typeof(Button));
        Make("Note", typeof(NoteController));
    }

    // The options overlay, awake as in a level, with the buttons, sliders and toggle its controller looks up.
    static void OptionsOverlay()
    {
        var view = Make("OptionsView").transform;
        foreach (string n in new[] { "Back to Main", "Back to Defaults", "ApplyVideoButton", "ApplyAudioButton", "ApplyUserButton", "Controls" }) Scenes.Child(view, n, typeof(Button));
        foreach (string n in new[] { "BrightnessSlider", "VoiceSlider", "VolumeSlider", "TurnSlider" }) Scenes.Child(view, n, typeof(Slider));
        Scenes.Child(view, "AmbientAudioToggle", typeof(Toggle));
        Make("Options", typeof(OptionsController));
    }

    static void ChatBox()
    {
        Make("Event Log");
        Make("Chat Input", typeof(InputField));
        Make("Event List Text", typeof(Text));
        Make("Scrollbar Vertical", typeof(Scrollbar));
        var chat = Make("Chat", typeof(PhotonView));
        chat.AddComponent<ChatboxController>().photonView = chat.GetComponent<PhotonView>();
    }

    static void Tap(string action)
    {
        RewiredInput.Press(action);
        Host.Step();
        RewiredInput.Release(action);
    }

    static (string, string, object) Sent(int i) { var s = PhotonServer.Sent[i]; return (s.to.name, s.method, s.args[0]); }

    static object Prop(string key) { return PhotonNetwork.player.customProperties[key]; }

    static string Scene() { return SceneManager.GetActiveScene().name; }

    static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

    // A scene object with a view and a component whose "difficulty" field is set.
    static T Thing<T>(int difficulty, params Type[] more) where T : Component
    {
        var c = Make(typeof(T).Name, more.Concat(new[] { typeof(PhotonView) }).ToArray()).AddComponent<T>();
        Set(c, "difficulty", difficulty);
        return c;
    }

    static Item Pickup(int type, int difficulty = 99, int minPlayers = 1)
    {
        var item = Thing<Item>(difficulty, typeof(TORVATRA.DMMapIcon));
        item.photonView = item.GetComponent<PhotonView>();
        item.startupItemType = type;
        item.minPlayers = minPlayers;
        return item;
    }

    [Fact]
    public void ScriptsFindTheSteamServicesAndTheFirstRewiredPlayer()
    {
        Load("MainMenu", () =>
        {
            Scripts();
            Make("SteamStatsAndAchievements", typeof(SteamStatsAndAchievements));
            Make("SteamInventoryService", typeof(SteamInventoryService));
        });
        Assert.Same(GameObject.Find("SteamStatsAndAchievements").GetComponent<SteamStatsAndAchievements>(), gm.GetSteamStats());
        Assert.Same(GameObject.Find("SteamInventoryService").GetComponent<SteamInventoryService>(), gm.GetSteamInventory());
        Assert.Same(Rewired.ReInput.players.GetPlayer(0), gm.rwPlayer);
        Assert.True(gm.firstTimeSetupDone);
    }

    [Fact]
    public void LostSelectionReturnsToTheLastSelectedObject()
    {
        Load("MainMenu", Scripts);
        var button = Make("Play", typeof(Button));
        EventSystem.current.SetSelectedGameObject(button);
        Host.Step();
        EventSystem.current.SetSelectedGameObject(null);
        Host.Step();
        Assert.Same(button, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void LevelHudShowsTheLocationAndHidesMapAndBlockadeBar()
    {
        Level("Miasma");
        Assert.Equal("Lyceum Wing", Text("Map Location"));
        Assert.False(TORVATRA.DMMap.instance.gameObject.activeSelf);
        Assert.False(gm.blockadeBar.activeSelf);
        Assert.True(PolyNav2D.current.hasLoaded);
        Assert.Same(GameObject.Find("Sound - Monster Music").GetComponent<MonsterMusic>(), gm.monsterMusic);
        Assert.Null(gm.GetSteamStats());
        Assert.Equal("Medical Lyceum", gm.middleAlert.text.text);
    }

    [Fact]
    public void ClientWaitsForTheHostsStartSignal()
    {
        Online(false);
        PhotonNetwork.isMessageQueueRunning = false;
        Level();
        Host.Run(0.2f);
        Assert.True(PhotonNetwork.isMessageQueueRunning);
        Assert.False(gm.firstTimeSetupDone);
        Assert.Null(gm.curPlayer);
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "bg", 1 } });
        Host.Step();
        Assert.Empty(Host.Exceptions);
        Assert.True(gm.firstTimeSetupDone);
        Assert.NotNull(gm.curPlayer);
    }

    [Fact]
    public void LevelOutsideTheGameBuildSlotsNeverStarts()
    {
        Host.AddScene("Credits", null);
        Level();
        Host.Run(0.2f);
        Assert.False(gm.firstTimeSetupDone);
        Assert.Null(gm.curPlayer);
    }

    [Fact]
    public void LevelStartReadsTheSettingsAndLoadsTheTileMap()
    {
        PlayerPrefs.SetFloat("brightness.txt", 0.2f);
        Level("Chasmal", 2, 1);
        Assert.Equal(("Chasmal", "chasmal", 1, 2), (gm.gameLevel, gm.gameTileLevel, gm.gameDifficulty, gm.gameCharacter));
        Assert.Equal("tiles", SpriteTile.Tile.s_Level.text);
        Assert.Equal("Wall", SpriteTile.Tile.s_ColliderTag);
        Assert.Equal(new Color(0.2f, 0.2f, 0.2f), RenderSettings.ambientLight);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void MissingTileMapReturnsToMainMenu()
    {
        Level("Chasmal", 0, 0, () => Host.AddResource("chasmal", null));
        Host.Run(1f);
        Expect<NullReferenceException>();
        Assert.Equal("MainMenu", Scene());
        Assert.False(PhotonNetwork.offlineMode);
    }

    [Fact]
    public void HostRemovesWhatTheDifficultyExcludes()
    {
        Item knife = null, rounds = null, key = null, spray = null;
        Component[] hard = null, normal = null;
        Note Page(int d) { var n = Thing<Note>(d); n.content = new string[0]; return n; }
        Level("Chasmal", 0, 1, () =>
        {
            knife = Pickup(17, 2);
            rounds = Pickup(12);
            key = Pickup(13, 1, 2);
            spray = Pickup(3);
            hard = new Component[] { Thing<Door>(2), Thing<Lock>(2), Thing<Interest>(2), Page(2), Thing<Zombie>(2, typeof(Rigidbody2D)) };
            normal = new Component[] { Thing<Door>(1), Thing<Lock>(0), Thing<Interest>(99), Page(1), Thing<Zombie>(1, typeof(Rigidbody2D)) };
        });
        Assert.True(knife == null && rounds == null && key == null);
        Assert.False(spray == null);
        Assert.False(spray.GetComponent<TORVATRA.DMMapIcon>().enabled);
        Assert.All(hard, c => Assert.True(c == null));
        Assert.All(normal, c => Assert.False(c == null));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void HostCullsAFifthOfTheConsumablesOnNormal()
    {
        Level("Chasmal", 0, 0, () =>
        {
            for (int i = 0; i < 10; i++) Pickup(2);
            for (int i = 0; i < 3; i++) Pickup(2).cullExempt = true;
        });
        Assert.Equal(11, Object.FindObjectsOfType<Item>().Length);
    }

    [Fact]
    public void CharacterSpawnsAtItsSpawnPointAndIsWiredToTheLevel()
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("Offline", new RoomOptions { customRoomProperties = new Hashtable { { "1SP", 1 } } }, null);
        Level("Chasmal", 2, 0, () => Spawn(7f, 8f));
        Player p = gm.curPlayer;
        Assert.StartsWith("Ethan2", p.name);
        Assert.Equal(new Vector3(7f, 8f, 0f), p.transform.position);
        Assert.True(p.player.mainPlayer);
        Assert.Same(p.transform, TORVATRA.DMMap.instance.configs[1].objectToFocusOn);
        Assert.Equal(new Vector3(7f, 8f, -1f), p.mainCamera.transform.position);
        Assert.Equal("Melee", p.melee.tag);
        Assert.Same(p.player, gm.noteController.curPlayer);
        Assert.Same(p, gm.inventoryController.curPlayerScript);
        Assert.Same(gm.victoryController, p.victoryController);
    }

    [Fact]
    public void LevelWithoutSpawnReturnsToMainMenu()
    {
        Level("Chasmal", 0, 0, () => Object.DestroyImmediate(GameObject.Find("Spawn")));
        Host.Run(1f);
        Assert.Equal("MainMenu", Scene());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void CharacterGetsItsHealthStarterItemAndDifficultyBonus()
    {
        Level("Chasmal", 3, 2);
        GamePlayer p = gm.curPlayer.player;
        Assert.Equal(125, Prop("Health"));
        Assert.Equal(6, p.inventory.inventorySize);
        Assert.Equal(29, Prop("Slot0Name"));
        Assert.Equal(10, Prop("Slot0Count"));
        Assert.Equal(0, p.inventory.equippedItem);
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "chr", 2 } });
        gm.SetUpCharacter(gm.curPlayer);
        Assert.Equal(130, Prop("MaxHealth"));
        Assert.Equal(4, Prop("Slot1Name"));
        Assert.Equal(2, p.character);
    }

    [Fact]
    public void OnslaughtStartsWithMoneyAndAnnouncesItselfThenReleasesClients()
    {
        Level("Lab");
        Assert.Equal(70, PhotonNetwork.player.GetScore());
        Assert.Equal(1, PhotonNetwork.room.customProperties["bg"]);
        Assert.Equal("Onslaught", gm.middleAlert.text.text);
        Assert.Equal("Prepare for the incoming threat!", Get<UITextFader>(gm, "middleAlertTiny").text.text);
        Assert.True(gm.firstTimeSetupDone);
    }

    [Fact]
    public void HotkeysToggleTheMapAndCloseTheTopPanel()
    {
        Level("Chasmal", 0, 0, NotePanel);
        GameObject map = TORVATRA.DMMap.instance.gameObject;
        Tap("Map");
        Host.Run(1f);
        Assert.True(map.activeSelf);
        Tap("Cancel");
        Host.Run(1f);
        Assert.False(map.activeSelf);
        gm.EnterNoteView(new[] { "Day 1" });
        Tap("Inventory");
        Tap("Lobby");
        Tap("Map");
        Host.Run(0.5f);
        Assert.False(gm.inventoryController.inUse || gm.ingameOptionsController.inUse || map.activeSelf);
        Tap("Escape");
        Assert.False(gm.noteController.inUse);
    }

    [Fact]
    public void OptionsKeyClosesTheOpenPanelAndTogglesOptions()
    {
        Level("Chasmal", 0, 0, () => { NotePanel(); OptionsOverlay(); });
        gm.EnterNoteView(new[] { "Day 1" });
        Tap("Options");
        Assert.False(gm.noteController.inUse);
        Assert.True(gm.optionsController.inUse && GameObject.Find("OptionsView") != null);
        Tap("Options");
        Assert.False(gm.optionsController.inUse);
    }

    [Fact]
    public void OpenPanelBlocksThePlayerAndOtherPanelsUntilItCloses()
    {
        Lock keypad = null;
        Level("Chasmal", 0, 0, () => { NotePanel(); keypad = Thing<Lock>(99); });
        TORVATRA.DMMap.instance.gameObject.SetActive(true);
        gm.EnterNoteView(new[] { "Day 1", "Day 2" });
        Assert.True(gm.noteController.inUse && gm.curPlayer.player.blockPlayerAction);
        Assert.False(TORVATRA.DMMap.instance.gameObject.activeSelf);
        Assert.Equal("Day 1", Text("Note Content"));
        gm.EnterLockView(keypad);
        Assert.False(gm.lockController.inUse);
        GameObject.Find("Exit Note").GetComponent<Button>().onClick.Invoke();
        Assert.False(gm.noteController.inUse || gm.curPlayer.player.blockPlayerAction);
        Assert.Equal(0.5f, gm.curPlayer.useCooldown);
    }

    [Fact]
    public void HostGrantsAFreeItemAndRefusesOneALivingPlayerHolds()
    {
        PhotonPlayer[] others = Online(true, "Ann", "Bob");
        Item knife = null;
        Level("Chasmal", 0, 0, () => knife = Pickup(17));
        int id = knife.photonView.viewID;
        PhotonServer.RPC(others[0], gm.photonView, "CanIPickUp", id);
        PhotonServer.RPC(others[1], gm.photonView, "CanIPickUp", id);
        Host.Run(0.1f);
        Assert.Empty(Host.Exceptions);
        Assert.Equal(("Ann", "AllowItemPickup", (object)id), Sent(0));
        Assert.Equal(("Bob", "InspectMsg", (object)"Unable to pick up the <color=yellow>Knife</color>"), Sent(1));
        others[0].SetCustomProperties(new Hashtable { { "Health", 0 } });
        PhotonServer.RPC(others[1], gm.photonView, "CanIPickUp", id);
        Host.Run(0.1f);
        Assert.Equal(("Bob", "AllowItemPickup", (object)id), Sent(2));
        Assert.Equal(others[1].ID, knife.underContentionOwner);
    }

    [Fact]
    public void HostGrantsAFreeKeypadAndRefusesOneAnotherPlayerUses()
    {
        PhotonPlayer[] others = Online(true, "Ann", "Bob");
        Lock keypad = null;
        Level("Chasmal", 0, 0, () => keypad = Thing<Lock>(99));
        keypad.photonView = keypad.GetComponent<PhotonView>();
        int id = keypad.photonView.viewID;
        PhotonServer.RPC(others[0], gm.photonView, "CanILock", id);
        PhotonServer.RPC(others[1], gm.photonView, "CanILock", id);
        Host.Run(0.1f);
        Assert.Equal(("Ann", "AllowLockInteract", (object)id), Sent(0));
        Assert.Equal(("Bob", "InspectMsg", (object)"Unable to interact with the object."), Sent(1));
        Assert.Equal(others[0].ID, keypad.underContentionOwner);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SpawnHelpersCloneLocallyOrOverTheNetworkWithCounts()
    {
        Level();
        Host.Prefab("Effect Smoke", null);
        Host.Prefab("Blocker", go => go.AddComponent<PhotonView>());
        gm.InstantiatePrefabLocal("Effect Smoke", new Vector3(1f, 2f, 0f), Quaternion.identity);
        Assert.Equal(new Vector3(1f, 2f, 0f), GameObject.Find("Effect Smoke(Clone)").transform.position);
        Assert.Equal(30, gm.InstantiateScenePrefab("Magazine", Vector3.zero, 30).GetComponent<Item>().item.count);
        gm.DiscardItem(new InventoryItem(2, 7), Vector3.one, Quaternion.identity);
        Assert.Contains(Object.FindObjectsOfType<Item>(), i => i.item.count == 7 && i.transform.position == Vector3.one);
        gm.InstantiatePrefab("Blocker", Vector3.zero, Quaternion.identity, 3, 4);
        Assert.Equal(new object[] { 3, 4 }, GameObject.Find("Blocker(Clone)").GetComponent<PhotonView>().instantiationData);
    }

    [Fact]
    public void NewObjectiveShowsInTheHudWithAnAlertAndSound()
    {
        Level();
        Host.Run(9f);
        gm.UpdateObjectiveText("Find the key");
        Assert.Equal("<color=white>Current Objective:</color> <color=silver>Find the key</color>", gm.objectiveText.text);
        Assert.Equal("Objective Updated", gm.middleAlert.text.text);
        Assert.Equal("Find the key", Get<UITextFader>(gm, "middleAlertTiny").text.text);
        Assert.Contains(gm.waveStartSFX, gm.GetComponent<AudioSource>().oneShots);
    }

    [Fact]
    public void ObjectiveChangesQuietlyWhileAnAlertShowsOrInOnslaught()
    {
        Level("Lab");
        gm.UpdateObjectiveText("Survive");
        Host.Run(9f);
        gm.UpdateObjectiveText("Hold out");
        Assert.EndsWith("Hold out</color>", gm.objectiveText.text);
        Assert.Equal("Onslaught", gm.middleAlert.text.text);
        Assert.Empty(gm.GetComponent<AudioSource>().oneShots);
    }

    [Fact]
    public void EventLogPostsToTheChatBox()
    {
        Level("Chasmal", 0, 0, ChatBox);
        gm.PostEventLog("Door opened");
        gm.PostEventLog("Ann left", true);
        Assert.Equal("Ann left\nDoor opened\n", Text("Event List Text"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ErrorNoticeKeepsTheFirstOne()
    {
        Load("MainMenu", Scripts);
        gm.DisplayErrorNotice(1, "Kicked", "Bye");
        gm.DisplayErrorNotice(0, "Disconnected", "Lost");
        Assert.Equal(1, PlayerPrefs.GetInt("errorType.txt"));
        Assert.Equal("Kicked", PlayerPrefs.GetString("errorTitle.txt"));
        Assert.Equal("Bye", PlayerPrefs.GetString("errorText.txt"));
    }

    [Fact]
    public void RegionComesFromTheIndexOrTheSavedDefault()
    {
        Load("MainMenu", Scripts);
        PlayerPrefs.SetInt("defaultRegion.txt", 6);
        foreach (var (index, region) in new[] { (-1, CloudRegionCode.jp), (3, CloudRegionCode.cae), (5, CloudRegionCode.eu), (10, CloudRegionCode.usw) })
        {
            gm.SetBestCloudRegion(index);
            PhotonNetwork.ConnectToBestCloudServer("1");
            Assert.Equal(region, PhotonNetwork.networkingPeer.CloudRegion);
            PhotonNetwork.Disconnect();
        }
    }

    [Fact]
    public void PropertyHelpersWriteAndReadRoomAndPlayerValues()
    {
        Level();
        gm.SetRoomProperty("rst", 2);
        gm.SetPlayerProperty("kills", 5);
        Assert.Equal(2, PhotonNetwork.room.customProperties["rst"]);
        Assert.Equal(5, gm.GetPlayerProperty<int>("kills"));
        Assert.Equal(5, gm.GetPlayerProperty(0, "kills"));
        Assert.Equal("Chasmal", gm.GetPlayerProperty<string>(0, "Level"));
        Assert.Equal(0, gm.GetRoomProperty<int>("none"));
        Assert.Equal(-1, gm.GetPlayerProperty(0, "none"));
    }

    [Fact]
    public void LeavingToMainMenuStopsRumbleClearsStatsAndGoesOffline()
    {
        Level();
        var voice = Make("Voice", typeof(PhotonView), typeof(PhotonVoiceSpeaker), typeof(PhotonVoiceRecorder));
        voice.GetComponent<PhotonView>().ownerId = 1;
        voice.GetComponent<PhotonVoiceRecorder>().Transmit = true;
        var pad = RewiredInput.ConnectJoystick();
        gm.VibrateController(5f, 1f, 1f);
        gm.SetPlayerProperty("kills", 4);
        gm.SetPlayerProperty("ew", "Magnum");
        gm.ReturnToMainMenu();
        Assert.Equal(0f, RewiredInput.Vibration(pad, 0));
        Assert.Equal(0, Prop("kills"));
        Assert.Null(Prop("ew"));
        Assert.False(PhotonNetwork.offlineMode || PhotonNetwork.connected || voice.GetComponent<PhotonVoiceRecorder>().Transmit);
        Host.Run(1f);
        Assert.True(voice == null);
        Assert.Equal("MainMenu", Scene());
    }

    [Fact]
    public void HostSendsThePartyBackToTheLobby()
    {
        Online(true, "Ann");
        Level();
        Player p = gm.curPlayer;
        gm.ReturnToMultiplayerLobby();
        Host.Step();
        Assert.True(p == null);
        Hashtable room = PhotonNetwork.room.customProperties;
        Assert.False(room.ContainsKey("Level") || room.ContainsKey("TileLevel"));
        Assert.Equal((1, 0), ((int)room["rst"], (int)room["bg"]));
        Assert.False(PhotonNetwork.isMessageQueueRunning);
        Host.Run(1f);
        Assert.Equal("GameSetup", Scene());
    }

    [Fact]
    public void HostLeavingBeforeTheStartSendsClientsToMainMenuWithANotice()
    {
        Online(false);
        Level();
        PhotonServer.RemovePlayer(PhotonNetwork.playerList.First(p => !p.isLocal));
        Host.Run(1f);
        Assert.Equal("Host Left", PlayerPrefs.GetString("errorTitle.txt"));
        Assert.Equal("MainMenu", Scene());
    }

    [Fact]
    public void LostConnectionLeavesForMainMenuWithANotice()
    {
        Online(true);
        Level();
        Call(gm, "OnDisconnectedFromPhoton");
        Assert.Equal("You have been disconnected from the network server.", PlayerPrefs.GetString("errorText.txt"));
        Host.Run(1f);
        Assert.Equal("MainMenu", Scene());
    }

    [Fact]
    public void ChosenLeaveClearsTheErrorNotice()
    {
        Online(true);
        Level();
        PlayerPrefs.SetInt("errorType.txt", 2);
        gm.reconnectOnDisconnect = true;
        PhotonNetwork.Disconnect();
        Host.Run(0.1f);
        Assert.False(PlayerPrefs.HasKey("errorType.txt"));
    }

    [Fact]
    public void LeaversInventoryDropsAtTheFirstLivingPlayer()
    {
        PhotonPlayer ann = Online(true, "Ann")[0];
        PhotonNetwork.player.name = "Me";
        ann.SetCustomProperties(new Hashtable { { "Slot0Name", 2 }, { "Slot0Count", 9 }, { "Slot1Name", 0 }, { "Slot1Count", 0 } });
        Level("Chasmal", 0, 0, ChatBox);
        PhotonServer.RemovePlayer(ann);
        Host.Run(0.1f);
        Assert.Empty(Host.Exceptions);
        Item drop = Object.FindObjectOfType<Item>();
        Assert.Equal((9, new Vector3(3f, 4f, 0f)), (drop.item.count, drop.transform.position));
        Assert.Equal("Ann's inventory has dropped at Me's location.\nPlayer Ann has left the game.\n", Text("Event List Text"));
    }

    [Fact]
    public void RumbleRunsForItsTimeOnVibratingPadsOnly()
    {
        Load("MainMenu", Scripts);
        var pad = RewiredInput.ConnectJoystick();
        var plain = RewiredInput.ConnectJoystick(false);
        gm.VibrateController(0.5f, 0.3f, 0.6f);
        Assert.Equal(0.3f, RewiredInput.Vibration(pad, 0));
        Assert.Equal(0.6f, RewiredInput.Vibration(pad, 1));
        Assert.Equal(0f, RewiredInput.Vibration(plain, 0));
        Host.Run(0.4f);
        Assert.Equal(0.6f, RewiredInput.Vibration(pad, 1));
        Host.Run(0.2f);
        Assert.Equal(0f, RewiredInput.Vibration(pad, 1));
        gm.VibrateController(5f, 1f, 1f);
        gm.VibrateControllerStop();
        Assert.Equal(0f, RewiredInput.Vibration(pad, 0));
    }

    [Fact]
    public void UiSoundsPlayTheirClips()
    {
        Load("MainMenu", Scripts);
        gm.PlayClickSound();
        gm.PlayWaveStartSound();
        gm.PlayWaveEndSound();
        Assert.Equal(new[] { gm.clickSFX, gm.waveStartSFX, gm.waveEndSFX }, gm.GetComponent<AudioSource>().oneShots);
    }

    [Fact]
    public void LevelSendsTheItemDropHeartbeatEveryFrame()
    {
        Level();
        int before = SteamInventory.s_Heartbeats;
        Host.Run(0.5f);
        Assert.True(before > 0);
        Assert.Equal(before + 30, SteamInventory.s_Heartbeats);
    }

    [Fact]
    public void TutorialSendsNoItemDropHeartbeat()
    {
        Level("Tutorial");
        Host.Run(0.5f);
        Assert.True(gm.firstTimeSetupDone);
        Assert.Equal(0, SteamInventory.s_Heartbeats);
    }

    [Fact]
    public void StoreLinkOpensOnlyForItsId()
    {
        Load("MainMenu", Scripts);
        gm.OpenHyperlink(1);
        Assert.Empty(Host.OpenedUrls);
        gm.OpenHyperlink(0);
        Assert.StartsWith("http://store.steampowered.com/app/", Assert.Single(Host.OpenedUrls));
    }

    [Fact]
    public void ItemTablesGivePrefabsNamesSpritesAndAmmoCaps()
    {
        Load("MainMenu", Scripts);
        gm.handgunSprite = new Sprite();
        Assert.Equal("Pistol", gm.ItemToPrefab(28));
        Assert.Equal("HP Handgun", gm.NameToName(28));
        Assert.Equal("Magazine", gm.ItemToPrefab(2));
        Assert.Equal("Handgun Bullets", gm.NameToName(2));
        Assert.Equal("", gm.ItemToPrefab(33) + gm.NameToName(33));
        Assert.Same(gm.handgunSprite, gm.NameToSprite(1));
        Assert.Same(gm.transparentSprite, gm.NameToSprite(33));
        Assert.Equal(50, gm.GetMaxCombinedAmmo(2));
        Assert.Equal(18, gm.GetMaxCombinedAmmo(38));
        Assert.Equal(0, gm.GetMaxCombinedAmmo(1));
        Assert.False(gm.ShouldDisplayItemCount(4));
        Assert.True(gm.ShouldDisplayItemCount(2));
        Assert.NotEqual("", gm.NameToDescription(4));
    }

    [Fact]
    public void EnemyTablesGivePrefabsAndKillPoints()
    {
        Load("MainMenu", Scripts);
        Assert.Equal("Zombie Brute Unkillable", gm.EnemyToPrefab(2));
        Assert.Equal("Zombie Hound Seek Electric", gm.EnemyToPrefab(22));
        Assert.Equal(45, gm.GetPointsBasedOnKill(0));
        Assert.Equal(105, gm.GetPointsBasedOnKill(12));
        Assert.Equal(35, gm.GetPointsBasedOnKill(20));
        Assert.Equal(0, gm.GetPointsBasedOnKill(23));
    }

    [Fact]
    public void ScenarioDifficultyAndCharacterTables()
    {
        Load("MainMenu", Scripts);
        gm.GetLevelAndTileLevel(6, out string level, out string tile);
        Assert.Equal(("Lyceum", "miasma"), (level, tile));
        gm.GetLevelAndTileLevel(9, out level, out tile);
        Assert.Equal(("", ""), (level, tile));
        Assert.Equal("Torrid", gm.ScenarioName(8));
        Assert.Equal("Biohazard", gm.DifficultyName(2));
        Assert.Equal("Quies", gm.CharacterName(3));
        Assert.Equal("", gm.CharacterName(4));
    }

    [Fact]
    public void SteamLoadoutLabelsMapToItemDefsAndItems()
    {
        Load("MainMenu", Scripts);
        Assert.Equal(100, gm.NameToSteamID("Handgun"));
        Assert.Equal(200, gm.NameToSteamID("Handgun Bullets"));
        Assert.Equal(305, gm.NameToSteamID("Gold Salve"));
        Assert.Equal(-1, gm.NameToSteamID("Crowbar"));
        Assert.Equal(28, gm.NameToName("Pistol"));
        Assert.Equal(16, gm.UINameToNameID("AR"));
        Assert.Equal("Handgun Bullets", gm.SteamInvIDToName(200));
        Assert.True(gm.IsSteamInvItemHealing(301));
    }
}
