using System.Reflection;
using Steamworks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>SP — single-player setup to an offline level.</summary>
public class SinglePlayerTests : HostTest
{
    GameManager gm;
    SinglePlayer sp;

    // "GameScripts" with its GameManager and PhotonView, a named sprite in each sprite field and a click sound,
    // plus the event system and the fader every scene holds.
    static GameManager Scripts()
    {
        var gm = Scenes.Scripts();
        foreach (FieldInfo f in typeof(GameManager).GetFields())
        {
            if (f.FieldType == typeof(Sprite)) f.SetValue(gm, new Sprite { name = f.Name });
        }
        gm.clickSFX = new AudioClip();
        new GameObject("Fader", typeof(Image)).AddComponent<Fader>();
        return gm;
    }

    static GameObject Make(string name, Transform parent = null, UnityAction click = null, params System.Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent);
        if (click != null) go.AddComponent<Button>().onClick.AddListener(click);
        return go;
    }

    // The "SinglePlayer" scene with the objects SinglePlayer.Start looks up, its buttons wired as the scene wires them.
    void SinglePlayerScene()
    {
        gm = Scripts();
        new GameObject("SteamInventoryService").AddComponent<SteamInventoryService>();
        sp = new GameObject("SinglePlayer").AddComponent<SinglePlayer>();
        foreach (string n in new[] { "Load Text", "Scenario Name", "Scenario Description", "Difficulty Name", "Difficulty Description", "Character Name", "Character Description" }) Make(n, null, null, typeof(Text));
        foreach (string n in new[] { "Load Screen", "Consumable Choices", "Item1Image", "Item2Image", "Item3Image", "Item4Image" }) Make(n, null, null, typeof(Image));
        Transform[] kinds = { Make("Consumable Weapon").transform, Make("Consumable Ammo").transform, Make("Consumable Healing").transform };
        Make("Scenario Choice", null, sp.OpenScenarioMenu);
        Make("Difficulty Choice", null, sp.OpenDifficultyMenu);
        Make("Character Choice", null, sp.OpenCharacterMenu);
        Make("WeaponChoice", null, sp.OpenWeaponChoice);
        Make("AmmoChoice", null, sp.OpenAmmoChoice);
        Make("HealingChoice", null, sp.OpenHealingChoice);
        Make("Start", null, sp.StartGame);
        Choices("Scenario Choices", sp.InitiateScenarioChange, "Tutorial", "", "Chasmal", "Miasma", "Enkindle", "Lab", "Lyceum", "Sunken", "Torrid");
        Choices("Difficulty Choices", sp.InitiateDifficultyChange, "Normal", "Hard", "Biohazard");
        Choices("Character Choices", sp.InitiateCharacterChange, "Mason", "Alendra", "Ethan", "Quies");
        Make("None Weapon", kinds[0], () => sp.SetEquipWeapon("None"));
        Make("Exit Weapon", kinds[0], sp.CloseInventorySelectWeapon);
        string[] names = { "Handgun", "Handgun B", "Handgun C", "Handgun D", "Magnum", "Shotgun A", "Shotgun B", "Assault Rifle A", "Assault Rifle B", "Knife", "Axe", "Pick", "Grenade Launcher A", "Grenade Launcher B",
            "Handgun Bullets", "Shotgun Shells", "Grenade Rounds", "Assault Rifle Rounds", "Magnum Rounds", "Green Salve", "Red Salve", "Blue Salve", "Purple Salve", "Gold Salve", "First Aid Spray" };
        for (int i = 0; i < names.Length; i++)
        {
            string n = names[i];
            int kind = i < 14 ? 0 : i < 19 ? 1 : 2;
            UnityAction click = kind == 0 ? () => sp.SetEquipWeapon(n) : kind == 1 ? () => sp.SetEquipAmmo(n) : () => sp.SetEquipHealing(n);
            Make("Text", Make(n, kinds[kind], click).transform, null, typeof(Text));
        }
    }

    // A panel of choice buttons, each picking its index (an empty name: no button).
    static void Choices(string panel, System.Action<int> pick, params string[] names)
    {
        Transform t = Make(panel).transform;
        for (int i = 0; i < names.Length; i++)
        {
            int v = i;
            if (names[i] != "") Make(names[i], t, () => pick(v));
        }
    }

    // A game level: the HUD, map, navigation, camera and spawn point GameManager and the fader look up; the
    // controllers GameManager hands the player to (on an inactive object: their own views are not needed here);
    // the tile level and the character's prefab with the children and components Player looks up.
    static void LevelScene(string tileLevel, string character)
    {
        var gm = Scripts();
        Make("Load Text", null, null, typeof(Text));
        Scenes.Level(gm, tileLevel, character);
    }

    static void Click(string button) { GameObject.Find(button).GetComponent<Button>().onClick.Invoke(); }

    static object Prop(string key) { return PhotonNetwork.player.customProperties[key]; }

    T Field<T>(string field) { return Get<T>(sp, field); }

    string Text(string field) { return Field<Text>(field).text; }

    static void Back(string action)
    {
        RewiredInput.Press(action);
        Host.Step();
        RewiredInput.Release(action);
    }

    GameObject Selected { get { return EventSystem.current.currentSelectedGameObject; } }

    [Fact]
    public void SinglePlayerButtonGoesOfflineIntoAOnePlayerRoom()
    {
        Load("MainMenu", () =>
        {
            var scripts = Scripts();
            Make("Start Game", null, () => scripts.OfflineMode(true));
        });
        PhotonNetwork.ConnectToBestCloudServer("1");
        Host.Run(0.1f);
        PhotonNetwork.CreateRoom("Online");
        Host.Run(0.1f);
        Assert.Equal("Online", PhotonNetwork.room.name);
        Click("Start Game");
        Assert.True(PhotonNetwork.offlineMode);
        Assert.Equal("Offline", PhotonNetwork.room.name);
        Assert.Equal(1, PhotonNetwork.room.playerCount);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.False(PhotonVoiceSettings.Instance.AutoConnect || PhotonVoiceSettings.Instance.AutoDisconnect || PhotonVoiceSettings.Instance.AutoTransmit);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SinglePlayerScreenOpensOnTutorialNormalAndTheDefaultCharacter()
    {
        PlayerPrefs.SetInt("defaultCharacter.txt", 2);
        Load("SinglePlayer", SinglePlayerScene);
        foreach (string f in new[] { "loadScreen", "loadTextObj", "scenarioChoices", "difficultyChoices", "characterChoices", "consumableChoices", "consumableWeapon", "consumableAmmo", "consumableHealing" })
        {
            Assert.False(Field<GameObject>(f).activeSelf, f);
        }
        Assert.Equal(0, Prop("scn"));
        Assert.Equal("Tutorial", Prop("Level"));
        Assert.Equal("tutorial", Prop("TileLevel"));
        Assert.Equal(0, Prop("dif"));
        Assert.Equal(2, Prop("chr"));
        Assert.Equal("<color=yellow>Scenario:</color> Tutorial", Text("scenarioName"));
        Assert.Equal("<color=yellow>Difficulty:</color> Normal", Text("difficultyName"));
        Assert.Equal("<color=yellow>Character:</color> Ethan", Text("characterName"));
        Assert.Contains(Host.Log, l => l.StartsWith("Timed item drop success!"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ChoosingAScenarioSetsItsLevelTileLevelAndTexts()
    {
        Load("SinglePlayer", SinglePlayerScene);
        Click("Scenario Choice");
        Click("Lab");
        Assert.Equal(5, Prop("scn"));
        Assert.Equal("Lab", Prop("Level"));
        Assert.Equal("enkindle", Prop("TileLevel"));
        Assert.Equal("<color=yellow>Scenario:</color> Lab", Text("scenarioName"));
        Assert.StartsWith("Grotesque horrors roam the labs.", Text("scenarioDescription"));
    }

    [Fact]
    public void ChoosingADifficultySetsItAndItsTexts()
    {
        Load("SinglePlayer", SinglePlayerScene);
        Click("Difficulty Choice");
        Click("Biohazard");
        Assert.Equal(2, Prop("dif"));
        Assert.Equal("<color=yellow>Difficulty:</color> Biohazard", Text("difficultyName"));
        Assert.StartsWith("Ridiculous odds.", Text("difficultyDescription"));
    }

    [Fact]
    public void ChoosingACharacterSetsItItsTextsAndItsStarterIcon()
    {
        Load("SinglePlayer", SinglePlayerScene);
        Assert.Equal("pistolSprite", Field<Image>("item1").sprite.name);
        Click("Character Choice");
        Click("Quies");
        Assert.Equal(3, Prop("chr"));
        Assert.Equal("<color=yellow>Character:</color> Quies", Text("characterName"));
        Assert.StartsWith("A para-legal", Text("characterDescription"));
        Assert.Equal("axeSprite", Field<Image>("item1").sprite.name);
    }

    [Fact]
    public void ChoicePanelsOpenOnTheCurrentValueAndCloseBackToTheirOpener()
    {
        Load("SinglePlayer", SinglePlayerScene);
        Click("Scenario Choice");
        Assert.True(Field<GameObject>("scenarioChoices").activeSelf);
        Assert.Equal("Tutorial", Selected.name);
        Click("Sunken");
        sp.CloseScenarioMenu();
        Assert.False(Field<GameObject>("scenarioChoices").activeSelf);
        Assert.Equal("Scenario Choice", Selected.name);
        Click("Scenario Choice");
        Assert.Equal("Sunken", Selected.name);
        sp.CloseScenarioMenu();
        Click("Difficulty Choice");
        Assert.Equal("Normal", Selected.name);
        sp.CloseDifficultyMenu();
        Assert.Equal("Difficulty Choice", Selected.name);
        Click("Character Choice");
        Click("Ethan");
        sp.CloseCharacterMenu();
        Click("Character Choice");
        Assert.Equal("Ethan", Selected.name);
        Click("WeaponChoice");
        Assert.True(Field<GameObject>("consumableChoices").activeSelf && Field<GameObject>("consumableWeapon").activeSelf);
        Assert.Equal("None Weapon", Selected.name);
        Click("Exit Weapon");
        Assert.False(Field<GameObject>("consumableChoices").activeSelf || Field<GameObject>("consumableWeapon").activeSelf);
        Assert.Equal("WeaponChoice", Selected.name);
    }

    [Fact]
    public void OnlyAnOwnedSteamItemIsEquipped()
    {
        SteamInventory.Add(new SteamItemDef_t(301), 1);
        Load("SinglePlayer", SinglePlayerScene);
        Host.Run(0.1f);
        Click("WeaponChoice");
        Click("Handgun");
        Assert.Null(Prop("ew"));
        Assert.False(Field<GameObject>("consumableWeapon").activeSelf);
        Click("HealingChoice");
        Click("Green Salve");
        Assert.Equal("Green Salve", Prop("eh"));
        Assert.False(Field<GameObject>("consumableHealing").activeSelf);
        Assert.Equal("greenHerbSprite", Field<Image>("item2").sprite.name);
        Click("WeaponChoice");
        Click("None Weapon");
        Assert.Equal("None", Prop("ew"));
    }

    [Fact]
    public void OwnedSteamItemsShowTheirStackCounts()
    {
        SteamInventory.Add(new SteamItemDef_t(100), 1);
        SteamInventory.Add(new SteamItemDef_t(100), 3);
        SteamInventory.Add(new SteamItemDef_t(305), 1);
        Load("SinglePlayer", SinglePlayerScene);
        Host.Run(0.1f);
        Assert.Equal("<color=yellow>x2</color>", Field<Text>("handgun").text);
        Assert.Equal("<color=yellow>x1</color>", Field<Text>("goldSalve").text);
        Assert.Equal("", Field<Text>("magnum").text);
    }

    [Fact]
    public void LoadoutIconsFollowCharacterThenWeaponAmmoAndHealing()
    {
        SteamInventory.Add(new SteamItemDef_t(104), 1);
        SteamInventory.Add(new SteamItemDef_t(305), 1);
        Load("SinglePlayer", SinglePlayerScene);
        Host.Run(0.1f);
        Click("Character Choice");
        Click("Alendra");
        Click("HealingChoice");
        Click("Gold Salve");
        Click("WeaponChoice");
        Click("Magnum");
        string[] icons = { "knifeSprite", "magnumSprite", "goldHerbSprite", "transparentSprite" };
        for (int i = 0; i < 4; i++) Assert.Equal(icons[i], Field<Image>("item" + (i + 1)).sprite.name);
    }

    [Fact]
    public void StartGameLoadsTheChosenLevelOfflineAndSetsUpTheChosenCharacter()
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("Offline");
        Host.AddScene("MainMenu", null);
        Load("SinglePlayer", SinglePlayerScene);
        Host.AddScene("Lab", () => LevelScene("enkindle", "Alendra2"));
        Click("Scenario Choice");
        Click("Lab");
        Click("Difficulty Choice");
        Click("Hard");
        Click("Character Choice");
        Click("Alendra");
        Click("Start");
        Assert.Equal("Loading <color=yellow>Lab</color>\non <color=yellow>Hard</color>", Text("loadText"));
        Assert.True(Field<GameObject>("loadScreen").activeSelf);
        Host.Run(1f);
        Assert.Equal("Lab", SceneManager.GetActiveScene().name);
        GameManager level = Object.FindObjectOfType<GameManager>();
        Assert.True(level.firstTimeSetupDone);
        Player p = level.curPlayer;
        Assert.StartsWith("Alendra2", p.name);
        Assert.Equal(new Vector3(3f, 4f, 0f), p.transform.position);
        Assert.True(p.player.mainPlayer && p.player.lockpick);
        Assert.Equal(150, PhotonNetwork.player.customProperties["Health"]);
        Assert.Equal(17, PhotonNetwork.player.customProperties["Slot0Name"]);
        Assert.Equal(130, PhotonNetwork.player.GetScore());
        Assert.Equal("Onslaught", level.middleAlert.text.text);
        Assert.Equal("Lab", GameObject.Find("Map Location").GetComponent<Text>().text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void BackOutClosesTheOpenPanelFirstThenReturnsToMainMenu()
    {
        Host.AddScene("MainMenu", null);
        Load("SinglePlayer", SinglePlayerScene);
        Click("WeaponChoice");
        Click("None Weapon");
        Click("Difficulty Choice");
        Back("Cancel");
        Assert.False(Field<GameObject>("difficultyChoices").activeSelf);
        Assert.Equal("SinglePlayer", SceneManager.GetActiveScene().name);
        Back("Escape");
        Assert.Contains(gm.clickSFX, gm.GetComponent<AudioSource>().oneShots);
        Host.Run(0.5f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.False(PhotonNetwork.player.customProperties.ContainsKey("ew"));
    }

    [Fact]
    public void BackOutIsIgnoredWhileADropdownIsOpenOrTheLevelIsLoading()
    {
        Host.AddScene("MainMenu", null);
        GameObject dropdown = null;
        Load("SinglePlayer", () =>
        {
            SinglePlayerScene();
            dropdown = Make("Region Dropdown", null, null, typeof(AmISelected));
        });
        Host.AddScene("Tutorial", null);
        Click("Scenario Choice");
        EventSystem.current.SetSelectedGameObject(dropdown);
        Host.Step();
        Back("Escape");
        Assert.True(Field<GameObject>("scenarioChoices").activeSelf);
        EventSystem.current.SetSelectedGameObject(GameObject.Find("Start"));
        Host.Step();
        Back("Escape");
        Assert.False(Field<GameObject>("scenarioChoices").activeSelf);
        Click("Start");
        Back("Escape");
        Assert.Empty(gm.GetComponent<AudioSource>().oneShots);
        Host.Run(0.5f);
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
    }
}
