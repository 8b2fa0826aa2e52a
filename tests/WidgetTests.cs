using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using CielaSpike;
using LORMETRO.Widgets.Table;
using TORVATRA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>UI — widgets and small components (UI-*), continued.</summary>
public class WidgetTests : HostTest
{
    static GameManager Menu()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        return new GameObject("GameScripts").AddComponent<GameManager>();
    }

    // A table filled as the stats and lobby menus fill theirs: row uids are the row indexes.
    static Table Listing(string name, int rows, Action<Datum> onSelect)
    {
        var table = new GameObject(name, typeof(RectTransform)).AddComponent<Table>();
        table.AddTextColumn("Name", null, 50f, 400f);
        table.Initialize(onSelect);
        for (int i = 0; i < rows; i++)
        {
            Datum d = Datum.Body(i.ToString());
            d.elements.Add("Row " + i);
            table.data.Add(d);
        }
        table.StartRenderEngine();
        return table;
    }

    static void Tap(string action)
    {
        RewiredInput.Press(action);
        Host.Step();
        RewiredInput.Release(action);
        Host.Run(0.2f);
    }

    [Fact]
    public void ThemeRecoloursControlsAndSetsTheFont()
    {
        var mom = new Font { material = new Material(null) };
        var tick = new Sprite();
        Host.AddResource("UI/Mom", mom);
        Host.AddResource("UI/rb1", tick);
        Button ready = null, kick = null;
        Dropdown level = null;
        Text option = null;
        Slider volume = null;
        TextMesh title = null;
        Table lobby = null;
        Load("MainMenu", () =>
        {
            var seat = new GameObject("Player2Background").transform;
            Button Labelled(string label)
            {
                var b = new GameObject(label + " Button").AddComponent<Button>();
                b.transform.SetParent(seat);
                var text = new GameObject("Text").AddComponent<Text>();
                text.text = label;
                text.transform.SetParent(b.transform);
                return b;
            }
            ready = Labelled("Ready");
            kick = Labelled("Kick");
            level = new GameObject("Level").AddComponent<Dropdown>();
            level.template = new GameObject("Template", typeof(Image)).GetComponent<RectTransform>();
            option = new GameObject("Item Label").AddComponent<Text>();
            option.fontSize = 24;
            option.transform.SetParent(level.template);
            new GameObject("Item Checkmark", typeof(Image)).transform.SetParent(level.template);
            level.template.gameObject.SetActive(false);
            volume = new GameObject("Volume").AddComponent<Slider>();
            var area = new GameObject("Fill Area").transform;
            area.SetParent(volume.transform);
            new GameObject("Fill", typeof(Image)).transform.SetParent(area);
            title = new GameObject("Title", typeof(MeshRenderer)).AddComponent<TextMesh>();
            lobby = new GameObject("Lobby").AddComponent<Table>();
            new GameObject("Theme").AddComponent<UIStyleStandard>();
        });
        Color theme = new Color32(50, 0, 20, 255), grey = new Color32(60, 60, 60, 255);
        Assert.Equal(theme, ready.colors.normalColor);
        Assert.Equal((Color)new Color32(192, 72, 0, 255), kick.colors.pressedColor);
        Assert.NotEqual(grey, ready.colors.disabledColor);
        Assert.Equal(grey, kick.colors.disabledColor);
        Assert.Equal(theme, level.template.GetComponent<Image>().color);
        Assert.Equal(theme, volume.transform.Find("Fill Area/Fill").GetComponent<Image>().color);
        Assert.Same(mom, option.font);
        Assert.Same(tick, level.template.Find("Item Checkmark").GetComponent<Image>().sprite);
        Assert.Equal(20, option.fontSize);
        Assert.Equal(12, kick.GetComponentInChildren<Text>().fontSize);
        Assert.Same(mom.material, title.GetComponent<MeshRenderer>().material);
        Assert.Equal((Color)new Color32(160, 60, 0, 200), lobby.rowSelectColor);
    }

    [Fact]
    public void SelectingATableFocusesItsFirstRowAndDefocusesTheOthers()
    {
        var picked = new List<Datum>();
        TableNavigate stats = null, achievements = null, empty = null;
        GameObject back = null;
        Load("Stats", () =>
        {
            Menu();
            stats = Listing("Stats List", 3, picked.Add).gameObject.AddComponent<TableNavigate>();
            achievements = Listing("Achievements List", 2, null).gameObject.AddComponent<TableNavigate>();
            empty = Listing("Empty List", 0, null).gameObject.AddComponent<TableNavigate>();
            stats.defocusOnSelect = new[] { achievements.GetComponent<Table>() };
            stats.changeSelectionColorOnUnFocus = true;
            stats.focusColor = Color.red;
            stats.deFocusColor = Color.blue;
            back = new GameObject("Back", typeof(Button));
            empty.onOK = back;
        });
        Table table = stats.GetComponent<Table>();
        achievements.Focus(true);
        EventSystem.current.SetSelectedGameObject(stats.gameObject);
        Assert.True(stats.hasFocus);
        Assert.False(achievements.hasFocus);
        Assert.Same(table.data[0], Assert.Single(picked));
        Assert.Equal(Color.red, table.rowSelectColor);
        EventSystem.current.SetSelectedGameObject(empty.gameObject);
        Assert.False(stats.hasFocus);
        Assert.Equal(Color.blue, table.cellSelectColor);
        Host.Run(0.1f);
        Assert.Same(back, EventSystem.current.currentSelectedGameObject);
        Assert.False(empty.hasFocus);
    }

    [Fact]
    public void GamepadMovesThroughTheRowsAndLeavesAtTheEnds()
    {
        var picked = new List<string>();
        TableNavigate list = null;
        GameObject top = null, bottom = null, side = null, play = null;
        Load("Stats", () =>
        {
            Menu();
            list = Listing("Server List", 4, d => picked.Add(d.uid)).gameObject.AddComponent<TableNavigate>();
            list.selectOnInitial = false;
            list.onUp = top = new GameObject("Refresh");
            list.onDown = bottom = new GameObject("Back");
            list.onLeft = side = new GameObject("Tabs");
            list.onOK = play = new GameObject("Join");
        });
        Table table = list.GetComponent<Table>();
        void Enter()
        {
            EventSystem.current.SetSelectedGameObject(list.gameObject);
            Host.Run(0.1f);
        }
        Enter();
        Tap("NavUp");
        Assert.Same(top, EventSystem.current.currentSelectedGameObject);
        Assert.False(list.hasFocus);
        Enter();
        RewiredInput.Press("NavDown");
        Host.Run(0.6f);
        RewiredInput.Release("NavDown");
        Host.Run(0.1f);
        Assert.Equal("3", table.selectedDatum.uid);
        Tap("NavDown");
        Assert.Same(bottom, EventSystem.current.currentSelectedGameObject);
        Enter();
        Tap("NavLeft");
        Assert.Same(side, EventSystem.current.currentSelectedGameObject);
        Enter();
        Tap("NavOK");
        Assert.Equal(new[] { "3" }, picked);
        Assert.Same(play, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void ScrollListKeepsTheSelectedItemInViewUnlessHoveredOrClicked()
    {
        ScrollRect list = null;
        GameObject first = null, last = null;
        GameManager gm = null;
        Load("Options", () =>
        {
            gm = Menu();
            list = new GameObject("Resolutions", typeof(RectTransform)).AddComponent<ScrollRect>();
            ((RectTransform)list.transform).sizeDelta = new Vector2(200f, 100f);
            list.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
            list.content.SetParent(list.transform);
            list.content.sizeDelta = new Vector2(200f, 500f);
            GameObject Item(float y)
            {
                var item = new GameObject("Item " + y, typeof(RectTransform), typeof(AmISelected));
                item.transform.SetParent(list.content);
                item.transform.localPosition = new Vector3(0f, y, 0f);
                item.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 20f);
                return item;
            }
            first = Item(-10f);
            last = Item(-450f);
            list.gameObject.AddComponent<ScrollToSelected>();
            list.normalizedPosition = new Vector2(0f, 1f);
        });
        EventSystem.current.SetSelectedGameObject(last);
        Host.Step();
        Assert.Equal(0.05f, list.normalizedPosition.y, 3);
        first.GetComponent<AmISelected>().OnPointerEnter(null);
        EventSystem.current.SetSelectedGameObject(first);
        Host.Step();
        Assert.Equal(0.05f, list.normalizedPosition.y, 3);
        first.GetComponent<AmISelected>().OnPointerExit(null);
        Host.Step();
        Assert.Equal(1f, list.normalizedPosition.y, 3);
        Host.Press(KeyCode.Mouse0);
        Host.Step();
        Assert.Null(EventSystem.current.currentSelectedGameObject);
        Assert.Null(gm.lastSelect);
    }

    [Fact]
    public void GamepadShouldersScrollTheScrollbarWithinItsRange()
    {
        Scrollbar bar = null;
        Load("Stats", () =>
        {
            Menu();
            bar = new GameObject("Scrollbar Vertical").AddComponent<Scrollbar>();
            bar.gameObject.AddComponent<ScrollViewWithGamePad>();
        });
        RewiredInput.Press("PrevPlayer");
        Host.Run(1f);
        Assert.Equal(0.12f, bar.value, 2);
        RewiredInput.Release("PrevPlayer");
        RewiredInput.Press("NextPlayer");
        Host.Run(2f);
        Assert.Equal(0f, bar.value);
    }

    [Fact]
    public void OrbitCameraCirclesItsTargetAtItsOwnHeightLookingAtIt()
    {
        CarCamAround cam = null;
        Transform car = null;
        Load("Garage", () =>
        {
            car = new GameObject("Car").transform;
            car.position = new Vector3(10f, 0f, 0f);
            cam = new GameObject("Camera").AddComponent<CarCamAround>();
            cam.transform.position = new Vector3(10f, 2f, -5f);
            cam.target = car;
        });
        Host.Run(3f);
        Vector3 want = car.position - Quaternion.Euler(0f, -45f - 30f * cam.rot, 0f) * Vector3.forward * 5f;
        want.y = 2f;
        Assert.InRange((cam.transform.position - want).magnitude, 0f, 0.4f);
        Assert.InRange((cam.transform.forward - (car.position - cam.transform.position).normalized).magnitude, 0f, 0.001f);
    }

    [Fact]
    public void SpinnersStartAtRandomAnglesThenTurnAtTheirSpeed()
    {
        Transform a = null, b = null;
        Load("Lab", () =>
        {
            Transform Fan()
            {
                var r = new GameObject("Fan").AddComponent<Rotate>();
                r.speed = new Vector3(0f, 0f, 90f);
                return r.transform;
            }
            a = Fan();
            b = Fan();
        });
        float start = a.eulerAngles.z;
        Assert.NotEqual(start, b.eulerAngles.z);
        Host.Run(0.5f);
        Assert.Equal(start + 45f, a.eulerAngles.z, 1);
    }

    [Fact]
    public void LowHealthGreysAndScratchesTheScreenAndFadesWithoutAPlayer()
    {
        GameManager gm = null;
        NoiseAndScratches noise = null;
        CameraFilterPack_Color_GrayScale grey = null;
        GameObject bare = null;
        Load("Credits", () =>
        {
            gm = Menu();
            var hero = new GameObject("Player");
            hero.SetActive(false);
            gm.curPlayer = hero.AddComponent<Player>();
            gm.curPlayer.player.health = 25;
            var cam = new GameObject("Main Camera");
            noise = cam.AddComponent<NoiseAndScratches>();
            grey = cam.AddComponent<CameraFilterPack_Color_GrayScale>();
            cam.AddComponent<CameraHealthEffects>();
            bare = new GameObject("Map Camera", typeof(CameraHealthEffects));
        });
        Assert.False(bare.activeSelf);
        Host.Run(10f);
        Assert.Equal(0.45f, grey._Fade, 3);
        Assert.Equal(0.215f, noise.scratchIntensityMax, 3);
        Assert.Equal(0.31f, noise.grainIntensityMax, 3);
        gm.curPlayer = null;
        Host.Run(1f);
        Assert.InRange(grey._Fade, -0.01f, 0f);
        Assert.Equal(0.02f, noise.scratchIntensityMax);
        Assert.Equal(0.08f, noise.grainIntensityMax);
    }

    [Fact]
    public void OrbitingCubeGlowsInThePulsedInverseOfTheMainCube()
    {
        GameObject cube = null;
        Load("Demo", () =>
        {
            new GameObject("Main Cube").AddComponent<SENBDLGlobal>().glowColor = new Color(1f, 0.2f, 0f);
            cube = new GameObject("Orbiting Cube", typeof(MeshRenderer), typeof(Light));
            cube.GetComponent<MeshRenderer>().material = new Material(null);
            cube.AddComponent<SENBDLGlowingOrbitingCube>();
        });
        Host.Run(0.3f);
        Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), cube.transform.localScale);
        Color glow = cube.GetComponent<Light>().color;
        Assert.Equal(8.2f, glow.g / glow.r, 3);
        Assert.Equal(10f, glow.b / glow.r, 3);
        Assert.Equal(glow, cube.GetComponent<MeshRenderer>().material.colors["_EmissionColor"]);
    }

    [Fact]
    public void RoomCoverFadesAwayOnceThePlayerWalksIn()
    {
        SpriteRenderer cover = null;
        GameObject hero = null, zombie = null;
        PhotonNetwork.offlineMode = true;
        Load("Lab", () =>
        {
            cover = new GameObject("Room Cover", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            cover.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            cover.gameObject.AddComponent<RoomFadeIn>();
            GameObject Walker(string name, string tag)
            {
                var go = new GameObject(name, typeof(BoxCollider2D), typeof(Rigidbody2D));
                go.tag = tag;
                go.transform.position = new Vector3(5f, 0f, 0f);
                return go;
            }
            hero = Walker("Player", "Player");
            zombie = Walker("Zombie", "Enemy");
        });
        zombie.transform.position = Vector3.zero;
        Host.Run(0.5f);
        Assert.Equal(1f, cover.color.a);
        hero.transform.position = Vector3.zero;
        Host.Run(0.5f);
        Assert.InRange(cover.color.a, 0.55f, 0.65f);
        Host.Run(0.8f);
        Assert.True(cover == null);
    }

    [Fact]
    public void MapLabelFollowsItsIconAndShowsOnlyOnTheFullscreenMap()
    {
        DMMap map = null;
        Load("Lab", () =>
        {
            map = new GameObject("Map").AddComponent<DMMap>();
            map.configs.Add(new DMMapConfig { name = "Minimap" });
            map.configs.Add(new DMMapConfig { name = "Fullscreen" });
            var exit = new GameObject("Exit Door", typeof(DMMapIcon)).AddComponent<DMMapIconLabel>();
            exit.transform.position = new Vector3(2f, 1f, 0f);
            exit.text = "Exit";
            exit.color = Color.green;
            exit.offset = new Vector3(0f, 12f, 0f);
        });
        Host.Step();
        Text label = map.iconContainer.transform.Find("Icon_Label").GetComponent<Text>();
        Assert.Equal("Exit", label.text);
        Assert.Equal(10, label.fontSize);
        Assert.Equal(Color.green, label.color);
        Assert.False(label.enabled);
        map.loadedConfig = 1;
        Host.Step();
        Assert.True(label.enabled);
        Assert.Equal(new Vector3(20f, 22f, 0f), label.transform.localPosition);
    }

    [Fact]
    public void DestroyedMapPointLeavesItsShape()
    {
        DMMapShape outline = null;
        DMMapPoint corner = null;
        Load("Lab", () =>
        {
            outline = new GameObject("Room Outline").AddComponent<DMMapShape>();
            for (int i = 0; i < 3; i++)
            {
                corner = new GameObject("Point " + i).AddComponent<DMMapPoint>();
                corner.parentShape = outline;
                outline.points.Add(corner);
            }
        });
        Object.Destroy(corner.gameObject);
        Host.Step();
        Assert.Equal(2, outline.points.Count);
        Assert.DoesNotContain(corner, outline.points);
        Assert.Null(corner.parentShape);
    }

    [Fact]
    public void TableLaysItsColumnsOutAgainWhenItsBodyWidens()
    {
        Table table = null;
        Load("MainMenu", () => table = Listing("Server List", 2, null));
        var cell = (RectTransform)table.rows[0].transform.GetChild(0);
        Assert.Equal(100f, cell.sizeDelta.x);
        ((RectTransform)table.transform).sizeDelta = new Vector2(300f, 100f);
        ((RectTransform)table.bodyScroller.transform).sizeDelta = new Vector2(300f, 80f);
        Host.Step();
        Assert.Equal(300f, cell.sizeDelta.x);
    }

    [Fact]
    public void AsyncCoroutineRunsItsMiddleOnAWorkerThread()
    {
        Spectator owner = null;
        Load("Lab", () => owner = new GameObject("Loader").AddComponent<Spectator>());
        var threads = new List<int>();
        bool done = false;
        IEnumerator Work()
        {
            threads.Add(Thread.CurrentThread.ManagedThreadId);
            yield return Ninja.JumpBack;
            threads.Add(Thread.CurrentThread.ManagedThreadId);
            yield return Ninja.JumpToUnity;
            threads.Add(Thread.CurrentThread.ManagedThreadId);
            done = true;
        }
        owner.StartCoroutineAsync(Work());
        for (int i = 0; i < 200 && !done; i++)
        {
            Host.Step();
            Thread.Sleep(5);
        }
        Assert.True(done);
        int main = Thread.CurrentThread.ManagedThreadId;
        Assert.Equal(new[] { main, threads[1], main }, threads);
        Assert.NotEqual(main, threads[1]);
    }
}
