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
        Host.AddResource("UI/Mom", mom);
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
            list = Listing("Server List", 3, d => picked.Add(d.uid)).gameObject.AddComponent<TableNavigate>();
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
        Host.Run(0.5f);
        RewiredInput.Release("NavDown");
        Host.Run(0.1f);
        Assert.Equal("2", table.selectedDatum.uid);
        Tap("NavDown");
        Assert.Same(bottom, EventSystem.current.currentSelectedGameObject);
        Enter();
        Tap("NavLeft");
        Assert.Same(side, EventSystem.current.currentSelectedGameObject);
        Enter();
        Tap("NavOK");
        Assert.Equal(new[] { "2" }, picked);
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
}
