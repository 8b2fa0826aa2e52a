/*
 * Runs the end-of-scenario screen. Enable takes an EndState code, clears the room's level
 * properties, shows the victory view, rebuilds the score table and picks the dead, team-wipe or
 * victory state; each state method records stats and plays its sound only while its registered
 * flag is still unset. While inUse, Update refreshes the table every five seconds online and
 * routes controller buttons to the same handlers as the on-screen buttons, and LateUpdate eases
 * the camera toward the player that whoSpectate indexes. SetScoreListviewColumns must run before
 * UpdateScoreboardView, because the latter writes by index into the four body rows the former
 * creates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class VictoryController: Photon.PunBehaviour
{
    /// <summary>
    /// Found by name in Awake; LateUpdate moves it and pulls its orthographic size toward 1.5 while
    /// a spectate target is set.
    /// </summary>
    Camera cam;

    public Sprite victoryBanner;
    public Sprite deadBanner;
    public Sprite wipeBanner;
    GameManager gameManager;

    AudioSource audioSource;
    public AudioClip successSFX;
    public AudioClip deadSFX;
    public AudioClip teamWipeSFX;
    Image victoryImage;

    GameObject victoryView;

    public GameObject exit;
    GameObject nextPlayer;
    GameObject prevPlayer;
    public GameObject scores;
    GameObject continueNext;

    GameObject victoryFadeout;

    GameObject victoryOptionsGradient;
    GameObject victoryControlsGradient;

    GameObject playerLocationText;
    GameObject playerObjectiveText;
    GameObject playerToxicText;
    GameObject playerHordeText;
    GameObject playerMiddleAlertText;
    GameObject playerMiddleAlertTextTiny;
    GameObject playerLocationEnterText;

    GameObject aButton;
    GameObject yButton;
    GameObject lbButton;
    GameObject rbButton;
    GameObject backButton;

    GameObject victoryPlayTimer;

    LORMETRO.Widgets.Table.Table scoresListView2;

	/// <summary>
	/// Set once a failure has been counted; afterwards the dead and wipe states skip both their
	/// sound and the failed-scenario increment.
	/// </summary>
	bool teamWipeRegistered;
	/// <summary>
	/// Set at the end of SetVictoryState, so a repeated call plays no sound and increments no stat.
	/// </summary>
	bool teamVictoryRegistered;

    public Sprite hostImage, transparentImage;

    /// <summary>
    /// Holds one of the EndState constants; an int starts at 0, which equals DEAD. VictoryZone
    /// stops its readout and checks once it reads VICTORY here.
    /// </summary>
    public int state;
    public bool showScores;
    /// <summary>
    /// Index into players of the spectated player; -1 means none, which LateUpdate skips. The Next
    /// and Prev handlers wrap it: with 3 players, Next from 2 gives 0 and Prev from 0 gives 2.
    /// </summary>
    public int whoSpectate = -1;
    /// <summary>
    /// Snapshot of Player objects, re-fetched by the spectate handlers and UpdateScoreboardView, so
    /// entries can be destroyed objects between refreshes; readers null-check them.
    /// </summary>
    Player[] players;

    /// <summary>
    /// Starts at 0, so the first online Update after Enable rebuilds the table at once, then every
    /// 5 seconds.
    /// </summary>
    float scoreResetTimer;

    /// <summary>
    /// Set by Enable; until then Update and LateUpdate return immediately.
    /// </summary>
    public bool inUse;

    private string playerSelectedInBrowser = string.Empty;

    /// <summary>
    /// Set by ShowHideAll(false); it stops Update's refresh and input handling but not LateUpdate's
    /// camera follow.
    /// </summary>
    bool hideOverride;

    /// <summary>
    /// Caches scene objects and wires button listeners. GameObject.Find returns only active
    /// objects, so each name looked up here must be active at this point; the controller also
    /// registers itself on gameManager.victoryController, which VictoryZone reads.
    /// </summary>
    void Awake()
    {
        gameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
        gameManager.victoryController = this;
        audioSource = GetComponent<AudioSource>();

        cam = GameObject.Find("Main Camera").GetComponent<Camera>();
        players = FindObjectsOfType(typeof(Player)) as Player[];

        victoryView = GameObject.Find("VictoryView");
        victoryFadeout = GameObject.Find("Main Victory FadeOut");
        victoryImage = victoryView.transform.FindChild("Victory Image").GetComponent<Image>();
        victoryOptionsGradient = GameObject.Find("Victory Options Gradient");
        victoryControlsGradient = GameObject.Find("Victory Controls Gradient");
        playerLocationText = GameObject.Find("PlayerLocationText");
        playerObjectiveText = GameObject.Find("PlayerObjectiveText");
        playerToxicText = GameObject.Find("PlayerToxicText");
        playerHordeText = GameObject.Find("PlayerHordeText");
        playerMiddleAlertText = GameObject.Find("PlayerMiddleAlertText");
        playerMiddleAlertTextTiny = GameObject.Find("PlayerMiddleAlertTextTiny");
        playerLocationEnterText = GameObject.Find("PlayerLocationEnterText");

        aButton = victoryView.transform.FindChild("A Button").gameObject;
        yButton = victoryView.transform.FindChild("Y Button").gameObject;
        lbButton = victoryView.transform.FindChild("Left Bumper Button").gameObject;
        rbButton = victoryView.transform.FindChild("Right Bumper Button").gameObject;
        backButton = victoryView.transform.FindChild("Back Button").gameObject;

        victoryPlayTimer = victoryView.transform.FindChild("Victory Play Timer").gameObject;

        exit = GameObject.Find("Exit Victory");
        // Listeners run in the order added, so each button plays the click sound before its
        // handler.
        exit.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
        exit.GetComponent<Button>().onClick.AddListener(ExitButton);

        scores = GameObject.Find("Score Toggle");
        scores.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
        scores.GetComponent<Button>().onClick.AddListener(ScoresToggleButton);

 		// Offline, scores and exit get explicit navigation pointing at each other, so a controller
 		// moves only between these two while the spectate buttons are hidden below.
 		if(PhotonNetwork.offlineMode) 
        {
            Navigation scoresNavigation = new Navigation();
            scoresNavigation.mode = Navigation.Mode.Explicit;
            scoresNavigation.selectOnRight = exit.GetComponent<Button>();
            scores.GetComponent<Button>().navigation = scoresNavigation;
        }

        if (PhotonNetwork.offlineMode) {
            Navigation exitNavigation = new Navigation();
            exitNavigation.mode = Navigation.Mode.Explicit;
            exitNavigation.selectOnLeft = scores.GetComponent<Button>();
            exit.GetComponent<Button>().navigation = exitNavigation;
        }

        nextPlayer = GameObject.Find("Next Player");
        nextPlayer.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
        nextPlayer.GetComponent<Button>().onClick.AddListener(NextPlayerButton);

        prevPlayer = GameObject.Find("Prev Player");
        prevPlayer.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
        prevPlayer.GetComponent<Button>().onClick.AddListener(PrevPlayerButton);

        continueNext = GameObject.Find("Continue Next");
        continueNext.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
        continueNext.GetComponent<Button>().onClick.AddListener(ContinueNextButton);

		// Table widget for the scoreboard; its columns and rows are rebuilt from scratch by
		// SetScoreListviewColumns.
		scoresListView2 = GameObject.Find("Scores ListView2").GetComponent<LORMETRO.Widgets.Table.Table>();

        // Offline the spectate buttons are hidden and the scores toggle is forced visible.
        if(PhotonNetwork.offlineMode)
        {
            nextPlayer.SetActive(false);
            prevPlayer.SetActive(false);
            scores.SetActive(true);
        }

        // Continue stays hidden until UpdateScoreboardView shows it to the online master client
        // after a victory or wipe.
        continueNext.SetActive(false);
    }

    void Start()
    {
        // Deactivated here rather than in Awake, because Awake finds VictoryView by name and
        // GameObject.Find skips inactive objects.
        victoryView.SetActive(false);
    }

    void Update()
    {
        if(!gameManager.firstTimeSetupDone)
        {
            return;
        }

        if(!inUse)
        {
            return;
        }

        if(hideOverride)
        {
            return;
        }

        // Online the table is rebuilt from player properties every 5 seconds; offline it changes
        // only on Enable, the scores toggle and ShowHideAll.
        if(!PhotonNetwork.offlineMode)
        {
            scoreResetTimer -= Time.deltaTime;
            if(scoreResetTimer < 0)
            {
                UpdateScoreboardView();
                scoreResetTimer = 5f;
            }
        }

        // Controller input from gameManager.rwPlayer calls the handlers directly, so these presses
        // play no click sound.
        if(gameManager.rwPlayer.GetButtonDown("InvUseEquip"))
        {
            ScoresToggleButton();
        }

        if(gameManager.rwPlayer.GetButtonDown("NextPlayer"))
        {
            NextPlayerButton();
        }

        if(gameManager.rwPlayer.GetButtonDown("PrevPlayer"))
        {
            PrevPlayerButton();
        }
    }

    void LateUpdate()
    {
        if(!gameManager.firstTimeSetupDone)
        {
            return;
        }

        if(!inUse)
        {
            return;
        }

        // Bounds and null checks guard against a stale index after players is re-fetched or a
        // player object is destroyed.
        if(whoSpectate >= 0 && whoSpectate < players.Length && players[whoSpectate] != null)
        {        
            Vector3 targetPosition = new Vector3(players[whoSpectate].transform.position.x, players[whoSpectate].transform.position.y, cam.transform.position.z);
            // Interpolating by Time.deltaTime covers a fraction of the remaining gap each frame,
            // so the camera eases in: at 60 fps about 1/60 of the distance closes per frame. The
            // camera's own z is kept so its depth does not change.
            cam.transform.position = Vector3.Slerp(cam.transform.position, targetPosition, Time.deltaTime);
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, 1.5f, Time.deltaTime);
        }
    }

    /// <summary>
    /// Order matters: the room's Level and TileLevel properties are cleared and vibration stopped
    /// first, then the view is shown and its columns built before UpdateScoreboardView fills the
    /// rows, and only then is the end state chosen.
    /// </summary>
    public void Enable(int stateMode)
    {
        gameManager.SetRoomProperty<string>("Level", null);
        gameManager.SetRoomProperty<string>("TileLevel", null);

        gameManager.VibrateControllerStop();

        inUse = true;

        victoryView.SetActive(true);

		SetScoreListviewColumns();
        UpdateScoreboardView();

        // Offline, DEAD is handled as a team wipe; online it enters the dead state, which sets a
        // spectate target. A code matching none of the three constants changes neither state nor
        // banner.
        if(stateMode == EndState.DEAD && !PhotonNetwork.offlineMode)
        {
            SetDeadState();
        }

        else if(stateMode == EndState.TEAMWIPE || (stateMode == EndState.DEAD && PhotonNetwork.offlineMode))
        {
            SetTeamWipeState();
        }

        else if(stateMode == EndState.VICTORY)
        {
            SetVictoryState();
        }

        // Gameplay HUD texts and the blockade bar are hidden while the end screen is up.
        playerLocationText.SetActive(false);
        playerObjectiveText.SetActive(false);
        playerToxicText.SetActive(false);
        playerHordeText.SetActive(false);
        playerMiddleAlertText.SetActive(false);
        gameManager.blockadeBar.SetActive(false);
        playerMiddleAlertTextTiny.SetActive(false);
        playerLocationEnterText.SetActive(false);

        // Selecting the scores button gives controller navigation a starting point; the Unity
        // object check skips this if scores is missing.
        if(scores)
        {
            EventSystem.current.SetSelectedGameObject(scores);
        }
    }

    public void ExitButton()
    {
        Debug.Log("VictoryController :: ExitButton() - Leaving game without party.");
        gameManager.reconnectOnDisconnect = true;
        gameManager.ReturnToMainMenu(true);
    }

    public void NextPlayerButton()
    {
        // Players are re-fetched on each press so the index applies to the current set; with none
        // found, whoSpectate is left unchanged.
        players = FindObjectsOfType(typeof(Player)) as Player[];

        if(players == null || players.Length <= 0)
        {
            return;
        }

        // From -1 the first press gives 0; with 2 players, repeated presses then give 1, 0, 1.
        whoSpectate++;
		if(whoSpectate >= players.Length)
        {
            whoSpectate = 0;
        }
    }

    public void PrevPlayerButton()
    {
        players = FindObjectsOfType(typeof(Player)) as Player[];

        if(players == null || players.Length <= 0)
        {
            return;
        }

        // With 3 players, Prev from -1 gives -2 and wraps to 2, and Prev from 0 also gives 2.
        whoSpectate--;
		if(whoSpectate < 0)
        {
            whoSpectate = players.Length-1;
        }
    }

    public void ScoresToggleButton()
    {
		// The table's active state stands for the whole group: the fade, both gradients, the
		// banner and the play timer are switched together with it. The columns are rebuilt and the
		// rows refilled in either case.
		if(scoresListView2.gameObject.GetActive())
        {
			scoresListView2.gameObject.SetActive(false);
            victoryFadeout.SetActive(false);
            victoryOptionsGradient.SetActive(false);
            victoryControlsGradient.SetActive(false);
            victoryImage.gameObject.SetActive(false);
            victoryPlayTimer.SetActive(false);
        }

        else
        {
			scoresListView2.gameObject.SetActive(true);
            victoryFadeout.SetActive(true);
            victoryOptionsGradient.SetActive(true);
            victoryControlsGradient.SetActive(true);
            victoryImage.gameObject.SetActive(true);
            victoryPlayTimer.SetActive(true);
            UpdateScoreboardView();
        }

        SetScoreListviewColumns();
        UpdateScoreboardView();
    }

    public void ContinueNextButton()
    {
        gameManager.ReturnToMultiplayerLobby();
    }

    public void SetDeadState()
    {
        state = EndState.DEAD;
        victoryImage.sprite = deadBanner;

        // The spectate target becomes the first non-null entry in players.
        if(players != null)
        {
             for(int i = 0; i < players.Length; i++)
             {
                if(players[i] != null)
                {
                    whoSpectate = i;
                    break;
                }
            }           
        }

        // The dead sound plays only while no failure has been counted, even when the increment
        // below does not happen.
        if(!teamWipeRegistered)
        {
            audioSource.PlayOneShot(deadSFX);
        }

		// The failed-scenario stat is counted only when players is null or has at most one entry.
		// Example: with 3 Player objects, the dead sound plays but no failure is counted and the
		// flag stays unset, so a later SetTeamWipeState still plays its sound and counts it.
		if(players == null || players.Length == 0 || players.Length == 1)
		{
			if(!teamWipeRegistered && gameManager.GetSteamStats() != null)
			{
				gameManager.GetSteamStats().IncrementStat(Stats.STAT_SCENARIOS_FAILED, 1, true);
			}
			teamWipeRegistered = true;
		}
    }

    public void SetTeamWipeState()
    {
        // Shares teamWipeRegistered with SetDeadState, so a failure already counted there is not
        // counted again here.
        if(!teamWipeRegistered)
        {
            audioSource.PlayOneShot(teamWipeSFX);
        }

		if(!teamWipeRegistered && gameManager.GetSteamStats() != null)
		{
			gameManager.GetSteamStats().IncrementStat(Stats.STAT_SCENARIOS_FAILED, 1, true);
		}
		teamWipeRegistered = true;

       	state = EndState.TEAMWIPE;
        victoryImage.sprite = wipeBanner;
    }

    public void SetVictoryState()
    {
        // Every increment in this method also tests teamVictoryRegistered, so a repeated call only
        // resets the state, the banner and the spectate target.
        if(!teamVictoryRegistered)
        {
            audioSource.PlayOneShot(successSFX);
        }

		if(!teamVictoryRegistered && gameManager.GetSteamStats() != null)
		{
			gameManager.GetSteamStats().IncrementStat(Stats.STAT_SCENARIOS_CLEARED, 1, true);
		}

        // Difficulty and pacifism clears count only outside the Tutorial scene; the scene-name
        // chain below then adds at most one per-scenario clear.
        if(SceneManager.GetActiveScene().name != "Tutorial")
        {
            if(gameManager.gameDifficulty == Difficulty.NORMAL)
            {
                if(!teamVictoryRegistered && gameManager.GetSteamStats() != null)
                {
                    gameManager.GetSteamStats().IncrementStat(Stats.STAT_NORMAL_CLEARS, 1, true);
                }
            }  

            else if (gameManager.gameDifficulty == Difficulty.HARD)
            {
                if(!teamVictoryRegistered && gameManager.GetSteamStats() != null)
                {
                    gameManager.GetSteamStats().IncrementStat(Stats.STAT_HARD_CLEARS, 1, true);
                }
            }

            else if(gameManager.gameDifficulty == Difficulty.BIOHAZARD)
            {
                if(!teamVictoryRegistered && gameManager.GetSteamStats() != null)
                {
                    gameManager.GetSteamStats().IncrementStat(Stats.STAT_BIOHAZARD_CLEARS, 1, true);
                }
            }   

            // Read with the single-argument GetPlayerProperty overload; any value of 1 or less,
            // including -1, counts as a pacifism clear.
            int kills = gameManager.GetPlayerProperty<int>("kills");

            if(kills <= 1)
            {
                if(!teamVictoryRegistered && gameManager.GetSteamStats() != null)
                {
                    gameManager.GetSteamStats().IncrementStat(Stats.STAT_PACIFISM_CLEARS, 1, true);
                }
            }              
        }

        if(SceneManager.GetActiveScene().name == "Tutorial")
        {
			if(!teamVictoryRegistered && gameManager.GetSteamStats() != null)
			{
				gameManager.GetSteamStats().IncrementStat(Stats.STAT_TUTORIAL_CLEAR, 1, true);
			}
        }

        else if(SceneManager.GetActiveScene().name == "Outbreak")
        {
			if(!teamVictoryRegistered && gameManager.GetSteamStats() != null)
			{
				gameManager.GetSteamStats().IncrementStat(Stats.STAT_OUTBREAK_CLEAR, 1, true);
			}
        }

        else if(SceneManager.GetActiveScene().name == "Chasmal")
        {
			if(!teamVictoryRegistered && gameManager.GetSteamStats() != null)
			{
				gameManager.GetSteamStats().IncrementStat(Stats.STAT_CHASMAL_CLEAR, 1, true);
			}
        }

        else if(SceneManager.GetActiveScene().name == "Miasma")
        {
			if(!teamVictoryRegistered && gameManager.GetSteamStats() != null)
			{
				gameManager.GetSteamStats().IncrementStat(Stats.STAT_MIASMA_CLEAR, 1, true);
			}
        }

        else if(SceneManager.GetActiveScene().name == "Enkindle")
        {
			if(!teamVictoryRegistered && gameManager.GetSteamStats() != null)
			{
				gameManager.GetSteamStats().IncrementStat(Stats.STAT_ENKINDLE_CLEAR, 1, true);
			}
        }

        // The all-scenarios stat is incremented only when the four scenario clear stats each read
        // above zero and it still reads zero or less; it is checked after this call's per-scene
        // increment.
        if(gameManager.GetSteamStats() != null
            && gameManager.GetSteamStats().GetStatValue(Stats.STAT_OUTBREAK_CLEAR) > 0
            && gameManager.GetSteamStats().GetStatValue(Stats.STAT_CHASMAL_CLEAR) > 0
            && gameManager.GetSteamStats().GetStatValue(Stats.STAT_MIASMA_CLEAR) > 0
            && gameManager.GetSteamStats().GetStatValue(Stats.STAT_ENKINDLE_CLEAR) > 0
            && gameManager.GetSteamStats().GetStatValue(Stats.STAT_ALL_SCN_CLEAR) <= 0
            && !teamVictoryRegistered)
        {
            gameManager.GetSteamStats().IncrementStat(Stats.STAT_ALL_SCN_CLEAR, 1, true); 
        }

        // Set only after every increment above, since each of them tests it.
        teamVictoryRegistered = true;

        state = EndState.VICTORY;
  
        victoryImage.sprite = victoryBanner;

        // Victory spectates the first player whose player.mainPlayer is set; if none is,
        // whoSpectate keeps its old value.
        if(players != null)
        {
            for(int i = 0; i < players.Length; i++)
            {
                if(players[i] != null)
                {
					if(players[i].player.mainPlayer)
					{
                		whoSpectate = i;
                		break;
					}
                }
            }            
        }
    }

    /// <summary>
    /// Rebuilds the table from scratch: an icon column whose cell values are keys into
    /// imageDictionary ("1" is the host sprite, "2" is transparent), then five text columns, then
    /// four blank body rows that UpdateScoreboardView overwrites by index. Each row holds six
    /// elements to match the six columns, and its first element is "2", so no host icon shows.
    /// </summary>
    private void SetScoreListviewColumns()
    {
        Debug.Log("Initializing Columns");

        Dictionary<string, Sprite> imageDictionary = new Dictionary<string, Sprite>();
        imageDictionary.Add("1", this.hostImage);
        imageDictionary.Add("2", this.transparentImage);

        scoresListView2.ResetTable();

        scoresListView2.AddImageColumn(string.Empty, null, 16, 16);
		scoresListView2.AddTextColumn("<color=white>Player</color>", null, 150, 150);
		scoresListView2.AddTextColumn("<color=white>Char</color>", null, 100, 100);
		scoresListView2.AddTextColumn("<color=white>Health</color>", null, 75, 75);
		scoresListView2.AddTextColumn("<color=white>Kills</color>", null, 75, 75);
		scoresListView2.AddTextColumn("<color=white>Hit%</color>", null, 190, 190);

        // Row selection is routed to onTableSelected, whose body is empty, so selecting a row does
        // nothing.
        scoresListView2.Initialize(onTableSelected, imageDictionary, false, null);

        for(int i = 0; i < 4; i++)
        {
            LORMETRO.Widgets.Table.Datum data = LORMETRO.Widgets.Table.Datum.Body(i.ToString());
            data.elements.Add("2");

            data.elements.Add(string.Empty);
            data.elements.Add(string.Empty);
            data.elements.Add(string.Empty);
            data.elements.Add(string.Empty);
            data.elements.Add(string.Empty);

            scoresListView2.data.Add(data);
        }

        scoresListView2.StartRenderEngine();        
     }

    private void onTableSelected(LORMETRO.Widgets.Table.Datum datum)
    {

    }

    /// <summary>
    /// Header labels are overwritten with the longer names. All four rows are blanked first so that
    /// rows left over from departed players clear. Row i then takes PhotonNetwork.playerList[i],
    /// and that player's properties are read by the same index i.
    /// </summary>
    public void UpdateScoreboardView()
    {
        scoresListView2.headerRow.datum.elements[0].value = string.Empty;
        scoresListView2.headerRow.datum.elements[1].value = "<color=silver>Player</color>";
        scoresListView2.headerRow.datum.elements[2].value = "<color=silver>Character</color>";
        scoresListView2.headerRow.datum.elements[3].value = "<color=silver>Health</color>";
        scoresListView2.headerRow.datum.elements[4].value = "<color=silver>Kills</color>";
        scoresListView2.headerRow.datum.elements[5].value = "<color=silver>Accuracy</color>";

        for(int i = 0; i < 4; i++)
        {
            scoresListView2.rows[i].datum.elements[0].value = "2";
            scoresListView2.rows[i].datum.elements[1].value = string.Empty;
            scoresListView2.rows[i].datum.elements[2].value = string.Empty;
            scoresListView2.rows[i].datum.elements[3].value = string.Empty;
            scoresListView2.rows[i].datum.elements[4].value = string.Empty;
            scoresListView2.rows[i].datum.elements[5].value = string.Empty;
        }

        for(int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            string playerName = PhotonNetwork.playerList[i].name;
            if(PhotonNetwork.playerList[i].isMasterClient)
            {
                // Only the master client's row switches its icon key to "1", the host sprite.
                scoresListView2.rows[i].datum.elements[0].value = "1";
            }
            string playerChar = gameManager.CharacterName(gameManager.GetPlayerProperty(i, "chr"));
            int health = gameManager.GetPlayerProperty(i, "Health");
            int maxHealth = gameManager.GetPlayerProperty(i, "MaxHealth");
            string healthCondition = "N/A";
            int poison = gameManager.GetPlayerProperty(i, "Poison");
            int kills = gameManager.GetPlayerProperty(i, "kills");
            // A kills value of -1 is shown as 0.
            if(kills == -1)
            {
                kills = 0;
            }
            int validShots = gameManager.GetPlayerProperty(i, "svalid");
            if(validShots == -1)
            {
                validShots = 0;
            }
            int fireShots = gameManager.GetPlayerProperty(i, "sfire");
            // Turning -1 or 0 into 1 prevents a division by zero. A player who never fired shows
            // 0.00%, and 7 valid out of 20 fired shows 35.00%.
            if(fireShots == -1 || fireShots == 0)
            {
                fireShots = 1;
            }
            float acc = (float)validShots / (float)fireShots;
            acc *= 100;

            float pct = (float)health / (float)maxHealth;

            // Order decides the label: dead beats poison, and poison beats the health bands.
            // Example: 30 of 100 is 0.3, which fails the < 0.3 test and shows Caution; 25 of 100
            // shows Danger unless Poison is nonzero.
            if(pct <= 0)
            {
                healthCondition = "<color=white>Dead</color>";
            }

            else if(poison != 0)
            {
                healthCondition = "<color=magenta>Poison</color>";
            }

            else if(pct < 0.3f)
            {
                healthCondition = "<color=red>Danger</color>";
            }

            else if(pct < 0.50f)
            {
                healthCondition = "<color=orange>Caution</color>";
            }

            else if(pct < 0.75f)
            {
                healthCondition = "<color=yellow>Warning</color>";
            }

            else
            {
                healthCondition = "<color=green>Fine</color>";
            }

            if(PhotonNetwork.playerList[i].isLocal)
            {
                playerName = "<color=yellow>" + playerName + "</color>";
            }

            // Online in a room, the room property named by the player's ID followed by "SP" colors
            // the character name for values 0 to 3; any other value leaves the name uncolored.
            if(!PhotonNetwork.offlineMode && PhotonNetwork.inRoom)
            {
                int specialty = (int)PhotonNetwork.room.customProperties[PhotonNetwork.playerList[i].ID + "SP"];
                if(specialty == 0)
                {
                    playerChar = "<color=red>" + playerChar + "</color>";
                }

                else if(specialty == 1)
                {
                    playerChar = "<color=blue>" + playerChar + "</color>";
                }

                else if(specialty == 2)
                {
                    playerChar = "<color=green>" + playerChar + "</color>";
                }

                else if(specialty == 3)
                {
                    playerChar = "<color=magenta>" + playerChar + "</color>";
                }
            }



            string kString = "<color=white>" + kills + "</color>";
            string accString = "<color=white>" + acc.ToString("0.00") + "%" + "</color>";

            scoresListView2.rows[i].datum.elements[1].value = playerName;
            scoresListView2.rows[i].datum.elements[2].value = playerChar;
            scoresListView2.rows[i].datum.elements[3].value = healthCondition;
            scoresListView2.rows[i].datum.elements[4].value = kString;
            scoresListView2.rows[i].datum.elements[5].value = accString;
        }

        // Re-fetched so the banner choice below sees the current Player objects.
        players = FindObjectsOfType(typeof(Player)) as Player[];


        // Victory keeps the victory banner. No Player objects or a team wipe shows the wipe
        // banner. In both cases only the online master client sees Continue, and every other case,
        // such as dead with players still present, hides it.
        if(state == EndState.VICTORY)
        {
            victoryImage.sprite = victoryBanner;
            if(!PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient)
            {
                continueNext.SetActive(true);
            }

            else
            {
                continueNext.SetActive(false);
            }
        }

        else if(players == null || players.Length <= 0 || state == EndState.TEAMWIPE)
        {
            victoryImage.sprite = wipeBanner;
            if(!PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient)
            {
                continueNext.SetActive(true);
            }

            else
            {
                continueNext.SetActive(false);
            }
        }

        else
        {
            continueNext.SetActive(false);
        }
    }

    /// <summary>
    /// Copies the first sub-item text of the first selected item into playerSelectedInBrowser. It
    /// returns early if the sender is not an Endgame.ListView, nothing is selected, or the item has
    /// no sub-items.
    /// </summary>
    private void ScoresListView_SelectedIndexChanged(object sender, System.EventArgs e) {
        Endgame.ListView listView = sender as Endgame.ListView;

        if(listView == null) {
            return;
        }

        Endgame.ListView.SelectedListViewItemCollection selectedItems = listView.SelectedItems;

        if(selectedItems.Count <= 0) {
            return;
        }

        if(selectedItems[0].SubItems.Count <= 0)
        {
            return;
        }

        Debug.Log("Selected index changed " + selectedItems[0].Index);
        Debug.Log("Selected name changed " + selectedItems[0].SubItems[0].Text);

        playerSelectedInBrowser = selectedItems[0].SubItems[0].Text;
    }

    /// <summary>
    /// Hiding also sets hideOverride, which pauses Update, and the table is rebuilt either way.
    /// Online the spectate buttons follow show and Continue follows show only for the master
    /// client; offline those three are left untouched.
    /// </summary>
    public void ShowHideAll(bool show)
    {
        hideOverride = !show;
        victoryImage.gameObject.SetActive(show);
        aButton.SetActive(show);
        yButton.SetActive(show);
        lbButton.SetActive(show);
        rbButton.SetActive(show);
        backButton.SetActive(show);
        victoryFadeout.SetActive(show);
        exit.SetActive(show);
        scores.SetActive(show);
		scoresListView2.gameObject.SetActive(show);
        victoryPlayTimer.SetActive(show);

        SetScoreListviewColumns();
        UpdateScoreboardView();

        if(!PhotonNetwork.offlineMode)
        {
            nextPlayer.SetActive(show);
            prevPlayer.SetActive(show);
            if(!PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient)
            {
                continueNext.SetActive(show);
            }

            else
            {
                continueNext.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Integer codes passed to Enable and stored in state.
    /// </summary>
    public class EndState
    {
        public const int DEAD = 0;
        public const int TEAMWIPE = 1;
        public const int VICTORY = 2;
    }
}
