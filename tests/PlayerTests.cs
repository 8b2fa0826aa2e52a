using System;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>PL — the player.</summary>
public class PlayerTests : HostTest
{
    GameManager gm;
    Player me;

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        return go;
    }

    // The character's prefab: what Player.Awake caches, named clips and sprites, eight empty slots.
    static void Body(GameObject go)
    {
        go.tag = "Player";
        go.layer = 8;
        go.AddComponent<CircleCollider2D>().radius = 0.1f;
        go.AddComponent<TORVATRA.DMMapIcon>();
        var p = Scenes.PlayerBody(go);
        go.GetComponent<Rigidbody2D>().drag = 200f;
        foreach (FieldInfo f in typeof(Player).GetFields())
        {
            if (f.FieldType == typeof(AudioClip)) f.SetValue(p, new AudioClip { name = f.Name });
            if (f.FieldType == typeof(Sprite)) f.SetValue(p, new Sprite { name = f.Name });
        }
        var t = go.transform;
        var melee = t.Find("Melee").gameObject.AddComponent<CircleCollider2D>();
        melee.transform.localPosition = new Vector3(0.2f, 0f, 0f);
        melee.isTrigger = true;
        melee.radius = 0.1f;
        Make("Flashlight", t, typeof(Light)).tag = "Flashlight";
        Make("Muzzleflash", t, typeof(Light)).tag = "Muzzleflash";
        Make("NoticeIcon", t, typeof(SpriteRenderer)).tag = "NoticeIcon";
        var sparks = Make("Sparks", t, typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(LightTimer));
        sparks.tag = "BulletImpactWall";
        Make("Glow", sparks.transform, typeof(Light));
    }

    // A level, offline or in Ann's room, where GameManager spawns character chr on difficulty dif; menu is a scene
    // loaded before it, more adds to it.
    void Level(int chr = 0, Action more = null, string scene = "Enkindle", int dif = 0, Action menu = null, bool online = false)
    {
        if (online)
        {
            PhotonNetwork.ConnectToBestCloudServer("1");
            Host.Run(0.1f);
            PhotonServer.AddRoom("Room", null, "Ann");
            PhotonNetwork.JoinRoom("Room");
            Host.Run(0.1f);
            PhotonNetwork.room.SetCustomProperties(new Hashtable { { "bg", 1 }, { "TileLevel", "t" }, { "0SP", 2 }, { "2SP", 0 } });
            Host.Prefab("PhotonVoicePrefab", go => go.AddComponent<PhotonView>().gameObject.AddComponent<AudioSource>().gameObject.AddComponent<PhotonVoiceRecorder>());
        }
        if (menu != null)
        {
            Load("Menu", menu);
            Host.Run(0.2f);
        }
        else Host.AddScene("Menu", null);
        PhotonNetwork.offlineMode = !online;
        if (!online) PhotonNetwork.CreateRoom("Offline");
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "chr", chr }, { "dif", dif }, { "TileLevel", "t" } });
        Host.AddResource("t", new TextAsset("tiles"));
        Host.AddScene("Setup", null);
        foreach (string n in new[] { "BloodStrike", "BloodStainSmall", "BloodCritical", "PoisonStrike", "Effect Smoke", "Effect Small Smoke", "Remains1", "BloodStain4" }) Host.Prefab(n, null);
        Host.Prefab(new[] { "Mason2", "Alendra2", "Ethan2", "Quies2" }[chr], Body);
        Load(scene, () =>
        {
            gm = Scenes.LevelHud();
            Scenes.Map();
            Scenes.Inspection();
            new GameObject("Spawn").tag = "Spawn";
            var views = new GameObject("Views");
            views.SetActive(false);
            foreach (FieldInfo f in typeof(GameManager).GetFields())
            {
                if (f.Name.EndsWith("Controller") && f.Name != "chatBoxController" && f.Name != "mapController" && f.Name != "inspectionController") f.SetValue(gm, views.AddComponent(f.FieldType));
            }
            Set(gm.ingameOptionsController, "gameManager", gm);
            more?.Invoke();
        });
        for (int i = 0; i < 10 && !gm.firstTimeSetupDone; i++) Host.Step();
        Host.Step();
        me = gm.curPlayer;
    }

    // A zombie at (x, y) on the "Enemies" layer with 5000 health; still: kinematic.
    static Zombie Foe(float x, float y = 0f, bool still = true)
    {
        var go = new GameObject("Zombie", typeof(BoxCollider2D), typeof(Rigidbody2D));
        go.GetComponent<Rigidbody2D>().isKinematic = still;
        go.tag = "Zombie";
        go.layer = 10;
        go.transform.position = new Vector3(x, y, 0f);
        go.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
        var z = go.AddComponent<Zombie>();
        z.photonView = go.AddComponent<PhotonView>();
        z.enemy.health = 5000;
        return z;
    }

    // A trigger box just in front of the player (facing +x) on the given layer, so isInFront finds it.
    static GameObject Front(string tag, int layer)
    {
        var go = new GameObject(tag, typeof(BoxCollider2D));
        go.tag = tag;
        go.layer = layer;
        go.transform.position = new Vector3(0.15f, 0f, 0f);
        go.GetComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.1f);
        go.GetComponent<BoxCollider2D>().isTrigger = true;
        return go;
    }

    // The end screen VictoryController looks up.
    static void EndScreen()
    {
        var view = Make("VictoryView", null);
        foreach (string n in new[] { "Victory Image", "A Button", "Y Button", "Left Bumper Button", "Right Bumper Button", "Back Button", "Victory Play Timer" }) Make(n, view.transform, typeof(Image));
        foreach (string n in new[] { "Main Victory FadeOut", "Victory Options Gradient", "Victory Controls Gradient", "PlayerLocationText", "PlayerToxicText", "PlayerHordeText" }) Make(n, null);
        foreach (string n in new[] { "Exit Victory", "Score Toggle", "Next Player", "Prev Player", "Continue Next" }) Make(n, null, typeof(Button));
        Make("Scores ListView2", null, typeof(LORMETRO.Widgets.Table.Table));
        Make("End", null, typeof(AudioSource)).AddComponent<VictoryController>();
    }

    // The inventory screen as far as the pickup question shows it.
    static void InventoryScreen()
    {
        var view = Make("InventoryView", null).transform;
        foreach (string n in new[] { "Choice Text", "HealthText", "EquipText", "PlayerNameText", "Selected Description" }) Make(n, view, typeof(Text));
        foreach (string n in new[] { "Choice Background", "VitalSigns", "CharLogo", "CharLogoBig", "EquipImage", "Selected Image" }) Make(n, view, typeof(Image));
        foreach (string n in new[] { "Exit", "Equip Weapon", "Use", "Discard", "Combine", "Yes Choice", "No Choice" }) Make(n, view, typeof(Image), typeof(Button));
        for (int i = 1; i <= 8; i++)
        {
            Make("Slot" + i + "Button", Make("Slot" + i, view, typeof(Image)).transform, typeof(Image), typeof(Button));
            foreach (string n in new[] { "Crosshair", "Image", "Name", "Count" }) Make("Slot" + i + n, view, n == "Crosshair" || n == "Image" ? typeof(Image) : typeof(Text));
        }
        var inventory = Make("Inventory", null).AddComponent<InventoryController>();
        inventory.audioSource = inventory.gameObject.AddComponent<AudioSource>();
    }

    void Equip(int id, int count)
    {
        Slots[0] = new InventoryItem(id, count);
        me.player.inventory.equippedItem = 0;
    }

    // Aims (holding "Aim" past its cooldown) and pulls the trigger.
    static void Shoot()
    {
        RewiredInput.Press("Aim");
        Host.Run(0.6f);
        Tap("Attack");
    }

    static int Count(string clone) { return GameObject.Live(false).Count(g => g.name == clone + "(Clone)"); }

    GameObject Child(string path) { return me.transform.Find(path).gameObject; }

    InventoryItem[] Slots { get { return me.player.inventory.items; } }

    // The fire cooldown as set on the frame of the shot (one frame has passed since).
    float Cooldown { get { return Get<float>(me, "fireCooldown") + 1 / 60f; } }

    static object Prop(string key) { return PhotonNetwork.player.customProperties[key]; }

    static object[] Props(params string[] keys) { return keys.Select(Prop).ToArray(); }

    string Look { get { return Child("PlayerSprite").GetComponent<SpriteRenderer>().sprite.name; } }

    static string Said { get { return GameObject.Find("InspectionText").GetComponent<Text>().text; } }

    string[] Sounds { get { return me.GetComponents<AudioSource>().SelectMany(a => a.oneShots).Select(c => c?.name).ToArray(); } }

    static void Tap(string action)
    {
        RewiredInput.Press(action);
        Host.Step();
        RewiredInput.Release(action);
        Host.Step();
    }

    [Fact]
    public void PlayerSetsUpAudioHidesItsMarkersAndReadsTurnSensitivity()
    {
        PlayerPrefs.SetFloat("turnSensitivity.txt", 0.6f);
        Level();
        var sources = me.GetComponents<AudioSource>();
        Assert.Equal(5, sources.Length);
        Assert.True(sources[3].loop);
        Assert.Equal("footstepsSFX", sources[3].clip.name);
        Assert.Equal(0.4f, sources[2].volume);
        foreach (string n in new[] { "LaserDot", "Melee", "MuzzleFlashAnim", "LoadingIndicator", "NoticeIcon", "PlayerRunSprite", "PlayerWalkSprite" })
        {
            Assert.False(Child(n).activeSelf, n);
        }
        Assert.Equal(0.6f, me.turnSensitivity);
    }

    [Fact]
    public void SetUpPlayerPublishesItsSlotsHealthAndPoison()
    {
        Level();
        Assert.Equal(new object[] { 28, 9, 0, 220, 220, 0 }, Props("Slot0Name", "Slot0Count", "Slot7Name", "Health", "MaxHealth", "Poison"));
    }

    [Fact]
    public void EquippedSteamWeaponIsConsumedAtLevelStartAndArrivesEquipped()
    {
        Steamworks.SteamInventory.Add(new Steamworks.SteamItemDef_t(104), 1);
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "ew", "Magnum" }, { "ea", "None" } });
        Level(menu: () => new GameObject("SteamInventoryService").AddComponent<SteamInventoryService>());
        Host.Run(0.2f);
        Assert.Equal(new object[] { null, "None", 11, 6 }, Props("ew", "ea", "Slot1Name", "Slot1Count"));
        Assert.Empty(Steamworks.SteamInventory.s_Items);
        Assert.Equal(1, me.player.inventory.equippedItem);
    }

    [Fact]
    public void SpawnedPlayerStandsIdleAndInterpolates()
    {
        Level();
        Assert.Equal(RigidbodyInterpolation2D.Interpolate, me.GetComponent<Rigidbody2D>().interpolation);
        Assert.Equal(Player.SpriteState.IDLE, me.player.inventory.multiplayerState);
        Assert.Equal("playerIdleSprite", Look);
        Assert.True(Child("PlayerSprite").activeSelf);
    }

    [Fact]
    public void FootstepsPlayWhileWalkingAndAGrabFreezesControls()
    {
        Level();
        RewiredInput.SetAxis("Move Vertical", 1f);
        Host.Run(0.2f);
        Assert.True(me.GetComponents<AudioSource>()[3].isPlaying);
        Assert.Equal(Player.SpriteState.WALKING, me.player.inventory.multiplayerState);
        me.player.holdTime = 1f;
        Host.Step();
        Assert.Equal(Player.SpriteState.IDLE, me.player.inventory.multiplayerState);
        Host.Step();
        Assert.False(me.GetComponents<AudioSource>()[3].isPlaying);
        Vector3 at = me.transform.position;
        Host.Run(0.5f);
        Assert.True((at - me.transform.position).magnitude < 0.05f);
    }

    [Fact]
    public void GrabEndsWithTheIndicatorHiddenAndTheZombieJoltedBack()
    {
        Level();
        var z = Foe(0.3f, still: false);
        Host.Step();
        me.player.holdTime = 0.5f;
        me.player.holdZombie = z;
        me.DisplayHoldingIndicator("<color=red>Grabbed!</color>");
        Host.Run(0.4f);
        Assert.True(Child("LoadingIndicator").activeSelf);
        Host.Run(0.2f);
        Assert.False(Child("LoadingIndicator").activeSelf);
        Assert.Null(me.player.holdZombie);
        Host.Run(0.2f);
        Assert.True(z.transform.position.x > 0.35f);
    }

    [Fact]
    public void SticksTurnWalkRunAndQuickTurnThePlayer()
    {
        Level();
        RewiredInput.SetAxis("Move Horizontal", -0.2f);
        Host.Run(0.2f);
        Assert.Equal(0f, me.transform.eulerAngles.z);
        RewiredInput.SetAxis("Move Horizontal", -1f);
        Host.Run(0.5f);
        Assert.InRange(me.transform.eulerAngles.z, 55f, 70f);
        RewiredInput.SetAxis("Move Horizontal", 0f);
        me.transform.rotation = Quaternion.identity;
        RewiredInput.SetAxis("Move Vertical", 1f);
        Host.Run(0.5f);
        float walked = me.transform.position.x;
        Assert.True(walked > 0.1f && Math.Abs(me.transform.position.y) < 0.01f);
        RewiredInput.Press("Attack");
        Host.Run(0.5f);
        Assert.Equal(Player.SpriteState.RUNNING, me.player.inventory.multiplayerState);
        Assert.True(me.transform.position.x - walked > walked);
        RewiredInput.Release("Attack");
        RewiredInput.SetAxis("Move Vertical", -1f);
        Tap("Attack");
        Host.Run(1f);
        Assert.InRange(me.transform.eulerAngles.z, 175f, 185f);
    }

    [Fact]
    public void AimingTurnsToANearbyZombieAndShowsTheLaserUntilReleased()
    {
        Level();
        Foe(0f, 0.8f);
        RewiredInput.Press("Aim");
        Host.Step();
        Assert.Contains("aimHandgunSFX", Sounds);
        Assert.True(me.aiming);
        Assert.Equal("playerHandgunSprite", Look);
        Host.Run(0.6f);
        Assert.InRange(me.transform.eulerAngles.z, 89f, 91f);
        Assert.True(me.GetComponent<LineRenderer>().enabled);
        Assert.InRange(Child("LaserDot").transform.position.y, 0.55f, 0.65f);
        RewiredInput.Release("Aim");
        Host.Step();
        Assert.False(me.aiming || me.GetComponent<LineRenderer>().enabled || Child("LaserDot").activeSelf);
        Assert.Equal(Player.SpriteState.IDLE, me.player.inventory.multiplayerState);
    }

    [Fact]
    public void ShotHitsTheZombieInFrontSpendsARoundAndCounts()
    {
        Level();
        var z = Foe(0.5f);
        Shoot();
        Assert.Contains(z.enemy.health, new[] { 4875, 4750 });
        Assert.Equal(me.gameObject, z.targetPlayer);
        Assert.Equal(8, Slots[0].count);
        Assert.Equal(new object[] { 8, 1, 1 }, Props("Slot0Count", "sfire", "svalid"));
        Assert.Contains("pistolFireSFX", Sounds);
        Assert.Equal(1, Count("BloodStrike"));
        Assert.Equal(1, Count("BloodStainSmall"));
        Assert.True(Child("MuzzleFlashAnim").activeSelf);
    }

    [Fact]
    public void EachFirearmDealsItsDamageWaitsItsCooldownAndReloadsItsClip()
    {
        Level();
        int[,] table = { { 1, 100, 1, 550, 15, 2, 2500 }, { 28, 125, 1, 700, 9, 2, 2500 }, { 31, 65, 1, 200, 23, 2, 2500 }, { 32, 175, 1, 1500, 4, 2, 3500 },
            { 8, 60, 5, 1000, 8, 9, 2500 }, { 34, 54, 5, 1100, 5, 9, 2000 }, { 11, 250, 1, 1300, 6, 12, 3000 }, { 15, 60, 1, 100, 20, 16, 3000 }, { 35, 120, 1, 500, 10, 16, 2500 } };
        for (int r = 0; r < table.GetLength(0); r++)
        {
            var z = Foe(0.5f);
            Equip(table[r, 0], 1);
            Slots[1] = new InventoryItem(table[r, 5], 50);
            Shoot();
            int dealt = 5000 - z.enemy.health, hit = table[r, 1], hits = table[r, 2];
            Assert.True(dealt % hit == 0 && dealt >= hit * hits && dealt <= 2 * hit * hits, table[r, 0] + " dealt " + dealt);
            Assert.Equal(table[r, 3] / 1000f, Cooldown, 3);
            Object.Destroy(z.gameObject);
            Host.Run(table[r, 3] / 1000f);
            Tap("Inventory");
            Assert.Equal(table[r, 4], Slots[0].count);
            Assert.Equal(table[r, 6] / 1000f, Cooldown, 3);
            RewiredInput.Release("Aim");
            Host.Run(table[r, 6] / 1000f);
        }
    }

    [Fact]
    public void MagnumCritsUpToThreeZombiesInLineEachForDoubleDamageAndAWallStopsAShot()
    {
        Level();
        Equip(11, 6);
        var line = new[] { Foe(0.5f), Foe(1f), Foe(1.5f), Foe(2f) };
        Shoot();
        Assert.Equal(new[] { 4500, 4500, 4500, 5000 }, line.Select(z => z.enemy.health));
        Assert.Equal(3, Count("BloodCritical"));
        Assert.Contains("criticalSFX", Sounds);
        foreach (var z in line) Object.Destroy(z.gameObject);
        var wall = new GameObject("Wall", typeof(BoxCollider2D));
        wall.tag = "Wall";
        wall.layer = 11;
        wall.transform.position = new Vector3(0.5f, 0f, 0f);
        var behind = Foe(1f);
        Host.Run(1.3f);
        Tap("Attack");
        Assert.Equal(5000, behind.enemy.health);
        Assert.Contains("fireDingSFX", Sounds);
        Assert.Equal(new object[] { 2, 1 }, Props("sfire", "svalid"));
    }

    [Fact]
    public void GrenadeLaunchersLobAGrenadeWithTheirDamageAndFuse()
    {
        Level();
        Host.Prefab("Grenade Bullet", go => go.AddComponent<PhotonView>());
        Equip(36, 6);
        Shoot();
        var shell = GameObject.Find("Grenade Bullet(Clone)");
        Assert.Equal(new object[] { new Vector3(1f, 0f, 0f), 250, 3f }, shell.GetComponent<PhotonView>().instantiationData);
        Assert.Equal(new Vector3(1f / 6f, 0f, 0f), shell.transform.position);
        Assert.Equal(5, Prop("Slot0Count"));
        Assert.Contains("grenadeFireSFX", Sounds);
        Object.Destroy(shell);
        Equip(37, 3);
        Host.Run(1f);
        Tap("Attack");
        Assert.Equal(new object[] { new Vector3(1f, 0f, 0f), 350, 1.75f }, GameObject.Find("Grenade Bullet(Clone)").GetComponent<PhotonView>().instantiationData);
        Assert.Null(PhotonNetwork.player.customProperties["sfire"]);
    }

    [Fact]
    public void MeleeSwingsHurtAndWearTheWeaponUntilItBreaks()
    {
        Level(3);
        var z = Foe(0.35f);
        Shoot();
        Assert.Contains("knifeFireSFX", Sounds);
        Assert.True(Child("Melee").activeSelf);
        Assert.Equal(1.5f, Cooldown, 3);
        Assert.Equal(9, Prop("Slot0Count"));
        Host.Run(0.5f);
        Assert.True(z.enemy.health < 5000);
        Assert.False(Child("Melee").activeSelf);
        Slots[0].count = 1;
        Host.Run(1f);
        Tap("Attack");
        Assert.Equal("Your Fire Axe broke!\nYour bare hands will be ineffective as a weapon!", Said);
        Assert.Contains("brokenWeaponSFX", Sounds);
        Assert.Equal(0, Prop("Slot0Name"));
        Assert.Equal(-1, me.player.inventory.equippedItem);
        Host.Run(1.5f);
        Tap("Attack");
        Assert.Contains("handsFireSFX", Sounds);
        Assert.Equal(1.2f, Cooldown, 3);
    }

    [Fact]
    public void ReloadTakesFromTheFirstAmmoStackAndClicksWhenThereIsNone()
    {
        Level();
        Equip(28, 0);
        Slots[1] = new InventoryItem(2, 5);
        Slots[2] = new InventoryItem(2, 30);
        Shoot();
        Assert.Equal(5, Slots[0].count);
        Assert.Equal(new[] { 2, 30, 0 }, new[] { Slots[1].name, Slots[1].count, Slots[2].name });
        Assert.Equal(30, Prop("Slot1Count"));
        Assert.Equal("Reloading...", Child("LoadingIndicator/SpinnerText").GetComponent<TextMesh>().text);
        Assert.Contains("reloadHandgunSFX", Sounds);
        Host.Run(2.5f);
        Tap("Inventory");
        Assert.Equal(9, Slots[0].count);
        Assert.Equal(26, Prop("Slot1Count"));
        Host.Run(2.5f);
        Tap("Inventory");
        Assert.Equal(26, Slots[1].count);
        Equip(28, 0);
        Slots[1] = new InventoryItem();
        Tap("Attack");
        Assert.Contains("emptyGunSFX", Sounds);
    }

    [Fact]
    public void InteractingWithAnItemAsksTheHostOrSaysThereIsNoRoom()
    {
        Level(more: InventoryScreen);
        var item = Front("Item", 15).AddComponent<Item>();
        item.photonView = item.gameObject.AddComponent<PhotonView>();
        item.UpdateInternalState(new InventoryItem(3, 1));
        for (int i = 1; i < 4; i++) Slots[i] = new InventoryItem(4, 1);
        Tap("Interact");
        Assert.Equal("Not enough inventory space to pick\nup the Aid Spray.", Said);
        Assert.Contains("failSFX", Sounds);
        Slots[3] = new InventoryItem();
        Tap("Interact");
        Assert.Equal(PhotonNetwork.player.ID, item.underContentionOwner);
        Assert.True(gm.inventoryController.inUse && me.player.blockPlayerAction);
        Assert.Equal("Will you pick up the <color=yellow>Aid Spray</color>?", GameObject.Find("Choice Text").GetComponent<Text>().text);
    }

    [Fact]
    public void InteractingWithANoteOpensItsPages()
    {
        GameObject view = null;
        Note note = null;
        Level(more: () =>
        {
            view = new GameObject("NoteView");
            foreach (string n in new[] { "Note Content", "Previous Page Text", "Next Page Text" }) Make(n, view.transform, typeof(Text));
            foreach (string n in new[] { "Previous Page", "Next Page", "Exit Note" }) Make(n, view.transform, typeof(Button));
            new GameObject("Notes").AddComponent<NoteController>();
            note = Front("Note", 14).AddComponent<Note>();
            note.content = new[] { "Day 1", "Day 2" };
        });
        Tap("Interact");
        Assert.True(view.activeSelf && note.viewed && me.player.blockPlayerAction);
        Assert.Equal("Day 1", GameObject.Find("Note Content").GetComponent<Text>().text);
        Assert.Contains("useSFX", Sounds);
    }

    [Fact]
    public void InteractingWithAKeypadOpensItHeldByThePlayer()
    {
        GameObject view = null;
        Lock padlock = null;
        Level(more: () =>
        {
            view = new GameObject("LockView");
            foreach (string n in new[] { "1 Digit", "2 Digit", "3 Digit", "4 Digit", "5 Digit", "6 Digit", "7 Digit", "8 Digit", "9 Digit", "Backspace", "Exit Lock" }) Make(n, view.transform, typeof(Button));
            Make("Lock Header", view.transform, typeof(Text));
            new GameObject("Keypad", typeof(AudioSource)).AddComponent<LockController>();
            padlock = Front("Lock", 14).AddComponent<Lock>();
            padlock.photonView = padlock.gameObject.AddComponent<PhotonView>();
            padlock.keycode = "2581";
        });
        Tap("Interact");
        Assert.True(view.activeSelf && gm.lockController.inUse && me.player.blockPlayerAction);
        Assert.Equal(PhotonNetwork.player.ID, padlock.underContentionOwner);
    }

    [Fact]
    public void InteractingWithAnInterestShowsItsTextOrWinsTheLevel()
    {
        Interest sign = null;
        Level(more: () =>
        {
            EndScreen();
            sign = Front("Interest", 14).AddComponent<Interest>();
            sign.interestText = "A <color=yellow>map</color> of the ward.";
            sign.displayTime = 2f;
        });
        Tap("Interact");
        Assert.Equal("A map of the ward.", Said);
        Assert.True(sign.viewed);
        Assert.Contains("useSFX", Sounds);
        sign.victory = true;
        Host.Run(2.5f);
        Tap("Interact");
        Assert.True(gm.victoryController.inUse);
        Assert.Equal(VictoryController.EndState.VICTORY, gm.victoryController.state);
    }

    [Fact]
    public void WallShopSellsForPointsRaisesItsPriceAndRefusesTheShort()
    {
        Interest shop = null;
        Level(scene: "Lab", more: () =>
        {
            shop = Front("Interest", 14).AddComponent<Interest>();
            shop.purchasable = true;
            shop.itemToPurchase = 2;
            shop.itemToPurchaseCount = 30;
            shop.itemToPurchaseCost = 55;
        });
        Tap("Interact");
        Assert.Equal(15, PhotonNetwork.player.GetScore());
        Assert.Equal(30, Prop("Slot1Count"));
        Assert.Equal("You've purchased the Handgun Bullets.\nIt has been added to your inventory.", Said);
        Assert.Equal(60, shop.itemToPurchaseCost);
        Assert.Contains("purchaseSFX", Sounds);
        Tap("Interact");
        Assert.Equal("Not enough points to purchase the Handgun Bullets.", Said);
        Assert.Equal(30, Slots[1].count);
    }

    [Fact]
    public void LockedDoorNamesWhatItNeedsAndAnOpenOneUnlocks()
    {
        Level(1);
        var door = Front("Door", 13).AddComponent<Door>();
        door.photonView = door.gameObject.AddComponent<PhotonView>();
        door.unlockReqs = new[] { 13, 14, 15 };
        door.unlockReqsMet = new bool[3];
        door.interactText = "<SHOWREQS>";
        Tap("Interact");
        Assert.Equal($"It's locked. I'll need the {gm.NameToName(13)}, {gm.NameToName(14)} and {gm.NameToName(15)} to unlock it.", Said);
        Assert.Contains("failSFX", Sounds);
        door.lockPickable = true;
        gm.inventoryController.unlockDoorSFX = new AudioClip { name = "unlockDoorSFX" };
        Tap("Interact");
        Assert.Contains("unlockDoorSFX", Sounds);
        Assert.True(door == null);
    }

    [Fact]
    public void BarricadeIsBuiltOnlyAwayFromCreaturesAndThenTimesOut()
    {
        Level();
        Host.Prefab("Blocker", go => go.AddComponent<PhotonView>());
        var z = Foe(0.2f);
        Tap("Barricade");
        Assert.Equal("The creature is too close. I can't build here.", Said);
        Object.Destroy(z.gameObject);
        Host.Step();
        Tap("Barricade");
        Assert.Equal(1, Count("Blocker"));
        Assert.Equal(1, Count("Effect Smoke"));
        Assert.Contains("barricadeSFX", Sounds);
        Assert.True(gm.blockadeBar.activeSelf);
        Tap("Barricade");
        Assert.Equal("I can't build another barricade yet.", Said);
        Host.Run(15.5f);
        Assert.InRange(gm.blockadeBarActual.Value, 45f, 55f);
        Host.Run(16f);
        Assert.False(gm.blockadeBar.activeSelf);
    }

    [Fact]
    public void FlashlightButtonTogglesTheLight()
    {
        Level();
        var light = Child("Flashlight").GetComponent<Light>();
        Tap("Flashlight");
        Assert.False(me.player.flashlight || light.enabled);
        Assert.Contains("aimHandgunSFX", Sounds);
        Tap("Flashlight");
        Assert.True(me.player.flashlight && light.enabled);
        me.useCooldown = 1f;
        Tap("Flashlight");
        Assert.True(light.enabled);
    }

    [Fact]
    public void PoisonStrikesEveryFifteenSecondsButNeverKills()
    {
        Level();
        me.player.poisoned = true;
        Host.Step();
        Assert.Equal(215, me.player.health);
        Assert.Equal(1, Count("PoisonStrike"));
        Host.Run(14.5f);
        Assert.Equal(215, Prop("Health"));
        Host.Run(1f);
        Assert.Equal(210, Prop("Health"));
        me.player.health = 5;
        Host.Run(15f);
        Assert.Equal(5, me.player.health);
        Assert.Equal(3, Count("PoisonStrike"));
    }

    [Fact]
    public void DamageGrowsWithDifficultyAndDeathEndsTheGame()
    {
        Level(dif: 2, more: EndScreen);
        me.TakeDamage(40);
        Assert.Equal(91, Prop("Health"));
        Assert.Contains("hitSFX", Sounds);
        Assert.Equal(1, Count("BloodStainSmall"));
        me.TakeDamage(10, true);
        Assert.Equal(1, Prop("Poison"));
        Host.Prefab("Pistol", go => go.AddComponent<PhotonView>());
        me.TakeDamage(500);
        Assert.Equal(1, Count("Remains1") * Count("BloodStain4"));
        Assert.Equal(9, GameObject.Find("Pistol(Clone)").GetComponent<PhotonView>().instantiationData[0]);
        Assert.True(gm.victoryController.inUse);
        Assert.Equal(VictoryController.EndState.TEAMWIPE, gm.victoryController.state);
        Host.Step();
        Assert.True(me == null);
    }

    [Fact]
    public void HealingIsBoostedOfflineCutByDifficultyAndCappedAtMax()
    {
        Level(dif: 1);
        me.player.health = 100;
        Assert.True(me.RestoreHealth(20));
        Assert.Equal(123, Prop("Health"));
        Assert.True(me.RestoreHealth(100));
        Assert.Equal(170, me.player.health);
        Assert.False(me.RestoreHealth(10));
        Assert.Contains("failSFX", Sounds);
    }

    [Fact]
    public void DroppedInventoryFollowsThePublishedSlots()
    {
        Level();
        Host.Prefab("Magazine", go => go.AddComponent<PhotonView>());
        me.transform.position = new Vector3(2f, 1f, 0f);
        me.SetPlayerProperty(new Hashtable { { "Slot0Name", 33 }, { "Slot2Name", 2 }, { "Slot2Count", 25 } });
        me.DropPlayerInventory();
        var mag = GameObject.Find("Magazine(Clone)");
        Assert.Equal(new Vector3(2f, 1f, 0f), mag.transform.position);
        Assert.Equal(25, mag.GetComponent<PhotonView>().instantiationData[0]);
        Assert.Equal(0, Prop("Slot2Name"));
        Assert.Equal(33, Prop("Slot0Name"));
    }

    [Fact]
    public void SceneObjectRequestSpawnsTheItemOnTheHost()
    {
        Level();
        Host.Prefab("Magazine", go => go.AddComponent<Item>().photonView = go.AddComponent<PhotonView>());
        me.photonView.RPC("InstantiateScenePrefab", PhotonTargets.MasterClient, "Magazine", new Vector3(1f, 0f, 0f), 7);
        var mag = Object.FindObjectOfType<Item>();
        Assert.Equal(7, mag.item.count);
        Assert.Equal(new Vector3(1f, 0f, 0f), mag.transform.position);
    }

    [Fact]
    public void AddedAmmoTopsUpItsStackAndOtherItemsTakeAFreeSlot()
    {
        Level();
        Host.Prefab("Magazine", go => go.AddComponent<PhotonView>());
        Slots[1] = new InventoryItem(2, 45);
        Assert.True(me.AddItemToInventory(new InventoryItem(2, 30)));
        Assert.Equal(new[] { 50, 2, 25 }, new[] { (int)Prop("Slot1Count"), (int)Prop("Slot2Name"), (int)Prop("Slot2Count") });
        Assert.True(me.AddItemToInventory(new InventoryItem(11, 6), true));
        Assert.Equal(3, me.player.inventory.equippedItem);
        Assert.False(me.AddItemToInventory(new InventoryItem(4, 1)));
        Assert.False(me.AddItemToInventory(new InventoryItem(0, 1)));
        Assert.True(me.AddItemToInventory(new InventoryItem(2, 40)));
        Assert.Equal(50, Slots[2].count);
        Assert.Equal(15, GameObject.Find("Magazine(Clone)").GetComponent<PhotonView>().instantiationData[0]);
        var herb = new GameObject("Herb").AddComponent<Item>();
        herb.UpdateInternalState(new InventoryItem(4, 1));
        Slots[3] = new InventoryItem();
        Assert.True(me.AddItemToInventory(herb));
        Host.Step();
        Assert.True(herb == null);
    }

    [Fact]
    public void HeartbeatSoundsAndDangerMusicRiseWhileACreatureIsNear()
    {
        Level();
        gm.heartbeatSFX = new AudioClip { name = "heartbeat" };
        gm.monsterMusic.music = new[] { new AudioClip() };
        var z = Foe(1.5f);
        Host.Run(2.5f);
        Assert.InRange(Sounds.Count(n => n == "heartbeat"), 1, 2);
        Assert.True(Get<bool>(gm.monsterMusic, "musicRising"));
        Object.Destroy(z.gameObject);
        Host.Run(2.5f);
        Assert.False(Get<bool>(gm.monsterMusic, "musicRising"));
    }

    [Fact]
    public void CameraZoneHoldsTheCameraUntilThePlayerLeaves()
    {
        CameraView zone = null;
        Level(more: () =>
        {
            zone = new GameObject("Zone", typeof(BoxCollider2D)).AddComponent<CameraView>();
            zone.tag = "Camera";
            zone.transform.position = new Vector3(0.5f, 0.5f, 0f);
            zone.GetComponent<BoxCollider2D>().isTrigger = true;
            zone.distance = 2.5f;
        });
        Host.Run(3f);
        Assert.False(me.player.cameraFollowsPlayer);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0f), me.player.cameraPos);
        var cam = GameObject.Find("Main Camera").GetComponent<Camera>();
        Assert.InRange(cam.transform.position.x, 0.4f, 0.5f);
        Assert.InRange(cam.orthographicSize, 2.5f, 2.7f);
        me.transform.position = new Vector3(3f, 0f, 0f);
        Host.Step();
        Host.Step();
        Assert.True(me.player.cameraFollowsPlayer);
        Assert.Equal(1.5f, me.player.cameraDistance);
    }

    [Fact]
    public void WalkInInterestShowsItsTextSetsTheObjectiveAndClosesAsItGoes()
    {
        Interest hall = null;
        Level(more: () =>
        {
            hall = new GameObject("Hall", typeof(BoxCollider2D), typeof(PhotonView)).AddComponent<Interest>();
            hall.tag = "Interest";
            hall.GetComponent<BoxCollider2D>().isTrigger = true;
            hall.transform.position = new Vector3(1f, 0f, 0f);
            hall.onEntry = true;
            hall.interestText = "The west hall.";
            hall.displayTime = 9f;
            hall.objectiveOnEntry = "Find the exit";
        });
        me.transform.position = new Vector3(1f, 0f, 0f);
        Host.Step();
        Assert.Equal("The west hall.", Said);
        Assert.Equal("<color=white>Current Objective:</color> <color=silver>Find the exit</color>", gm.objectiveText.text);
        Assert.True(hall == null);
        Assert.False(gm.inspectionController.inUse);
    }

    [Fact]
    public void NoticeIconShowsWhatCanBeUsedInFrontInItsColour()
    {
        Level();
        var icon = Child("NoticeIcon").GetComponent<SpriteRenderer>();
        var item = Front("Item", 15).AddComponent<Item>();
        var mapIcon = item.gameObject.AddComponent<TORVATRA.DMMapIcon>();
        mapIcon.enabled = false;
        item.UpdateInternalState(new InventoryItem(2, 10));
        me.SetAHAIcon();
        Assert.True(icon.gameObject.activeSelf && mapIcon.enabled);
        Assert.Equal(new Color(0f, 0.8f, 0.1f), icon.color);
        item.tag = "Door";
        me.SetAHAIcon();
        Assert.Equal(Color.yellow, icon.color);
        item.tag = "Interest";
        var shop = item.gameObject.AddComponent<Interest>();
        shop.purchasable = true;
        shop.itemToPurchaseCost = 10;
        me.SetAHAIcon();
        Assert.Equal(new Color(1f, 0f, 0f), icon.color);
        Object.DestroyImmediate(item.gameObject);
        me.SetAHAIcon();
        Assert.False(icon.gameObject.activeSelf);
    }

    [Fact]
    public void SoundCallsPlayTheirClips()
    {
        Level();
        string[] clips = { "handsFireSFX", "knifeFireSFX", "handgunFireSFX", "pistolFireSFX", "magnumFireSFX", "shotgunFireSFX", "assaultRifleFireSFX", "reloadHandgunSFX", "reloadHandgunSFX",
            "reloadMagnumSFX", "reloadShotgunSFX", "reloadAssaultRifleSFX", "hitSFX", "hitSFX", "emptyGunSFX", "aimHandgunSFX", "criticalSFX", null, null, null, "grenadeFireSFX", "reloadGrenadeSFX",
            "powerupDamageSFX", "powerupSFX", "barricadeSFX", "brokenWeaponSFX", null };
        for (int id = 0; id < clips.Length; id++)
        {
            foreach (var a in me.GetComponents<AudioSource>()) a.oneShots.Clear();
            me.photonView.RPC("PlaySound", PhotonTargets.All, id);
            Assert.Equal(clips[id], Sounds.SingleOrDefault());
        }
    }

    [Fact]
    public void VisualCallsSetTheSpriteAndSpawnTheirEffects()
    {
        Level();
        var sprite = Child("PlayerSprite").GetComponent<SpriteRenderer>();
        me.photonView.RPC("SetPlayerSprite", PhotonTargets.All, 0, 11, Player.SpriteState.AIMING);
        Assert.Equal("playerMagnumSprite", sprite.sprite.name);
        me.photonView.RPC("SetPlayerSprite", PhotonTargets.All, 0, -1, Player.SpriteState.RUNNING);
        Assert.True(Child("PlayerRunSprite").activeSelf && !sprite.gameObject.activeSelf);
        Assert.Equal(Player.SpriteState.RUNNING, me.player.inventory.multiplayerState);
        me.photonView.RPC("ToggleBloodSplatter", PhotonTargets.All, Vector3.zero, false, 0, false);
        me.photonView.RPC("SpawnPoisonStrike", PhotonTargets.All, Vector3.zero);
        me.photonView.RPC("SpawnBloodCritical", PhotonTargets.All, Vector3.zero);
        Assert.Equal(3, Count("BloodStrike") + Count("PoisonStrike") + Count("BloodCritical"));
        me.photonView.RPC("ToggleBulletImpact", PhotonTargets.All, new Vector3(1f, 1f, 0f), true, false);
        Assert.True(Child("Sparks/Glow").GetComponent<Light>().enabled);
        Assert.Contains("fireDingSFX", Sounds);
        me.photonView.RPC("ToggleMeleeAnimation", PhotonTargets.All, false);
        Assert.True(Child("Melee").activeSelf);
    }

    [Fact]
    public void KnockbackPushesThePlayerOnTheNextPhysicsStep()
    {
        Level();
        me.ApplyForce(new Vector3(15f, 0f, 0f));
        Host.Step();
        Assert.True(me.transform.position.x > 0.05f);
    }

    [Fact]
    public void RemoteCopyTakesItsTeamColourAnArrowAndFollowsTheOwnersPosition()
    {
        Level(online: true);
        Host.Prefab("Indicator", go => go.AddComponent<SpriteRenderer>().gameObject.AddComponent<OffscreenIndicator>());
        Assert.Equal(Color.red, me.GetComponent<TORVATRA.DMMapIcon>().tint);
        var ann = ((GameObject)Object.Instantiate(Resources.Load("Mason2"))).GetComponent<Player>();
        Host.Step();
        Assert.Equal(Color.green, ann.GetComponent<TORVATRA.DMMapIcon>().tint);
        Assert.False(ann.transform.Find("Hint").gameObject.activeSelf);
        Assert.Equal(ann.gameObject, Object.FindObjectOfType<OffscreenIndicator>().objectToTrack);
        var info = new PhotonMessageInfo(PhotonNetwork.player);
        var sent = new PhotonStream(true, null);
        me.transform.position = new Vector3(1f, 0.5f, 0f);
        Call(me, "OnPhotonSerializeView", sent, info);
        Call(ann, "OnPhotonSerializeView", new PhotonStream(false, Get<System.Collections.Generic.List<object>>(sent, "m_Data").ToArray()), info);
        Host.Run(0.05f);
        Assert.InRange(ann.transform.position.x, 0.2f, 0.9f);
        Host.Run(0.1f);
        Assert.Equal(new Vector3(1f, 0.5f, 0f), ann.transform.position);
        ann.photonView.RPC("ToggleLasersight", PhotonTargets.All, true, false);
        Host.Step();
        Assert.True(ann.GetComponent<LineRenderer>().enabled);
    }

    [Fact]
    public void ALivingTeamMateHoldsWhatTheyUseAndReceivesTheDrop()
    {
        Level(online: true);
        PhotonNetwork.playerList.First(p => p.ID == 1).customProperties["Health"] = 50;
        var item = Front("Item", 15).AddComponent<Item>();
        item.UpdateInternalState(new InventoryItem(2, 10));
        item.SetContention(true, 1);
        Tap("Interact");
        Assert.Equal("Ann is interacting with this item already.\nWait until they're finished and try again.", Said);
        item.tag = "Lock";
        item.gameObject.AddComponent<Lock>().SetContention(true, 1);
        me.lockController = gm.lockController;
        Tap("Interact");
        Assert.Equal("Ann is interacting with this object already.\nWait until they're finished and try again.", Said);
        var ann = ((GameObject)Object.Instantiate(Resources.Load("Mason2"), new Vector3(2f, 2f, 0f), Quaternion.identity)).GetComponent<Player>();
        ann.photonView.ownerId = 1;
        me.DropPlayerInventory();
        var sent = PhotonServer.Sent.Single(m => m.method == "InstantiateScenePrefab");
        Assert.Equal(new object[] { "Pistol", new Vector3(2f, 2f, 0f), 9 }, sent.args);
        Assert.Equal(0, Prop("Slot0Name"));
    }
}
