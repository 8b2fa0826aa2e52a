/*
 * Keeps the player's stat counters, a fixed achievement table and a list of item stacks in one
 * Unity component, with integer ids throughout. Stats are raised by IncrementStat and read by
 * GetStatValue through matching switches over the Stats constants, with one field per counter.
 * Inventory entries pair an item id with a stack count. AddItemToInventory merges entries by id,
 * FetchInventoryFromXBL seeds a fixed starting stock once, and AwardRandomItem draws from a
 * weighted pool. Every add is followed by UpdateInventoryUI, which finds the screen for the active
 * scene and asks it to redraw, while ConsumeItem takes one unit off a stack and hands a built
 * InventoryItem to each local Player.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;

public class XBLiveServices : MonoBehaviour
{
    /// <summary>
    /// One inventory stack: name holds an integer item id, the same ids used in awards and
    /// BuildInventoryItem, and count holds how many are held; the constructor stores both exactly
    /// as given.
    /// </summary>
    public class XBLInventoryItem
    {
        /// <summary>
        /// Compared by equality in AddItemToInventory, DoesPlayerHaveItem and ConsumeItem, so it
        /// acts as the key of the stack.
        /// </summary>
        public int name;
        /// <summary>
        /// Can fall to zero through ConsumeItem while the entry stays in the list, so
        /// DoesPlayerHaveItem and ConsumeItem test count &gt; 0 rather than mere presence.
        /// </summary>
        public int count;

        public XBLInventoryItem(int n, int c) { name = n; count = c; }
    };

    /// <summary>
    /// Wrapper around the stack list; GetInventory hands out this same object, so callers that
    /// change its items change the component's own state.
    /// </summary>
    public class XBLInventory
    {
        /// <summary>
        /// Holds one entry per id as long as entries are only added through AddItemToInventory,
        /// which merges by id.
        /// </summary>
        public List<XBLInventoryItem> items = new List<XBLInventoryItem>();
    };

    //*****Stats start******
    private int m_nAllKills = 0;
    /// <summary>
    /// One counter per stat id, each starting at zero; within this class only IncrementStat writes
    /// them and only GetStatValue reads them.
    /// </summary>
    private int m_nScenariosCleared = 0;
    private int m_nScenariosFailed = 0;
    private int m_nZombieKills = 0;
    private int m_nBruteKills = 0;
    private int m_nHoundKills = 0;
    private int m_nMonstrosityKills = 0;
    private int m_nTotalFire = 0;
    private int m_nTotalFireHit = 0;
    private int m_nTotalFireMiss = 0;
    private int m_nHealUsed = 0;
    private int m_nPuzzleUsed = 0;
    private int m_nTotalDeaths = 0;
    private int m_nTutorialClear = 0;
    private int m_nOutbreakClear = 0;
    private int m_nChasmalClear = 0;
    private int m_nMiasmaClear = 0;
    private int m_nEnkindleClear = 0;
    private int m_nNormalClears = 0;
    private int m_nHardClears = 0;
    private int m_nBiohazardClears = 0;
    private int m_nPacifismClears = 0;
    private int m_nTotalCritical = 0;
    private int m_nAllScnClear = 0;
    private int m_nMaxWave = 0;
    private int m_nBarBuilt = 0;
    private int m_nOnBuy = 0;
    //*****Stats End******

    private XBLInventory inventory = new XBLInventory();
    /// <summary>
    /// Set to true at the end of FetchInventoryFromXBL, so the starting stock is added only once
    /// per component instance even if RefreshInventoryFromLive runs again.
    /// </summary>
    private bool debugAward = false;

    /// <summary>
    /// Entries are not in id order, so an index into this array is not a stat id. The number given
    /// to each entry matches the case labels in IncrementStat and GetStatValue, and
    /// STAT_ALL_SCN_CLEAR has a counter there but no entry here.
    /// </summary>
    public Stat_t[] m_Stats = new Stat_t[]
    {
        new Stat_t(Stats.STAT_SCENARIOS_CLEARED, "Scenarios Cleared", "Clears of non-tutorial scenarios."),
        new Stat_t(Stats.STAT_SCENARIOS_FAILED, "Scenarios Failed", "Failures across non-tutorial scenarios."),
        new Stat_t(Stats.STAT_TOTAL_DEATHS, "Deaths", "Times the player has died."),
        new Stat_t(Stats.STAT_ALL_KILLS, "Total Kills", "Kills across all enemy types."),
        new Stat_t(Stats.STAT_ZOMBIE_KILLS, "Zombie Kills", "Kills across all basic zombie types."),
        new Stat_t(Stats.STAT_BRUTE_KILLS, "Brute Kills", "Kills across all brute types."),
        new Stat_t(Stats.STAT_HOUND_KILLS, "Hound Kills", "Kills across all hound types."),
        new Stat_t(Stats.STAT_MONSTROSITY_KILLS, "Monstrosity Kills", "Kills across all monstrosity types."),
        new Stat_t(Stats.STAT_TOTAL_FIRE, "Total Attacks", "Attacks across melee and ranged weapons."),
        new Stat_t(Stats.STAT_TOTAL_FIRE_HIT, "Successful Hits", "Attacks that landed on enemies."),
        new Stat_t(Stats.STAT_TOTAL_FIRE_MISS, "Missed Hits", "Attacks that didn't hit an enemy."),
        new Stat_t(Stats.STAT_TOTAL_CRITICAL, "Critical Hits", "Critical hits on an enemy."),
        new Stat_t(Stats.STAT_HEAL_USED, "Heals", "Healing items across all types used."),
        new Stat_t(Stats.STAT_PUZZLE_USED, "Puzzles Solved", "Puzzles of any type solved."),
        new Stat_t(Stats.STAT_TUTORIAL_CLEAR, "Tutorial Clears", "Clears of the Tutorial scenario."),
        new Stat_t(Stats.STAT_OUTBREAK_CLEAR, "Outbreak Clears", "Clears of the Outbreak scenario."),
        new Stat_t(Stats.STAT_CHASMAL_CLEAR, "Chasmal Clears", "Clears of the Chasmal scenario."),
        new Stat_t(Stats.STAT_MIASMA_CLEAR, "Miasma Clears", "Clears of the Miasma scenario."),
        new Stat_t(Stats.STAT_ENKINDLE_CLEAR, "Enkindle Clears", "Clears of the Enkindle scenario."),
        new Stat_t(Stats.STAT_NORMAL_CLEARS, "Normal Clears", "Non-tutorial clears on Normal difficulty."),
        new Stat_t(Stats.STAT_HARD_CLEARS, "Hard Clears", "Non-tutorial clears on Hard difficulty."),
        new Stat_t(Stats.STAT_BIOHAZARD_CLEARS, "Biohazard Clears", "Non-tutorial clears on Biohazard difficulty."),
        new Stat_t(Stats.STAT_PACIFISM_CLEARS, "Pacifism Clears", "Non-tutorial clears on Hard/Biohazard with one or fewer kills."),
        new Stat_t(Stats.STAT_MAX_WAVE, "Max Onslaught Wave", "Highest Onslaught wave survived on any map."),
        new Stat_t(Stats.STAT_BAR_BUILT, "Barricades Built", "Barricades built across all modes."),
        new Stat_t(Stats.STAT_ON_BUY, "Onslaught Purchases", "Equipment purchased across all Onslaught scenarios.")
    };

    /// <summary>
    /// The position of a row in this array, not its Achievement value, is the id that GetAchName,
    /// GetAchDesc and GetAchUnlocked accept. With 39 rows, id 0 is "First Kill" and id 38 is "Black
    /// Friday".
    /// </summary>
    private Achievement_t[] m_Achievements = new Achievement_t[]
    {
        new Achievement_t(Achievement.FIRST_KILL, "First Kill", "Defeated your first undead threat."),
        new Achievement_t(Achievement.TWENTY_KILLS, "Undead Slayer", "Defeated 20 undead threats."),
        new Achievement_t(Achievement.HUNDRED_KILLS, "Undead Destroyer", "Defeated 100 undead threats."),
        new Achievement_t(Achievement.THOUSAND_KILLS, "Undead Obliterator", "Defeated 1000 undead threats."),
        new Achievement_t(Achievement.MARKSMAN, "Marksman", "Land 10 critical hits."),
        new Achievement_t(Achievement.FIRST_DEATH, "Core Concept", "You failed to survive."),
        new Achievement_t(Achievement.FIRST_HEAL, "Nutritionist", "Healed yourself."),
        new Achievement_t(Achievement.TWENTY_HEALS, "Arborist", "Healed yourself 20 times."),
        new Achievement_t(Achievement.TWOHUNDRED_HEALS, "Botanist", "Healed yourself 200 times."),
        new Achievement_t(Achievement.FIRST_PUZZLE, "Puzzler", "Successfully overcame a puzzle."),
        new Achievement_t(Achievement.HUNDRED_PUZZLES, "Master of Unlocking", "Solved 100 puzzles."),
        new Achievement_t(Achievement.BAR_SINGLE, "The Best Defense", "Constructed your first barricade."),
        new Achievement_t(Achievement.BAR_TEN, "Carpenter", "Constructed 10 barricades."),
        new Achievement_t(Achievement.BAR_FIFTY, "Craftsman", "Constructed 50 barricades."),
        new Achievement_t(Achievement.BAR_HUNDRED, "Artisan", "Constructed 100 barricades."),
        new Achievement_t(Achievement.FIRST_CLEAR, "The Beginning", "Cleared your first scenario!"),
        new Achievement_t(Achievement.TEN_CLEARS, "Now We're Talking", "Cleared 10 scenarios."),
        new Achievement_t(Achievement.HUNDRED_CLEARS, "Survival of the Fittest", "Cleared 100 scenarios."),
        new Achievement_t(Achievement.TUTORIAL_CLEAR, "Tutorial", "Cleared the Tutorial scenario."),
        new Achievement_t(Achievement.OUTBREAK_CLEAR, "Outbreak", "Cleared the Outbreak scenario."),
        new Achievement_t(Achievement.CHASMAL_CLEAR, "Chasmal", "Cleared the Chasmal scenario."),
        new Achievement_t(Achievement.MIASMA_CLEAR, "Miasma", "Cleared the Miasma scenario."),
        new Achievement_t(Achievement.ENKINDLE_CLEAR, "Enkindle", "Cleared the Enkindle scenario."),
        new Achievement_t(Achievement.ALL_SCENARIOS_CLEAR, "Bright Future", "Cleared all campaign scenarios."),
        new Achievement_t(Achievement.NORMAL_WIN, "Recruit", "Survived 5 scenarios on Normal Difficulty."),
        new Achievement_t(Achievement.HARD_WIN, "Survivor", "Survived 3 scenarios on Hard Difficulty."),
        new Achievement_t(Achievement.BIOHAZARD_WIN, "Hero", "Survived a scenario on Biohazard Difficulty."),
        new Achievement_t(Achievement.PACIFIST_WIN, "Pacifist", "Survived a scenario on Hard or Biohazard Difficulty with one or fewer kills."),
        new Achievement_t(Achievement.FIRST_WAVE, "First Wave", "Cleared a wave in Onslaught."),
        new Achievement_t(Achievement.FIFTH_WAVE, "Intrepid", "Survived the first five waves in Onslaught."),
        new Achievement_t(Achievement.TENTH_WAVE, "Enduring", "Survived the first ten waves in Onslaught."),
        new Achievement_t(Achievement.FIFTEENTH_WAVE, "Resourceful", "Survived the first fifteen waves in Onslaught."),
        new Achievement_t(Achievement.TWENTY_WAVE, "Prepared", "Survived the first twenty waves in Onslaught."),
        new Achievement_t(Achievement.TWENTYFIFTH_WAVE, "Hardened", "Survived the first twenty five waves in Onslaught."),
        new Achievement_t(Achievement.THIRTY_WAVE, "Unstoppable", "Survived the thirtieth wave in Onslaught."),
        new Achievement_t(Achievement.BUY_SINGLE, "Consumer", "Purchased a piece of equipment in Onslaught."),
        new Achievement_t(Achievement.BUY_TWENTY, "Bargain Hunter", "Purchased 20 pieces of equipment in Onslaught."),
        new Achievement_t(Achievement.BUY_HUNDRED, "Secret Shopper", "Purchased 100 pieces of equipment in Onslaught."),
        new Achievement_t(Achievement.BUY_TWOHUNDRED, "Black Friday", "Purchased 200 pieces of equipment in Onslaught."),
    };

    /// <summary>
    /// Weighted draw pool for AwardRandomItem: each item id is repeated to set its odds, and one of
    /// the 62 entries is picked uniformly. So id 1, with five copies, comes up with probability
    /// 5/62, and id 10, with one copy, with 1/62. Ids 15 and 35 are stocked by
    /// FetchInventoryFromXBL but are not in this pool, so they can't be drawn here.
    /// </summary>
    private int[] awards = new int[] {
         1,  1,  1,  1,  1,
        28, 28, 28,
        31, 31,
        32,
        34, 34, 34, 34, 34,
         8,  8,  8,
        11,
        36, 36,
        37,
        17, 17, 17, 17, 17,
        29, 29, 29,
        30,
         2,  2,  2,  2,  2,
         9,  9,  9,  9,
        16, 16, 16,
        38, 38,
        12,
         4,  4,  4,  4,  4,
         5,  5,  5,  5,
         6,  6,  6,
         7,
         3,
        10
    };

    void Awake()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Logs each step and runs the stats, achievements and inventory refreshes in that order. Of
    /// the three, only the inventory refresh fills state in this class, by seeding stock and
    /// pushing it to the active screen.
    /// </summary>
    void Start()
    {
        Debug.Log("<color=orange>Fetching Stats from XBL</color>");
        RefreshStatsFromLive();
        Debug.Log("<color=orange>Fetching Achievements from XBL</color>");
        RefreshAchievementsFromLive();
        Debug.Log("<color=orange>Fetching Inventory from XBL</color>");
        RefreshInventoryFromLive();
    }

    // Stats
    public void RefreshStatsFromLive()
    {
    }

    /// <summary>
    /// Adds inc to the counter chosen by stat. An id with no case leaves every counter untouched
    /// but still logs "Stat logged". For example, IncrementStat(Stats.STAT_HEAL_USED, 2, ...) on a
    /// fresh component makes GetStatValue(Stats.STAT_HEAL_USED) return 2.
    /// </summary>
    public void IncrementStat(int stat, int inc, bool pushUpdate)
    {
        // Rejecting inc <= 0 keeps every counter non-decreasing through this method and returns
        // before any log line, so a zero or negative value changes nothing.
        if (inc <= 0) { return; }
        switch (stat)
        {
            case Stats.STAT_ALL_KILLS: // Total Kills
                m_nAllKills += inc;
                break;
            case Stats.STAT_SCENARIOS_CLEARED: // Scenarios Cleared
                m_nScenariosCleared += inc;
                break;
            case Stats.STAT_SCENARIOS_FAILED: // Scenarios Failed
                m_nScenariosFailed += inc;
                break;
            case Stats.STAT_ZOMBIE_KILLS: // Zombie Kills
                m_nZombieKills += inc;
                break;
            case Stats.STAT_BRUTE_KILLS: // Brute Kills
                m_nBruteKills += inc;
                break;
            case Stats.STAT_HOUND_KILLS: // Hound Kills
                m_nHoundKills += inc;
                break;
            case Stats.STAT_MONSTROSITY_KILLS: // Monstrosity Kills
                m_nMonstrosityKills += inc;
                break;
            case Stats.STAT_TOTAL_FIRE: // Total Attacks
                m_nTotalFire += inc;
                // Total attacks is the only case that logs its own line, in addition to the shared
                // "Stat logged" after the switch.
                Debug.Log("Total Fire Logged");
                break;
            case Stats.STAT_TOTAL_FIRE_HIT: // Successful Hits
                m_nTotalFireHit += inc;
                break;
            case Stats.STAT_TOTAL_FIRE_MISS: // Missed Hits
                m_nTotalFireMiss += inc;
                break;
            case Stats.STAT_HEAL_USED: // Heals
                m_nHealUsed += inc;
                break;
            case Stats.STAT_PUZZLE_USED: // Puzzles Solved
                m_nPuzzleUsed += inc;
                break;
            case Stats.STAT_TOTAL_DEATHS: // Deaths
                m_nTotalDeaths += inc;
                break;
            case Stats.STAT_TUTORIAL_CLEAR: // Tutorial Clears
                m_nTutorialClear += inc;
                break;
            case Stats.STAT_OUTBREAK_CLEAR: // Outbreak Clears
                m_nOutbreakClear += inc;
                break;
            case Stats.STAT_CHASMAL_CLEAR: // Chasmal Clears
                m_nChasmalClear += inc;
                break;
            case Stats.STAT_MIASMA_CLEAR: // Miasma Clears
                m_nMiasmaClear += inc;
                break;
            case Stats.STAT_ENKINDLE_CLEAR: // Enkindle Clears
                m_nEnkindleClear += inc;
                break;
            case Stats.STAT_NORMAL_CLEARS: // Normal Clears
                m_nNormalClears += inc;
                break;
            case Stats.STAT_HARD_CLEARS: // Hard Clears
                m_nHardClears += inc;
                break;
            case Stats.STAT_BIOHAZARD_CLEARS: // Biohazard Clears
                m_nBiohazardClears += inc;
                break;
            case Stats.STAT_PACIFISM_CLEARS: // Pacifism Clears
                m_nPacifismClears += inc;
                break;
            case Stats.STAT_TOTAL_CRITICAL: // Critical Hits
                m_nTotalCritical += inc;
                break;
            case Stats.STAT_ALL_SCN_CLEAR: // All Campaign Clears
                m_nAllScnClear += inc;
                break;
            case Stats.STAT_MAX_WAVE: // Max Onslaught Wave
                m_nMaxWave += inc;
                break;
            case Stats.STAT_BAR_BUILT: // Barricades Built
                m_nBarBuilt += inc;
                break;
            case Stats.STAT_ON_BUY: // Onslaught Purchases
                m_nOnBuy += inc;
                break;
        }
        // Runs for every call that passed the inc check, including ids that matched no case.
        Debug.Log("Stat logged");
    }

    /// <summary>
    /// Reads the counter that matches id through the same case list as IncrementStat. Any id
    /// without a case returns the starting value 0, which can't be told apart from a stat that was
    /// never raised.
    /// </summary>
    public int GetStatValue(int id)
    {
        int retVal = 0;
        switch (id)
        {
            case Stats.STAT_ALL_KILLS: // Total Kills
                retVal = m_nAllKills;
                break;
            case Stats.STAT_SCENARIOS_CLEARED: // Scenarios Cleared
                retVal = m_nScenariosCleared;
                break;
            case Stats.STAT_SCENARIOS_FAILED: // Scenarios Failed
                retVal = m_nScenariosFailed;
                break;
            case Stats.STAT_ZOMBIE_KILLS: // Zombie Kills
                retVal = m_nZombieKills;
                break;
            case Stats.STAT_BRUTE_KILLS: // Brute Kills
                retVal = m_nBruteKills;
                break;
            case Stats.STAT_HOUND_KILLS: // Hound Kills
                retVal = m_nHoundKills;
                break;
            case Stats.STAT_MONSTROSITY_KILLS: // Monstrosity Kills
                retVal = m_nMonstrosityKills;
                break;
            case Stats.STAT_TOTAL_FIRE: // Total Attacks
                retVal = m_nTotalFire;
                break;
            case Stats.STAT_TOTAL_FIRE_HIT: // Successful Hits
                retVal = m_nTotalFireHit;
                break;
            case Stats.STAT_TOTAL_FIRE_MISS: // Missed Hits
                retVal = m_nTotalFireMiss;
                break;
            case Stats.STAT_HEAL_USED: // Heals
                retVal = m_nHealUsed;
                break;
            case Stats.STAT_PUZZLE_USED: // Puzzles Solved
                retVal = m_nPuzzleUsed;
                break;
            case Stats.STAT_TOTAL_DEATHS: // Deaths
                retVal = m_nTotalDeaths;
                break;
            case Stats.STAT_TUTORIAL_CLEAR: // Tutorial Clears
                retVal = m_nTutorialClear;
                break;
            case Stats.STAT_OUTBREAK_CLEAR: // Outbreak Clears
                retVal = m_nOutbreakClear;
                break;
            case Stats.STAT_CHASMAL_CLEAR: // Chasmal Clears
                retVal = m_nChasmalClear;
                break;
            case Stats.STAT_MIASMA_CLEAR: // Miasma Clears
                retVal = m_nMiasmaClear;
                break;
            case Stats.STAT_ENKINDLE_CLEAR: // Enkindle Clears
                retVal = m_nEnkindleClear;
                break;
            case Stats.STAT_NORMAL_CLEARS: // Normal Clears
                retVal = m_nNormalClears;
                break;
            case Stats.STAT_HARD_CLEARS: // Hard Clears
                retVal = m_nHardClears;
                break;
            case Stats.STAT_BIOHAZARD_CLEARS: // Biohazard Clears
                retVal = m_nBiohazardClears;
                break;
            case Stats.STAT_PACIFISM_CLEARS: // Pacifism Clears
                retVal = m_nPacifismClears;
                break;
            case Stats.STAT_TOTAL_CRITICAL: // Critical Hits
                retVal = m_nTotalCritical;
                break;
            case Stats.STAT_ALL_SCN_CLEAR: // All Campaign Clears
                retVal = m_nAllScnClear;
                break;
            case Stats.STAT_MAX_WAVE: // Max Onslaught Wave
                retVal = m_nMaxWave;
                break;
            case Stats.STAT_BAR_BUILT: // Barricades Built
                retVal = m_nBarBuilt;
                break;
            case Stats.STAT_ON_BUY: // Onslaught Purchases
                retVal = m_nOnBuy;
                break;
        }
        return retVal;
    }

    // Achievements
    public void RefreshAchievementsFromLive()
    {
    }

    /// <summary>
    /// Number of achievement rows, 39, which is the exclusive upper bound for the ids the three
    /// GetAch methods accept.
    /// </summary>
    public int GetAchCount()
    { return m_Achievements.Length; }

    /// <summary>
    /// Returns the display name at array position id, or null when id is negative or not below
    /// GetAchCount(), so callers must handle null for an out-of-range id.
    /// </summary>
    public string GetAchName(int id)
    {
        if (id < 0 || id >= m_Achievements.Length)
            return null;

        return m_Achievements[id].m_strName;
    }

    /// <summary>
    /// Same bounds rule as GetAchName, returning the description text for the row or null.
    /// </summary>
    public string GetAchDesc(int id)
    {
        if (id < 0 || id >= m_Achievements.Length)
            return null;

        return m_Achievements[id].m_strDescription;
    }

    /// <summary>
    /// Reports m_bAchieved for the row at position id; an out-of-range id reads as locked (false)
    /// rather than throwing.
    /// </summary>
    public bool GetAchUnlocked(int id)
    {
        if (id < 0 || id >= m_Achievements.Length)
            return false;

        return m_Achievements[id].m_bAchieved;
    }

    // INVENTORY ========================================================================

    public void RefreshInventoryFromLive()
    {
        Debug.Log("<color=orange>Adding some demo items.</color>");
        // FetchInventoryFromXBL seeds stock only on its first call, while the UI update after it
        // runs every time, so a repeat refresh just redraws the current stacks.
        FetchInventoryFromXBL();
        UpdateInventoryUI();
    }

    /// <summary>
    /// Merges count into the entry with a matching id, or appends a new entry when none exists,
    /// then refreshes the UI. The count is added as given, so zero or negative values are applied
    /// unchecked. For example, adding (1, 40) then (1, 5) leaves a single entry for id 1 with count
    /// 45.
    /// </summary>
    public void AddItemToInventory(int name, int count, bool updateUI = false)
    {
        int foundAt = -1;
        for (int i = 0; i < inventory.items.Count; i++)
        {
            if (inventory.items[i].name == name)
            {
                // The scan doesn't stop at a match, so foundAt ends on the last entry with that
                // id; with merging that is the only one.
                foundAt = i;

            }
        }
        if (foundAt == -1)
        {
            inventory.items.Add(new XBLInventoryItem(name, count));
        }
        else
        {
            inventory.items[foundAt].count += count;
        }
        UpdateInventoryUI();
    }

    /// <summary>
    /// Picks an id from the weighted awards pool, adds rarity units of it to the inventory, and
    /// returns the id and amount through the out parameters. The integer overload of Random.Range
    /// excludes its upper bound, so every index from 0 to 61 can be chosen. For example, rarity 3
    /// with a draw of id 17 adds three to stack 17 and sets reward to 17 and count to 3.
    /// </summary>
    public void AwardRandomItem(int rarity, out int reward, out int count)
    {
        // Both out values are set to 0 first, so the caller receives defined values even when the
        // pool is null and nothing is awarded.
        reward = 0;
        count = 0;
        if (awards == null) { return; }
        reward = awards[UnityEngine.Random.Range(0, awards.Length)];
        // rarity is used directly as the stack increment; with rarity 0 a new id still gets an
        // entry, held at count 0.
        count = rarity;
        AddItemToInventory(reward, count);
    }

    /// <summary>
    /// Adds the fixed starting stock: 99 of each listed id, plus id 1 twice, 40 then 5, which merge
    /// into 45. Each AddItemToInventory call also triggers UpdateInventoryUI, so the active screen
    /// is asked to redraw once per line here.
    /// </summary>
    public void FetchInventoryFromXBL()
    {
        if (!debugAward)
        {
            AddItemToInventory(1, 40);
            AddItemToInventory(1, 5);
            AddItemToInventory(28, 99);
            AddItemToInventory(31, 99);
            AddItemToInventory(32, 99);
            AddItemToInventory(8, 99);
            AddItemToInventory(34, 99);
            AddItemToInventory(15, 99);
            AddItemToInventory(35, 99);
            AddItemToInventory(11, 99);
            AddItemToInventory(36, 99);
            AddItemToInventory(37, 99);
            AddItemToInventory(17, 99);
            AddItemToInventory(29, 99);
            AddItemToInventory(30, 99);
            AddItemToInventory(2, 99);
            AddItemToInventory(9, 99);
            AddItemToInventory(16, 99);
            AddItemToInventory(12, 99);
            AddItemToInventory(38, 99);
            AddItemToInventory(4, 99);
            AddItemToInventory(5, 99);
            AddItemToInventory(6, 99);
            AddItemToInventory(7, 99);
            AddItemToInventory(10, 99);
            AddItemToInventory(3, 99);
            // Set only after all the adds, so any later call skips the whole block.
            debugAward = true;
        }
    }

    // Tell screens that display inventory to update their lists
    public void UpdateInventoryUI()
    {
        // Picks the listener by the active scene's name: the SinglePlayer component in
        // "SinglePlayer" and the NetworkManager in "GameSetup". In any other scene, or when the
        // component is not found, nothing is notified and the call does nothing.
        if (SceneManager.GetActiveScene().name == ("SinglePlayer"))
        {
            // FindObjectOfType searches the loaded objects on every call and returns null when
            // none of that type is active, which the check below handles.
            SinglePlayer uiManager = FindObjectOfType<SinglePlayer>();
            if (uiManager != null)
            {
                Debug.Log("Calling SinglePlayer update inventory method");
                uiManager.UpdateFromInventory();
            }
        }
        else if (SceneManager.GetActiveScene().name == ("GameSetup"))
        {
            NetworkManager uiManager = FindObjectOfType<NetworkManager>();
            if (uiManager != null)
            {
                Debug.Log("Calling NetworkManager update inventory method");
                uiManager.UpdateFromInventory();
            }
        }
    }

    /// <summary>
    /// True only when an entry for item has a positive count; an entry left at zero by ConsumeItem,
    /// or no entry at all, gives false.
    /// </summary>
    public bool DoesPlayerHaveItem(int item)
    {
        for (int i = 0; i < inventory.items.Count; i++)
        {
            if (inventory.items[i].name == item && inventory.items[i].count > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Takes one unit from the first entry whose id matches and whose count is positive, then gives
    /// each local player an InventoryItem built from that id. It returns true on that first match
    /// and false when no stack has units left. For example, consuming id 31 lowers its stack by one
    /// and hands each local player an item with count 23.
    /// </summary>
    public bool ConsumeItem(int id, int quantity)
    {
        for (int i = 0; i < inventory.items.Count; i++)
        {
            if (inventory.items[i].name == id && inventory.items[i].count > 0)
            {
                // The entry stays in the list at zero; it is not removed when it runs out.
                inventory.items[i].count = inventory.items[i].count - 1;
                Player[] players = FindObjectsOfType<Player>();
                foreach (Player player in players)
                {
                    // A player qualifies through either network ownership or the mainPlayer flag.
                    // If several Player objects qualify, each receives its own freshly built item
                    // while the stack still drops by only one.
                    if (player.photonView.isMine || player.player.mainPlayer)
                    {
                        Debug.Log("Inside Consume - Adding item to player inventory - " + inventory.items[i].name);
                        player.AddItemToInventory(BuildInventoryItem(inventory.items[i].name), true);
                    }
                }
                // Returns after the first usable stack, so at most one unit is taken per call.
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the live object, not a copy, so edits made through it bypass AddItemToInventory's
    /// merging and the UI refresh.
    /// </summary>
    public XBLInventory GetInventory()
    {
        return inventory;
    }

    /// <summary>
    /// Maps a stock id to the bundle given to a player: the same id with a fixed count per id. For
    /// example, id 2 gives 45, id 16 gives 60, and ids 3 to 7 and 10 give 1. An id with no case
    /// returns a new InventoryItem whose fields this method leaves unset.
    /// </summary>
    private InventoryItem BuildInventoryItem(int id)
    {
        InventoryItem item = new InventoryItem();
        switch (id)
        {
            case 1:
                item.name = 1;
                item.count = 15;
                break;
            case 28:
                item.name = 28;
                item.count = 9;
                break;
            case 31:
                item.name = 31;
                item.count = 23;
                break;
            case 32:
                item.name = 32;
                item.count = 4;
                break;
            case 11:
                item.name = 11;
                item.count = 6;
                break;
            case 34:
                item.name = 34;
                item.count = 5;
                break;
            case 8:
                item.name = 8;
                item.count = 8;
                break;
            case 15:
                item.name = 15;
                item.count = 20;
                break;
            case 35:
                item.name = 35;
                item.count = 10;
                break;
            case 17:
                item.name = 17;
                item.count = 20;
                break;
            case 29:
                item.name = 29;
                item.count = 10;
                break;
            case 30:
                item.name = 30;
                item.count = 10;
                break;
            case 36:
                item.name = 36;
                item.count = 6;
                break;
            case 37:
                item.name = 37;
                item.count = 3;
                break;
            case 2:
                item.name = 2;
                item.count = 45;
                break;
            case 9:
                item.name = 9;
                item.count = 10;
                break;
            case 16:
                item.name = 16;
                item.count = 60;
                break;
            case 12:
                item.name = 12;
                item.count = 6;
                break;
            case 38:
                item.name = 38;
                item.count = 6;
                break;
            case 3:
                item.name = 3;
                item.count = 1;
                break;
            case 4:
                item.name = 4;
                item.count = 1;
                break;
            case 5:
                item.name = 5;
                item.count = 1;
                break;
            case 6:
                item.name = 6;
                item.count = 1;
                break;
            case 7:
                item.name = 7;
                item.count = 1;
                break;
            case 10:
                item.name = 10;
                item.count = 1;
                break;
        }

        return item;
    }
}
