using System;
using ProgressBar;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>INV — inventory and world objects.</summary>
public class InventoryTests : HostTest, IDisposable
{
    // A test fails too when a game script threw inside the frame loop.
    void IDisposable.Dispose()
    {
        Dispose();
        Assert.Empty(Host.Exceptions);
    }

    // An offline level as GameManager.Start finds it, with the message box and what more adds.
    static GameManager Level(Action more = null)
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("Offline");
        GameManager gm = null;
        Load("Enkindle", () =>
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
            new GameObject("InspectionView").AddComponent<Image>();
            new GameObject("Inspection").AddComponent<InspectionController>();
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

    static void MagazinePrefab()
    {
        Host.Prefab("Magazine", go =>
        {
            var item = go.AddComponent<Item>();
            item.photonView = go.AddComponent<PhotonView>();
            item.startupItemType = 2;
            item.startupItemAmount = 10;
            item.minPlayers = 0;
        });
    }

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
        var view = Get<GameObject>(gm.inspectionController, "inspectionView");
        var text = Get<Text>(gm.inspectionController, "inspectionText");
        gm.photonView.RPC("InspectMsg", PhotonTargets.All, "It's <color=yellow>locked</color>.<BR>Find a key.");
        Assert.True(view.activeSelf && gm.inspectionController.inUse);
        Assert.Equal("It's locked.\nFind a key.", text.text);
        Host.Run(1.1f);
        Assert.Equal("It's <color=#feffc7>locked</color>.\nFind a key.", text.text);
        Host.Run(3f);
        Assert.False(gm.inspectionController.inUse);
        Assert.False(view.activeSelf);
        gm.inspectionController.Enable("Stay", 0f);
        Host.Run(5f);
        Assert.True(view.activeSelf);
    }

    [Fact]
    public void MapFadesInAndOutAndRefusesWhileFading()
    {
        Image fader = null;
        GameObject map = null;
        var gm = Level(() =>
        {
            fader = new GameObject("Map Fader").AddComponent<Image>();
            fader.color = Color.clear;
            map = new GameObject("Map").AddComponent<TORVATRA.DMMap>().gameObject;
            new GameObject("Map Control").AddComponent<MapController>();
        });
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
}
