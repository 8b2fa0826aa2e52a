using System;
using System.Reflection;
using ProgressBar;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

/// <summary>Scene-making code several test classes share.</summary>
internal static class Scenes
{
    // Scenario 1's level name, as the game's own table gives it.
    internal static readonly string Scenario1 = ScenarioLevel(1);

    static string ScenarioLevel(int scenario)
    {
        new GameManager().GetLevelAndTileLevel(scenario, out string level, out string tile);
        return level;
    }

    // A new object named name with types, under parent (null: at the root).
    public static Transform Child(Transform parent, string name, params Type[] types)
    {
        var t = new GameObject(name, types).transform;
        t.SetParent(parent, false);
        return t;
    }

    // Connects to the server and joins another client's room, whose players get IDs 1.. in order; the first is the master client.
    public static void JoinOnline(params string[] others)
    {
        PhotonNetwork.ConnectToBestCloudServer("1");
        Host.Run(0.1f);
        PhotonServer.AddRoom("Room", null, others);
        PhotonNetwork.JoinRoom("Room");
        Host.Run(0.1f);
    }

    // "GameScripts" (GameManager and its PhotonView) and the event system, as every scene holds them.
    public static GameManager Scripts()
    {
        new GameObject("EventSystem", typeof(EventSystem));
        var gm = new GameObject("GameScripts").AddComponent<GameManager>();
        gm.photonView = gm.gameObject.AddComponent<PhotonView>();
        return gm;
    }

    // The HUD GameManager.Start looks up: location and objective texts, the three alerts, blockade bar, navigation, monster music.
    public static void Hud()
    {
        foreach (string n in new[] { "Map Location", "PlayerObjectiveText" }) new GameObject(n, typeof(Text));
        foreach (string n in new[] { "PlayerMiddleAlertText", "PlayerMiddleAlertTextTiny", "PlayerLocationEnterText" }) new GameObject(n, typeof(Text), typeof(UITextFader));
        new GameObject("BlockadeBar");
        new GameObject("ProgressBarLabelInside", typeof(Image), typeof(ProgressBarBehaviour));
        new GameObject("Nav", typeof(PolyNav2D));
        new GameObject("Sound - Monster Music", typeof(AudioSource), typeof(MonsterMusic));
    }

    // A level's scripts, camera and HUD; returns its GameManager.
    public static GameManager LevelHud()
    {
        var gm = Scripts();
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        Hud();
        return gm;
    }

    // The map with two configs, its fader (clear) and control.
    public static void Map()
    {
        new GameObject("Map", typeof(TORVATRA.DMMap)).GetComponent<TORVATRA.DMMap>().configs.AddRange(new[] { new TORVATRA.DMMapConfig(), new TORVATRA.DMMapConfig() });
        new GameObject("Map Fader", typeof(Image)).GetComponent<Image>().color = Color.clear;
        new GameObject("Map Control", typeof(MapController));
    }

    // What GameManager.InitializeGame needs of a level beside the scripts: its menu controllers (on an inactive
    // object, so they don't run), the HUD, map, main camera, a spawn point at (3, 4), the tile map and the character.
    public static void Level(GameManager gm, string tileLevel, string character)
    {
        var views = new GameObject("Views");
        views.SetActive(false);
        foreach (FieldInfo f in typeof(GameManager).GetFields())
        {
            if (f.Name.EndsWith("Controller") && f.Name != "chatBoxController" && f.Name != "mapController") f.SetValue(gm, views.AddComponent(f.FieldType));
        }
        Hud();
        Map();
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        var spawn = new GameObject("Spawn");
        spawn.tag = "Spawn";
        spawn.transform.position = new Vector3(3f, 4f, 0f);
        UnityStandIn.Host.AddResource(tileLevel, new TextAsset("tiles"));
        UnityStandIn.Host.Prefab(character, go =>
        {
            go.AddComponent<BoxCollider2D>();
            PlayerBody(go);
        });
    }

    // The inspection text, view and controller.
    public static void Inspection()
    {
        new GameObject("InspectionText", typeof(Text));
        new GameObject("InspectionView", typeof(Image));
        new GameObject("Inspection", typeof(InspectionController));
    }

    // A player prefab's body as Player.Awake finds it: its view, eight empty slots, the sprites, laser dot, muzzle flash,
    // melee trail, loading spinner and hint; the caller adds the collider and the rest.
    public static Player PlayerBody(GameObject go)
    {
        go.AddComponent<Rigidbody2D>();
        go.AddComponent<Animator>();
        go.AddComponent<LineRenderer>();
        var p = go.AddComponent<Player>();
        p.photonView = go.AddComponent<PhotonView>();
        for (int i = 0; i < 8; i++) p.player.inventory.items[i] = new InventoryItem();
        var t = go.transform;
        foreach (string n in new[] { "PlayerSprite", "PlayerRunSprite", "PlayerWalkSprite", "LaserDot", "MuzzleFlashAnim" }) Child(t, n, typeof(SpriteRenderer));
        Child(t, "Melee", typeof(TrailRenderer));
        Child(Child(t, "LoadingIndicator"), "SpinnerText", typeof(TextMesh));
        var hint = Child(t, "Hint");
        foreach (string n in new[] { "HintSpriteBackground", "HintSpriteUL", "HintSpriteUR", "HintSpriteBL", "HintSpriteBR" }) Child(hint, n, typeof(SpriteRenderer));
        Child(hint, "HintText", typeof(TextMesh));
        return p;
    }
}
