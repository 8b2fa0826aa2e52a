using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>INV — inventory and world objects.</summary>
public class InventoryTests : HostTest
{
    // An offline level as GameManager.Start finds it, with the message box, the menus closed (those more adds register in their stead), and what more adds.
    static GameManager Level(Action more = null)
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("Offline");
        GameManager gm = null;
        Load("Enkindle", () =>
        {
            gm = Scenes.LevelHud();
            Scenes.Inspection();
            var menus = new GameObject("Menus");
            menus.SetActive(false);
            gm.controlsController = menus.AddComponent<ControlsController>();
            gm.optionsController = menus.AddComponent<OptionsController>();
            gm.ingameOptionsController = menus.AddComponent<IngameOptionsController>();
            gm.gameOverController = menus.AddComponent<GameOverController>();
            gm.victoryController = menus.AddComponent<VictoryController>();
            gm.inventoryController = menus.AddComponent<InventoryController>();
            gm.noteController = menus.AddComponent<NoteController>();
            gm.lockController = menus.AddComponent<LockController>();
            more?.Invoke();
        });
        return gm;
    }

    [Fact]
    public void WallShopLabelsItsItemAndPriceAndEachSaleRaisesIt()
    {
        Interest shop = null;
        Level(() =>
        {
            shop = new GameObject("Shop").AddComponent<Interest>();
            shop.purchasable = true;
            shop.itemToPurchase = 2;
            shop.itemToPurchaseCount = 30;
            shop.itemToPurchaseCost = 55;
        });
        Assert.Equal("Handgun Bullets (x30)", shop.displayOnPlayerText);
        Assert.Equal("<color=yellow>Handgun Bullets (x30)<BR>Price:</color> 55", shop.interestText);
        shop.AddToCost();
        Assert.Equal("<color=yellow>Handgun Bullets (x30)<BR>Price:</color> 60", shop.interestText);
    }

    [Fact]
    public void RaisingAShopPriceRebuildsItsLabelButLeavesPlainInterestsAlone()
    {
        Interest shop = null, sign = null;
        Level(() =>
        {
            shop = new GameObject("Shop").AddComponent<Interest>();
            shop.purchasable = true;
            shop.itemToPurchase = 3;
            sign = new GameObject("Sign").AddComponent<Interest>();
            sign.interestText = "Keep out";
        });
        shop.IncreaseCost(25);
        Assert.Equal("<color=yellow>Aid Spray<BR>Price:</color> 75", shop.interestText);
        sign.IncreaseCost(25);
        Assert.Equal(50, sign.itemToPurchaseCost);
        Assert.Equal("Keep out", sign.interestText);
    }

    static Item NewItem(GameObject go, int type, int count)
    {
        var item = go.AddComponent<Item>();
        item.photonView = go.AddComponent<PhotonView>();
        item.startupItemType = type;
        item.startupItemAmount = count;
        go.tag = "Item";
        return item;
    }

    static void MagazinePrefab() { Host.Prefab("Magazine", go => NewItem(go, 2, 10).minPlayers = 0); }

    [Fact]
    public void DroppedPickupCarriesItsCountAndGoesOnceTaken()
    {
        MagazinePrefab();
        var gm = Level();
        var item = gm.InstantiateScenePrefab("Magazine", Vector3.zero, 25).GetComponent<Item>();
        Assert.Equal(2, item.item.name);
        Assert.Equal(25, item.item.count);
        Assert.Equal(1, item.minPlayers);
        item.SetContention(true, 1);
        Assert.True(item.underContention && item.underContentionOwner == 1);
        item.NotifyDestroyMe();
        Host.Step();
        Assert.True(item == null);
    }

    [Fact]
    public void OnlineATakenPickupEmptiesAtOnceAndOnlyTheMasterRemovesIt()
    {
        PhotonNetwork.ConnectToBestCloudServer("1");
        Host.Run(0.1f);
        PhotonServer.AddRoom("Room", null, "Host");
        PhotonNetwork.JoinRoom("Room");
        Host.Run(0.1f);
        Item key = null;
        Load("Enkindle", () => key = NewItem(new GameObject("Key"), 13, 1));
        key.NotifyDestroyMe();
        Host.Step();
        Assert.True(key != null);
        Assert.Equal(0, key.item.name);
        PhotonServer.SetMasterClient(PhotonNetwork.player);
        Host.Run(0.1f);
        key.NotifyDestroyMe();
        Host.Step();
        Assert.True(key == null);
    }

    [Fact]
    public void SettingAPickupsCountChangesWhatItGives()
    {
        MagazinePrefab();
        var gm = Level();
        var item = gm.InstantiateScenePrefab("Magazine", Vector3.zero, 25).GetComponent<Item>();
        item.SetCount(4, true);
        Assert.Equal(4, item.item.count);
    }

    [Fact]
    public void MessageBoxShowsPlainTextWhileFadingInThenColouredAndHidesAfterItsTime()
    {
        var gm = Level();
        gm.photonView.RPC("InspectMsg", PhotonTargets.All, "It's <color=yellow>locked</color>.<BR>Find a key.");
        Assert.True(Showing("InspectionView") && gm.inspectionController.inUse);
        Assert.Equal("It's locked.\nFind a key.", Shown());
        Host.Run(1.1f);
        Assert.Equal("It's <color=#feffc7>locked</color>.\nFind a key.", Shown());
        Host.Run(3f);
        Assert.False(gm.inspectionController.inUse);
        Assert.False(Showing("InspectionView"));
        gm.inspectionController.Enable("Stay", 0f);
        Host.Run(5f);
        Assert.True(Showing("InspectionView"));
    }

    static string Shown() { return Get<Text>(Object.FindObjectOfType<GameManager>().inspectionController, "inspectionText").text; }

    static string Objective(string text) { return "<color=white>Current Objective:</color> <color=silver>" + text + "</color>"; }

    static Image Map()
    {
        var fader = new GameObject("Map Fader").AddComponent<Image>();
        fader.color = Color.clear;
        new GameObject("Map").AddComponent<TORVATRA.DMMap>();
        new GameObject("Map Control").AddComponent<MapController>();
        return fader;
    }

    [Fact]
    public void MapFadesInAndOutAndRefusesWhileFading()
    {
        Image fader = null;
        var gm = Level(() => fader = Map());
        var map = TORVATRA.DMMap.instance.gameObject;
        Assert.False(map.activeSelf);
        gm.mapController.EnableMap();
        Host.Step();
        Assert.True(gm.mapController.IsMapEnabled());
        gm.mapController.DisableMap();
        Host.Run(0.45f);
        Assert.True(map.activeSelf);
        Host.Run(0.45f);
        Assert.True(fader.color.a <= 0f);
        gm.mapController.DisableMap();
        Host.Run(0.9f);
        Assert.False(map.activeSelf);
        Assert.False(gm.mapController.IsMapEnabled());
    }

    static Door NewDoor(string name, params int[] reqs)
    {
        var door = new GameObject(name).AddComponent<Door>();
        door.photonView = door.gameObject.AddComponent<PhotonView>();
        door.unlockReqs = reqs;
        return door;
    }

    [Fact]
    public void DoorOpensWhenEveryRequiredItemIsUsedOrItsLockIsPicked()
    {
        Door keys = null, pickable = null, bolted = null, open = null;
        Level(() =>
        {
            keys = NewDoor("Keys", 13, 14);
            pickable = NewDoor("Pickable", 13);
            pickable.lockPickable = true;
            bolted = NewDoor("Bolted", 13);
            open = NewDoor("Open");
        });
        Assert.False(keys.TryUnlock(true));
        Assert.True(keys.TryItem(13));
        Assert.False(keys.TryItem(13));
        Assert.False(keys.TryItem(5));
        Assert.False(keys.TryUnlock());
        Assert.True(keys.TryItem(14));
        Assert.False(bolted.TryUnlock(true));
        Assert.True(pickable.TryUnlock(true));
        Assert.True(open.TryUnlock());
        Host.Step();
        Assert.True(keys == null && pickable == null && open == null);
        Assert.True(bolted != null);
    }

    [Fact]
    public void OpeningADoorSetsTheObjectiveAndShowsAndRemovesObjects()
    {
        Door door = null;
        GameObject hidden = null, rubble = null;
        var gm = Level(() =>
        {
            door = NewDoor("Door");
            door.objectiveOnUnlock = "Reach the roof";
            hidden = new GameObject("Stairs");
            hidden.SetActive(false);
            rubble = new GameObject("Rubble", typeof(PhotonView));
            door.activateOnSuccess = new[] { hidden };
            door.destroyOnUnlock = new[] { rubble };
        });
        Assert.True(door.TryUnlock());
        Host.Step();
        Assert.Equal(Objective("Reach the roof"), gm.objectiveText.text);
        Assert.True(hidden.activeSelf);
        Assert.True(rubble == null && door == null);
    }

    static void Ui<T>(Transform parent, params string[] names) where T : Component
    {
        foreach (string n in names) Scenes.Child(parent, n, typeof(T));
    }

    static bool Showing(string name) { return GameObject.Find(name) != null; }

    static Button Find(string name) { return GameObject.Find(name).GetComponent<Button>(); }

    static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

    // The player as GameManager.InitializeGame spawns ("Mason2": what Player.Awake caches, the hint, eight empty slots) and links it.
    static Player Spawn(GameManager gm)
    {
        Host.Prefab("Mason2", go =>
        {
            go.AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
            Scenes.PlayerBody(go);
        });
        var me = PhotonNetwork.Instantiate("Mason2", Vector3.zero, Quaternion.identity, 0).GetComponent<Player>();
        me.player.mainPlayer = true;
        gm.curPlayer = me;
        me.victoryController = gm.victoryController;
        foreach (MonoBehaviour c in new MonoBehaviour[] { gm.inventoryController, gm.noteController, gm.lockController })
        {
            if (!c) continue;
            Set(c, "curPlayer", me.player);
            Set(c, "curPlayerScript", me);
        }
        gm.inspectionController.curPlayer = me;
        gm.inspectionController.SetPlayerObjects();
        return me;
    }

    [Fact]
    public void InterestShowsItsTextAndSetsTheObjective()
    {
        Interest poster = null;
        var gm = Level(() =>
        {
            poster = new GameObject("Poster").AddComponent<Interest>();
            poster.interestText = "A <color=yellow>map</color> of the ward.";
            poster.displayTime = 2f;
            poster.objectiveOnEntry = "Find the ward";
        });
        Spawn(gm);
        gm.inspectionController.Enable(poster);
        Assert.Equal("A map of the ward.", Shown());
        Assert.True(Get<GameObject>(gm.inspectionController, "inspectionView").activeSelf);
        Assert.Equal(Objective("Find the ward"), gm.objectiveText.text);
        Host.Run(2.1f);
        Assert.False(gm.inspectionController.inUse);
    }

    [Fact]
    public void NoteReaderTurnsPagesAndClosesFromTheLastOne()
    {
        var gm = Level(() =>
        {
            var view = new GameObject("NoteView").transform;
            Ui<Text>(view, "Note Content", "Previous Page Text", "Next Page Text");
            Ui<Button>(view, "Previous Page", "Next Page", "Exit Note");
            new GameObject("Notes").AddComponent<NoteController>();
        });
        var me = Spawn(gm);
        Assert.False(Showing("NoteView"));
        gm.EnterNoteView(new[] { "Day 1", "Day 2" });
        Assert.True(Showing("NoteView") && me.player.blockPlayerAction);
        Assert.Equal("Day 1", Text("Note Content"));
        Assert.Equal("Next", Text("Next Page Text"));
        Find("Next Page").onClick.Invoke();
        Assert.Equal("Day 2", Text("Note Content"));
        Assert.Equal("Exit", Text("Next Page Text"));
        Find("Previous Page").onClick.Invoke();
        Find("Previous Page").onClick.Invoke();
        Assert.Equal("Day 1", Text("Note Content"));
        Find("Next Page").onClick.Invoke();
        Find("Next Page").onClick.Invoke();
        Assert.False(Showing("NoteView") || gm.noteController.inUse || me.player.blockPlayerAction);
    }

    // The keypad UI, one lock with keycode 2581 and its rewards.
    static Lock Keypad()
    {
        var view = new GameObject("LockView").transform;
        Ui<Button>(view, "1 Digit", "2 Digit", "3 Digit", "4 Digit", "5 Digit", "6 Digit", "7 Digit", "8 Digit", "9 Digit", "Backspace", "Exit Lock");
        Ui<Text>(view, "Lock Header");
        new GameObject("Keypad", typeof(AudioSource)).AddComponent<LockController>();
        var padlock = new GameObject("Padlock").AddComponent<Lock>();
        padlock.photonView = padlock.gameObject.AddComponent<PhotonView>();
        padlock.keycode = "2581";
        return padlock;
    }

    [Fact]
    public void KeypadOpensHeldByThePlayerAndClosesReleased()
    {
        Lock padlock = null;
        var gm = Level(() => padlock = Keypad());
        var me = Spawn(gm);
        Assert.False(Showing("LockView"));
        gm.EnterLockView(padlock);
        Assert.True(Showing("LockView") && gm.lockController.inUse && me.player.blockPlayerAction);
        Assert.True(padlock.underContention && padlock.underContentionOwner == PhotonNetwork.player.ID);
        Assert.False(Find("1 Digit").interactable);
        Host.Run(0.15f);
        Assert.True(Find("1 Digit").interactable);
        Assert.Equal("1 Digit", EventSystem.current.currentSelectedGameObject.name);
        Find("Exit Lock").onClick.Invoke();
        Assert.False(Showing("LockView") || padlock.underContention || me.player.blockPlayerAction);
    }

    [Fact]
    public void RightCodeUnlocksTheLockAndHandsOutItsRewards()
    {
        GameObject hatch = null, bars = null;
        Lock padlock = null;
        MagazinePrefab();
        var gm = Level(() =>
        {
            padlock = Keypad();
            padlock.transform.position = new Vector3(3f, 1f, 0f);
            padlock.objectiveOnUnlock = "Open the hatch";
            padlock.itemsOnSuccess = new[] { new InventoryItem(2, 12) };
            hatch = new GameObject("Hatch");
            hatch.SetActive(false);
            bars = new GameObject("Bars", typeof(PhotonView));
            padlock.activateOnSuccess = new[] { hatch };
            padlock.destroyOnSuccess = new[] { bars };
        });
        Spawn(gm);
        gm.EnterLockView(padlock);
        Host.Run(0.15f);
        Find("9 Digit").onClick.Invoke();
        Assert.Equal("9", Text("Lock Header"));
        Host.Press(KeyCode.Backspace);
        Host.Step();
        Host.Release(KeyCode.Backspace);
        Assert.Equal("", Text("Lock Header"));
        Find("2 Digit").onClick.Invoke();
        Find("5 Digit").onClick.Invoke();
        Find("8 Digit").onClick.Invoke();
        Assert.Equal("258", Text("Lock Header"));
        Assert.False(padlock.alreadyUnlocked);
        Host.Press(KeyCode.Alpha1);
        Host.Step();
        Assert.True(padlock.alreadyUnlocked);
        Assert.Equal("Unlock", padlock.tag);
        Assert.False(Showing("LockView"));
        Assert.Equal(Objective("Open the hatch"), gm.objectiveText.text);
        Assert.Equal("You released the lock.", Shown());
        var reward = Object.FindObjectOfType<Item>();
        Assert.Equal(12, reward.item.count);
        Assert.Equal(new Vector3(3f, 1f, 0f), reward.transform.position);
        Assert.True(hatch.activeSelf);
        Host.Step();
        Assert.True(bars == null);
    }

    // The inventory screen as InventoryController.Awake finds it, its clips set.
    static InventoryController Bag()
    {
        var t = new GameObject("InventoryView").transform;
        for (int i = 1; i <= 8; i++)
        {
            Scenes.Child(t, "Slot" + i + "Button", typeof(Image), typeof(Button));
            Ui<Image>(t, "Slot" + i, "Slot" + i + "Crosshair", "Slot" + i + "Image");
            Ui<Text>(t, "Slot" + i + "Name", "Slot" + i + "Count");
        }
        Ui<Button>(t, "Exit", "Equip Weapon", "Use", "Discard", "Combine");
        Ui<Image>(t, "VitalSigns", "CharLogo", "CharLogoBig", "EquipImage", "Selected Image");
        Ui<Text>(t, "PlayerNameText", "HealthText", "EquipText", "Selected Description");
        var choice = Scenes.Child(t, "Choice Background");
        Ui<Button>(choice, "Yes Choice", "No Choice");
        Ui<Text>(choice, "Choice Text");
        var bag = new GameObject("Inventory").AddComponent<InventoryController>();
        bag.audioSource = bag.gameObject.AddComponent<AudioSource>();
        bag.selectItem = new AudioClip();
        bag.fail = new AudioClip();
        bag.equipItem = new AudioClip();
        return bag;
    }

    // A level with the inventory screen and a player carrying the given (item, count) pairs from the first slot on.
    static Player Holding(params int[] nameCount)
    {
        var gm = Level(() =>
        {
            Map();
            Bag();
        });
        var me = Spawn(gm);
        for (int i = 0; i < nameCount.Length; i += 2) me.player.inventory.items[i / 2] = new InventoryItem(nameCount[i], nameCount[i + 1]);
        return me;
    }

    static Player Opened(params int[] nameCount)
    {
        var me = Holding(nameCount);
        me.gameManager.inventoryController.Enable();
        return me;
    }

    [Fact]
    public void InventoryOpensOnTheFirstSlotAndClosesBackToPlay()
    {
        var me = Holding(1, 15);
        var gm = me.gameManager;
        gm.firstTimeSetupDone = true; // as InitializeGame ends, so GameManager reads the "Inventory" action
        Assert.False(Showing("InventoryView"));
        RewiredInput.Press("Inventory");
        Host.Step();
        RewiredInput.Release("Inventory");
        Assert.True(Showing("InventoryView") && gm.inventoryController.inUse && me.player.blockPlayerAction);
        Assert.Equal("Slot1Button", EventSystem.current.currentSelectedGameObject.name);
        Assert.Equal("Fine", Text("HealthText"));
        Find("Exit").onClick.Invoke();
        Assert.False(Showing("InventoryView") || gm.inventoryController.inUse || me.player.blockPlayerAction);
        Assert.Equal(0.5f, me.useCooldown);
    }

    static object Prop(string key) { return PhotonNetwork.player.customProperties[key]; }

    [Fact]
    public void InventoryShowsConditionEquippedWeaponCountsAndOnlyUsableSlots()
    {
        var me = Holding(1, 12, 13, 1);
        var bag = me.gameManager.inventoryController;
        me.player.health = 40;
        me.player.inventory.equippedItem = 0;
        bag.Enable();
        Assert.Equal("Mason", Text("PlayerNameText"));
        Assert.Equal("Caution", Text("HealthText"));
        Assert.Equal("E", Text("Slot1Name"));
        Assert.Equal("12", Text("Slot1Count"));
        Assert.Equal("", Text("Slot2Count"));
        Assert.True(Find("Slot4Button").enabled);
        Assert.False(Find("Slot5Button").enabled);
        me.player.poisoned = true;
        bag.SyncInventoryView();
        Assert.Equal("Poison", Text("HealthText"));
    }

    [Fact]
    public void SelectingASlotOffersWhatSuitsItsItem()
    {
        var me = Opened(1, 15, 3, 1, 2, 30);
        Find("Slot1Button").onClick.Invoke();
        Assert.Equal(0, me.player.inventory.selectedItem);
        Assert.True(Find("Equip Weapon").interactable && Find("Combine").interactable);
        Assert.False(Find("Use").interactable);
        Assert.Equal("Equip Weapon", EventSystem.current.currentSelectedGameObject.name);
        Find("Slot2Button").onClick.Invoke();
        Assert.True(Find("Use").interactable && Find("Discard").interactable);
        Assert.False(Find("Equip Weapon").interactable || Find("Combine").interactable);
        Assert.Equal("Use", EventSystem.current.currentSelectedGameObject.name);
        Find("Slot3Button").onClick.Invoke();
        Assert.Equal("Combine", EventSystem.current.currentSelectedGameObject.name);
        Assert.Equal(me.gameManager.NameToDescription(2), Text("Selected Description"));
        Find("Slot4Button").onClick.Invoke();
        Assert.Equal(-1, me.player.inventory.selectedItem);
    }

    [Fact]
    public void OptionsWithNothingSelectedOnlyPlayTheFailClip()
    {
        var me = Opened(1, 15);
        var bag = me.gameManager.inventoryController;
        foreach (string b in new[] { "Equip Weapon", "Use", "Discard", "Combine" }) Find(b).onClick.Invoke();
        Assert.Equal(4, bag.audioSource.oneShots.FindAll(c => c == bag.fail).Count);
        Assert.Equal(-1, me.player.inventory.equippedItem);
        Assert.Equal(1, me.player.inventory.items[0].name);
        Assert.Equal(0, bag.mode);
        Assert.True(bag.inUse);
    }

    [Fact]
    public void EquipTogglesAWeaponAndRefusesOtherItems()
    {
        var me = Opened(1, 15, 13, 1);
        var bag = me.gameManager.inventoryController;
        EventSystem.current.SetSelectedGameObject(Find("Slot1Button").gameObject);
        RewiredInput.Press("InvUseEquip");
        Host.Step();
        RewiredInput.Release("InvUseEquip");
        Assert.Equal(0, me.player.inventory.equippedItem);
        Assert.Equal("E", Text("Slot1Name"));
        Assert.Contains(bag.equipItem, bag.audioSource.oneShots);
        Find("Slot1Button").onClick.Invoke();
        Find("Equip Weapon").onClick.Invoke();
        Assert.Equal(-1, me.player.inventory.equippedItem);
        Find("Slot2Button").onClick.Invoke();
        Find("Equip Weapon").onClick.Invoke();
        Assert.Equal(-1, me.player.inventory.equippedItem);
        Assert.Equal("You cannot equip the Silver Key as a weapon.", Shown());
        Assert.Equal(bag.fail, bag.audioSource.oneShots[^1]);
    }

    [Fact]
    public void DroppingAnItemLeavesItAtThePlayersFeetButNotAnEquippedOne()
    {
        Host.Prefab("Silver Key", go => NewItem(go, 13, 1));
        var me = Opened(13, 1, 1, 15);
        var bag = me.gameManager.inventoryController;
        bag.dropSFX = new AudioClip();
        me.player.inventory.equippedItem = 1;
        me.transform.position = new Vector3(2f, 3f, 0f);
        Find("Slot1Button").onClick.Invoke();
        Find("Discard").onClick.Invoke();
        Assert.Equal("You dropped the Silver Key on the ground.", Shown());
        var key = Object.FindObjectOfType<Item>();
        Assert.Equal(13, key.item.name);
        Assert.Equal(new Vector3(2f, 3f, 0f), key.transform.position);
        Assert.Equal(1, me.player.inventory.items[0].name);
        Assert.Equal(0, me.player.inventory.equippedItem);
        Assert.Equal(0, Prop("Slot1Name"));
        Assert.Equal(bag.dropSFX, bag.audioSource.oneShots[^1]);
        Find("Slot1Button").onClick.Invoke();
        Find("Discard").onClick.Invoke();
        Assert.Equal("You cannot drop the Handgun because it is currently equipped.", Shown());
        Assert.Equal(1, me.player.inventory.items[0].name);
    }

    [Fact]
    public void UsingTheRightItemOnTheDoorAheadOpensItAndUsesItUp()
    {
        var me = Opened(24, 1, 13, 1);
        var door = NewDoor("Gate", 13);
        door.tag = "Door";
        door.gameObject.layer = LayerMask.NameToLayer("Door");
        door.transform.position = new Vector3(0.2f, 0f, 0f);
        door.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.1f, 1f);
        Host.Step();
        Find("Slot1Button").onClick.Invoke();
        Find("Use").onClick.Invoke();
        Assert.Equal("You can't use the Floppy to overcome this obstacle.", Shown());
        Find("Slot2Button").onClick.Invoke();
        Find("Use").onClick.Invoke();
        Assert.Equal("You used the Silver Key.", Shown());
        Assert.Equal(0, me.player.inventory.items[1].name);
        Assert.Equal(0, Prop("Slot1Name"));
        Assert.False(me.gameManager.inventoryController.inUse);
        Host.Step();
        Assert.True(door == null);
        me.gameManager.inventoryController.Enable();
        Find("Slot1Button").onClick.Invoke();
        Find("Use").onClick.Invoke();
        Assert.Equal("There's nothing in front of you to use the Floppy.", Shown());
    }

    [Fact]
    public void HealingItemsHealOrCureAndAreRefusedWhenNotNeeded()
    {
        var me = Opened(3, 1, 4, 1, 6, 1);
        me.player.health = 30;
        me.player.poisoned = true;
        Find("Slot1Button").onClick.Invoke();
        Find("Use").onClick.Invoke();
        Assert.Equal(100, me.player.health);
        Assert.Equal("You've regained all health by using the Aid Spray.", Shown());
        Assert.Equal(4, me.player.inventory.items[0].name);
        Find("Slot1Button").onClick.Invoke();
        Find("Use").onClick.Invoke();
        Assert.Equal("You're in perfect health.\nThere is no reason to use the Green Salve.", Shown());
        Assert.Equal(4, me.player.inventory.items[0].name);
        Find("Slot2Button").onClick.Invoke();
        Find("Use").onClick.Invoke();
        Assert.Equal("You've cured your poison by using the Blue Salve.", Shown());
        Assert.False(me.player.poisoned);
        Assert.Equal(0, Prop("Poison"));
        Assert.Equal(0, me.player.inventory.items[1].name);
    }

    [Fact]
    public void PickupPromptAddsTheItemOnYesAndLeavesItOnNo()
    {
        Item key = null, disk = null;
        var gm = Level(() =>
        {
            Map();
            Bag().pickupSFX = new AudioClip();
            key = NewItem(new GameObject("Key"), 13, 1);
            key.objectiveOnPickup = "Try the gate";
            disk = NewItem(new GameObject("Disk"), 24, 1);
        });
        var me = Spawn(gm);
        var bag = gm.inventoryController;
        gm.photonView.RPC("CanIPickUp", PhotonTargets.MasterClient, key.photonView.viewID);
        Assert.Equal("Will you pick up the <color=yellow>Silver Key</color>?", Text("Choice Text"));
        Assert.True(key.underContention && bag.inUse);
        Assert.Equal(bag.pickupSFX, bag.audioSource.oneShots[^1]);
        Assert.False(Find("Yes Choice").interactable);
        Host.Run(0.15f);
        Assert.Equal("Yes Choice", EventSystem.current.currentSelectedGameObject.name);
        Find("Yes Choice").onClick.Invoke();
        Assert.Equal("You picked up the Silver Key.", Shown());
        Assert.Equal(Objective("Try the gate"), gm.objectiveText.text);
        Assert.Equal(13, me.player.inventory.items[0].name);
        Assert.False(bag.inUse);
        gm.photonView.RPC("CanIPickUp", PhotonTargets.MasterClient, disk.photonView.viewID);
        Find("No Choice").onClick.Invoke();
        Assert.False(disk.underContention || bag.inUse);
        Assert.Equal(0, me.player.inventory.items[1].name);
        Host.Step();
        Assert.True(key == null && disk != null);
    }

    static void Combine(int first, int second)
    {
        Find("Slot" + first + "Button").onClick.Invoke();
        Find("Combine").onClick.Invoke();
        Find("Slot" + second + "Button").onClick.Invoke();
    }

    [Fact]
    public void CombiningMarksWhatFitsAndRefusesWhatDoesNot()
    {
        var me = Opened(1, 5, 2, 30, 13, 1, 9, 10);
        var bag = me.gameManager.inventoryController;
        Find("Slot1Button").onClick.Invoke();
        Find("Combine").onClick.Invoke();
        Assert.Equal(1, bag.mode);
        Assert.Equal((Color)new Color32(60, 100, 60, 255), Find("Slot2Button").colors.highlightedColor);
        Assert.Equal((Color)new Color32(100, 30, 30, 255), Find("Slot4Button").colors.highlightedColor);
        Find("Slot4Button").onClick.Invoke();
        Assert.Equal(0, bag.mode);
        Assert.Equal("Handgun and Shotgun Shells\ncannot be combined.", Shown());
        Assert.Equal(bag.fail, bag.audioSource.oneShots[^1]);
        Find("Slot3Button").onClick.Invoke();
        Find("Combine").onClick.Invoke();
        Assert.Equal(0, bag.mode);
        Assert.Equal("Silver Key cannot be combined with anything.", Shown());
    }

    [Fact]
    public void LoadingAWeaponFillsItsClipFromThePackButNotWhenFull()
    {
        var me = Opened(1, 5, 2, 30, 28, 0, 2, 4);
        var bag = me.gameManager.inventoryController;
        bag.reloadHandgunSFX = new AudioClip();
        Combine(1, 2);
        Assert.Equal(15, me.player.inventory.items[0].count);
        Assert.Equal(20, me.player.inventory.items[1].count);
        Assert.Equal(15, Prop("Slot0Count"));
        Assert.Equal(20, Prop("Slot1Count"));
        Assert.Contains(bag.reloadHandgunSFX, bag.audioSource.oneShots);
        Combine(2, 1);
        Assert.Equal(20, me.player.inventory.items[1].count);
        Assert.Equal(bag.fail, bag.audioSource.oneShots[^1]);
        Combine(4, 3);
        Assert.Equal(4, me.player.inventory.items[2].count);
        Assert.Equal(0, me.player.inventory.items[3].name);
        Assert.Equal(0, Prop("Slot3Name"));
    }

    [Fact]
    public void MergingAmmoFillsTheFirstPackUpToItsCap()
    {
        var me = Opened(2, 30, 2, 30, 2, 50);
        var bag = me.gameManager.inventoryController;
        Combine(1, 2);
        Assert.Equal(50, me.player.inventory.items[0].count);
        Assert.Equal(10, me.player.inventory.items[1].count);
        Assert.Equal(50, Prop("Slot0Count"));
        Assert.Equal(10, Prop("Slot1Count"));
        Assert.DoesNotContain(bag.fail, bag.audioSource.oneShots);
        Combine(2, 3);
        Assert.Equal(10, me.player.inventory.items[1].count);
        Assert.Equal(bag.fail, bag.audioSource.oneShots[^1]);
    }

    [Fact]
    public void SalvesMixIntoStrongerOnesExceptForQuies()
    {
        var me = Opened(4, 1, 5, 1, 6, 1, 4, 1, 5, 1);
        me.player.inventory.inventorySize = 6;
        Combine(1, 2);
        Assert.Equal("Green Salve and Red Salve were\ncombined into a Purple Salve.", Shown());
        Assert.Equal(7, me.player.inventory.items[0].name);
        Assert.Equal(7, Prop("Slot0Name"));
        Assert.Equal(6, me.player.inventory.items[1].name);
        Combine(1, 2);
        Assert.Equal(10, me.player.inventory.items[0].name);
        Assert.Equal(4, me.player.inventory.items[1].name);
        me.player.character = 3;
        Combine(2, 3);
        Assert.Equal("Quies cannot combine healing items.", Shown());
        Assert.Equal(4, me.player.inventory.items[1].name);
    }

    [Fact]
    public void CompactingMovesItemsForwardAndKeepsTheEquippedOne()
    {
        var me = Holding(13, 1, 0, 0, 1, 15);
        me.player.inventory.equippedItem = 2;
        me.gameManager.inventoryController.RemoveInventorySpace();
        Assert.Equal(1, me.player.inventory.items[1].name);
        Assert.Equal(0, me.player.inventory.items[2].name);
        Assert.Equal(1, me.player.inventory.equippedItem);
        Assert.Equal(1, Prop("Slot1Name"));
        Assert.Equal(15, Prop("Slot1Count"));
        Assert.Equal(0, Prop("Slot2Name"));
    }
}
