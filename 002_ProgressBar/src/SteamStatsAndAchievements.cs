/*
 * Keeps a local copy of the game's Steam user stats, turns those counters into achievement unlocks
 * and writes them back to Steam. OnEnable registers the Steam callbacks. Update asks Steam for the
 * current stats until the request is accepted, and OnUserStatsReceived then fills the cached
 * counters and unlock flags and marks them valid. After that, each frame Update checks every
 * still-locked achievement against its counter. When m_bStoreStats has been set by IncrementStat
 * or UnlockAchievement, Update sends all counters and calls StoreStats, trying again next frame if
 * that call fails. GetStatValue and the GetAch methods give other code read access to the cached
 * values.
 */
using UnityEngine;
using Steamworks;

//-----------------------------------------------------------------------------
// Purpose: Manages the tracking of Stats and Achievements sent to Steam Userdata
//-----------------------------------------------------------------------------
public class SteamStatsAndAchievements : MonoBehaviour
{
	//-----------------------------------------------------------------------------
	// Purpose: Used to associate Steam data for the application we're running.
	//-----------------------------------------------------------------------------
	private CGameID m_GameID;

	//-----------------------------------------------------------------------------
	// Purpose: Whether Stats are loaded and ready for modification
	//-----------------------------------------------------------------------------
	private bool m_bRequestedStats;
	/// <summary>
	/// Set only in OnUserStatsReceived after a successful load, and cleared again by OnEnable and
	/// the editor reset keys. While it is false, Update does no achievement checks and no stat
	/// writes.
	/// </summary>
	private bool m_bStatsValid;

	//-----------------------------------------------------------------------------
	// Purpose: Buffer Stat Set Commands
	//-----------------------------------------------------------------------------
	private bool m_bStoreStats;

	//-----------------------------------------------------------------------------
	// Purpose: Cached Stat and Achievement variables here for when necessary
	//-----------------------------------------------------------------------------
	private int m_nAllKills;
	/// <summary>
	/// Like m_nAllKills above, each of these counters mirrors one Steam stat. OnUserStatsReceived
	/// replaces them with Steam's values, IncrementStat adds to them, and Update writes them back
	/// under the same names.
	/// </summary>
	private int m_nScenariosCleared;
	private int m_nScenariosFailed;
	private int m_nZombieKills;
	private int m_nBruteKills;
	private int m_nHoundKills;
	private int m_nMonstrosityKills;
	private int m_nTotalFire;
	private int m_nTotalFireHit;
	/// <summary>
	/// Loaded from Steam and raised by IncrementStat. The value Update writes under TOTAL_FIRE_MISS
	/// is computed from m_nTotalFire and m_nTotalFireHit instead of being taken from this field.
	/// </summary>
	private int m_nTotalFireMiss;
	private int m_nHealUsed;
	private int m_nPuzzleUsed;
	private int m_nTotalDeaths;
	private int m_nTutorialClear;
	private int m_nOutbreakClear;
	private int m_nChasmalClear;
	private int m_nMiasmaClear;
	private int m_nEnkindleClear;
	private int m_nNormalClears;
	private int m_nHardClears;
	private int m_nBiohazardClears;
	private int m_nPacifismClears;
	private int m_nTotalCritical;
	private int m_nAllScnClear;
	/// <summary>
	/// Only ever raised by addition through IncrementStat. The wave achievements in Update compare
	/// it with thresholds one above the wave count named in their display text.
	/// </summary>
	private int m_nMaxWave;
	private int m_nBarBuilt;
	private int m_nOnBuy;

	//-----------------------------------------------------------------------------
	// Purpose: Game state
	//-----------------------------------------------------------------------------
	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	/// <summary>
	/// Handles for the three Steam callbacks created in OnEnable. Each one routes one kind of Steam
	/// result to its handler further down.
	/// </summary>
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;

	// Our current list of Stats
	public Stat_t[] m_Stats =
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
		new Stat_t(Stats.STAT_BAR_BUILT, "Barricades Built", "Barricades built across all modes."),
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
		new Stat_t(Stats.STAT_ON_BUY, "Onslaught Purchases", "Equipment purchased across all Onslaught scenarios.")
	};

	// Our achievement list
	private Achievement_t[] m_Achievements =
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
		new Achievement_t(Achievement.BUY_TWOHUNDRED, "Black Friday", "Purchased 200 pieces of equipment in Onslaught.")
	};

	/// <summary>
	/// Unity runs this once, after OnEnable has already tried to register the callbacks.
	/// </summary>
	void Start()
	{
		if (!SteamManager.Initialized)
		{
			// Application.Quit has no effect in the editor. The return is what keeps the object
			// from being carried across scenes there.
			Application.Quit();
			return;
		}

		// Kept across scene loads so the counters, flags and callback registrations stay alive for
		// the whole session.
		DontDestroyOnLoad(this.gameObject);

		Debug.Log("SteamStatsAndAchievements :: Start() - Script loaded and will be used.");
	}

	/// <summary>
	/// Runs every time the component is enabled, including after an editor assembly reload. The
	/// callbacks are therefore created again and the request-and-load cycle starts over.
	/// </summary>
	private void OnEnable()
	{
		// Without Steam no callbacks are registered and m_GameID keeps its default value. Update
		// returns early in that case as well.
		if (!SteamManager.Initialized)
			return;

		// Cache the GameID for use in the Callbacks
		m_GameID = new CGameID(SteamUtils.GetAppID());

		// Set up Callbacks
		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

		// These need to be reset to get the stats upon an Assembly reload in the Editor.
		m_bRequestedStats = false;
		m_bStatsValid = false;
	}

	//-----------------------------------------------------------------------------
	// Purpose: Update is called once per frame
	//-----------------------------------------------------------------------------
	private void Update()
	{
		// Every Steam call further down needs the Steam API to be running, so the whole frame is
		// skipped without it.
		if (!SteamManager.Initialized)
			return;

		// Reset the stats in the editor.
		if (Application.isEditor)
		{
			// Editor-only shortcuts. F10 resets the stats on Steam, and F11 resets both stats and
			// achievements. Both clear the two flags so that the next frame requests a fresh copy
			// from Steam.
			if (Input.GetKeyDown(KeyCode.F10))
			{
				Debug.Log("Resetting all stats only.");
				m_bStatsValid = false;
				m_bRequestedStats = false;
				SteamUserStats.ResetAllStats(false);
				return;
			}
			else if (Input.GetKeyDown(KeyCode.F11))
			{
				Debug.Log("Resetting all achievements and stats.");
				m_bStatsValid = false;
				m_bRequestedStats = false;
				SteamUserStats.ResetAllStats(true);
				return;
			}
		}

		// The request is made here, but its result arrives later through OnUserStatsReceived. A
		// false return leaves the flag false, so the next frame asks again.
		if (!m_bRequestedStats)
		{
			// Is Steam loaded? If not we can't get stats.
			if (!SteamManager.Initialized)
			{
				m_bRequestedStats = true;
				return;
			}

			// Request user stats.
			bool bSuccess = SteamUserStats.RequestCurrentStats();

			// This function should only return false if we weren't logged in, and we already checked that.
			// But handle it being false again anyway, just ask again later.
			m_bRequestedStats = bSuccess;
		}

		// Nothing is checked or stored until Steam's values have been loaded. Counters raised by
		// IncrementStat before then stay local and are replaced when the load arrives.
		if (!m_bStatsValid)
			return;

		// Evaluate achievements
		foreach (Achievement_t achievement in m_Achievements)
		{
			// Unlocked entries are skipped, so each achievement is unlocked at most once per load.
			// UnlockAchievement sets the flag during this same loop.
			if (achievement.m_bAchieved)
				continue;

			// Get Achievements
			switch (achievement.m_eAchievementID)
			{
				// Thresholds use > 0 or >=, so a counter that jumps past several thresholds in one
				// frame unlocks all of them in this pass. For example, m_nAllKills going from 19
				// to 120 unlocks TWENTY_KILLS and HUNDRED_KILLS together.
				case Achievement.FIRST_KILL:
					if (m_nAllKills > 0)
					{
						Debug.Log(m_nAllKills);
						UnlockAchievement(achievement);
					}
					break;
					
				case Achievement.TWENTY_KILLS:
					if (m_nAllKills >= 20)
					{
						Debug.Log(m_nAllKills);
						UnlockAchievement(achievement);
					}
					break;

				case Achievement.HUNDRED_KILLS:
					if (m_nAllKills >= 100)
					{
						Debug.Log(m_nAllKills);
						UnlockAchievement(achievement);
					}
					break;

				case Achievement.THOUSAND_KILLS:
					if (m_nAllKills >= 1000)
					{
						Debug.Log(m_nAllKills);
						UnlockAchievement(achievement);
					}
					break;

				case Achievement.TWENTY_HEALS:
					if (m_nHealUsed >= 20)
					{
						Debug.Log(m_nHealUsed);
						UnlockAchievement(achievement);
					}
					break;

				case Achievement.TWOHUNDRED_HEALS:
					if (m_nHealUsed >= 200)
						UnlockAchievement(achievement);
					break;

				case Achievement.FIRST_CLEAR:
					if (m_nScenariosCleared > 0)
						UnlockAchievement(achievement);
					break;

				case Achievement.TEN_CLEARS:
					if (m_nScenariosCleared >= 10)
						UnlockAchievement(achievement);
					break;

				case Achievement.HUNDRED_CLEARS:
					if (m_nScenariosCleared >= 100)
						UnlockAchievement(achievement);
					break;

				case Achievement.FIRST_HEAL:
					if (m_nHealUsed > 0)
						UnlockAchievement(achievement);
					break;

				case Achievement.TUTORIAL_CLEAR:
					if (m_nTutorialClear > 0)
						UnlockAchievement(achievement);
					break;

				case Achievement.OUTBREAK_CLEAR:
					if (m_nOutbreakClear > 0)
						UnlockAchievement(achievement);
					break;

				case Achievement.FIRST_PUZZLE:
					if (m_nPuzzleUsed > 0)
						UnlockAchievement(achievement);
					break;

				case Achievement.HUNDRED_PUZZLES:
					if (m_nPuzzleUsed >= 100)
						UnlockAchievement(achievement);
					break;

				case Achievement.CHASMAL_CLEAR:
					if (m_nChasmalClear > 0)
						UnlockAchievement(achievement);
					break;

				case Achievement.MIASMA_CLEAR:
					if (m_nMiasmaClear > 0)
						UnlockAchievement(achievement);
					break;

				case Achievement.ENKINDLE_CLEAR:
					if (m_nEnkindleClear > 0)
						UnlockAchievement(achievement);
					break;

				case Achievement.NORMAL_WIN:
					// NORMAL_WIN needs 5 clears and HARD_WIN needs 3. BIOHAZARD_WIN and
					// PACIFIST_WIN unlock on the first clear counted.
					if (m_nNormalClears >= 5)
						UnlockAchievement(achievement);
					break;

				case Achievement.HARD_WIN:
					if (m_nHardClears >= 3)
						UnlockAchievement(achievement);
					break;

				case Achievement.BIOHAZARD_WIN:
					if (m_nBiohazardClears >= 1)
						UnlockAchievement(achievement);
					break;

				case Achievement.PACIFIST_WIN:
					if (m_nPacifismClears >= 1)
						UnlockAchievement(achievement);
					break;

				case Achievement.MARKSMAN:
					if (m_nTotalCritical >= 10)
						UnlockAchievement(achievement);
					break;

				case Achievement.ALL_SCENARIOS_CLEAR:
					// Reads its own counter instead of the per-scenario counters above, so it
					// unlocks as soon as m_nAllScnClear has been raised once.
					if (m_nAllScnClear >= 1)
						UnlockAchievement(achievement);
					break;

				case Achievement.FIRST_WAVE:
					// Wave thresholds sit one above the count in the display text: FIRST_WAVE
					// needs m_nMaxWave of 2, FIFTH_WAVE needs 6 and THIRTY_WAVE needs 31.
					if (m_nMaxWave >= 2)
						UnlockAchievement(achievement);
					break;
					
				case Achievement.FIFTH_WAVE:
					if (m_nMaxWave >= 6)
						UnlockAchievement(achievement);
					break;

				case Achievement.TENTH_WAVE:
					if (m_nMaxWave >= 11)
						UnlockAchievement(achievement);
					break;

				case Achievement.FIFTEENTH_WAVE:
					if (m_nMaxWave >= 16)
						UnlockAchievement(achievement);
					break;

				case Achievement.TWENTY_WAVE:
					if (m_nMaxWave >= 21)
						UnlockAchievement(achievement);
					break;
					
				case Achievement.TWENTYFIFTH_WAVE:
					if (m_nMaxWave >= 26)
						UnlockAchievement(achievement);
					break;

				case Achievement.THIRTY_WAVE:
					if (m_nMaxWave >= 31)
						UnlockAchievement(achievement);
					break;

				case Achievement.BAR_SINGLE:
					if (m_nBarBuilt >= 1)
						UnlockAchievement(achievement);
					break;

				case Achievement.BAR_TEN:
					if (m_nBarBuilt >= 10)
						UnlockAchievement(achievement);
					break;

				case Achievement.BAR_FIFTY:
					if (m_nBarBuilt >= 50)
						UnlockAchievement(achievement);
					break;

				case Achievement.BAR_HUNDRED:
					if (m_nBarBuilt >= 100)
						UnlockAchievement(achievement);
					break;

				case Achievement.BUY_SINGLE:
					if (m_nOnBuy >= 1)
						UnlockAchievement(achievement);
					break;
					
				case Achievement.BUY_TWENTY:
					if (m_nOnBuy >= 20)
						UnlockAchievement(achievement);
					break;
					
				case Achievement.BUY_HUNDRED:
					if (m_nOnBuy >= 100)
						UnlockAchievement(achievement);
					break;
					
				case Achievement.BUY_TWOHUNDRED:
					if (m_nOnBuy >= 200)
						UnlockAchievement(achievement);
					break;

				case Achievement.FIRST_DEATH:
					if (m_nTotalDeaths >= 1)
						UnlockAchievement(achievement);
					break;
			}
		}

		// Store stats in the Steam database if necessary
		if (m_bStoreStats)
		{
			// Wrap stat values here
			SteamUserStats.SetStat("ALL_KILLS", m_nAllKills);
			// Every counter is sent on each store, not only the ones that changed. The names match
			// those OnUserStatsReceived reads, so a reload returns what was written here.
			SteamUserStats.SetStat("SCENARIOS_CLEARED", m_nScenariosCleared);
			SteamUserStats.SetStat("SCENARIOS_FAILED", m_nScenariosFailed);
			SteamUserStats.SetStat("ZOMBIE_KILLS", m_nZombieKills);
			SteamUserStats.SetStat("BRUTE_KILLS", m_nBruteKills);
			SteamUserStats.SetStat("HOUND_KILLS", m_nHoundKills);
			SteamUserStats.SetStat("MONSTROSITY_KILLS", m_nMonstrosityKills);
			SteamUserStats.SetStat("TOTAL_FIRE", m_nTotalFire);
			SteamUserStats.SetStat("TOTAL_FIRE_HIT", m_nTotalFireHit);
			// The miss count sent is derived rather than read from m_nTotalFireMiss. With 50
			// attacks and 42 hits, 8 is written.
			SteamUserStats.SetStat("TOTAL_FIRE_MISS", m_nTotalFire - m_nTotalFireHit);
			SteamUserStats.SetStat("HEAL_USED", m_nHealUsed);
			SteamUserStats.SetStat("PUZZLE_USED", m_nPuzzleUsed);
			SteamUserStats.SetStat("TOTAL_DEATHS", m_nTotalDeaths);
			SteamUserStats.SetStat("TUTORIAL_CLEARS", m_nTutorialClear);
			SteamUserStats.SetStat("OUTBREAK_CLEARS", m_nOutbreakClear);
			SteamUserStats.SetStat("CHASMAL_CLEARS", m_nChasmalClear);
			SteamUserStats.SetStat("MIASMA_CLEARS", m_nMiasmaClear);
			SteamUserStats.SetStat("ENKINDLE_CLEARS", m_nEnkindleClear);
			SteamUserStats.SetStat("NORMAL_CLEARS", m_nNormalClears);
			SteamUserStats.SetStat("HARD_CLEARS", m_nHardClears);
			SteamUserStats.SetStat("BIOHAZARD_CLEARS", m_nBiohazardClears);
			SteamUserStats.SetStat("PACIFISM_CLEARS", m_nPacifismClears);
			SteamUserStats.SetStat("TOTAL_CRITICAL", m_nTotalCritical);
			SteamUserStats.SetStat("ALL_SCN_CLEAR", m_nAllScnClear);
			SteamUserStats.SetStat("MAX_WAVE", m_nMaxWave);
			SteamUserStats.SetStat("BAR_BUILT", m_nBarBuilt);
			SteamUserStats.SetStat("ON_BUY", m_nOnBuy);
			
			// Store stats in the Steam database and if it fails, try again next update.
			bool bSuccess = SteamUserStats.StoreStats();

			// If StoreStats fails, the flag stays set and the whole block, including every SetStat
			// call, runs again next frame. A true result only means the upload was started; its
			// outcome comes back through OnUserStatsStored.
			m_bStoreStats = !bSuccess;
		}
	}

	/// <summary>
	/// Adds inc to the counter picked by stat. If pushUpdate is true, it also queues a store, which
	/// the next Update sends after its achievement checks.
	/// </summary>
	public void IncrementStat(int stat, int inc = 1, bool pushUpdate = true)
	{
		// Zero and negative amounts are ignored, so counters only grow through this method. A call
		// with inc of 0 does not set the store flag either.
		if (inc <= 0) return;

		switch (stat)
		{
			case Stats.STAT_ALL_KILLS:
				m_nAllKills += inc;
				break;

			case Stats.STAT_SCENARIOS_CLEARED:
				m_nScenariosCleared += inc;
				break;

			case Stats.STAT_SCENARIOS_FAILED:
				m_nScenariosFailed += inc;
				break;

			case Stats.STAT_ZOMBIE_KILLS:
				m_nZombieKills += inc;
				break;

			case Stats.STAT_BRUTE_KILLS:
				m_nBruteKills += inc;
				break;

			case Stats.STAT_HOUND_KILLS:
				m_nHoundKills += inc;
				break;

			case Stats.STAT_MONSTROSITY_KILLS:
				m_nMonstrosityKills += inc;
				break;

			case Stats.STAT_TOTAL_FIRE:
				m_nTotalFire += inc;
				break;

			case Stats.STAT_TOTAL_FIRE_HIT:
				m_nTotalFireHit += inc;
				break;

			case Stats.STAT_TOTAL_FIRE_MISS:
				m_nTotalFireMiss += inc;
				break;

			case Stats.STAT_HEAL_USED:
				m_nHealUsed += inc;
				break;

			case Stats.STAT_PUZZLE_USED:
				m_nPuzzleUsed += inc;
				break;

			case Stats.STAT_TOTAL_DEATHS:
				m_nTotalDeaths += inc;
				break;

			case Stats.STAT_TUTORIAL_CLEAR:
				m_nTutorialClear += inc;
				break;

			case Stats.STAT_OUTBREAK_CLEAR:
				m_nOutbreakClear += inc;
				break;

			case Stats.STAT_CHASMAL_CLEAR:
				m_nChasmalClear += inc;
				break;

			case Stats.STAT_MIASMA_CLEAR:
				m_nMiasmaClear += inc;
				break;

			case Stats.STAT_ENKINDLE_CLEAR:
				m_nEnkindleClear += inc;
				break;

			case Stats.STAT_NORMAL_CLEARS:
				m_nNormalClears += inc;
				break;

			case Stats.STAT_HARD_CLEARS:
				m_nHardClears += inc;
				break;

			case Stats.STAT_BIOHAZARD_CLEARS:
				m_nBiohazardClears += inc;
				break;

			case Stats.STAT_PACIFISM_CLEARS:
				m_nPacifismClears += inc;
				break;

			case Stats.STAT_TOTAL_CRITICAL:
				m_nTotalCritical += inc;
				break;

			case Stats.STAT_ALL_SCN_CLEAR:
				m_nAllScnClear += inc;
				break;

			// Like every other case, this adds rather than keeps a maximum. An m_nMaxWave of 3
			// with inc 2 becomes 5.
			case Stats.STAT_MAX_WAVE:
				m_nMaxWave += inc;
				break;

			case Stats.STAT_BAR_BUILT:
				m_nBarBuilt += inc;
				break;

			case Stats.STAT_ON_BUY:
				m_nOnBuy += inc;
				break;
			
			// An unknown stat id changes no counter, but the store flag below is still set when
			// pushUpdate is true.
			default:
				break;
		}

		// pushUpdate can only set the flag, never clear it. A false here leaves in place a store
		// already queued by an earlier call or unlock.
		if (!m_bStoreStats)
			m_bStoreStats = pushUpdate;
	}

	//-----------------------------------------------------------------------------
	// Purpose: Unlock this achievement
	//-----------------------------------------------------------------------------
	private void UnlockAchievement(Achievement_t achievement)
	{
		// The enum member's name, from ToString, is used as the Steam API name. Each Achievement
		// member therefore has to match the name registered for the app.
		Debug.Log("Achievement Unlocked! - " + achievement.m_strName);

		// Setting this first makes Update's loop skip the entry from now on. SetAchievement only
		// changes Steam's local state, so the store flag is set for StoreStats at the end of the
		// same Update to upload it.
		achievement.m_bAchieved = true;

		// mark it down
		SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());

		// Store stats end of frame
		m_bStoreStats = true;
	}

	//-----------------------------------------------------------------------------
	// Purpose: We have stats data from Steam. It is authoritative, so update
	//			our data with those results now.
	//-----------------------------------------------------------------------------
	private void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		// Called by Steam once RequestCurrentStats completes, and called directly by
		// OnUserStatsStored after a rejected store. Both paths replace every cached value with
		// Steam's.
		if (!SteamManager.Initialized)
			return;

		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("Received stats and achievements from Steam\n");

				// From the next Update onward, this enables the achievement checks and the stat
				// writes.
				m_bStatsValid = true;

				// load achievements
				foreach (Achievement_t ach in m_Achievements)
				{
					// GetAchievement writes straight into the entry's m_bAchieved, so Steam's
					// unlock state replaces the local flag. Passing a field of a foreach variable
					// as out only compiles because Achievement_t is a class, so the change stays
					// in the array.
					bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
					if (ret)
					{
						// When Steam knows the achievement, its display name and description
						// replace the built-in strings, and GetAchName and GetAchDesc return them
						// from then on. When the lookup fails, the built-in strings stay.
						ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
						ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
					}
					else
					{
						Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?");
					}
				}

				// load stats
				SteamUserStats.GetStat("ALL_KILLS", out m_nAllKills);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - All Kills: " + m_nAllKills);
				
				// Like the ALL_KILLS read above, the bool returned by each GetStat is not checked.
				// These names must match the stats registered for the app and the SetStat names
				// used in Update.
				SteamUserStats.GetStat("SCENARIOS_CLEARED", out m_nScenariosCleared);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Scenarios Cleared: " + m_nScenariosCleared);

				SteamUserStats.GetStat("SCENARIOS_FAILED", out m_nScenariosFailed);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Scenarios Failed: " + m_nScenariosFailed);

				SteamUserStats.GetStat("ZOMBIE_KILLS", out m_nZombieKills);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Zombie Kills: " + m_nZombieKills);

				SteamUserStats.GetStat("BRUTE_KILLS", out m_nBruteKills);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Brute Kills: " + m_nBruteKills);

				SteamUserStats.GetStat("HOUND_KILLS", out m_nHoundKills);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Hound Kills: " + m_nHoundKills);

				SteamUserStats.GetStat("MONSTROSITY_KILLS", out m_nMonstrosityKills);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Monstrosity Kills: " + m_nMonstrosityKills);

				SteamUserStats.GetStat("TOTAL_FIRE", out m_nTotalFire);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Total Fire: " + m_nTotalFire);

				SteamUserStats.GetStat("TOTAL_FIRE_HIT", out m_nTotalFireHit);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Total Fire Hit: " + m_nTotalFireHit);

				// Read back as it was last stored, which after a store from Update is total
				// attacks minus hits.
				SteamUserStats.GetStat("TOTAL_FIRE_MISS", out m_nTotalFireMiss);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Total Fire Miss: " + m_nTotalFireMiss);

				SteamUserStats.GetStat("HEAL_USED", out m_nHealUsed);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Heal Used: " + m_nHealUsed);

				SteamUserStats.GetStat("PUZZLE_USED", out m_nPuzzleUsed);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Puzzle Used: " + m_nPuzzleUsed);

				SteamUserStats.GetStat("TOTAL_DEATHS", out m_nTotalDeaths);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Total Deaths: " + m_nTotalDeaths);

				SteamUserStats.GetStat("TUTORIAL_CLEARS", out m_nTutorialClear);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Tutorial Clears: " + m_nTutorialClear);

				SteamUserStats.GetStat("OUTBREAK_CLEARS", out m_nOutbreakClear);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Outbreak Clears: " + m_nOutbreakClear);

				SteamUserStats.GetStat("CHASMAL_CLEARS", out m_nChasmalClear);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Chasmal Clears: " + m_nChasmalClear);

				SteamUserStats.GetStat("MIASMA_CLEARS", out m_nMiasmaClear);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Miasma Clears: " + m_nMiasmaClear);

				SteamUserStats.GetStat("ENKINDLE_CLEARS", out m_nEnkindleClear);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Enkindle Clears: " + m_nEnkindleClear);

				SteamUserStats.GetStat("NORMAL_CLEARS", out m_nNormalClears);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Normal Clears: " + m_nNormalClears);
			
				SteamUserStats.GetStat("HARD_CLEARS", out m_nHardClears);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Hard Clears: " + m_nHardClears);

				SteamUserStats.GetStat("BIOHAZARD_CLEARS", out m_nBiohazardClears);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Biohazard Clears: " + m_nBiohazardClears);

				SteamUserStats.GetStat("PACIFISM_CLEARS", out m_nPacifismClears);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Pacifism Clears: " + m_nPacifismClears);

				SteamUserStats.GetStat("TOTAL_CRITICAL", out m_nTotalCritical);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Total Criticals: " + m_nTotalCritical);

				SteamUserStats.GetStat("ALL_SCN_CLEAR", out m_nAllScnClear);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - All Scenarios Clear: " + m_nAllScnClear);

				SteamUserStats.GetStat("MAX_WAVE", out m_nMaxWave);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Max Wave: " + m_nMaxWave);

				SteamUserStats.GetStat("BAR_BUILT", out m_nBarBuilt);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Barricades Built: " + m_nBarBuilt);

				SteamUserStats.GetStat("ON_BUY", out m_nOnBuy);
				Debug.Log("SteamStatsAndAchievements :: OnUserStatsReceived() - Onslaught Purchases: " + m_nOnBuy);
			}
			else
			{
				// A failed load is only logged; m_bStatsValid keeps its previous value.
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: Our stats data was stored!
	//-----------------------------------------------------------------------------
	private void OnUserStatsStored(UserStatsStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			// Only the invalid-parameter case changes any state. Success and other failures are
			// just logged, and m_bStoreStats was already cleared in Update when StoreStats
			// returned true.
			if (EResult.k_EResultOK == pCallback.m_eResult)
			{
				Debug.Log("StoreStats - success");
			}
			else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
			{
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log("StoreStats - some failed to validate");
				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callback = new UserStatsReceived_t();
				// The built callback carries this game's ID and an OK result, so it passes both
				// checks in OnUserStatsReceived. That method then reloads every counter and unlock
				// flag, replacing the local values Steam rejected.
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = (ulong)m_GameID;
				OnUserStatsReceived(callback);
			}
			else
			{
				Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: An achievement was stored
	//-----------------------------------------------------------------------------
	private void OnAchievementStored(UserAchievementStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong) m_GameID == pCallback.m_nGameID)
		{
			// A maximum progress of zero marks a full unlock. A non-zero maximum is a progress
			// report carrying the current and maximum values.
			if (0 == pCallback.m_nMaxProgress)
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			}
			else
			{
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}
	/// <summary>
	/// Returns the cached counter for a Stats id. This includes local increments not yet stored;
	/// before the first load it holds only what IncrementStat has added.
	/// </summary>
	public int GetStatValue(int id)
	{
		// Unknown ids fall through to 0, the same result as a counter that really is zero, so
		// callers cannot tell the two apart.
		int returnVal = 0;
		switch (id)
		{
			case Stats.STAT_ALL_KILLS:
				returnVal = m_nAllKills;
				break;
				
			case Stats.STAT_SCENARIOS_CLEARED:
				returnVal = m_nScenariosCleared;
				break;

			case Stats.STAT_SCENARIOS_FAILED:
				returnVal = m_nScenariosFailed;
				break;

			case Stats.STAT_ZOMBIE_KILLS:
				returnVal = m_nZombieKills;
				break;

			case Stats.STAT_BRUTE_KILLS:
				returnVal = m_nBruteKills;
				break;

			case Stats.STAT_HOUND_KILLS:
				returnVal = m_nHoundKills;
				break;

			case Stats.STAT_MONSTROSITY_KILLS:
				returnVal = m_nMonstrosityKills;
				break;

			case Stats.STAT_TOTAL_FIRE:
				returnVal = m_nTotalFire;
				break;

			case Stats.STAT_TOTAL_FIRE_HIT:
				returnVal = m_nTotalFireHit;
				break;

			case Stats.STAT_TOTAL_FIRE_MISS:
				// Returns the field as loaded or incremented, which can differ from the derived
				// miss count Update writes to Steam until the next reload.
				returnVal = m_nTotalFireMiss;
				break;

			case Stats.STAT_HEAL_USED:
				returnVal = m_nHealUsed;
				break;

			case Stats.STAT_PUZZLE_USED:
				returnVal = m_nPuzzleUsed;
				break;

			case Stats.STAT_TOTAL_DEATHS:
				returnVal = m_nTotalDeaths;
				break;

			case Stats.STAT_TUTORIAL_CLEAR:
				returnVal = m_nTutorialClear;
				break;

			case Stats.STAT_OUTBREAK_CLEAR:
				returnVal = m_nOutbreakClear;
				break;

			case Stats.STAT_CHASMAL_CLEAR:
				returnVal = m_nChasmalClear;
				break;

			case Stats.STAT_MIASMA_CLEAR:
				returnVal = m_nMiasmaClear;
				break;

			case Stats.STAT_ENKINDLE_CLEAR:
				returnVal = m_nEnkindleClear;
				break;

			case Stats.STAT_NORMAL_CLEARS:
				returnVal = m_nNormalClears;
				break;

			case Stats.STAT_HARD_CLEARS:
				returnVal = m_nHardClears;
				break;

			case Stats.STAT_BIOHAZARD_CLEARS:
				returnVal = m_nBiohazardClears;
				break;

			case Stats.STAT_PACIFISM_CLEARS:
				returnVal = m_nPacifismClears;
				break;

			case Stats.STAT_TOTAL_CRITICAL:
				returnVal = m_nTotalCritical;
				break;

			case Stats.STAT_ALL_SCN_CLEAR:
				returnVal = m_nAllScnClear;
				break;

			case Stats.STAT_MAX_WAVE:
				returnVal = m_nMaxWave;
				break;

			case Stats.STAT_BAR_BUILT:
				returnVal = m_nBarBuilt;
				break;

			case Stats.STAT_ON_BUY:
				returnVal = m_nOnBuy;
				break;
			
			default:
				break;
		}
		return returnVal;
	}
	/// <summary>
	/// The number of entries in the local list, which also bounds the index taken by the three
	/// getters below.
	/// </summary>
	public int GetAchCount()
	{
		return m_Achievements.Length;
	}
	/// <summary>
	/// id is a position in m_Achievements, not an Achievement enum value; the two agree only where
	/// the enum's order matches the array's. Out-of-range ids give null.
	/// </summary>
	public string GetAchName(int id)
	{
		if (id < 0 || id >= m_Achievements.Length)
			return null;
		return m_Achievements[id].m_strName;
	}
	/// <summary>
	/// Same indexing as GetAchName. The text is the built-in description until a successful load
	/// replaces it with Steam's.
	/// </summary>
	public string GetAchDesc(int id)
	{
		if (id < 0 || id >= m_Achievements.Length)
			return null;
		return m_Achievements[id].m_strDescription;
	}
	/// <summary>
	/// Out-of-range ids report false, which looks the same as a locked achievement. The flag is the
	/// local copy, set by UnlockAchievement or loaded from Steam.
	/// </summary>
	public bool GetAchUnlocked(int id)
	{
		if (id < 0 || id >= m_Achievements.Length)
			return false;
		return m_Achievements[id].m_bAchieved;
	}
}
