/*
 * Declares integer stat IDs and two holder types: Stat_t pairs a numeric ID with a name and
 * description, and Achievement_t pairs an Achievement value with a name, description and an
 * achieved flag.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The IDs run without gaps from 0 to 26, 27 values in all, so each stat maps to its own integer.
/// </summary>
public class Stats
{
	public const int STAT_ALL_KILLS = 0;
	public const int STAT_SCENARIOS_CLEARED = 1;
	public const int STAT_SCENARIOS_FAILED = 2;
	public const int STAT_ZOMBIE_KILLS = 3;
	public const int STAT_BRUTE_KILLS = 4;
	public const int STAT_HOUND_KILLS = 5;
	public const int STAT_MONSTROSITY_KILLS = 6;
	public const int STAT_TOTAL_FIRE = 7;
	public const int STAT_TOTAL_FIRE_HIT = 8;
	public const int STAT_TOTAL_FIRE_MISS = 9;
	public const int STAT_HEAL_USED = 10;
	public const int STAT_PUZZLE_USED = 11;
	public const int STAT_TOTAL_DEATHS = 12;
	public const int STAT_TUTORIAL_CLEAR = 13;
	public const int STAT_OUTBREAK_CLEAR = 14;
	public const int STAT_CHASMAL_CLEAR = 15;
	public const int STAT_NORMAL_CLEARS = 16;
	public const int STAT_HARD_CLEARS = 17;
	public const int STAT_BIOHAZARD_CLEARS = 18;
	public const int STAT_PACIFISM_CLEARS = 19;
	public const int STAT_MIASMA_CLEAR = 20;
	public const int STAT_TOTAL_CRITICAL = 21;
	public const int STAT_ENKINDLE_CLEAR = 22;
	public const int STAT_ALL_SCN_CLEAR = 23;
	public const int STAT_MAX_WAVE = 24;
	public const int STAT_BAR_BUILT = 25;
	public const int STAT_ON_BUY = 26;
}

public class Stat_t
{
	public Stat_t(int id, string name, string desc)
	{
		// m_intName receives the numeric id, not a name string; the name goes into m_strName.
		m_intName = id;
		m_strName = name;
		m_strDescription = desc;
	}

	// For loading achievement data from Steam
	public int m_intName;
	public string m_strName;
	public string m_strDescription;
}

public class Achievement_t
{
	public Achievement_t(Achievement achievementID, string name, string desc)
	{
		m_eAchievementID = achievementID;
		m_strName = name;
		m_strDescription = desc;
		// Every new achievement starts unachieved, whatever its ID.
		m_bAchieved = false;
	}
	
	// For loading achievement data from Steam
	public Achievement m_eAchievementID;
	public string m_strName;
	public string m_strDescription;
	public bool m_bAchieved;
}
