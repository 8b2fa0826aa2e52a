using System;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using ProgressBar;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>PL — the player.</summary>
public class PlayerTests : HostTest, IDisposable
{
    GameManager gm;
    Player me;

    void IDisposable.Dispose()
    {
        Dispose();
        Assert.Empty(Host.Exceptions);
    }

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
        go.AddComponent<Rigidbody2D>().drag = 200f;
        go.AddComponent<Animator>();
        go.AddComponent<LineRenderer>();
        go.AddComponent<TORVATRA.DMMapIcon>();
        var p = go.AddComponent<Player>();
        p.photonView = go.AddComponent<PhotonView>();
        foreach (FieldInfo f in typeof(Player).GetFields())
        {
            if (f.FieldType == typeof(AudioClip)) f.SetValue(p, new AudioClip { name = f.Name });
            if (f.FieldType == typeof(Sprite)) f.SetValue(p, new Sprite { name = f.Name });
        }
        for (int i = 0; i < 8; i++) p.player.inventory.items[i] = new InventoryItem();
        var t = go.transform;
        foreach (string n in new[] { "PlayerSprite", "PlayerRunSprite", "PlayerWalkSprite", "LaserDot", "MuzzleFlashAnim" }) Make(n, t, typeof(SpriteRenderer));
        Make("Trail", Make("Melee", t, typeof(CircleCollider2D)).transform, typeof(TrailRenderer));
        Make("SpinnerText", Make("LoadingIndicator", t).transform, typeof(TextMesh));
        var hint = Make("Hint", t).transform;
        foreach (string n in new[] { "HintSpriteBackground", "HintSpriteUL", "HintSpriteUR", "HintSpriteBL", "HintSpriteBR" }) Make(n, hint, typeof(SpriteRenderer));
        Make("HintText", hint, typeof(TextMesh));
        Make("Flashlight", t, typeof(Light)).tag = "Flashlight";
        Make("Muzzleflash", t, typeof(Light)).tag = "Muzzleflash";
        Make("NoticeIcon", t, typeof(SpriteRenderer)).tag = "NoticeIcon";
        var sparks = Make("Sparks", t, typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(LightTimer));
        sparks.tag = "BulletImpactWall";
        Make("Glow", sparks.transform, typeof(Light));
    }

    // An offline level where GameManager spawns the character chr (its difficulty dif) and sets it up; more adds to the scene.
    void Level(int chr = 0, Action more = null, string scene = "Enkindle", int dif = 0, Action menu = null)
    {
        if (menu != null)
        {
            Load("Menu", menu);
            Host.Run(0.2f);
        }
        else Host.AddScene("Menu", null);
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("Offline");
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "chr", chr }, { "dif", dif }, { "TileLevel", "t" } });
        Host.AddResource("t", new TextAsset("tiles"));
        Host.AddScene("Setup", null);
        foreach (string n in new[] { "BloodStrike", "BloodStainSmall", "BloodCritical", "PoisonStrike", "Effect Smoke", "Effect Small Smoke", "Remains1", "BloodStain4" }) Host.Prefab(n, null);
        Host.Prefab(new[] { "Mason2", "Alendra2", "Ethan2", "Quies2" }[chr], Body);
        Load(scene, () =>
        {
            new GameObject("EventSystem").AddComponent<EventSystem>();
            new GameObject("Main Camera").AddComponent<Camera>();
            gm = new GameObject("GameScripts").AddComponent<GameManager>();
            gm.photonView = gm.gameObject.AddComponent<PhotonView>();
            foreach (string n in new[] { "Map Location", "PlayerObjectiveText", "InspectionText" }) new GameObject(n).AddComponent<Text>();
            foreach (string n in new[] { "PlayerMiddleAlertText", "PlayerMiddleAlertTextTiny", "PlayerLocationEnterText" }) new GameObject(n, typeof(Text)).AddComponent<UITextFader>();
            new GameObject("BlockadeBar");
            new GameObject("ProgressBarLabelInside", typeof(Image)).AddComponent<ProgressBarBehaviour>();
            new GameObject("Nav").AddComponent<PolyNav2D>();
            new GameObject("Sound - Monster Music", typeof(AudioSource)).AddComponent<MonsterMusic>();
            new GameObject("Map").AddComponent<TORVATRA.DMMap>().configs.AddRange(new[] { new TORVATRA.DMMapConfig(), new TORVATRA.DMMapConfig() });
            new GameObject("InspectionView").AddComponent<Image>();
            new GameObject("Inspection").AddComponent<InspectionController>();
            new GameObject("Spawn").tag = "Spawn";
            var views = new GameObject("Views");
            views.SetActive(false);
            foreach (FieldInfo f in typeof(GameManager).GetFields())
            {
                if (f.Name.EndsWith("Controller") && f.Name != "chatBoxController" && f.Name != "mapController" && f.Name != "inspectionController") f.SetValue(gm, views.AddComponent(f.FieldType));
            }
            more?.Invoke();
        });
        for (int i = 0; i < 10 && !gm.firstTimeSetupDone; i++) Host.Step();
        Host.Step();
        me = gm.curPlayer;
    }

    // A zombie at (x, y) facing the player's way, on the "Enemies" layer.
    static Zombie Foe(float x, float y = 0f, int health = 5000)
    {
        var go = new GameObject("Zombie", typeof(BoxCollider2D), typeof(Rigidbody2D));
        go.tag = "Zombie";
        go.layer = 10;
        go.transform.position = new Vector3(x, y, 0f);
        go.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        var z = go.AddComponent<Zombie>();
        z.photonView = go.AddComponent<PhotonView>();
        z.enemy.health = health;
        return z;
    }

    void Equip(int id, int count, int slot = 0)
    {
        me.player.inventory.items[slot] = new InventoryItem(id, count);
        me.player.inventory.equippedItem = slot;
    }

    // Aims (holding "Aim" past its cooldown) and pulls the trigger.
    static void Shoot()
    {
        RewiredInput.Press("Aim");
        Host.Run(0.6f);
        Tap("Attack");
    }

    static int Count(string clone) { return GameObject.Live(false).Count(g => g.name == clone + "(Clone)"); }

    static object Prop(string key) { return PhotonNetwork.player.customProperties[key]; }

    static string Said { get { return GameObject.Find("InspectionText").GetComponent<Text>().text; } }

    string[] Sounds { get { return me.GetComponents<AudioSource>().SelectMany(a => a.oneShots).Select(c => c.name).ToArray(); } }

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
            Assert.False(me.transform.Find(n).gameObject.activeSelf, n);
        }
        Assert.Equal(0.6f, me.turnSensitivity);
    }

    [Fact]
    public void SetUpPlayerPublishesItsSlotsHealthAndPoison()
    {
        Level();
        Assert.Equal(28, Prop("Slot0Name"));
        Assert.Equal(9, Prop("Slot0Count"));
        Assert.Equal(0, Prop("Slot7Name"));
        Assert.Equal(220, Prop("Health"));
        Assert.Equal(220, Prop("MaxHealth"));
        Assert.Equal(0, Prop("Poison"));
    }

    [Fact]
    public void EquippedSteamWeaponIsConsumedAtLevelStartAndArrivesEquipped()
    {
        Steamworks.SteamInventory.Add(new Steamworks.SteamItemDef_t(104), 1);
        PhotonNetwork.player.SetCustomProperties(new Hashtable { { "ew", "Magnum" }, { "ea", "None" } });
        Level(menu: () => new GameObject("SteamInventoryService").AddComponent<SteamInventoryService>());
        Host.Run(0.2f);
        Assert.Null(Prop("ew"));
        Assert.Equal("None", Prop("ea"));
        Assert.Empty(Steamworks.SteamInventory.s_Items);
        Assert.Equal(11, me.player.inventory.items[1].name);
        Assert.Equal(6, me.player.inventory.items[1].count);
        Assert.Equal(1, me.player.inventory.equippedItem);
        Assert.Equal(11, Prop("Slot1Name"));
    }

    [Fact]
    public void SpawnedPlayerStandsIdleAndInterpolates()
    {
        Level();
        Assert.Equal(RigidbodyInterpolation2D.Interpolate, me.GetComponent<Rigidbody2D>().interpolation);
        Assert.Equal(Player.SpriteState.IDLE, me.player.inventory.multiplayerState);
        Assert.Equal("playerIdleSprite", me.transform.Find("PlayerSprite").GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(me.transform.Find("PlayerSprite").gameObject.activeSelf);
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
        var z = Foe(0.3f);
        Host.Step();
        me.player.holdTime = 0.5f;
        me.player.holdZombie = z;
        me.DisplayHoldingIndicator("<color=red>Grabbed!</color>");
        Host.Run(0.4f);
        Assert.True(me.transform.Find("LoadingIndicator").gameObject.activeSelf);
        Host.Run(0.2f);
        Assert.False(me.transform.Find("LoadingIndicator").gameObject.activeSelf);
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
}
