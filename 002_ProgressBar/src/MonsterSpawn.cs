/*
 * Runs a networked enemy spawner. Start reads the game difficulty and may disable the object below
 * its threshold; otherwise it scales the per-tick spawn count by player count and difficulty.
 * Update does nothing until activeSpawning is set, either directly or through the
 * ChangeActiveState RPC when a player enters the trigger. It then builds the HUD text, runs
 * intermissions in the Lab, Sunken, Lyceum and Torrid scenes, and on the master client calls
 * SpawnEnemy repeatedly whenever spawnTimer expires. Wave numbers come from the deaths counter,
 * and EndSpawn destroys the spawner once its limit is reached.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class MonsterSpawn : MonoBehaviour
{
    /// <summary>
    /// Used by OnTriggerEnter2D to broadcast ChangeActiveState to every client.
    /// </summary>
    public PhotonView photonView;

	[Tooltip("The amount of time between monster spawns")]
	public float timeBetweenSpawns = 60f;

    [Tooltip("Is this spawn point actively spawning monsters?")]
    public bool activeSpawning;

	[Tooltip("The amount of monsters to spawn on each iteration")]
	public int monstersToSpawn = 1;

	[Tooltip("The amount of CONCURRENT monsters that can be spawned")]
	public int concurrentMonsters = 6;

    [Tooltip("List of potential monsters to spawn (Use enemy ids)")]
    public int[] monsterList;

    [Tooltip("The maximum # of monsters that can be spawned")]
    public int maxSpawns = -1;

    [Tooltip("Determines if additional monsters will spawn with increased player count")]
    public bool scaleWithMorePlayers = true;

    [Tooltip("Spawning is activated when player enters the bounding box")]
    public bool spawnOnEntry = false;

    [Tooltip("The difficulty (and above) that this spawner will work")]
    public int difficult;

    [Tooltip("The amount of monsters to scale up for each difficulty level")]
    public int scalePerDifficulty;

    [Tooltip("Potential spawn locations for the monsters.")]
    public GameObject[] spawnLocations;
    /// <summary>
    /// Index of the next location for sequential placement, wrapping to 0 at the end; Start picks a
    /// random first index when there is more than one location.
    /// </summary>
    private int spawnAt;

    [Tooltip("Determines if enemies spawn in order or just randomly at different spawn points")]
    public bool randomSpawn;

	[Tooltip("A list of game objects to destroy once the enemy meter is depleted")]
	public GameObject[] destroyOnSuccess;

    public bool displayOnHud = false;
    public bool displayWaveOnHud = false;
    public bool displayMoneyOnHud = false;

    /// <summary>
    /// When non-empty it becomes the first line of the HUD text.
    /// </summary>
    public string hudHeader = string.Empty;
    private UnityEngine.UI.Text hordeText;
    private UITextFader middleAlert;
    private UITextFader middleAlertTiny;

    /// <summary>
    /// Makes the end condition count deaths instead of spawns and enables the HUD block in Update.
    /// </summary>
    public bool isHorde = false;
    /// <summary>
    /// Makes SpawnEnemy choose from tier0 to tier8 by current wave instead of monsterList, and pass
    /// a per-wave level to InstantiateScenePrefab.
    /// </summary>
    public bool useAutoTierSpawns = false;
    /// <summary>
    /// Deaths per wave: wave = deaths / baseEnemiesInWave + 1, so with 10, deaths 0 to 9 is wave 1
    /// and 25 is wave 3. Must be above zero, since GetWave and GetRemainingEnemiesInWave divide by
    /// it.
    /// </summary>
    public int baseEnemiesInWave = 10;
    /// <summary>
    /// Nothing in this class changes deaths; the wave number, remaining counts and horde end check
    /// are all derived from it.
    /// </summary>
    public int deaths = 0;

    /// <summary>
    /// If non-empty, EndSpawn broadcasts it as the objective unless the game manager already shows
    /// that text.
    /// </summary>
    public string objectiveText = string.Empty;

	private float spawnTimer;
	/// <summary>
	/// Counts only successful SpawnEnemy calls; drives the non-horde end check and the cap inside
	/// each batch.
	/// </summary>
	private int numSpawns;

    /// <summary>
    /// One slot per concurrent enemy; a slot frees itself when its object is destroyed, because
    /// Unity compares destroyed objects equal to null.
    /// </summary>
    private GameObject[] currentSpawns;

    /// <summary>
    /// Refreshed on every SpawnEnemy call so players who joined or left are seen when a target is
    /// chosen.
    /// </summary>
    private Player[] playersComp;

    /// <summary>
    /// SpawnEnemy picks uniformly by index, so repeated ids raise a type's odds: ZombieSeek appears
    /// twice in tier3's seven entries, a 2/7 chance.
    /// </summary>
    private int[] tier0 = new int[] { EnemyTypes.ZombieHoundSeek, EnemyTypes.ZombieHoundSeekElectric, EnemyTypes.ZombieHoundSeekNormal };
    private int[] tier1 = new int[] { EnemyTypes.ZombieHoundSeekNormal, EnemyTypes.ZombieSeek, EnemyTypes.ZombieSeekPoison };
    private int[] tier2 = new int[] { EnemyTypes.ZombieHoundSeekElectric, EnemyTypes.ZombieHoundSeekNormal, EnemyTypes.ZombieSeek, EnemyTypes.ZombieSeekElectric, EnemyTypes.ZombieSeekBruteElectric };
    private int[] tier3 = new int[] { EnemyTypes.ZombieHoundSeek, EnemyTypes.ZombieHoundSeekNormal, EnemyTypes.ZombieSeek, EnemyTypes.ZombieSeek, EnemyTypes.ZombieSeekFire, EnemyTypes.ZombieSeekPoison, EnemyTypes.ZombieSeekBruteFire };
    private int[] tier4 = new int[] { EnemyTypes.ZombieSeekFire, EnemyTypes.ZombieSeek, EnemyTypes.ZombieSeekPoison, EnemyTypes.ZombieSeekPoison, EnemyTypes.ZombieSeekBrute, EnemyTypes.ZombieSeekStrong };
    private int[] tier5 = new int[] { EnemyTypes.ZombieSeekStrong, EnemyTypes.ZombieSeekPoison, EnemyTypes.ZombieSeekPoison, EnemyTypes.ZombieSeekBrute, EnemyTypes.ZombieSeekBruteFire, EnemyTypes.ZombieSeekMonstrosity };
    private int[] tier6 = new int[] { EnemyTypes.ZombieSeekStrong, EnemyTypes.ZombieSeekBrute, EnemyTypes.ZombieSeekMonstrosity, EnemyTypes.ZombieHoundSeekNormal, EnemyTypes.ZombieHoundSeek };
    private int[] tier7 = new int[] { EnemyTypes.ZombieSeekBrute, EnemyTypes.ZombieSeekMonstrosity };
    private int[] tier8 = new int[] { EnemyTypes.ZombieHoundSeek, EnemyTypes.ZombieHoundSeek, EnemyTypes.ZombieSeek, EnemyTypes.ZombieSeekStrong, EnemyTypes.ZombieSeekPoison, EnemyTypes.ZombieSeekStrong, EnemyTypes.ZombieSeekPoison, EnemyTypes.ZombieSeekFire, EnemyTypes.ZombieSeekElectric, EnemyTypes.ZombieSeekBrute, EnemyTypes.ZombieSeekBrute, EnemyTypes.ZombieSeekBrute, EnemyTypes.ZombieSeekMonstrosity, EnemyTypes.ZombieSeekMonstrosity, EnemyTypes.BruteUnkillableSeek, EnemyTypes.ZombieHoundSeekNormal, EnemyTypes.ZombieHoundSeekElectric, EnemyTypes.ZombieSeekBruteElectric, EnemyTypes.ZombieSeekBruteFire };

	/// <summary>
	/// While above zero, Update counts it down, spawns nothing and shows enemies remaining as N/A.
	/// </summary>
	private float intermissionTimer;
    /// <summary>
    /// Intermission length in seconds, used at scene start and again after each cleared wave.
    /// </summary>
    private const float INTERMISSION_TIME = 60f;

    /// <summary>
    /// Starts at 1, the wave GetWave computes at zero deaths, so the clear sequence does not fire
    /// on the first call.
    /// </summary>
    private int prevWave = 1;

    private AmbientRain ambientRain;

    private GameManager gameManager;

	void Start () {
		// Each named object must exist in the scene; if GameObject.Find returns null, the
		// GetComponent call on it throws.
		gameManager = GameObject.Find ("GameScripts").GetComponent<GameManager> ();
        hordeText = GameObject.Find("PlayerHordeText").GetComponent<UnityEngine.UI.Text>();
        middleAlert = GameObject.Find("PlayerMiddleAlertText").GetComponent<UITextFader>();
        middleAlertTiny = GameObject.Find("PlayerMiddleAlertTextTiny").GetComponent<UITextFader>();

        ambientRain = GameObject.Find("Sound - Ambient Rain").GetComponent<AmbientRain>();

        // Offline reads the local player's "dif" property and online the room's, so all clients in
        // a room compare against the same value.
        int difficulty = 0;

        if(PhotonNetwork.offlineMode)
        {
            int.TryParse(gameManager.GetPlayerProperty<int>("dif").ToString(), out difficulty);
        }
        else
        {
            int.TryParse(gameManager.GetRoomProperty<int>("dif").ToString(), out difficulty);
        }

        // Deactivating and returning skips the rest of Start, and an inactive object gets no
        // Update calls.
        if (difficulty != Difficulty.INVALID)
        {
            if(difficulty < difficult)
            {
                gameObject.SetActive(false);
                return;
            }
        }

        playersComp = GameObject.FindObjectsOfType<Player>();

        currentSpawns = new GameObject[concurrentMonsters];

        if(spawnLocations != null && spawnLocations.Length > 1)
        {
            // The integer Random.Range excludes its upper bound, so the index is 0 to Length-1.
            spawnAt = Random.Range(0, spawnLocations.Length);
        }

        // Example: 3 players, base 1 and scalePerDifficulty 2 with a difficulty passing both later
        // checks gives 1 + 2 + 2 + 2 = 7 per batch. Player counts outside 2 to 4 add nothing.
        if(scaleWithMorePlayers && PhotonNetwork.offlineMode == false && PhotonNetwork.inRoom)
        {
            if(PhotonNetwork.room.playerCount == 2)
            {
                monstersToSpawn++;
            }
            else if(PhotonNetwork.room.playerCount == 3)
            {
                monstersToSpawn += 2;
            }
            else if(PhotonNetwork.room.playerCount == 4)
            {
                monstersToSpawn += 3;
            }
        }

        if(gameManager.gameDifficulty != Difficulty.INVALID)
        {
            if(gameManager.gameDifficulty > Difficulty.NORMAL)
            {
                monstersToSpawn += scalePerDifficulty;
            }
        }

        if(gameManager.gameDifficulty != Difficulty.INVALID)
        {
            if(gameManager.gameDifficulty > Difficulty.HARD)
            {
                monstersToSpawn += scalePerDifficulty;
            }
        }

        // Onslaught scenes open with a full intermission instead of a spawn delay and lower the
        // rain; FadeVolumeIn restores it when the wave begins.
        if(IsOnslaught())
        {
            intermissionTimer = INTERMISSION_TIME;

            if (ambientRain != null)
            {
                ambientRain.volume = 0.08f;
                ambientRain.musicVolume = 0.6f;
            }
        }
        else
        {
            // Other scenes delay the first batch by 20 seconds offline and 25 online.
            if (PhotonNetwork.offlineMode)
            {
                spawnTimer = 20f;
                Debug.Log("<color=red>Offline mode awards 20 seconds of breathing room.</color>");
            }
            else
            {
                spawnTimer = 25f;
                Debug.Log("<color=red>Online mode awards 20 seconds of breathing room.</color>");
            }
        }

	}

    /// <summary>
    /// Derives the wave from deaths and, the first time it sees a new value, runs the wave-cleared
    /// sequence: alerts, bonus score, objective, sounds and intermission reset. On master or
    /// offline it also destroys every Zombie and sets a 2-second spawn timer. Update and SpawnEnemy
    /// both call it, so whichever runs first after deaths crosses a boundary triggers this.
    /// </summary>
    public int GetWave()
    {
        int wave = (deaths / baseEnemiesInWave) + 1;

        if(wave != prevWave)
        {
            // The bonus rises by 5 for every five waves and tops out at 23 from wave 31 on. Score
            // is 60 + wave × bonus, so reaching wave 7 gives 60 + 7 × 5 = 95 and wave 3 gives 60.
            int waveClearBonus = 0;

            if (wave < 6)
            {
                waveClearBonus = 0;
            }
            else if(wave < 11)
            {
                waveClearBonus = 5;
            }
            else if (wave < 16)
            {
                waveClearBonus = 10;
            }
            else if (wave < 21)
            {
                waveClearBonus = 15;
            }
            else if (wave < 26)
            {
                waveClearBonus = 20;
            }
            else if (wave < 31)
            {
                waveClearBonus = 22;
            }
            else
            {
                waveClearBonus = 23;
            }
            int waveCBon = 60 + (wave * waveClearBonus);
            // Names prevWave, the wave just finished, because prevWave is only updated after this
            // block.
            middleAlert.FadeIn("Wave " + prevWave.ToString() + " Cleared!", 4.5f);
            middleAlertTiny.FadeIn("Prepare for the next wave!" + "\n" + "Clear Bonus: " + waveCBon.ToString(), 4.5f);

            if(PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient)
                gameManager.photonView.RPC("UpdateObjectiveText", PhotonTargets.All, "Prepare For Next Wave");

            // Every client runs this, so each adds the bonus to its own local player.
            PhotonNetwork.player.AddScore(waveCBon);
            gameManager.PlayWaveEndSound();
            ambientRain.FadeVolumeOut();

            intermissionTimer = INTERMISSION_TIME;

            // Only the master or offline game destroys the leftover enemies, through
            // PhotonNetwork, so they are removed once for everyone.
            if(PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient)
            {
                Zombie[] zombies = GameObject.FindObjectsOfType<Zombie>();

                if(zombies != null)
                {
                    for(int i = 0; i < zombies.Length; i++)
                    {
                        if(zombies[i] == null)
                        {
                            continue;
                        }

                        PhotonNetwork.Destroy(zombies[i].gameObject);
                    }
                }

                // Update does not decrement spawnTimer during the intermission, so the first batch
                // comes 2 seconds after it ends.
                spawnTimer = 2f;
            }

            // Raises the stored max-wave stat by one when this wave is higher than the stored
            // value.
            if(gameManager.GetSteamStats() != null)
            {
                int currentWave = gameManager.GetSteamStats().GetStatValue(Stats.STAT_MAX_WAVE);
                if(wave > currentWave)
                {
                    gameManager.GetSteamStats().IncrementStat(Stats.STAT_MAX_WAVE, 1, true);
                }
            }
        }

        prevWave = wave;

        return wave;
    }

    public int GetRemainingEnemiesInWave()
    {
        // Example with base 10: deaths 23 gives 10 - 3 = 7; an exact multiple such as 20 gives the
        // full 10 of the new wave.
        return baseEnemiesInWave - (deaths % baseEnemiesInWave);
    }

    public int GetRemainingEnemies()
    {
        // Used by the non-wave HUD line.
        return maxSpawns - deaths;
    }

	// Update is called once per frame
	void Update () {

        // Nothing runs until the game manager finishes setup and this spawner is active; online, a
        // room is also required.
        if (!gameManager.firstTimeSetupDone)
        {
            return;
        }

        if (!activeSpawning)
        {
            return;
        }

        if(!PhotonNetwork.offlineMode && !PhotonNetwork.inRoom)
        {
            return;
        }

        //Handle HUD elements
        int wave = -1;
        if (IsOnslaught())
        {
            wave = GetWave();
        }
        
        if(isHorde && displayOnHud)
        {
            // The HUD text is rebuilt from scratch every frame.
            if(hudHeader != string.Empty)
            {
                hordeText.text = hudHeader + "\n";
            }
            else
            {
                hordeText.text = string.Empty;
            }
            
            if(IsOnslaught() && displayWaveOnHud)
            {
                hordeText.text += "<color=white>Wave: </color>" + wave.ToString();

                if(intermissionTimer <= 0)
                hordeText.text += "\n<color=white>Enemies Remaining: </color>" + GetRemainingEnemiesInWave();
                else
                    hordeText.text += "\n<color=white>Enemies Remaining: </color>N/A";
            }
            else
            {
                hordeText.text += "<color=white>Remaining Enemies: </color>" + GetRemainingEnemies();
            }

            if (IsOnslaught() && displayMoneyOnHud)
            {
                hordeText.text += "\n\n<color=green>Credits</color>";

                // Offline lists only the local player; online lists every player in the room with
                // their score.
                if (PhotonNetwork.offlineMode)
                {
                    hordeText.text += "\n<color=white>" + PhotonNetwork.player.name + ":</color> " + PhotonNetwork.player.GetScore();
                }
                else
                {
                    for(var i = 0; i < PhotonNetwork.playerList.Length; i++)
                    {
                        hordeText.text += "\n<color=white>" + PhotonNetwork.playerList[i].name + ":</color> " + PhotonNetwork.playerList[i].GetScore();
                    }
                }
            }

            if(IsOnslaught() && intermissionTimer > 0)
            {
                hordeText.text += "\n\n<color=orange>Prepare for the next wave!</color>";
                hordeText.text += "\n<color=white>Intermission:</color> " + intermissionTimer.ToString("0");
            }
        }

		// Pre-wave alerts //
		if (IsOnslaught() && intermissionTimer > 0f) {
			intermissionTimer -= Time.deltaTime;

			// Trigger notification and spawn start once the intermission ends
			if (intermissionTimer <= 0f ) {
			    
                middleAlert.FadeIn ("Begin Wave " + wave.ToString() + "!", 4.5f);
                string text = "Survive!";
                // Titles exist for waves 1 to 39 and for every tenth wave from 50 to 120; any
                // other wave gets "...".
                switch(wave)
                {
                    case 1: text = "A Trivial Challenge"; break;
                    case 2: text = "Hounds of Hell"; break;
                    case 3: text = "The Undead"; break;
                    case 4: text = "Decaying Hordes"; break;
                    case 5: text = "Brutish Ghouls"; break;
                    case 6: text = "No Hope"; break;
                    case 7: text = "Stock Up"; break;
                    case 8: text = "Final Warning"; break;
                    case 9: text = "Hellstorm!"; break;
                    case 10: text = "Slight Reprieve"; break;
                    case 11: text = "Mounting Tension"; break;
                    case 12: text = "Certain Death"; break;
                    case 13: text = "Why Aren't You Dead?"; break;
                    case 14: text = "So Be It"; break;
                    case 15: text = "Perish!"; break;
                    case 16: text = "Fine, How About This!?"; break;
                    case 17: text = "I've Had My Fill Of You!"; break;
                    case 18: text = "This One Is Impossible!"; break;
                    case 19: text = "Aww, No Pause Button?"; break;
                    case 20: text = "I Feel Sorry For YOU"; break;
                    case 21: text = "Running Out Of Resources?"; break;
                    case 22: text = "Hahahahahaha..."; break;
                    case 23: text = "Ha Ha..."; break;
                    case 24: text = "Ridiculous. JUST DIE ALREADY!"; break;
                    case 25: text = "OK... We Can Be Civil..."; break;
                    case 26: text = "I'm Just Trying To Understand You"; break;
                    case 27: text = "Really, Let's Be Friends"; break;
                    case 28: text = "We'll Go To The Park"; break;
                    case 29: text = "Oh? Not Interested?"; break;
                    case 30: text = "Well, I'm Hurt"; break;
                    case 31: text = "But You Obviously Don't Care"; break;
                    case 32: text = "You Just Want More Bloodshed"; break;
                    case 33: text = "More Pain"; break;
                    case 34: text = "More Torment"; break;
                    case 35: text = "More Hatred"; break;
                    case 36: text = "Well, You've Outlasted Me"; break;
                    case 37: text = "I Can't Beat You"; break;
                    case 38: text = "Congratulations..."; break;
                    case 39: text = "DIE YOU FOOL! DIE! DIE!"; break;
                    case 50: text = "Well Done..."; break;
                    case 60: text = "Stop Playing!"; break;
                    case 70: text = "Really, Enough!"; break;
                    case 80: text = "Why...?"; break;
                    case 90: text = "Post This On The Forums!"; break;
                    case 100: text = "Turn Off The Game"; break;
                    case 110: text = "No, Seriously. Just Stop."; break;
                    case 120: text = "Secret Unlocked..."; break;
                    default: text = "..."; break;
                }
                
                middleAlertTiny.FadeIn(text, 4.5f);
                
                // Only the master or offline game sends the objective, so it is broadcast once.
                if (PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient)
				    gameManager.photonView.RPC ("UpdateObjectiveText", PhotonTargets.All, "Survive");

                ambientRain.FadeVolumeIn();

                gameManager.PlayWaveStartSound ();          
			}

            return;
		}

        // Everything below, the end checks and spawning, runs only on the master client.
        if (!PhotonNetwork.isMasterClient) {
			return;		
		}

		// Handle ending spawn
		if (isHorde && maxSpawns != -1) {
			if (deaths >= maxSpawns) {
                EndSpawn ();
				return;
			}
		}

		if (!isHorde && maxSpawns != -1) {
			if (numSpawns >= maxSpawns) {
				EndSpawn();
                return;
			}			
		}

		// Counts down only on the master and only once the intermission is over.
		spawnTimer -= Time.deltaTime;

		// Spawn time
		if (spawnTimer <= 0f) {
			spawnTimer = timeBetweenSpawns;

			// Example: with 4 per batch and one free slot, 1 enemy spawns and the other 3 attempts
			// fail. A failed attempt or one past maxSpawns is simply skipped until the next tick.
			for (int i = 0; i < monstersToSpawn; i++) {
                if(maxSpawns != -1)
                {
                    if (numSpawns >= maxSpawns)
                    {
                        continue;
                    }
                }

				if (!SpawnEnemy ())
                    continue;

				numSpawns++;
			}
		}        
	}

    private bool IsOnslaught()
    {
        // Onslaught mode is decided only by the active scene name.
        return SceneManager.GetActiveScene().name == "Lab" || 
               SceneManager.GetActiveScene().name == "Sunken" ||
               SceneManager.GetActiveScene().name == "Lyceum" ||
               SceneManager.GetActiveScene().name == "Torrid";
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the master or offline game reacts, so the RPC goes out once. Sending it to all
        // flips activeSpawning on every client, letting each run its HUD and intermission logic.
        if(PhotonNetwork.isMasterClient == false && PhotonNetwork.offlineMode == false)
        {
            return;
        }

        if(collision.gameObject.tag != "Player")
        {
            return;
        }

        if(activeSpawning == false && spawnOnEntry)
        {
            photonView.RPC("ChangeActiveState", PhotonTargets.All, true);
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (PhotonNetwork.isMasterClient == false && PhotonNetwork.offlineMode == false)
        {
            return;
        }

        if (collision.gameObject.tag != "Player")
        {
            return;
        }
    }

    /// <summary>
    /// Returns false without spawning when this client is not authoritative, no slot is free, or no
    /// Player exists. Otherwise it instantiates an enemy, stores it in a slot, aims it at a random
    /// player and returns true.
    /// </summary>
    private bool SpawnEnemy()
    {
        if (PhotonNetwork.isMasterClient == false && PhotonNetwork.offlineMode == false)
        {
            return false;
        }

        int currentSpawn = -1;

        // Takes the first free slot; freed slots are reused in index order.
        for (int i = 0; i < currentSpawns.Length; i++)
        {
            if (currentSpawns[i] == null)
            {
                currentSpawn = i;
                break;
            }
        }

        if (currentSpawn == -1)
        {
            return false;
        }


        playersComp = GameObject.FindObjectsOfType<Player>();

        if (playersComp == null || playersComp.Length <= 0)
        {
            return false;
        }
        

        int[] listToUse = monsterList;
        if (useAutoTierSpawns)
        {
            // Examples: wave 8 uses tier3, and wave 22 and beyond use tier8.
            int fs_wave = GetWave();
            switch (fs_wave)
            {
                case 0:
                case 1:
                case 2:
                    listToUse = tier0;
                    break;
                case 3:
                case 4:
                    listToUse = tier1;
                    break;
                case 5:
                case 6:
                    listToUse = tier2;
                    break;
                case 7:
                case 8:
                case 9:
                    listToUse = tier3;
                    break;
                case 10:
                case 11:
                case 12:
                    listToUse = tier4;
                    break;
                case 13:
                case 14:
                case 15:
                    listToUse = tier5;
                    break;
                case 16:
                case 17:
                case 18:
                    listToUse = tier6;
                    break;
                case 19:
                case 20:
                case 21:
                    listToUse = tier7;
                    break;                
                default:
                    listToUse = tier8;
                    break;
            }
            if (listToUse == null || listToUse.Length == 0)
            {
                listToUse = tier8;
            }
        }

        // Fallback when neither the configured list nor a tier list has entries.
        int enemyType = EnemyTypes.ZombieSeek;
        if (listToUse != null && listToUse.Length > 0)
        {
            enemyType = listToUse[Random.Range(0, listToUse.Length)];
        }

        string spawnableEnemyName = gameManager.EnemyToPrefab(enemyType);

        Vector3 spawnPos = transform.position;

        // Tries at most one candidate per location. A candidate is blocked when a Player- or
        // Zombie-tagged collider on the Players or Enemies layer lies within 2 units. If every
        // candidate is blocked, the last one tried is still used; with no locations, the spawner's
        // own position is used.
        if(spawnLocations != null && spawnLocations.Length > 0)
        {
            bool isRandom = false;

            for(int i = 0; i < spawnLocations.Length; i++)
            {
                bool free = true;

                if (randomSpawn && isRandom == false)
                {
                    spawnPos = spawnLocations[Random.Range(0, spawnLocations.Length)].transform.position;
                }
                else
                {
                    // Advances spawnAt even when this candidate turns out blocked, so the next
                    // call starts at the following location.
                    spawnPos = spawnLocations[spawnAt].transform.position;

                    spawnAt++;

                    if(spawnAt >= spawnLocations.Length)
                    {
                        spawnAt = 0;
                    }
                }

                Collider2D[] hits = Physics2D.OverlapCircleAll(new Vector2(spawnPos.x, spawnPos.y), 2, 1 << LayerMask.NameToLayer("Players") | 1 << LayerMask.NameToLayer("Enemies"));

                for(int h = 0; h < hits.Length; h++)
                {
                    if(hits[h].gameObject.tag == "Player" || hits[h].gameObject.tag == "Zombie")
                    {
                        free = false;
                        if (randomSpawn)
                        {
                            isRandom = true;
                        }
                        Debug.Log("Player within spawn radius. Can't use this one.");
                        break;
                    }
                }

                if (free)
                {
                    break;
                }
            }
        }

		GameObject gotSpawned = null;
		
		if (useAutoTierSpawns)
		{
			// Picks the level passed to InstantiateScenePrefab for each wave: -1 for waves 0, 1,
			// 3, 5 and 7, and 2 beyond wave 39. EnemyVariation stays -1.
			int wave_spawns = GetWave();
			int EnemyLevel = -1;
			int EnemyVariation = -1;
			switch (wave_spawns)
			{
				case 0:
				case 1:
					EnemyLevel = -1;
					break;
					
				case 2:
					EnemyLevel = 7;
					break;
					
				case 3:
					EnemyLevel = -1;
					break;
					
				case 4:
					EnemyLevel = 7;
					break;
					
				case 5:
					EnemyLevel = -1;
					break;
					
				case 6:
					EnemyLevel = 8;
					break;
					
				case 7:
					EnemyLevel = -1;
					break;
				
				case 8:
					EnemyLevel = 8;
					break;
					
				case 9:
					EnemyLevel = 6;
					break;
					
				case 10:
					EnemyLevel = 9;
					break;
				
				case 11:
					EnemyLevel = 8;
					break;
					
				case 12:
					EnemyLevel = 5;
					break;
					
				case 13:
					EnemyLevel = 8;
					break;
					
				case 14:
					EnemyLevel = 6;
					break;
					
				case 15:
					EnemyLevel = 4;
					break;
					
				case 16:
					EnemyLevel = 8;
					break;
				
				case 17:
					EnemyLevel = 5;
					break;
					
				case 18:
					EnemyLevel = 4;
					break;
					
				case 19:
					EnemyLevel = 8;
					break;
					
				case 20:
					EnemyLevel = 7;
					break;
					
				case 21:
					EnemyLevel = 6;
					break;
					
				case 22:
					EnemyLevel = 5;
					break;
					
				case 23:
					EnemyLevel = 4;
					break;
					
				case 24:
					EnemyLevel = 3;
					break;
					
				case 25:
					EnemyLevel = 9;
					break;
					
				case 26:
					EnemyLevel = 7;
					break;
					
				case 27:
					EnemyLevel = 5;
					break;
					
				case 28:
					EnemyLevel = 3;
					break;
					
				case 29:
					EnemyLevel = 2;
					break;
					
				case 30:
					EnemyLevel = 2;
					break;
					
				case 31:
					EnemyLevel = 2;
					break;		
				
				case 32:	
					EnemyLevel = 9;
					break;
					
				case 33:
					EnemyLevel = 5;
					break;
					
				case 34:
					EnemyLevel = 4;
					break;
					
				case 35:
					EnemyLevel = 3;
					break;
					
				case 36:
					EnemyLevel = 8;
					break;
					
				case 37:
					EnemyLevel = 2;
					break;
					
				case 38:
					EnemyLevel = 3;
					break;
					
				case 39:
					EnemyLevel = 2;
					break;				
					
				default:
					EnemyLevel = 2;
					break;
			}
			gotSpawned = gameManager.InstantiateScenePrefab (spawnableEnemyName, spawnPos, EnemyLevel, EnemyVariation);
		}
		else
		{
			gotSpawned = gameManager.InstantiateScenePrefab(spawnableEnemyName, spawnPos, -1, -1);
		}

        // Tells every client to create the GreenStrike prefab locally at the new enemy's position.
        gameManager.photonView.RPC ("InstantiatePrefabLocal", PhotonTargets.All, 
            "GreenStrike", gotSpawned.transform.position, Quaternion.identity);

        // Occupies the slot found earlier; it frees again when this object is destroyed.
        currentSpawns[currentSpawn] = gotSpawned;

        // Picks the target from the list refreshed above, which was checked non-empty.
        GameObject targetPlayer = playersComp[Random.Range(0, playersComp.Length)].gameObject;

        Zombie zombie = gotSpawned.GetComponent<Zombie>();
        zombie.targetPlayer = targetPlayer;
        zombie.enemy.playerDetected = true;
        zombie.blindSeek = false;

        // Only affects online mode
        if (!PhotonNetwork.offlineMode)
        {
            // Online, sends every client the hunting state with the target's view ID so their
            // copies chase the same player.
            zombie.photonView.RPC("UpdateHuntingState", PhotonTargets.All, true, targetPlayer.GetComponent<PhotonView>().viewID);
        }


        Debug.Log("MonsterSpawn : SpawnEnemy() - Spawned " + spawnableEnemyName + " from a monster spawn.");

		return true;
	}

	/// <summary>
	/// On the master or offline, clears the horde HUD, sends the configured objective if it differs
	/// from the current one, and network-destroys each destroyOnSuccess object and then this
	/// spawner.
	/// </summary>
	public void EndSpawn()
	{
        if (!PhotonNetwork.offlineMode)
        {
            if (PhotonNetwork.isMasterClient == false)
            {
                return;
            }
        }

        if (isHorde && displayOnHud) {
			hordeText.text = string.Empty;
		}

        if (objectiveText != string.Empty && gameManager.objectiveText.text != objectiveText)
        {
            gameManager.photonView.RPC("UpdateObjectiveText", PhotonTargets.All, objectiveText);
        }


        for (int i = 0; i < destroyOnSuccess.Length; i++) {
			PhotonNetwork.Destroy (destroyOnSuccess [i]);
		}

        PhotonNetwork.Destroy(gameObject);
	}

    [PunRPC]
    public void ChangeActiveState(bool state)
    {
        activeSpawning = state;
    }
}
