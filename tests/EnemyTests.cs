using System;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>EN — enemies and hazards.</summary>
public class EnemyTests : HostTest
{
    // A level as GameManager.Start finds it (offline unless already in a room), playing as InitializeGame leaves it, with what more adds.
    static GameManager Level(string scene, Action<GameManager> more = null)
    {
        if (!PhotonNetwork.inRoom)
        {
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.CreateRoom("Offline");
        }
        GameManager gm = null;
        Load(scene, () =>
        {
            gm = Scenes.LevelHud();
            foreach (string n in new[] { "PlayerHordeText", "PlayerToxicText", "PlayerLocationText" }) new GameObject(n).AddComponent<Text>();
            Object.FindObjectOfType<MonsterMusic>().music = new[] { new AudioClip() };
            new GameObject("Sound - Ambient Rain", typeof(AudioSource)).AddComponent<AmbientRain>().onslaughtMusic = new[] { new AudioClip() };
            var menus = new GameObject("Menus");
            menus.SetActive(false);
            gm.victoryController = menus.AddComponent<VictoryController>();
            gm.inventoryController = menus.AddComponent<InventoryController>();
            gm.firstTimeSetupDone = true;
            more?.Invoke(gm);
        });
        return gm;
    }

    // The local player as InitializeGame spawns and wires it: the children Player.Awake caches, eight empty slots, the swing collider tagged "Melee".
    static Player Me(GameManager gm, float x, float y = 0f)
    {
        Host.Prefab("Mason", go =>
        {
            go.tag = "Player";
            go.layer = LayerMask.NameToLayer("Players");
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
            Scenes.PlayerBody(go);
            var swing = go.transform.Find("Melee").gameObject.AddComponent<CircleCollider2D>();
            swing.radius = 0.1f;
            swing.isTrigger = true;
            swing.transform.localPosition = new Vector3(0.2f, 0f, 0f);
        });
        var me = PhotonNetwork.Instantiate("Mason", new Vector3(x, y, 0f), Quaternion.identity, 0).GetComponent<Player>();
        me.player.mainPlayer = true;
        me.melee.tag = "Melee";
        me.victoryController = gm.victoryController;
        me.inventoryController = gm.inventoryController;
        gm.curPlayer = me;
        return me;
    }

    // An enemy prefab: a "Zombie" body on the Enemies layer with its view in the photonView field.
    static void ZombiePrefab(string name = "Zombie", Action<Zombie> setup = null)
    {
        Host.Prefab(name, go =>
        {
            go.tag = "Zombie";
            go.layer = LayerMask.NameToLayer("Enemies");
            go.AddComponent<CircleCollider2D>().radius = 0.1f;
            go.AddComponent<Rigidbody2D>();
            var z = go.AddComponent<Zombie>();
            z.photonView = go.AddComponent<PhotonView>();
            setup?.Invoke(z);
        });
    }

    static Zombie Spawn(GameManager gm, float x, float y = 0f, int level = -1)
    {
        return gm.InstantiateScenePrefab("Zombie", new Vector3(x, y, 0f), level).GetComponent<Zombie>();
    }

    // Effect prefabs the game instantiates by name.
    static void Effects(params string[] names)
    {
        foreach (string n in names) Host.Prefab(n, go => go.AddComponent<PhotonView>());
    }

    // A networked body with just the tag a hazard looks for.
    static GameObject Body(string name, string tag, float x)
    {
        var go = new GameObject(name, typeof(Rigidbody2D), typeof(PhotonView));
        go.tag = tag;
        go.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        go.transform.position = new Vector3(x, 0f, 0f);
        return go;
    }

    static GameObject Wall(float x, float y, float w, float h)
    {
        var wall = new GameObject("Wall") { tag = "Wall", layer = LayerMask.NameToLayer("Wall") };
        wall.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        wall.transform.position = new Vector3(x, y, 0f);
        return wall;
    }

    static MonsterSpawn Spawner(Action<MonsterSpawn> setup)
    {
        var s = new GameObject("Spawner").AddComponent<MonsterSpawn>();
        s.photonView = s.gameObject.AddComponent<PhotonView>();
        s.destroyOnSuccess = new GameObject[0];
        setup(s);
        return s;
    }

    // The launcher's networked prefabs: the grenade and its blast, a trigger box.
    static void Grenades(bool hurtPlayer = false)
    {
        Host.Prefab("Grenade Bullet", go => go.AddComponent<PhotonView>().gameObject.AddComponent<Projectile>());
        Host.Prefab("Grenade Explosion", go =>
        {
            go.AddComponent<PhotonView>();
            go.AddComponent<BoxCollider2D>().isTrigger = true;
            go.AddComponent<ExplosionRadius>().hurtPlayer = hurtPlayer;
        });
    }

    // The player's barricade, a networked prefab, and the effects it sends.
    static void Barricades()
    {
        Effects("Effect Smoke", "Effect Explosion");
        Host.Prefab("Blocker", go =>
        {
            go.AddComponent<PhotonView>();
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
            go.AddComponent<Blocker>();
        });
    }

    static string Hud(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

    [Fact]
    public void EnemyLevelRaisesHealthAndStartSetsTheZombieUp()
    {
        var gm = Level(Scenes.Scenario1);
        ZombiePrefab();
        Zombie strong = Spawn(gm, 0f, 0f, 7), plain = Spawn(gm, 3f), levelZero = Spawn(gm, 6f, 0f, 0);
        Host.Step();
        Assert.Equal(713, strong.enemy.health);
        Assert.Equal(500, plain.enemy.health);
        Assert.Equal(500, levelZero.enemy.health);
        Assert.Equal(3, strong.GetComponents<AudioSource>().Length);
        Assert.Equal(0.45f, strong.maxSpeed);
    }

    [Fact]
    public void ZombiesStandStillOnceTheGameIsWon()
    {
        var gm = Level(Scenes.Scenario1);
        var me = Me(gm, 1f);
        ZombiePrefab();
        var z = Spawn(gm, 0f);
        gm.victoryController.state = VictoryController.EndState.VICTORY;
        Host.Run(1f);
        Assert.Null(z.targetPlayer);
        Assert.Equal(0f, z.transform.position.x);
        Assert.Equal(100, me.player.health);
    }

    [Fact]
    public void ZombieSeesThePlayerAndWalksStraightAtThem()
    {
        var gm = Level(Scenes.Scenario1);
        var me = Me(gm, 1f);
        ZombiePrefab();
        Zombie z = Spawn(gm, 0f), seeker = Spawn(gm, -5f);
        seeker.endlessSeek = true;
        Host.Run(0.5f);
        Assert.Same(me.gameObject, z.targetPlayer);
        Assert.Same(me.gameObject, seeker.targetPlayer);
        Assert.True(z.blindSeek);
        Assert.InRange(z.transform.position.x, 0.1f, 0.8f);
    }

    [Fact]
    public void ZombieKeepsItsTargetWhileAnotherPlayerIsAlsoNear()
    {
        var gm = Level(Scenes.Scenario1, g => { Wall(0.5f, 0f, 0.1f, 1f); Wall(-0.5f, 0f, 0.1f, 1f); });
        Me(gm, 1f);
        Body("Ann", "Player", -1f);
        ZombiePrefab();
        var z = Spawn(gm, 0f);
        Host.Step();
        GameObject first = z.targetPlayer;
        Host.Step();
        Assert.Same(first, z.targetPlayer);
    }

    [Fact]
    public void RemoteZombieGlidesToTheSentPlaceAndSnapsWhenFarOff()
    {
        Scenes.JoinOnline("Host");
        ZombiePrefab();
        Level(Scenes.Scenario1, g => Object.Instantiate(Resources.Load("Zombie")));
        var z = Object.FindObjectOfType<Zombie>();
        void Receive(float x) { Call(z, "OnPhotonSerializeView", new PhotonStream(false, new object[] { new Vector3(x, 0f, 0f), Quaternion.identity }), default(PhotonMessageInfo)); }
        Receive(1f);
        Host.Step();
        Assert.Equal(0.15f, z.transform.position.x, 3);
        Host.Run(0.2f);
        Assert.Equal(1f, z.transform.position.x, 3);
        Receive(4.5f);
        Host.Step();
        Assert.Equal(4.5f, z.transform.position.x, 3);
    }

    [Fact]
    public void ZombieRoutesAroundAWallToThePlayer()
    {
        var gm = Level(Scenes.Scenario1, g => Wall(0.5f, 0f, 0.1f, 1f));
        Me(gm, 1f);
        ZombiePrefab();
        var z = Spawn(gm, 0f);
        Host.Step();
        var path = Get<Vector2[]>(z, "waypoints");
        Assert.False(z.blindSeek);
        Assert.True(Mathf.Abs(path[0].y) > 0.5f);
        Assert.True(new Vector2(1f, 0f) == path[path.Length - 1]);
    }

    [Fact]
    public void ZombieTakesTheShortestWayThroughTheWalls()
    {
        var walls = new[] { 2.3f, 2.6f, 2f, 0.4f, 1.1f, 1f, 2f, 0.6f, 0.4f, 2.6f, 1.5f, 1.9f, 3.4f, 1.8f, 0.2f, 2.1f, 1.6f, 0.4f, 0.4f, 0.6f, 2.3f, 4.3f, 0.8f, 2f };
        var gm = Level(Scenes.Scenario1, g =>
        {
            for (int i = 0; i < walls.Length; i += 4) Wall(walls[i], walls[i + 1], walls[i + 2], walls[i + 3]);
        });
        Me(gm, 3.2f, 4.6f);
        ZombiePrefab("Zombie", z => z.startupDetectionRadius = 50f);
        var zed = Spawn(gm, 0.7f, 0.4f);
        Host.Step();
        float length = 0f;
        Vector2 at = new Vector2(0.7f, 0.4f);
        foreach (Vector2 p in Get<Vector2[]>(zed, "waypoints"))
        {
            length += (p - at).magnitude;
            at = p;
        }
        Assert.Equal(7.139f, length, 2);
    }

    // The local player stands just in front of a zombie that attacks as arm sets.
    static (Zombie z, Player me) Attacked(Action<Zombie> arm)
    {
        var gm = Level(Scenes.Scenario1);
        Effects("BloodStrike", "BloodStainSmall", "ToxicAttack");
        var me = Me(gm, 0.25f);
        ZombiePrefab("Zombie", arm);
        var z = Spawn(gm, 0f);
        Host.Run(0.5f);
        return (z, me);
    }

    [Fact]
    public void GrabHoldsAndBitesThePlayer()
    {
        var (z, me) = Attacked(z => z.attackGrab = true);
        Assert.Equal(77, me.player.health);
        Assert.InRange(me.player.holdTime, 1f, 2f);
        Assert.InRange(me.player.invulnTime, 2f, 3f);
        Assert.Same(z, me.player.holdZombie);
        Assert.Equal("<color=red>Grabbed!</color>", me.transform.Find("LoadingIndicator").Find("SpinnerText").GetComponent<TextMesh>().text);
        Assert.InRange(z.enemy.holdingTime, 3f, 4f);
        Assert.NotNull(GameObject.Find("BloodStrike(Clone)"));
    }

    [Fact]
    public void StrikeHurtsAndKnocksThePlayerBack()
    {
        var (z, me) = Attacked(z => { z.attackGrab = false; z.attackStrike = true; });
        Assert.Equal(77, me.player.health);
        Assert.Equal(0f, me.player.holdTime);
        Assert.InRange(me.player.invulnTime, 2f, 3f);
        Assert.InRange(z.enemy.holdingTime, 0.5f, 1.5f);
        Assert.True(me.transform.position.x > 0.5f);
    }

    [Fact]
    public void VomitLeavesAToxicPuddleWithoutABite()
    {
        var (z, me) = Attacked(z => { z.attackGrab = false; z.attackCloud = true; });
        Assert.Equal(100, me.player.health);
        Assert.InRange(z.enemy.holdingTime, 1f, 2f);
        Assert.NotNull(GameObject.Find("ToxicAttack(Clone)"));
    }

    [Fact]
    public void SwingHurtsByWeaponStaggersAndBloodiesTheZombie()
    {
        var gm = Level(Scenes.Scenario1);
        Effects("BloodStrike", "BloodCritical", "BloodStainSmall");
        var me = Me(gm, 0f);
        ZombiePrefab("Zombie", z =>
        {
            z.startupSpeed = 0;
            z.GetComponent<Rigidbody2D>().mass = 1000f;
            z.GetComponent<Rigidbody2D>().drag = 10f;
        });
        var z = Spawn(gm, 0.28f);
        RewiredInput.Press("Aim");
        Host.Run(0.6f);
        RewiredInput.Press("Attack");
        Host.Run(0.1f);
        int health = z.enemy.health;
        Assert.Contains(health, new[] { 475, 450 });
        Assert.InRange(z.enemy.holdingTime, 0.8f, 1f);
        Assert.NotNull(GameObject.Find("BloodStainSmall(Clone)"));
        me.player.inventory.items[0] = new InventoryItem(Items.Knife, 5);
        me.player.inventory.equippedItem = 0;
        RewiredInput.Release("Attack");
        Host.Run(1.3f);
        RewiredInput.Press("Attack");
        Host.Run(0.1f);
        Assert.Contains(health - z.enemy.health, new[] { 80, 160 });
        Assert.Equal(4, me.player.inventory.items[0].count);
    }

    [Fact]
    public void KillCountsForTheKillerAndPaysInOnslaught()
    {
        var gm = Level("Lab");
        Effects("Zombie Die", "Remains2", "BloodStain4");
        var me = Me(gm, 5f);
        ZombiePrefab();
        var z = Spawn(gm, 0f);
        Host.Step();
        z.TakeDamage(400, true, me.gameObject);
        Host.Step();
        Assert.Equal(100, z.enemy.health);
        z.TakeDamage(100, true, me.gameObject);
        Host.Step();
        Assert.True(z == null);
        Assert.Equal(1, me.player.kills);
        Assert.Equal(1, PhotonNetwork.player.customProperties["kills"]);
        Assert.Equal(45, PhotonNetwork.player.GetScore());
    }

    [Fact]
    public void OnlineKillIsDealtOnceAndRemovedByTheMasterClient()
    {
        PhotonNetwork.ConnectToBestCloudServer("1");
        Host.Run(0.1f);
        PhotonNetwork.CreateRoom("Mine");
        Host.Run(0.1f);
        var gm = Level(Scenes.Scenario1);
        Effects("Zombie Die", "Remains2", "BloodStain4");
        ZombiePrefab();
        var z = Spawn(gm, 0f);
        Host.Step();
        z.TakeDamage(300, true);
        Assert.Equal(200, z.enemy.health);
        z.TakeDamage(200, true);
        Host.Step();
        Assert.True(z == null);
        Assert.NotNull(GameObject.Find("Zombie Die(Clone)"));
    }

    [Fact]
    public void DeadZombieDropsItsItemsLeavesRemainsAndCountsForTheHorde()
    {
        MonsterSpawn horde = null;
        var gm = Level(Scenes.Scenario1, g => horde = Spawner(s => s.isHorde = true));
        Effects("Zombie Die", "Remains2", "BloodStain4", "Green Potion");
        ZombiePrefab("Zombie", z => z.startupDropItems = new[] { new InventoryItem(Items.GreenHerb, 2) });
        var zed = Spawn(gm, 0f);
        Host.Step();
        zed.TakeDamage(500, false);
        Host.Step();
        Assert.Equal(1, horde.deaths);
        Assert.Equal(new object[] { 2 }, GameObject.Find("Green Potion(Clone)").GetComponent<PhotonView>().instantiationData);
        foreach (string n in new[] { "Zombie Die", "Remains2", "BloodStain4" }) Assert.NotNull(GameObject.Find(n + "(Clone)"));
    }

    [Fact]
    public void HitZombieTurnsOnItsAttackerAndIsPushedBackWhileStaggered()
    {
        var gm = Level(Scenes.Scenario1);
        var me = Me(gm, 5f);
        ZombiePrefab();
        var z = Spawn(gm, 0f);
        Host.Step();
        z.SmartDetect(me.gameObject);
        z.photonView.RPC("SetHoldingTime", PhotonTargets.All, 1f);
        z.gameObject.SendMessage("JoltBackwards", 400f);
        Host.Run(0.5f);
        Assert.Same(me.gameObject, z.targetPlayer);
        Assert.True(z.enemy.playerDetected);
        Assert.True(z.transform.position.x < -0.1f);
    }

    [Fact]
    public void SpawnerSitsOutEasierGamesAndAddsMonstersForHarderOnes()
    {
        MonsterSpawn hard = null, scaled = null;
        Level(Scenes.Scenario1, gm =>
        {
            gm.gameDifficulty = 2;
            hard = Spawner(s => s.difficult = 1);
            scaled = Spawner(s => s.scalePerDifficulty = 2);
        });
        Assert.False(hard.gameObject.activeSelf);
        Assert.Equal(5, scaled.monstersToSpawn);
        Assert.Equal(20f, Get<float>(scaled, "spawnTimer"));
    }

    [Fact]
    public void SpawnerSendsMoreMonstersForEachExtraPlayerOnline()
    {
        Scenes.JoinOnline("Host", "Ann");
        MonsterSpawn spawner = null;
        Level(Scenes.Scenario1, g => spawner = Spawner(s => s.monstersToSpawn = 2));
        Assert.Equal(4, spawner.monstersToSpawn);
        Assert.Equal(25f, Get<float>(spawner, "spawnTimer"));
    }

    [Fact]
    public void ActiveSpawnerSendsAMonsterAtThePlayerFromAPointAwayFromThem()
    {
        var gm = Level(Scenes.Scenario1, g => Spawner(s =>
        {
            s.activeSpawning = true;
            s.monsterList = new[] { 0 };
            s.spawnLocations = new[] { new GameObject("Near"), new GameObject("Far") };
            s.spawnLocations[1].transform.position = new Vector3(10f, 0f, 0f);
        }));
        Effects("GreenStrike");
        var me = Me(gm, 1f);
        ZombiePrefab();
        Host.Run(19.9f);
        Assert.Null(Object.FindObjectOfType<Zombie>());
        Host.Run(0.2f);
        var z = Object.FindObjectOfType<Zombie>();
        Assert.InRange(z.transform.position.x, 9f, 11f);
        Assert.Same(me.gameObject, z.targetPlayer);
        Assert.NotNull(GameObject.Find("GreenStrike(Clone)"));
    }

    [Fact]
    public void SpawnerSkipsAPointAZombieStandsOn()
    {
        var gm = Level(Scenes.Scenario1, g => Spawner(s =>
        {
            s.activeSpawning = true;
            s.timeBetweenSpawns = 1f;
            s.monsterList = new[] { 0 };
            s.spawnLocations = new[] { new GameObject("Taken"), new GameObject("Free") };
            s.spawnLocations[1].transform.position = new Vector3(5f, 0f, 0f);
        }));
        Effects("GreenStrike");
        Me(gm, 50f);
        ZombiePrefab();
        var sitter = Spawn(gm, 0f);
        Host.Run(20.05f);
        for (int i = 0; i < 2; i++)
        {
            var z = Array.Find(Object.FindObjectsOfType<Zombie>(), o => o != sitter);
            Assert.InRange(z.transform.position.x, 4.5f, 5.5f);
            Object.Destroy(z.gameObject);
            Host.Run(1f);
        }
    }

    [Fact]
    public void SpawnerWakesWhenThePlayerWalksIn()
    {
        MonsterSpawn spawner = null;
        Level(Scenes.Scenario1, g => spawner = Spawner(s =>
        {
            s.spawnOnEntry = true;
            s.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        }));
        var player = Body("Player", "Player", 5f);
        Host.Run(0.1f);
        Assert.False(spawner.activeSpawning);
        player.transform.position = Vector3.zero;
        Host.Run(0.1f);
        Assert.True(spawner.activeSpawning);
    }

    static MonsterSpawn Onslaught()
    {
        MonsterSpawn horde = null;
        Level("Lab", g => horde = Spawner(s =>
        {
            s.isHorde = s.activeSpawning = s.displayOnHud = s.displayWaveOnHud = s.displayMoneyOnHud = true;
            s.baseEnemiesInWave = 2;
            s.hudHeader = "Onslaught";
        }));
        return horde;
    }

    [Fact]
    public void OnslaughtHudShowsWaveEnemiesCreditsAndIntermission()
    {
        PhotonNetwork.player.name = "Me";
        Onslaught();
        Assert.Equal("Onslaught\n<color=white>Wave: </color>1\n<color=white>Enemies Remaining: </color>N/A\n\n<color=green>Credits</color>\n<color=white>Me:</color> 0"
            + "\n\n<color=orange>Prepare for the next wave!</color>\n<color=white>Intermission:</color> 60", Hud("PlayerHordeText"));
    }

    [Fact]
    public void IntermissionEndsWithTheWaveTitleAndTheSurviveObjective()
    {
        Onslaught();
        Assert.Equal(0.6f, GameObject.Find("Sound - Ambient Rain").GetComponent<AmbientRain>().musicVolume);
        Host.Run(60.2f, 0.1f);
        Assert.Equal("Begin Wave 1!", Hud("PlayerMiddleAlertText"));
        Assert.Equal("A Trivial Challenge", Hud("PlayerMiddleAlertTextTiny"));
        Assert.Contains("Survive", Hud("PlayerObjectiveText"));
        Assert.Contains("Enemies Remaining: </color>2", Hud("PlayerHordeText"));
    }

    [Fact]
    public void ClearingAWaveAnnouncesItPaysTheBonusAndClearsTheField()
    {
        var horde = Onslaught();
        ZombiePrefab();
        var z = Spawn(GameObject.Find("GameScripts").GetComponent<GameManager>(), 5f);
        Host.Step();
        horde.deaths = 2;
        Host.Step();
        Assert.Equal("Wave 1 Cleared!", Hud("PlayerMiddleAlertText"));
        Assert.Equal("Prepare for the next wave!\nClear Bonus: 60", Hud("PlayerMiddleAlertTextTiny"));
        Assert.Contains("Prepare For Next Wave", Hud("PlayerObjectiveText"));
        Assert.Equal(60, PhotonNetwork.player.GetScore());
        Assert.True(z == null);
        Assert.Equal(2, horde.deaths);
    }

    [Fact]
    public void SecondOnslaughtWaveSendsLevelSevenHounds()
    {
        var horde = Onslaught();
        horde.useAutoTierSpawns = true;
        horde.deaths = 2;
        Effects("GreenStrike");
        foreach (string n in new[] { "Zombie Hound Seek", "Zombie Hound Seek Normal", "Zombie Hound Seek Electric" }) ZombiePrefab(n);
        Me(GameObject.Find("GameScripts").GetComponent<GameManager>(), 5f);
        Host.Run(61.9f, 0.1f);
        Assert.Null(Object.FindObjectOfType<Zombie>());
        Host.Run(0.2f, 0.1f);
        var hound = Object.FindObjectOfType<Zombie>();
        Assert.StartsWith("Zombie Hound Seek", hound.name);
        Assert.Equal(new object[] { 7 }, hound.photonView.instantiationData);
        Assert.Equal(713, hound.enemy.health);
    }

    [Fact]
    public void DefeatedHordeSetsTheObjectiveAndOpensTheWay()
    {
        MonsterSpawn horde = null;
        GameObject barrier = null;
        Level(Scenes.Scenario1, g =>
        {
            barrier = new GameObject("Barrier", typeof(PhotonView));
            horde = Spawner(s =>
            {
                s.isHorde = s.activeSpawning = s.displayOnHud = true;
                s.maxSpawns = 3;
                s.objectiveText = "Escape";
                s.destroyOnSuccess = new[] { barrier };
            });
        });
        Assert.Equal("<color=white>Remaining Enemies: </color>3", Hud("PlayerHordeText"));
        horde.deaths = 3;
        Host.Step();
        Assert.Equal("", Hud("PlayerHordeText"));
        Assert.Contains("Escape", Hud("PlayerObjectiveText"));
        Assert.True(barrier == null && horde == null);
    }

    [Fact]
    public void VomitPuddleHurtsThePlayerOnceAndFadesAway()
    {
        var gm = Level(Scenes.Scenario1);
        Effects("BloodStrike", "BloodStainSmall");
        Host.Prefab("ToxicAttack", go =>
        {
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<CircleCollider2D>().isTrigger = true;
            go.AddComponent<ToxicAttack>();
        });
        var me = Me(gm, 0f);
        gm.InstantiatePrefabLocal("ToxicAttack", Vector3.zero, Quaternion.identity);
        Host.Run(2f);
        Assert.Equal(86, me.player.health);
        Assert.NotNull(GameObject.Find("ToxicAttack(Clone)"));
        Host.Run(1.5f);
        Assert.Null(GameObject.Find("ToxicAttack(Clone)"));
        Assert.Equal(86, me.player.health);
    }

    [Fact]
    public void GrenadeFliesUntilItHitsAWallAndExplodesWithItsDamage()
    {
        Level(Scenes.Scenario1, g => Wall(1f, 0f, 0.2f, 2f));
        Grenades();
        var grenade = PhotonNetwork.Instantiate("Grenade Bullet", Vector3.zero, Quaternion.identity, 0, new object[] { Vector3.right, 350, 3f });
        Host.Run(0.5f);
        Assert.InRange(grenade.transform.position.x, 0.6f, 0.65f);
        Assert.Null(Object.FindObjectOfType<ExplosionRadius>());
        Host.Run(0.4f);
        Assert.True(grenade == null);
        var blast = Object.FindObjectOfType<ExplosionRadius>();
        Assert.InRange(blast.transform.position.x, 0.85f, 0.92f);
        Assert.Equal(350, blast.inflictEnemyDamage);
    }

    [Fact]
    public void GrenadeWhoseFuseEndsAtAWallExplodesOnce()
    {
        Level(Scenes.Scenario1, g => Wall(0f, 0f, 1f, 1f));
        Grenades();
        PhotonNetwork.Instantiate("Grenade Bullet", Vector3.zero, Quaternion.identity, 0, new object[] { Vector3.right, 250, 0.01f });
        Host.Step();
        Assert.Single(Object.FindObjectsOfType<ExplosionRadius>());
    }

    [Fact]
    public void BlastHurtsTheZombieOnceTurnsItOnThePlayerAndHurtsThePlayer()
    {
        var gm = Level(Scenes.Scenario1);
        Effects("BloodStrike", "BloodStainSmall");
        Grenades(true);
        var me = Me(gm, 0.3f);
        ZombiePrefab();
        Zombie z = Spawn(gm, -0.3f), late = Spawn(gm, -5f);
        PhotonNetwork.Instantiate("Grenade Explosion", Vector3.zero, Quaternion.identity, 0, new object[] { 300 });
        Host.Run(0.3f);
        late.transform.position = new Vector3(-0.3f, 0.3f, 0f);
        Host.Run(0.1f);
        Assert.Equal(500, late.enemy.health);
        Assert.Equal(200, z.enemy.health);
        Assert.Equal(86, me.player.health);
        Assert.Same(me.gameObject, z.targetPlayer);
        Assert.NotNull(GameObject.Find("BloodStrike(Clone)"));
    }

    [Fact]
    public void BlastHurtsAPlayerOnlyOnThatPlayersOwnClient()
    {
        Scenes.JoinOnline("Host");
        var gm = Level(Scenes.Scenario1);
        Effects("BloodStrike", "BloodStainSmall");
        Grenades(true);
        PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { PhotonNetwork.player.ID + "SP", 4 } });
        var me = Me(gm, 3f);
        Body("Host's player", "Player", 0f).GetComponent<PhotonView>().ownerId = 1;
        PhotonNetwork.Instantiate("Grenade Explosion", Vector3.zero, Quaternion.identity, 0);
        Host.Run(0.1f);
        Assert.Equal(100, me.player.health);
        var hostsBlast = Object.Instantiate(Resources.Load<GameObject>("Grenade Explosion"), me.transform.position, Quaternion.identity);
        hostsBlast.GetComponent<PhotonView>().ownerId = 1;
        Host.Run(0.1f);
        Assert.Equal(86, me.player.health);
    }

    [Fact]
    public void GasThickensAroundThePlayerPoisonsAtFullAndClearsOnLeaving()
    {
        var gm = Level(Scenes.Scenario1, g =>
        {
            var gas = new GameObject("Gas", typeof(SpriteRenderer));
            gas.AddComponent<BoxCollider2D>().isTrigger = true;
            gas.AddComponent<DeathCloud>().timeTilIncrease = 0.01f;
        });
        Effects("PoisonStrike", "BloodStainSmall");
        var me = Me(gm, 0f);
        Host.Run(0.1f);
        Assert.StartsWith("<color=white>CO2 Level:</color> <color=green>", Hud("PlayerToxicText"));
        Host.Run(0.5f);
        Assert.Contains("<color=yellow>", Hud("PlayerToxicText"));
        Host.Run(0.5f);
        Assert.Contains("<color=orange>", Hud("PlayerToxicText"));
        Assert.False(me.player.poisoned);
        Host.Run(1f);
        Assert.Equal("<color=white>CO2 Level:</color> <color=red>100%</color>", Hud("PlayerToxicText"));
        Assert.True(me.player.poisoned);
        me.transform.position = new Vector3(5f, 0f, 0f);
        Host.Run(0.1f);
        Assert.Equal("", Hud("PlayerToxicText"));
    }

    [Fact]
    public void PowerUpsPayCreditsAndHurtEveryZombieOnTouch()
    {
        var gm = Level(Scenes.Scenario1);
        Effects("Effect Powerup", "BloodStrike");
        foreach (string n in new[] { "Powerup Credits", "Powerup Damage" }) Host.Prefab(n, go =>
        {
            go.AddComponent<PhotonView>();
            go.AddComponent<CircleCollider2D>().isTrigger = true;
            var p = go.AddComponent<PowerUp>();
            if (n == "Powerup Credits") p.awardCredits = 100; else p.damageEnemies = 200;
        });
        var me = Me(gm, 0f);
        ZombiePrefab();
        var z = Spawn(gm, 8f);
        gm.InstantiateScenePrefab("Powerup Credits", new Vector3(3f, 0f, 0f));
        gm.InstantiateScenePrefab("Powerup Damage", new Vector3(3f, 0f, 0f));
        Host.Step();
        me.transform.position = new Vector3(3f, 0f, 0f);
        Host.Run(0.1f);
        Assert.Equal(100, PhotonNetwork.player.GetScore());
        Assert.Equal(300, z.enemy.health);
        Assert.Null(Object.FindObjectOfType<PowerUp>());
        Assert.NotNull(GameObject.Find("Effect Powerup(Clone)"));
    }

    [Fact]
    public void UntouchedPowerUpVanishesAfterThirtySeconds()
    {
        var gm = Level(Scenes.Scenario1);
        Effects("Effect Powerup");
        Host.Prefab("Powerup Credits", go => go.AddComponent<PhotonView>().gameObject.AddComponent<PowerUp>().awardCredits = 100);
        gm.InstantiateScenePrefab("Powerup Credits", Vector3.zero);
        Host.Run(29.9f);
        Assert.NotNull(Object.FindObjectOfType<PowerUp>());
        Host.Run(0.2f);
        Assert.Null(Object.FindObjectOfType<PowerUp>());
        Assert.NotNull(GameObject.Find("Effect Powerup(Clone)"));
        Assert.Equal(0, PhotonNetwork.player.GetScore());
    }

    [Fact]
    public void BarricadeWearsUnderAZombieAndCollapses()
    {
        var gm = Level(Scenes.Scenario1);
        Barricades();
        gm.InstantiatePrefab("Blocker", Vector3.zero, Quaternion.identity);
        Body("Zed", "Zombie", 0.3f);
        Host.Run(2f);
        var blocker = Object.FindObjectOfType<Blocker>();
        Assert.Equal(75, blocker.health);
        Assert.NotNull(GameObject.Find("Effect Smoke(Clone)"));
        Host.Run(7.5f);
        Assert.True(blocker == null);
        Assert.NotNull(GameObject.Find("Effect Explosion(Clone)"));
    }

    [Fact]
    public void BarricadeOnHardFallsSoonerAndAnyBarricadeGoesAfterTwentySeconds()
    {
        var gm = Level(Scenes.Scenario1, g => g.gameDifficulty = 1);
        Barricades();
        gm.InstantiatePrefab("Blocker", Vector3.zero, Quaternion.identity);
        gm.InstantiatePrefab("Blocker", new Vector3(5f, 0f, 0f), Quaternion.identity);
        Body("Zed", "Zombie", 0.3f);
        Host.Run(4.9f);
        Assert.Equal(2, Object.FindObjectsOfType<Blocker>().Length);
        Host.Run(0.2f);
        Assert.Single(Object.FindObjectsOfType<Blocker>());
        Host.Run(14.8f);
        Assert.Single(Object.FindObjectsOfType<Blocker>());
        Host.Run(0.2f);
        Assert.Empty(Object.FindObjectsOfType<Blocker>());
    }

    [Fact]
    public void EnteringAZoneNamesItOnTheHudAndTheStartZoneAnnouncesOnlyOnReturn()
    {
        Level(Scenes.Scenario1, g =>
        {
            foreach (string n in new[] { "Lobby", "East Wing" })
            {
                var zone = new GameObject(n).AddComponent<Location>();
                zone.locationText = n;
                zone.applyAtStart = n == "Lobby";
                zone.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
                zone.transform.position = new Vector3(n == "Lobby" ? 5f : 0f, 0f, 0f);
            }
        });
        var player = Body("Player", "Player", 0f);
        Assert.Equal("Lobby", Hud("PlayerLocationText"));
        Host.Run(0.1f);
        Assert.Equal("East Wing", Hud("PlayerLocationText"));
        Assert.Equal("East Wing", Hud("PlayerLocationEnterText"));
        void Walk(float x)
        {
            player.transform.position = new Vector3(x, 0f, 0f);
            Host.Run(0.1f);
        }
        Walk(5f);
        Assert.Equal("Lobby", Hud("PlayerLocationText"));
        Assert.Equal("East Wing", Hud("PlayerLocationEnterText"));
        Walk(0f);
        Walk(5f);
        Assert.Equal("Lobby", Hud("PlayerLocationEnterText"));
    }
}
