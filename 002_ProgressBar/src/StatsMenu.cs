/*
 * Builds two table widgets: one of stat names, descriptions and current totals, and one of
 * achievements with an unlocked icon, both read from a SteamStatsAndAchievements object found by
 * name. Each table is reset, given its columns and initialized with a selection callback, then
 * filled with Datum rows keyed by index before its render engine starts. Selecting either table
 * moves focus away from the other. Escape or Cancel returns to the main menu unless a dropdown is
 * open. Without the stats object both tables are built with no rows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using LORMETRO.Widgets.Table;

public class StatsMenu : MonoBehaviour {

    private GameManager gameManager;

    Table statsListView;

    Table achievementsListView;

    SteamStatsAndAchievements steamStats;

    public Sprite achievementUnlockedImage;
    public Sprite transparencyImage;

    // Use this for initialization
    void Start () {

        gameManager = FindObjectOfType<GameManager>();

        GameObject StatsAndAchievements = GameObject.Find("SteamStatsAndAchievements");
        if (StatsAndAchievements != null)
        {
            steamStats = StatsAndAchievements.GetComponent<SteamStatsAndAchievements>();
            Debug.Log("StatsMenu :: Start() - Found the SteamStatsAndAchievements Script");
        }


        statsListView = GameObject.Find("StatsListView").GetComponent<Table>();
        statsListView.ResetTable();
        statsListView.AddTextColumn("<color=white>Name</color>", null, 140, 140);
        statsListView.AddTextColumn("<color=white>Description</color>", null, 290, 290);
        statsListView.AddTextColumn("<color=white>Total</color>", null, 180, 180);

        // Rows are added after Initialize and before StartRenderEngine.
        statsListView.Initialize(onStatsTableSelected);

        // Checking steamStats in the loop condition leaves the table empty when the stats object
        // was not found.
        for (int i = 0; steamStats != null && i < steamStats.m_Stats.Length; i++)
        {
            // Each row is keyed by its index as a string, such as "0" for the first stat.
            Datum dat = Datum.Body(i.ToString());
            dat.elements.Add(steamStats.m_Stats[i].m_strName);
            dat.elements.Add(steamStats.m_Stats[i].m_strDescription);
            // The total is looked up by the stat's m_intName value, not by its position in the
            // array.
            dat.elements.Add((steamStats.GetStatValue(steamStats.m_Stats[i].m_intName)).ToString());
            statsListView.data.Add(dat);
        }

        statsListView.StartRenderEngine();

        achievementsListView = GameObject.Find("AchievementsListView").GetComponent<Table>();

        // Image cells hold a key into this dictionary: "1" shows the unlocked sprite and "2" the
        // transparency sprite.
        Dictionary<string, Sprite> imageList = new Dictionary<string, Sprite>();
        imageList.Add("1", achievementUnlockedImage);
        imageList.Add("2", transparencyImage);

        achievementsListView.ResetTable();
        achievementsListView.AddTextColumn("<color=white>Name</color>", null, 150, 150);
        achievementsListView.AddTextColumn("<color=white>Description</color>", null, 300, 300);
        achievementsListView.AddImageColumn("<color=white>Unlocked</color>", null, 16, 16);

        achievementsListView.Initialize(onAchTableSelected, imageList);

        for(int i = 0; steamStats != null && i < steamStats.GetAchCount(); i ++)
        {
            Datum dat = Datum.Body(i.ToString());
            dat.elements.Add(steamStats.GetAchName(i));
            dat.elements.Add(steamStats.GetAchDesc(i));
            if (steamStats.GetAchUnlocked(i))
            {
                dat.elements.Add("1");
            }
            else
            {
                dat.elements.Add("2");
            }
            
            achievementsListView.data.Add(dat);
        }

        achievementsListView.StartRenderEngine();
    }
	
	// Update is called once per frame
	void Update () {

        if (gameManager.rwPlayer.GetButtonDown("Escape") || gameManager.rwPlayer.GetButtonDown("Cancel"))
        {
            // While a dropdown is open, the press does not leave the menu.
            if (gameManager.AreDropdownsOpen() == true)
            {
                return;
            }

            gameManager.PlayClickSound();
            gameManager.LoadLevel("MainMenu");
        }

    }

    private void onStatsTableSelected(Datum datum)
    {
        Debug.Log("Stats table selected");
        // Unfocuses the achievements table and selects the stats table only if it lacks focus, so
        // one table holds focus at a time.
        achievementsListView.GetComponent<TableNavigate>().Focus(false);
        if (statsListView.GetComponent<TableNavigate>().hasFocus == false)
            statsListView.GetComponent<TableNavigate>().OnSelect(null);
    }

    private void onAchTableSelected(Datum datum)
    {
        Debug.Log("Ach table selected");
        // The mirror of onStatsTableSelected: the stats table gives up focus and the achievements
        // table takes it if it does not already have it.
        statsListView.GetComponent<TableNavigate>().Focus(false);
        if (achievementsListView.GetComponent<TableNavigate>().hasFocus == false)
            achievementsListView.GetComponent<TableNavigate>().OnSelect(null);
    }
}
