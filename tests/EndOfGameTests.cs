using System;
using LORMETRO.Widgets.Table;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>END — end of game and platform services.</summary>
public class EndOfGameTests : HostTest
{
    // The boot objects kept across scenes, found by name.
    static SteamStatsAndAchievements Stats() { return new GameObject("SteamStatsAndAchievements").AddComponent<SteamStatsAndAchievements>(); }

    static SteamInventoryService Items() { return new GameObject("SteamInventoryService").AddComponent<SteamInventoryService>(); }

    // Boots Steam stats in a first scene and lets them load, as the title screen does before the menus.
    static SteamStatsAndAchievements Booted(params (string name, int value)[] stored)
    {
        foreach (var s in stored) SteamUserStats.s_Stored[s.name] = s.value;
        SteamStatsAndAchievements ssa = null;
        Load("TitleScreen", () => ssa = Stats());
        Host.Step();
        Host.Step();
        return ssa;
    }

    static string Scene() { return SceneManager.GetActiveScene().name; }

    [Fact]
    public void SteamStatsLoadTheStoredValuesAndTheAchievementTexts()
    {
        SteamUserStats.s_Schema["FIRST_KILL"] = ("Blooded", "One down");
        var ssa = Booted(("ALL_KILLS", 5), ("PACIFISM_CLEARS", 2), ("ON_BUY", 7));
        Assert.Equal(5, ssa.GetStatValue(0));
        Assert.Equal(2, ssa.GetStatValue(19));
        Assert.Equal(7, ssa.GetStatValue(26));
        Assert.Equal("Blooded", ssa.GetAchName(0));
        Assert.Equal("One down", ssa.GetAchDesc(0));
        Assert.Equal("Undead Slayer", ssa.GetAchName(1));
        Host.AddScene("MainMenu", null);
        Host.Start("MainMenu");
        Assert.True(ssa != null);
    }

    [Fact]
    public void CountingAStatStoresItOnlyWhenPushed()
    {
        var ssa = Booted(("HOUND_KILLS", 1));
        ssa.IncrementStat(5, 2, false);
        ssa.IncrementStat(5, 0, true);
        ssa.IncrementStat(5, -3, true);
        ssa.IncrementStat(99, 4, false);
        Host.Step();
        Assert.Equal(3, ssa.GetStatValue(5));
        Assert.Equal(0, ssa.GetStatValue(99));
        Assert.Equal(1, SteamUserStats.s_Stored["HOUND_KILLS"]);
        ssa.IncrementStat(5);
        Host.Step();
        Assert.Equal(4, SteamUserStats.s_Stored["HOUND_KILLS"]);
    }

    [Fact]
    public void AchievementsUnlockAtTheirThresholds()
    {
        foreach (string a in new[] { "FIRST_KILL", "TWENTY_KILLS", "HUNDRED_KILLS", "FIRST_WAVE", "FIFTH_WAVE" }) SteamUserStats.s_Schema[a] = (a, a);
        var ssa = Booted(("ALL_KILLS", 19));
        Assert.Contains("FIRST_KILL", SteamUserStats.s_StoredAchieved);
        Assert.DoesNotContain("TWENTY_KILLS", SteamUserStats.s_StoredAchieved);
        ssa.IncrementStat(0, 1);
        ssa.IncrementStat(24, 2);
        Host.Step();
        Assert.Contains("TWENTY_KILLS", SteamUserStats.s_StoredAchieved);
        Assert.Contains("FIRST_WAVE", SteamUserStats.s_StoredAchieved);
        Assert.DoesNotContain("HUNDRED_KILLS", SteamUserStats.s_StoredAchieved);
        Assert.DoesNotContain("FIFTH_WAVE", SteamUserStats.s_StoredAchieved);
        Assert.True(ssa.GetAchUnlocked(1));
        Assert.False(ssa.GetAchUnlocked(2));
    }

    [Fact]
    public void SavedStatsReadBackAfterAReload()
    {
        var ssa = Booted(("TOTAL_FIRE", 40), ("TOTAL_FIRE_HIT", 30));
        ssa.IncrementStat(7, 10);
        ssa.IncrementStat(8, 8);
        ssa.IncrementStat(19, 1);
        Host.Step();
        Assert.Equal(12, SteamUserStats.s_Stored["TOTAL_FIRE_MISS"]);
        ssa.enabled = false;
        ssa.enabled = true;
        Host.Step();
        Host.Step();
        Assert.Equal(50, ssa.GetStatValue(7));
        Assert.Equal(1, ssa.GetStatValue(19));
    }

    [Fact]
    public void SteamInventoryIsFetchedAtStart()
    {
        SteamInventory.Add(new SteamItemDef_t(100), 2);
        SteamInventoryService sis = null;
        Load("TitleScreen", () => sis = Items());
        Host.Step();
        Assert.True(sis.DoesPlayerHaveItem(100));
        Assert.True(sis.DoesPlayerHaveItem(new SteamItemDef_t(100)));
        Assert.False(sis.DoesPlayerHaveItem(101));
    }

    [Fact]
    public void PlaytimeDropAndPromoGrantFetchTheInventoryAgain()
    {
        SteamInventoryService sis = null;
        Load("TitleScreen", () => sis = Items());
        Host.Step();
        SteamInventory.Add(new SteamItemDef_t(200), 1);
        Host.Step();
        Assert.False(sis.DoesPlayerHaveItem(200));
        sis.CheckAndAwardItem(0);
        Host.Step();
        Host.Step();
        Assert.True(sis.DoesPlayerHaveItem(200));
        SteamInventory.Add(new SteamItemDef_t(300), 1);
        sis.CheckAndAwardPromoItems();
        Host.Step();
        Host.Step();
        Assert.True(sis.DoesPlayerHaveItem(300));
    }

    [Fact]
    public void XboxLiveStandInRemovesItself()
    {
        GameObject xbl = null;
        Load("TitleScreen", () => xbl = new GameObject("XBL").AddComponent<XBLiveServices>().gameObject);
        Host.Step();
        Assert.True(xbl == null);
        Assert.DoesNotContain(Host.Log, l => l.Contains("Fetching Stats from XBL"));
    }

    [Fact]
    public void StatGatedButtonNeedsEveryStatAtItsValue()
    {
        Booted(("SCENARIOS_CLEARED", 2), ("HARD_CLEARS", 1));
        Button open = null, shut = null;
        Load("MainMenu", () =>
        {
            new GameObject("GameScripts").AddComponent<GameManager>();
            new GameObject("EventSystem", typeof(EventSystem));
            open = Gate(new[] { 1, 17 }, new[] { 2, 1 });
            shut = Gate(new[] { 1, 17 }, new[] { 2, 2 });
        });
        Assert.True(open.interactable);
        Assert.False(shut.interactable);
    }

    static Button Gate(int[] stats, int[] values)
    {
        var b = new GameObject("Gated").AddComponent<Button>();
        b.interactable = false;
        var gate = b.gameObject.AddComponent<StatRequiredToEnable>();
        gate.stats = stats;
        gate.values = values;
        return b;
    }

    // The stats menu scene: "GameScripts", an EventSystem, the Fader and the two tables.
    static StatsMenu StatsScene(out Table stats, out Table achievements)
    {
        Table s = null, a = null;
        StatsMenu menu = null;
        Load("Stats", () =>
        {
            var gm = new GameObject("GameScripts").AddComponent<GameManager>();
            gm.clickSFX = new AudioClip();
            new GameObject("EventSystem", typeof(EventSystem));
            new GameObject("Fader", typeof(Image)).AddComponent<Fader>();
            s = new GameObject("StatsListView", typeof(RectTransform)).AddComponent<Table>();
            a = new GameObject("AchievementsListView", typeof(RectTransform)).AddComponent<Table>();
            s.gameObject.AddComponent<TableNavigate>();
            a.gameObject.AddComponent<TableNavigate>();
            menu = new GameObject("Menu").AddComponent<StatsMenu>();
            menu.achievementUnlockedImage = new Sprite();
        });
        stats = s;
        achievements = a;
        return menu;
    }

    static string Cell(Table t, int row, int col) { return t.rows[row].datum.elements[col].value; }

    [Fact]
    public void StatsMenuListsEveryStatAndAchievement()
    {
        SteamUserStats.s_Schema["FIRST_KILL"] = ("Blooded", "One down");
        SteamUserStats.s_StoredAchieved.Add("FIRST_KILL");
        var ssa = Booted(("SCENARIOS_CLEARED", 4), ("ON_BUY", 9));
        StatsScene(out Table stats, out Table achievements);
        Host.Step();
        Assert.Equal(ssa.m_Stats.Length, stats.rows.Count);
        Assert.Equal(new[] { "Scenarios Cleared", "Clears of non-tutorial scenarios.", "4" }, new[] { Cell(stats, 0, 0), Cell(stats, 0, 1), Cell(stats, 0, 2) });
        Assert.Equal("9", Cell(stats, stats.rows.Count - 1, 2));
        Assert.Equal(ssa.GetAchCount(), achievements.rows.Count);
        Assert.Equal(new[] { "Blooded", "One down", "1" }, new[] { Cell(achievements, 0, 0), Cell(achievements, 0, 1), Cell(achievements, 0, 2) });
        Assert.Equal("2", Cell(achievements, 1, 2));
        stats.GetComponent<TableNavigate>().Focus(true);
        achievements.SetSelected(1, 0, true);
        Assert.False(stats.GetComponent<TableNavigate>().hasFocus);
        Assert.True(achievements.GetComponent<TableNavigate>().hasFocus);
    }

    [Fact]
    public void StatsMenuWithoutTheStatsObjectDrawsBothTablesEmpty()
    {
        StatsScene(out Table stats, out Table achievements);
        Host.Step();
        Assert.Empty(stats.rows);
        Assert.Empty(achievements.rows);
    }

    [Fact]
    public void LeavingTheStatsMenuLoadsTheMainMenu()
    {
        Booted();
        Host.AddScene("MainMenu", null);
        StatsScene(out _, out _);
        RewiredInput.Press("Cancel");
        Host.Step();
        RewiredInput.Release("Cancel");
        Host.Run(1f);
        Assert.Equal("MainMenu", Scene());
    }

    // An offline level with its end screen, as GameManager.Start, the Fader and VictoryController look them up;
    // the panels the victory closes are there but shut. Not at a game build index, so the game is not set up.
    static GameManager Level(string scene, Action more = null, bool online = false)
    {
        PhotonNetwork.offlineMode = !online;
        if (online) PhotonNetwork.ConnectToBestCloudServer("1");
        Host.Run(0.1f);
        PhotonNetwork.CreateRoom("Room");
        Host.Run(0.1f);
        GameManager gm = null;
        Load(scene, () =>
        {
            gm = Scenes.LevelHud();
            gm.clickSFX = new AudioClip();
            new GameObject("Fader", typeof(Image)).AddComponent<Fader>();
            foreach (string n in new[] { "Load Text", "PlayerLocationText", "PlayerToxicText", "PlayerHordeText" }) new GameObject(n, typeof(Text));
            Scenes.Map();
            Scenes.Inspection();
            var view = new GameObject("VictoryView").transform;
            new GameObject("Victory Image", typeof(Image)).transform.SetParent(view);
            foreach (string n in new[] { "A Button", "Y Button", "Left Bumper Button", "Right Bumper Button", "Back Button", "Victory Play Timer" }) new GameObject(n).transform.SetParent(view);
            foreach (string n in new[] { "Main Victory FadeOut", "Victory Options Gradient", "Victory Controls Gradient" }) new GameObject(n);
            foreach (string n in new[] { "Exit Victory", "Score Toggle", "Next Player", "Prev Player", "Continue Next" }) new GameObject(n, typeof(Button));
            new GameObject("Scores ListView2", typeof(RectTransform), typeof(Table));
            var vc = new GameObject("Victory", typeof(AudioSource)).AddComponent<VictoryController>();
            vc.victoryBanner = new Sprite();
            vc.deadBanner = new Sprite();
            vc.wipeBanner = new Sprite();
            var shut = new GameObject("Closed Panels");
            shut.SetActive(false);
            gm.inventoryController = shut.AddComponent<InventoryController>();
            gm.noteController = shut.AddComponent<NoteController>();
            gm.ingameOptionsController = shut.AddComponent<IngameOptionsController>();
            gm.lockController = shut.AddComponent<LockController>();
            gm.controlsController = shut.AddComponent<ControlsController>();
            gm.optionsController = shut.AddComponent<OptionsController>();
            more?.Invoke();
        });
        return gm;
    }

    static GameObject Find(string name) { return GameObject.Find(name); }

    static void Click(GameObject button) { button.GetComponent<Button>().onClick.Invoke(); }

    [Fact]
    public void EndScreenStartsHiddenAndItsExitLeavesForTheMainMenu()
    {
        Host.AddScene("MainMenu", null);
        var gm = Level(Scenes.Scenario1);
        var vc = gm.victoryController;
        Assert.NotNull(vc);
        Assert.Null(Find("VictoryView"));
        Assert.False(Find("Next Player") || Find("Prev Player") || Find("Continue Next"));
        Assert.True(vc.scores.activeSelf);
        Click(vc.exit);
        Host.Run(1f);
        Assert.Equal("MainMenu", Scene());
        Assert.False(PhotonNetwork.offlineMode);
    }

    [Fact]
    public void VictoryCallShowsTheEndScreenOverTheHud()
    {
        var gm = Level(Scenes.Scenario1);
        gm.SetRoomProperty("Level", Scenes.Scenario1);
        gm.photonView.RPC("Victory", PhotonTargets.All);
        Assert.True(gm.victoryController.inUse);
        Assert.True(Find("VictoryView"));
        Assert.Null(PhotonNetwork.room.customProperties["Level"]);
        Assert.False(gm.blockadeBar.activeSelf);
        foreach (string n in new[] { "PlayerLocationText", "PlayerObjectiveText", "PlayerMiddleAlertText", "PlayerLocationEnterText" }) Assert.Null(Find(n));
        Assert.Same(gm.victoryController.scores, EventSystem.current.currentSelectedGameObject);
        Assert.Equal(VictoryController.EndState.VICTORY, gm.victoryController.state);
    }

    [Fact]
    public void VictoryCountsTheClearOnceAndTheFullCampaign()
    {
        SteamStatsAndAchievements ssa = null;
        foreach (string n in new[] { "CHASMAL_CLEARS", "MIASMA_CLEARS", "ENKINDLE_CLEARS" }) SteamUserStats.s_Stored[n] = 1;
        var gm = Level(Scenes.Scenario1, () => ssa = Stats());
        gm.gameDifficulty = 1;
        PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "kills", 1 } });
        Host.Step();
        Host.Step();
        gm.victoryController.Enable(2);
        gm.victoryController.Enable(2);
        Host.Step();
        foreach (string n in new[] { "SCENARIOS_CLEARED", "HARD_CLEARS", "PACIFISM_CLEARS", Scenes.Scenario1.ToUpper() + "_CLEARS", "ALL_SCN_CLEAR" }) Assert.Equal(1, SteamUserStats.s_Stored[n]);
        Assert.Equal(0, SteamUserStats.s_Stored["NORMAL_CLEARS"]);
        Assert.Same(gm.victoryController.victoryBanner, Find("Victory Image").GetComponent<Image>().sprite);
    }

    [Fact]
    public void DeathOfflineIsATeamWipeCountedOnce()
    {
        var gm = Level("Chasmal", () => Stats());
        Host.Step();
        Host.Step();
        gm.victoryController.Enable(0);
        gm.victoryController.Enable(0);
        Host.Step();
        Assert.Equal(1, SteamUserStats.s_Stored["SCENARIOS_FAILED"]);
        Assert.Equal(0, SteamUserStats.s_Stored["SCENARIOS_CLEARED"]);
        Assert.Equal(VictoryController.EndState.TEAMWIPE, gm.victoryController.state);
        Assert.Same(gm.victoryController.wipeBanner, Find("Victory Image").GetComponent<Image>().sprite);
    }

    [Fact]
    public void ScoreboardShowsEachPlayersNameCharacterHealthKillsAndAccuracy()
    {
        var gm = Level(Scenes.Scenario1);
        PhotonNetwork.player.name = "Ann";
        PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "chr", 1 }, { "Health", 20 }, { "MaxHealth", 100 }, { "Poison", 0 }, { "kills", 3 }, { "svalid", 1 }, { "sfire", 4 } });
        gm.victoryController.Enable(2);
        Host.Step();
        var table = Find("Scores ListView2").GetComponent<Table>();
        Assert.Equal("<color=silver>Accuracy</color>", table.headerRow.datum.elements[5].value);
        string[] row = { "1", "<color=yellow>Ann</color>", "Alendra", "<color=red>Danger</color>", "<color=white>3</color>", "<color=white>25.00%</color>" };
        for (int i = 0; i < row.Length; i++) Assert.Equal(row[i], Cell(table, 0, i));
        Assert.Equal("", Cell(table, 1, 1));
        Assert.Null(Find("Continue Next"));
    }

    [Fact]
    public void ScoreToggleHidesAndShowsTheTableAndBanner()
    {
        var gm = Level(Scenes.Scenario1);
        gm.victoryController.Enable(2);
        string[] parts = { "Scores ListView2", "Main Victory FadeOut", "Victory Options Gradient", "Victory Controls Gradient", "Victory Image", "Victory Play Timer" };
        Click(Find("Score Toggle"));
        foreach (string n in parts) Assert.Null(Find(n));
        Click(Find("Score Toggle"));
        foreach (string n in parts) Assert.NotNull(Find(n));
    }

    [Fact]
    public void EndScreenHidesUnderAMenuAndComesBackOnResume()
    {
        var gm = Level(Scenes.Scenario1);
        gm.victoryController.Enable(2);
        string[] parts = { "Exit Victory", "Score Toggle", "Scores ListView2", "Victory Image", "A Button", "Back Button", "Victory Play Timer" };
        gm.victoryController.ShowHideAll(false);
        foreach (string n in parts) Assert.Null(Find(n));
        gm.ResumeGame();
        foreach (string n in parts) Assert.NotNull(Find(n));
        Assert.Same(gm.victoryController.scores, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void GameOverPanelStartsHiddenAndShowsWithItsExit()
    {
        Host.AddScene("MainMenu", null);
        GameOverController over = null;
        var gm = Level(Scenes.Scenario1, () =>
        {
            new GameObject("GameOverView");
            new GameObject("Exit GameOver", typeof(Button));
            over = new GameObject("Game Over").AddComponent<GameOverController>();
        });
        Assert.Same(over, gm.gameOverController);
        Assert.Null(Find("GameOverView"));
        over.Enable();
        Assert.True(over.inUse);
        Assert.NotNull(Find("GameOverView"));
        Assert.Same(Find("Exit GameOver"), EventSystem.current.currentSelectedGameObject);
        Click(Find("Exit GameOver"));
        Host.Run(1f);
        Assert.Equal("MainMenu", Scene());
    }

    [Fact]
    public void PlaytimeShowsOnTheEndScreen()
    {
        Text shown = null;
        var gm = Level(Scenes.Scenario1, () => new GameObject("Timer").AddComponent<IngameTimeElapsed>().displayText = shown = new GameObject("Playtime", typeof(Text)).GetComponent<Text>());
        Host.Run(65f, 0.1f);
        Assert.Equal("", shown.text);
        gm.victoryController.Enable(2);
        Host.Run(0.1f);
        Assert.Equal("<color=yellow>Playtime:</color> 00:01:05", shown.text);
    }

    // A player as the level spawns it ("Mason2": tag, body, what Player.Awake caches, eight empty slots).
    static Player Spawn(Vector3 at, bool mine = true)
    {
        Host.Prefab("Mason2", go =>
        {
            go.tag = "Player";
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
            Scenes.PlayerBody(go);
        });
        var me = PhotonNetwork.Instantiate("Mason2", at, Quaternion.identity, 0).GetComponent<Player>();
        me.player.mainPlayer = mine;
        me.victoryController = Object.FindObjectOfType<VictoryController>();
        return me;
    }

    // The evac zone: a trigger circle of radius 1 at (5, 0) with its readout.
    static TextMesh Zone()
    {
        var zone = new GameObject("Evac");
        zone.transform.position = new Vector3(5f, 0f, 0f);
        zone.AddComponent<CircleCollider2D>().isTrigger = true;
        zone.AddComponent<VictoryZone>();
        return Scenes.Child(zone.transform, "Readout", typeof(TextMesh)).GetComponent<TextMesh>();
    }

    static void Move(Component c, float x)
    {
        c.transform.position = new Vector3(x, 0f, 0f);
        Host.Step();
    }

    [Fact]
    public void EvacZoneCountsThePlayersInsideAndWinsWhenAllAreIn()
    {
        TextMesh readout = null;
        var gm = Level(Scenes.Scenario1, () => readout = Zone());
        Player a = Spawn(Vector3.zero), b = Spawn(new Vector3(-2f, 0f, 0f), false);
        Host.Run(1.1f);
        Assert.Equal("Evac Zone\n0/2", readout.text);
        Move(a, 5f);
        Assert.Equal("Evac Zone\n1/2", readout.text);
        Assert.False(gm.victoryController.inUse);
        Move(a, 0f);
        Assert.Equal("Evac Zone\n0/2", readout.text);
        Move(a, 5f);
        Move(b, 5.2f);
        Assert.True(gm.victoryController.inUse);
        Assert.Equal(VictoryController.EndState.VICTORY, gm.victoryController.state);
        Move(b, 0f);
        Assert.Equal("Evac Zone\n2/2", readout.text);
    }

    [Fact]
    public void EvacZoneRefusesVictoryWhileAMonsterIsNear()
    {
        GameObject zombie = null;
        TextMesh readout = null;
        var gm = Level(Scenes.Scenario1, () =>
        {
            readout = Zone();
            zombie = new GameObject("Zombie", typeof(CircleCollider2D), typeof(Rigidbody2D));
            zombie.tag = "Zombie";
            zombie.layer = LayerMask.NameToLayer("Enemies");
            zombie.transform.position = new Vector3(5.5f, 0f, 0f);
        });
        Player a = Spawn(Vector3.zero);
        Move(a, 5f);
        Assert.Equal("<color=red>Evac Zone\n1/1</color>", readout.text);
        Assert.False(gm.victoryController.inUse);
        Assert.Equal("The evac zone must be clear of monsters!", GameObject.Find("InspectionText").GetComponent<Text>().text);
        Object.Destroy(zombie);
        Host.Run(1.1f);
        Assert.True(gm.victoryController.inUse);
    }

    [Fact]
    public void SpectatingStartsOnTheLocalPlayerAndCyclesThroughAll()
    {
        var gm = Level(Scenes.Scenario1);
        Player other = Spawn(new Vector3(4f, 0f, 0f), false), me = Spawn(Vector3.zero);
        gm.victoryController.Enable(2);
        gm.firstTimeSetupDone = true;
        var all = Object.FindObjectsOfType<Player>();
        Assert.Same(me, all[gm.victoryController.whoSpectate]);
        Tap("NextPlayer");
        Assert.Same(other, all[gm.victoryController.whoSpectate]);
        Tap("PrevPlayer");
        Tap("PrevPlayer");
        Assert.Same(other, all[gm.victoryController.whoSpectate]);
        Host.Run(1f);
        Assert.True(GameObject.Find("Main Camera").transform.position.x > 1f);
    }

    static void Tap(string action)
    {
        RewiredInput.Press(action);
        Host.Step();
        RewiredInput.Release(action);
    }

    [Fact]
    public void EquippedSteamItemsAreConsumedIntoTheLocalPlayersInventory()
    {
        SteamInventory.Add(new SteamItemDef_t(100), 2);
        SteamInventory.Add(new SteamItemDef_t(200), 1);
        SteamInventory.Add(new SteamItemDef_t(305), 1);
        SteamInventoryService sis = null;
        Level(Scenes.Scenario1, () => sis = Items());
        Host.Step();
        PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "ew", "Handgun" }, { "ea", "Handgun Bullets" }, { "eh", "Gold Salve" } });
        Player me = Spawn(Vector3.zero);
        Assert.Null(PhotonNetwork.player.customProperties["ew"]);
        Host.Step();
        Host.Step();
        var got = Array.ConvertAll(me.player.inventory.items, i => (i.name, i.count));
        Assert.Contains((1, 15), got);
        Assert.Contains((2, 45), got);
        Assert.Contains((10, 1), got);
        Assert.True(sis.DoesPlayerHaveItem(100));
        Assert.False(sis.DoesPlayerHaveItem(200) || sis.DoesPlayerHaveItem(305));
    }

    static void Props(PhotonPlayer p, int chr, int health, int poison = 0)
    {
        p.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "chr", chr }, { "Health", health }, { "MaxHealth", 100 }, { "Poison", poison } });
    }

    [Fact]
    public void ScoreboardNamesEachHealthState()
    {
        var gm = Level(Scenes.Scenario1);
        gm.victoryController.Enable(2);
        var table = Find("Scores ListView2").GetComponent<Table>();
        foreach (var (health, poison, shown) in new[] { (0, 1, "<color=white>Dead</color>"), (20, 1, "<color=magenta>Poison</color>"), (40, 0, "<color=orange>Caution</color>"), (60, 0, "<color=yellow>Warning</color>"), (75, 0, "<color=green>Fine</color>") })
        {
            Props(PhotonNetwork.player, 0, health, poison);
            Click(Find("Score Toggle"));
            Assert.Equal(shown, Cell(table, 0, 3));
        }
    }

    [Fact]
    public void OnlineScoreboardColoursEachRoleAndTheHostMayContinueWithTheParty()
    {
        var gm = Level(Scenes.Scenario1, null, true);
        var bob = PhotonServer.AddPlayer("Bob");
        Host.Run(0.1f);
        Props(PhotonNetwork.player, 0, 100);
        Props(bob, 3, 100);
        PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { PhotonNetwork.player.ID + "SP", 1 }, { bob.ID + "SP", 2 } });
        Host.Run(0.1f);
        Assert.NotNull(Find("Next Player"));
        gm.victoryController.Enable(2);
        var table = Find("Scores ListView2").GetComponent<Table>();
        int b = Cell(table, 0, 1) == "Bob" ? 0 : 1;
        Assert.Equal(new[] { "2", "Bob", "<color=green>Quies</color>" }, new[] { Cell(table, b, 0), Cell(table, b, 1), Cell(table, b, 2) });
        Assert.Equal(new[] { "1", "<color=blue>Mason</color>" }, new[] { Cell(table, 1 - b, 0), Cell(table, 1 - b, 2) });
        Click(Find("Continue Next"));
        Host.Run(0.1f);
        Assert.Equal(1, PhotonNetwork.room.customProperties["rst"]);
        Assert.Equal(0, PhotonNetwork.room.customProperties["bg"]);
    }

    [Fact]
    public void TheLastDeathOnlineCountsAFailure()
    {
        var gm = Level("Miasma", () => Stats(), true);
        PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { PhotonNetwork.player.ID + "SP", 0 } });
        Host.Run(0.1f);
        gm.victoryController.Enable(0);
        Host.Step();
        Assert.Same(gm.victoryController.deadBanner, Find("Victory Image").GetComponent<Image>().sprite);
        Assert.Equal(1, SteamUserStats.s_Stored["SCENARIOS_FAILED"]);
    }

    static void Tap(KeyCode key)
    {
        Host.Press(key);
        Host.Step();
        Host.Release(key);
        Host.Step();
    }

    [Fact]
    public void EditorKeysGrantConsumeAndResetForTesting()
    {
        Application.s_Editor = true;
        SteamUserStats.s_Schema["FIRST_KILL"] = ("Blooded", "One down");
        var ssa = Booted(("ALL_KILLS", 5));
        var sis = Items();
        Host.Step();
        Tap(KeyCode.F9);
        Host.Step();
        Assert.True(sis.DoesPlayerHaveItem(100) && sis.DoesPlayerHaveItem(113) && sis.DoesPlayerHaveItem(305));
        Tap(KeyCode.F7);
        Host.Step();
        Host.Step();
        Assert.False(sis.DoesPlayerHaveItem(100) || sis.DoesPlayerHaveItem(200));
        Assert.True(sis.DoesPlayerHaveItem(101));
        Tap(KeyCode.F10);
        Assert.Equal(0, ssa.GetStatValue(0));
        Assert.True(ssa.GetAchUnlocked(0));
        Tap(KeyCode.F11);
        Assert.False(ssa.GetAchUnlocked(0));
    }

    [Fact]
    public void WithoutASteamClientTheStatsAndInventoryQuitTheGame()
    {
        SteamManager.s_ClientDown = true;
        Load("TitleScreen", () => Stats());
        Assert.True(Host.QuitRequested);
        Application.s_Quit = false;
        Load("MainMenu", () => Items());
        Assert.True(Host.QuitRequested);
    }
}
