/*
 * Leaves a Button interactable only when every stat in stats reaches the minimum at the same index
 * in values, read through SteamStatsAndAchievements. Debug builds return at once and keep the
 * button as configured, and a missing stats object also leaves it interactable.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatRequiredToEnable : MonoBehaviour {

    GameManager gameManager;
    public int[] stats;
    public int[] values;
    SteamStatsAndAchievements steamStats;
	// Use this for initialization
	void Start () {

        if (Debug.isDebugBuild)
        {
            return;
        }

        gameManager = FindObjectOfType<GameManager>();

        Button b = GetComponent<Button>();
        b.interactable = true;
        GameObject StatsAndAchievements = GameObject.Find("SteamStatsAndAchievements");
        if (StatsAndAchievements != null)
        {
            steamStats = StatsAndAchievements.GetComponent<SteamStatsAndAchievements>();

            // values must have at least as many entries as stats; the first shortfall disables the
            // button and ends the loop.
            for(int i = 0; i< stats.Length; i++)
            {
                if(steamStats.GetStatValue(stats[i]) < values[i])
                {
                    b.interactable = false;
                    break;
                }
            }
        }

    }
}
