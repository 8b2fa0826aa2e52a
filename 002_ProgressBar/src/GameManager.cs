/*
 * Runs one scene's game session on top of Photon networking and Rewired input. Start finds the
 * scene's UI and starts building the pathfinding map. Update waits until three things agree before
 * calling InitializeGame once: the scene-loaded callback, that map, and, for clients, the host's
 * "bg" room property. InitializeGame reads the session settings, lets the master client thin out
 * the level, spawns and wires the local player, then sets "bg" so waiting clients follow. After
 * that, Update routes menu buttons to panel controllers whose inUse flags act as a shared modal
 * lock. The master also arbitrates pickups and lock use by RPC, and the remaining members are id
 * lookup tables and thin wrappers over Photon custom properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Rewired;

/// <summary>
/// In menu and story scenes, Start marks setup as done and returns at once. The gameplay lookups
/// never run there, and Update's gameplay branches are kept off by their own scene-name checks.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Scene name read from the "Level" property in InitializeGame. It stays empty until then.
    /// </summary>
    public string gameLevel = string.Empty;
    /// <summary>
    /// Resources name of the tile map, read from the "TileLevel" property and passed to
    /// LoadTileLevel. It is also empty until InitializeGame runs.
    /// </summary>
    public string gameTileLevel = string.Empty;
    /// <summary>
    /// Last UI element that had focus. Update reselects it whenever the EventSystem has no
    /// selection, so code that clears focus on purpose must also set this field to null, or the old
    /// element comes back on the next frame.
    /// </summary>
    public GameObject lastSelect;

    private SteamStatsAndAchievements steamStats;
    private SteamInventoryService steamInventory;
    /// <summary>
    /// Seconds left before Update stops all joystick vibration. VibrateController sets it,
    /// VibrateControllerStop zeroes it, and Update counts it down.
    /// </summary>
    private float vibrateTimer = 0;

    /// <summary>
    /// View used to send the RPC replies from CanIPickUp and CanILock back to the requesting
    /// player.
    /// </summary>
    public PhotonView photonView;
    /// <summary>
    /// When true, the next OnDisconnectedFromPhoton clears stored error notices instead of leaving
    /// for the main menu, and OnMasterClientSwitched does not end the game. The disconnect handler
    /// sets it back to false after using it.
    /// </summary>
    public bool reconnectOnDisconnect;
    /// <summary>
    /// Set by sceneLoaded for a fixed set of build indices. It is one of the three conditions
    /// Update checks before calling InitializeGame.
    /// </summary>
    private bool levelWasLoaded;
    private bool polyNavHasLoaded;

    /// <summary>
    /// Difficulty, scenario and character are plain ints compared against the Difficulty, Scenario
    /// and Character constants. Difficulty is also compared with &lt; and &gt;, so its constants
    /// are treated as an ordered scale.
    /// </summary>
    public int gameDifficulty;
    public int gameScenario;
    public int gameCharacter;

    public GameObject playerPrefab;
    public GameObject playerFlashlightPrefab;
    public GameObject playerMuzzleflashPrefab;
    public GameObject zombiePrefab;

    public Material lightMaterial;

    /// <summary>
    /// Panel controllers whose inUse flags Update and the view-entry methods read to decide which
    /// single panel may open or close. InitializeGame gives each one the spawned player.
    /// </summary>
    public InventoryController inventoryController;
    public NoteController noteController;
    public LockController lockController;
    public IngameOptionsController ingameOptionsController;
    public OptionsController optionsController;
    public ControlsController controlsController;
    public GameOverController gameOverController;
    public VictoryController victoryController;
    public ChatboxController chatBoxController;
    private GameObject eventLog;
    public InspectionController inspectionController;
    public MapController mapController;

    /// <summary>
    /// Local player's Player component, set when InitializeGame spawns it and null before that. The
    /// Update input branches that dereference it only run in gameplay scenes after setup.
    /// </summary>
    public Player curPlayer;
    /// <summary>
    /// Refreshed from the scene in OnPhotonPlayerDisconnected to find a living player's position.
    /// </summary>
    private Player[] players;
    private Zombie[] zombies;
    private Item[] items;

    /// <summary>
    /// Added in Start rather than assigned in the inspector, so the Play*Sound helpers only work
    /// after Start has run.
    /// </summary>
    private AudioSource audioSource;
    public AudioClip clickSFX;
    public AudioClip notifySFX;
    public AudioClip heartbeatSFX;
    public AudioClip waveStartSFX;
    public AudioClip waveEndSFX;

    public MonsterMusic monsterMusic;

    /// <summary>
    /// Gate for everything in Update after the initialization check. It is set at the end of
    /// InitializeGame, or in Start for menu scenes. InitializeGame also returns early once it is
    /// set, so setup runs at most once per GameManager.
    /// </summary>
    public bool firstTimeSetupDone;
    /// <summary>
    /// Rewired player 0, read for every button press. Awake assigns it only when ReInput.players
    /// exists.
    /// </summary>
    public Rewired.Player rwPlayer;
    /// <summary>
    /// Set in Start from isMasterClient when this client is already in a room.
    /// </summary>
    private bool amIHost;

    /// <summary>
    /// Returns the component found in Awake. It is null if no object named
    /// SteamStatsAndAchievements existed at that moment.
    /// </summary>
    public SteamStatsAndAchievements GetSteamStats()
    {
        return steamStats;
    }

    /// <summary>
    /// Same as GetSteamStats, for the object named SteamInventoryService.
    /// </summary>
    public SteamInventoryService GetSteamInventory()
    {
        return steamInventory;
    }

    /// <summary>
    /// Subscribes the scene callbacks that drive levelWasLoaded, picks Rewired player 0 and looks
    /// up the Steam helper components by object name. A missing object only leaves its field null.
    /// </summary>
    void Awake()
    {
        // sceneUnloaded removes both handlers again, so this subscription lasts until the first
        // scene unload after this Awake.
        SceneManager.sceneLoaded += sceneLoaded;
        SceneManager.sceneUnloaded += sceneUnloaded;

        if(ReInput.players != null)
        {
            rwPlayer = ReInput.players.GetPlayer(0);
        }

        GameObject steamObject = GameObject.Find("SteamStatsAndAchievements");

        if (steamObject != null)
        {
            steamStats = steamObject.GetComponent<SteamStatsAndAchievements>();
            Debug.Log("GameManager :: Awake() - Found the SteamStatsAndAchievements Script");
        }

        GameObject steamObjectInventory = GameObject.Find("SteamInventoryService");

        if (steamObjectInventory != null)
        {
            steamInventory = steamObjectInventory.GetComponent<SteamInventoryService>();
            Debug.Log("GameManager :: Awake() - Found the SteamInventoryService Script");
        }
    }

    /// <summary>
    /// Runs after Awake. Menu scenes return early; gameplay scenes gather the UI references used
    /// later and start the navigation map that Update waits on.
    /// </summary>
    void Start()
    {
        audioSource = gameObject.AddComponent<AudioSource>();

        // Menu and story scenes have no level to set up. Both flags are set so Update skips the
        // setup check, and the return keeps the gameplay-only lookups below from running in these
        // scenes.
        if (SceneManager.GetActiveScene().name == "MainMenu" || SceneManager.GetActiveScene().name == "GameSetup" || SceneManager.GetActiveScene().name == "Options" || SceneManager.GetActiveScene().name == "SinglePlayer" || SceneManager.GetActiveScene().name == "TitleScreen" || SceneManager.GetActiveScene().name == "Splash" || SceneManager.GetActiveScene().name == "Credits" || SceneManager.GetActiveScene().name == "Stats" || SceneManager.GetActiveScene().name.Contains("Story") || SceneManager.GetActiveScene().name == "ControllerRemap")
        {
            polyNavHasLoaded = true;
            firstTimeSetupDone = true;

            return;
        }

        // Sets the on-screen location label from the scene name. Scenes not listed keep whatever
        // text the label already has.
        if(SceneManager.GetActiveScene().name == "Tutorial")
        {
            GameObject.Find("Map Location").GetComponent<Text>().text = "Tutorial";
        }
        else if(SceneManager.GetActiveScene().name == "Outbreak")
        {
            GameObject.Find("Map Location").GetComponent<Text>().text = "Arzt Memorial";
        }
        else if (SceneManager.GetActiveScene().name == "Chasmal")
        {
            GameObject.Find("Map Location").GetComponent<Text>().text = "Underground";
        }
        else if (SceneManager.GetActiveScene().name == "Miasma")
        {
            GameObject.Find("Map Location").GetComponent<Text>().text = "Lyceum Wing";
        }
        else if (SceneManager.GetActiveScene().name == "Enkindle")
        {
            GameObject.Find("Map Location").GetComponent<Text>().text = "Laboratory";
        }
        else if (SceneManager.GetActiveScene().name == "Lab")
        {
            GameObject.Find("Map Location").GetComponent<Text>().text = "Lab";
        }
        else if (SceneManager.GetActiveScene().name == "Lyceum")
        {
            GameObject.Find("Map Location").GetComponent<Text>().text = "Lyceum";
        }
        else if (SceneManager.GetActiveScene().name == "Sunken")
        {
            GameObject.Find("Map Location").GetComponent<Text>().text = "Sunken";
        }
        else if (SceneManager.GetActiveScene().name == "Torrid")
        {
            GameObject.Find("Map Location").GetComponent<Text>().text = "Torrid";
        }

        // Update and the view methods use this controller to toggle the full-screen map and to ask
        // whether it is open.
        mapController = FindObjectOfType<MapController>();

        // The map starts hidden. Map button presses in Update toggle it through mapController.
        if(TORVATRA.DMMap.instance != null)
        {
            TORVATRA.DMMap.instance.gameObject.SetActive(false);
        }

        // Any exception from SpriteTile's camera setup is caught and discarded, so Start always
        // carries on to the UI lookups.
        try
        {
            SpriteTile.Tile.SetCamera();
        }
        catch { }

        // The banner faders are used by InitializeGame for the level title and by
        // UpdateObjectiveText for objective alerts.
        middleAlert = GameObject.Find("PlayerMiddleAlertText").GetComponent<UITextFader>();
        middleAlertTiny = GameObject.Find("PlayerMiddleAlertTextTiny").GetComponent<UITextFader>();
        playerLocationEnterText = GameObject.Find("PlayerLocationEnterText").GetComponent<UITextFader>();

        objectiveText = GameObject.Find("PlayerObjectiveText").GetComponent<Text>();

        // GameObject.Find only returns active objects, so the blockade bar is looked up before it
        // is deactivated. After this line it can only be reached through the field.
        blockadeBar = GameObject.Find("BlockadeBar");
        blockadeBarActual = GameObject.Find("ProgressBarLabelInside").GetComponent<ProgressBar.ProgressBarBehaviour>();
        blockadeBar.SetActive(false);

        // Starts building the pathfinding map. Update holds InitializeGame back until
        // PolyNav2D.current.hasLoaded is true.
        PolyNav2D.current.GenerateMap(true);

        // Check if host with photon attribute
        if (PhotonNetwork.inRoom)
        {
            // Outside a room amIHost keeps its default of false.
            amIHost = PhotonNetwork.isMasterClient;
        }

        monsterMusic = GameObject.Find("Sound - Monster Music").GetComponent<MonsterMusic>();
    }

    /// <summary>
    /// Runs every frame. It keeps UI focus, tries first-time setup, and only once setup is done
    /// handles the vibration timeout, the Steam item-drop heartbeat and the menu buttons. The
    /// button blocks run in a fixed order, and the two local flags let one press of Options,
    /// Inventory or Lobby suppress the later blocks in the same frame.
    /// </summary>
    void Update()
    {
        // With no selection, focus is restored to lastSelect; otherwise the current selection is
        // remembered. Gamepad navigation therefore keeps a selected element even after a mouse
        // click empties the selection.
        if(EventSystem.current.currentSelectedGameObject == null)
        {
            EventSystem.current.SetSelectedGameObject(lastSelect);
        }
        else
        {
            lastSelect = EventSystem.current.currentSelectedGameObject;
        }

        
        // All three must hold: setup not done, a listed build index was loaded (sceneLoaded), and
        // the pathfinding map reports loaded.
        if (!firstTimeSetupDone && levelWasLoaded && PolyNav2D.current.hasLoaded)
        {
            // The message queue is paused before a scene change in
            // OnPhotonCustomRoomPropertiesChanged. Turning it back on here lets the incoming
            // Photon messages and property updates that were held back reach this scene.
            if (!PhotonNetwork.isMessageQueueRunning)
            {
                PhotonNetwork.isMessageQueueRunning = true;
            }

            // We're online
            if (PhotonNetwork.isMessageQueueRunning)
            {
                // The master client initializes at once. A client waits until the room property
                // "bg" is 1, which the master sets at the end of its own InitializeGame, so
                // clients set up only after the host has culled the level. Until then this check
                // repeats every frame.
                if (PhotonNetwork.isMasterClient || (!PhotonNetwork.isMasterClient && PhotonNetwork.inRoom && this.GetRoomProperty<int>("bg") == 1))
                {
                    InitializeGame();
                }
            }
        }

        // Everything below needs a spawned player and wired controllers, so it waits for setup.
        if(!firstTimeSetupDone)
        {
            return;
        }

        // Counts the timer down by frame time. On the frame it crosses zero, vibration stops on
        // every joystick that supports it. Example: a 0.25 s pulse at 60 fps stops on about the
        // 15th frame.
        if(vibrateTimer > 0f)
        {
            vibrateTimer -= Time.deltaTime;

            if(vibrateTimer <= 0f)
            {
                foreach (Joystick joystick in rwPlayer.controllers.Joysticks)
                {
                    if (!joystick.supportsVibration)
                        continue;

                    joystick.StopVibration();
                }
            }
        }

        // Runs only when Steam is initialized and only in the eight level scenes listed (Tutorial
        // is not among them). In that case the item-drop heartbeat is sent every frame.
        if(SteamManager.Initialized)
        {
            if(SceneManager.GetActiveScene().name == "Outbreak" || SceneManager.GetActiveScene().name == "Chasmal"
                || SceneManager.GetActiveScene().name == "Enkindle" || SceneManager.GetActiveScene().name == "Lab" 
                || SceneManager.GetActiveScene().name == "Lyceum" || SceneManager.GetActiveScene().name == "Sunken"
                || SceneManager.GetActiveScene().name == "Torrid" || SceneManager.GetActiveScene().name == "Miasma")
            {
                Steamworks.SteamInventory.SendItemDropHeartbeat();
            }
        }

        // Map toggling happens only in gameplay scenes. It is ignored while the chat field has
        // focus, and refused while any modal panel is open, player actions are blocked, or
        // curPlayer.useCooldown is still above 0.
        if(SceneManager.GetActiveScene().name != "MainMenu" && SceneManager.GetActiveScene().name != "GameSetup" && SceneManager.GetActiveScene().name != "Options" && SceneManager.GetActiveScene().name != "SinglePlayer" && SceneManager.GetActiveScene().name != "TitleScreen" && SceneManager.GetActiveScene().name != "Splash" && SceneManager.GetActiveScene().name != "Credits" && SceneManager.GetActiveScene().name != "Stats" && !SceneManager.GetActiveScene().name.Contains("Story") && SceneManager.GetActiveScene().name != "ControllerRemap")
        {
            if (rwPlayer.GetButtonDown("Map"))
            {
                if (chatBoxController == null || (chatBoxController != null && !chatBoxController.chatField.isFocused))
                {
                    if (!controlsController.inUse && !ingameOptionsController.inUse && !inventoryController.inUse && !lockController.inUse && !noteController.inUse && !optionsController.inUse && !victoryController.inUse && !curPlayer.player.blockPlayerAction && curPlayer.useCooldown <= 0)
                    {
                        // The map GameObject's own active flag decides whether this press closes
                        // or opens it.
                        if (TORVATRA.DMMap.instance.gameObject.GetActive())
                        {
                            Debug.Log("Disbaling map");
                            mapController.DisableMap();
                        }
                        else
                        {
                            mapController.EnableMap();
                        }
                    }
                }
            }
        }

        // Options sets both flags. Inventory sets inputHandled, so the later Cancel, Lobby and
        // Escape blocks skip. Lobby sets only optionsOpened, which skips Escape. Cancel sets
        // neither flag.
        bool inputHandled = false;
        bool optionsOpened = false;

        // Chat only moves focus to the input field when that field is visible and not already
        // focused. Outside a room the button does nothing.
        if (rwPlayer.GetButtonDown("Chat") && PhotonNetwork.inRoom)
        {
            if (SceneManager.GetActiveScene().name != "MainMenu" && SceneManager.GetActiveScene().name != "GameSetup" && SceneManager.GetActiveScene().name != "Options" && SceneManager.GetActiveScene().name != "SinglePlayer" && SceneManager.GetActiveScene().name != "TitleScreen" && SceneManager.GetActiveScene().name != "Splash" && SceneManager.GetActiveScene().name != "Credits" && SceneManager.GetActiveScene().name != "Stats" && !SceneManager.GetActiveScene().name.Contains("Story") && SceneManager.GetActiveScene().name != "ControllerRemap")
            {
                if (chatBoxController != null && chatBoxController.chatInput.GetActive() && chatBoxController.chatField != null && !chatBoxController.chatField.isFocused)
                {
                    // Selecting the input GameObject is what puts the text cursor in the chat
                    // field.
                    EventSystem.current.GetComponent<EventSystem>().SetSelectedGameObject(chatBoxController.chatInput);
                }
            }
        }

        if (rwPlayer.GetButtonDown("Options"))
        {
            if (SceneManager.GetActiveScene().name != "MainMenu" && SceneManager.GetActiveScene().name != "GameSetup" && SceneManager.GetActiveScene().name != "Options" && SceneManager.GetActiveScene().name != "SinglePlayer" && SceneManager.GetActiveScene().name != "TitleScreen" && SceneManager.GetActiveScene().name != "Splash" && SceneManager.GetActiveScene().name != "Credits" && SceneManager.GetActiveScene().name != "Stats" && !SceneManager.GetActiveScene().name.Contains("Story") && SceneManager.GetActiveScene().name != "ControllerRemap")
            {
                // With the map open, Options is ignored entirely.
                if (!mapController.IsMapEnabled())
                {
                    // While a dropdown reports itself selected, Update returns here, so no later
                    // button block runs in this frame either.
                    if (AreDropdownsOpen())
                    {
                        return;
                    }

                    // Options first closes at most one open panel, checked in the order chat,
                    // inventory, note, lock, in-game options. It then always calls
                    // EnterOptionsView, which toggles the options panel.
                    if (chatBoxController != null && chatBoxController.inUse)
                    {
                        // Closing chat moves focus to the victory screen's scores button when that
                        // screen is up, and otherwise clears focus. lastSelect is cleared as well,
                        // or Update would reselect the chat field on the next frame.
                        chatBoxController.inUse = false;

                        if (victoryController.inUse)
                        {
                            if (victoryController.scores)
                                EventSystem.current.SetSelectedGameObject(victoryController.scores);
                        }
                        else
                        {
                            EventSystem.current.GetComponent<EventSystem>().SetSelectedGameObject(null);
                            lastSelect = null;
                        }
                    }
                    else if (inventoryController.inUse)
                    {
                        inventoryController.ExitButton();
                    }
                    else if (noteController.inUse)
                    {
                        noteController.ExitButton();
                    }
                    else if (lockController.inUse)
                    {
                        lockController.ExitButton();
                    }
                    else if (ingameOptionsController.inUse)
                    {
                        ingameOptionsController.ExitButton();
                    }

                    optionsOpened = true;
                    inputHandled = true;
                    EnterOptionsView();
                }
            }
        }

        if (!inputHandled)
        {
            // Inventory is guarded twice: busy here also counts curPlayer.aiming, and
            // EnterInventoryView then checks its own list of open panels.
            if (rwPlayer.GetButtonDown("Inventory"))
            {
                if (SceneManager.GetActiveScene().name != "MainMenu" && SceneManager.GetActiveScene().name != "GameSetup" && SceneManager.GetActiveScene().name != "Options" && SceneManager.GetActiveScene().name != "SinglePlayer" && SceneManager.GetActiveScene().name != "TitleScreen" && SceneManager.GetActiveScene().name != "Splash" && SceneManager.GetActiveScene().name != "Credits" && SceneManager.GetActiveScene().name != "Stats" && !SceneManager.GetActiveScene().name.Contains("Story") && SceneManager.GetActiveScene().name != "ControllerRemap")
                {
                    if (!mapController.IsMapEnabled())
                    {
                        bool busy = (chatBoxController != null && chatBoxController.inUse)
                            || inventoryController.inUse
                            || noteController.inUse
                            || lockController.inUse
                            || controlsController.inUse
                            || optionsController.inUse
                            || ingameOptionsController.inUse
                            || curPlayer.aiming;

                        if (!busy)
                        {
                            inputHandled = true;
                            EnterInventoryView();
                        }
                    }
                }
            }
        }

        if (!inputHandled)
        {
            // Cancel closes exactly one thing per press, in the order chat, map, inventory, note,
            // lock, options, in-game options. It never opens anything.
            if (rwPlayer.GetButtonDown("Cancel"))
            {
                if (SceneManager.GetActiveScene().name != "MainMenu" && SceneManager.GetActiveScene().name != "GameSetup" && SceneManager.GetActiveScene().name != "Options" && SceneManager.GetActiveScene().name != "SinglePlayer" && SceneManager.GetActiveScene().name != "TitleScreen" && SceneManager.GetActiveScene().name != "Splash" && SceneManager.GetActiveScene().name != "Credits" && SceneManager.GetActiveScene().name != "Stats" && !SceneManager.GetActiveScene().name.Contains("Story") && SceneManager.GetActiveScene().name != "ControllerRemap")
                {
                    if (AreDropdownsOpen())
                    {
                        return;
                    }

                    if (chatBoxController != null && chatBoxController.inUse)
                    {
                        chatBoxController.inUse = false;

                        if (victoryController.inUse)
                        {
                            if (victoryController.scores)
                                EventSystem.current.SetSelectedGameObject(victoryController.scores);
                        }
                        else
                        {
                            EventSystem.current.GetComponent<EventSystem>().SetSelectedGameObject(null);
                            lastSelect = null;
                        }
                    }
                    else if(mapController.IsMapEnabled())
                    {
                        mapController.DisableMap();
                    }
                    else if (inventoryController.inUse)
                    {
                        // When the inventory's mode is 2, Cancel calls NoChoice instead of the
                        // normal exit.
                        if (inventoryController.mode == 2)
                        {
                            inventoryController.NoChoice();
                        }
                        else
                        {
                            inventoryController.ExitButton();
                        }
                    }
                    else if (noteController.inUse)
                    {
                        noteController.ExitButton();
                    }
                    else if (lockController.inUse)
                    {
                        lockController.ExitButton();
                    }
                    else if (optionsController.inUse)
                    {
                        // After options or in-game options close over the victory screen, focus
                        // goes back to its scores button so a gamepad still has a selection.
                        optionsController.ExitButton();

                        if (victoryController.inUse)
                        {
                            if (victoryController.scores)
                                EventSystem.current.SetSelectedGameObject(victoryController.scores);
                        }
                    }
                    else if (ingameOptionsController.inUse)
                    {
                        ingameOptionsController.ExitButton();

                        if (victoryController.inUse)
                        {
                            if (victoryController.scores)
                                EventSystem.current.SetSelectedGameObject(victoryController.scores);
                        }
                    }
                }
            }
        }

        if (!inputHandled)
        {
            // Lobby only opens the in-game options panel, and only when no other panel is open. It
            // never closes one.
            if (rwPlayer.GetButtonDown("Lobby"))
            {
                if (SceneManager.GetActiveScene().name != "MainMenu" && SceneManager.GetActiveScene().name != "GameSetup" && SceneManager.GetActiveScene().name != "Options" && SceneManager.GetActiveScene().name != "SinglePlayer" && SceneManager.GetActiveScene().name != "TitleScreen" && SceneManager.GetActiveScene().name != "Splash" && SceneManager.GetActiveScene().name != "Credits" && SceneManager.GetActiveScene().name != "Stats" && !SceneManager.GetActiveScene().name.Contains("Story") && SceneManager.GetActiveScene().name != "ControllerRemap")
                {
                    if (!mapController.IsMapEnabled())
                    {
                        bool busy = (chatBoxController != null && chatBoxController.inUse)
                            || ingameOptionsController.inUse
                            || inventoryController.inUse
                            || noteController.inUse
                            || controlsController.inUse
                            || lockController.inUse
                            || optionsController.inUse;

                        if (!busy)
                        {
                            optionsOpened = true;
                            EnterIngameOptionsView();
                        }
                    }
                }
            }
        }

        // Escape closes one thing like Cancel, but it checks in-game options before the map and
        // returns from Update right after closing chat. It is skipped when Options or Lobby
        // already acted this frame, so a press that opened a menu cannot also close it in this
        // block.
        if (!inputHandled && !optionsOpened)
        {
            if (rwPlayer.GetButtonDown("Escape"))
            {
                if (SceneManager.GetActiveScene().name != "MainMenu" && SceneManager.GetActiveScene().name != "GameSetup" && SceneManager.GetActiveScene().name != "Options" && SceneManager.GetActiveScene().name != "SinglePlayer" && SceneManager.GetActiveScene().name != "TitleScreen" && SceneManager.GetActiveScene().name != "Splash" && SceneManager.GetActiveScene().name != "Credits" && SceneManager.GetActiveScene().name != "Stats" && !SceneManager.GetActiveScene().name.Contains("Story") && SceneManager.GetActiveScene().name != "ControllerRemap")
                {
                    if (AreDropdownsOpen())
                    {
                        return;
                    }

                    if (chatBoxController != null && chatBoxController.inUse)
                    {
                        chatBoxController.inUse = false;

                        if (victoryController.inUse)
                        {
                            if (victoryController.scores)
                                EventSystem.current.SetSelectedGameObject(victoryController.scores);
                        }
                        else
                        {
                            EventSystem.current.GetComponent<EventSystem>().SetSelectedGameObject(null);
                            lastSelect = null;
                        }

                        return;
                    }
                    else if (ingameOptionsController.inUse)
                    {
                        ingameOptionsController.ExitButton();

                        if (victoryController.inUse)
                        {
                            if (victoryController.scores)
                                EventSystem.current.SetSelectedGameObject(victoryController.scores);
                        }
                    }
                    else if (mapController.IsMapEnabled())
                    {
                        mapController.DisableMap();
                    }
                    else if (inventoryController.inUse)
                    {
                        inventoryController.ExitButton();
                    }
                    else if (noteController.inUse)
                    {
                        noteController.ExitButton();
                    }
                    else if (lockController.inUse)
                    {
                        lockController.ExitButton();
                    }
                    else if (optionsController.inUse)
                    {
                        optionsController.ExitButton();

                        if (victoryController.inUse)
                        {
                            if (victoryController.scores)
                                EventSystem.current.SetSelectedGameObject(victoryController.scores);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One-time scene setup, in this order: read the session settings and load the tile map; let
    /// the master client cull the level; choose a spawn and instantiate the local player; wire the
    /// controllers and give the starting kit; then, as master, publish "bg" = 1 so clients start.
    /// It ends by showing the level banner and setting firstTimeSetupDone. An early return for
    /// missing spawns leaves that flag unset.
    /// </summary>
    private void InitializeGame()
    {
        if (firstTimeSetupDone)
        {
            return;
        }

        // Online play needs the message queue running so that room properties are current. Offline
        // mode skips this requirement.
        if (!PhotonNetwork.offlineMode && !PhotonNetwork.isMessageQueueRunning)
        {
            return;
        }

        Debug.Log("GameManager: InitializeGame()");

        // Clientside spawning stuff

        // Synchronize scenario and difficulty from master lobby within the room
        if (PhotonNetwork.offlineMode || (PhotonNetwork.connected && PhotonNetwork.inRoom))
        {
            if (PhotonNetwork.offlineMode)
            {
                gameScenario = this.GetPlayerProperty<int>("scn");
            }
            else
            {
                gameScenario = this.GetRoomProperty<int>("scn");
            }

            Debug.Log("GameManager: InitializeGame() - Game Scenario is: " + ScenarioName(gameScenario));

            if (PhotonNetwork.offlineMode)
            {
                gameLevel = this.GetPlayerProperty<string>("Level");
            }
            else
            {
                gameLevel = this.GetRoomProperty<string>("Level");
            }

            Debug.Log("GameManager: InitializeGame() - Game Level is: " + gameLevel);

            if (PhotonNetwork.offlineMode)
            {
                gameTileLevel = this.GetPlayerProperty<string>("TileLevel");
            }
            else
            {
                gameTileLevel = this.GetRoomProperty<string>("TileLevel");
            }

            Debug.Log("GameManager: InitializeGame() - Game Tile Level is: " + gameTileLevel);
            // If the named resource is missing, LoadTileLevel itself starts a return to the main
            // menu.
            LoadTileLevel(gameTileLevel);

            if (PhotonNetwork.offlineMode)
            {
                gameDifficulty = this.GetPlayerProperty<int>("dif");
            }
            else
            {
                gameDifficulty = this.GetRoomProperty<int>("dif");
            }

            Debug.Log("GameManager: InitializeGame() - Game Difficulty is: " + DifficultyName(gameDifficulty));

            // The character always comes from the local player's own properties, whether online or
            // offline.
            gameCharacter = this.GetPlayerProperty<int>("chr");

            // A stored brightness f becomes a grey ambient light (f, f, f). Without a stored value
            // the ambient is 0.03 on each channel.
            if (PlayerPrefs.HasKey("brightness.txt"))
            {
                Debug.Log("GameManager: InitializeGame() - Loading brightness from file.");

                float f = PlayerPrefs.GetFloat("brightness.txt");
                RenderSettings.ambientLight = new Color(f, f, f);
            }
            else
            {
                Debug.Log("GameManager: InitializeGame() - No brightness setting found. Using default.");
                RenderSettings.ambientLight = new Color(0.03f, 0.03f, 0.03f);
            }

            Debug.Log("GameManager: InitializeGame() - Game Character is: " + CharacterName(gameCharacter));
        }

        // Host will destroy items that aren't enabled in difficulty
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("GameManager: InitializeGame() - Beginning difficulty-based item removal.");

            // Both lists hold positions in the local items and enemies arrays. They collect
            // objects that survived the difficulty pass and can still be removed by the random
            // cull below.
            List<int> consumablesRandom = new List<int>();
            List<int> enemiesRandom = new List<int>();

            // Every Item currently in the scene, including ones that the checks below will
            // destroy.
            Item[] items = FindObjectsOfType(typeof(Item)) as Item[];

            for (int i = 0; i < items.Length; i++)
            {
                // Weapon, ammo and healing pickups have their map icon turned off on the host. The
                // client branch further down does the same.
                if(inventoryController.IsWeapon(items[i].item) || inventoryController.IsAmmo(items[i].item) || inventoryController.IsHealing(items[i].item))
                {
                    items[i].GetComponent<TORVATRA.DMMapIcon>().enabled = false;
                }

                // The player-count gate comes first: with 2 players in the room, an item that
                // needs minPlayers 3 is removed whatever the difficulty.
                if (PhotonNetwork.room.playerCount < items[i].minPlayers)
                {
                    PhotonNetwork.Destroy(items[i].gameObject);
                }
                else if (items[i].difficulty != Difficulty.INVALID)
                {
                    if (gameDifficulty < items[i].difficulty)
                    {
                        PhotonNetwork.Destroy(items[i].gameObject);
                    }
                    else if (IsItemValidConsumable(items[i]))
                    {
                        consumablesRandom.Add(i);
                    }
                }
                else
                {
                    // Untagged items are only filtered above NORMAL, by fixed item names. The two
                    // name checks are independent, so a difficulty that passes both removes every
                    // name in both lists.
                    if (gameDifficulty > Difficulty.NORMAL)
                    {
                        bool destroy = false;

                        if (gameDifficulty >= Difficulty.HARD)
                        {
                            switch ( items[i].item.name )
                            {
                                case Items.MagnumRounds:
                                case Items.GoldHerb:
                                {
                                    destroy = true;
                                    break;
                                }
                            }
                        }

                        if (gameDifficulty == Difficulty.BIOHAZARD)
                        {
                            switch ( items[i].item.name )
                            {
                                case Items.AidSpray:
                                case Items.RedHerb:
                                case Items.PurpleHerb:
                                case Items.Axe:
                                case Items.Pick:
                                case Items.Magnum:
                                {
                                    destroy = true;
                                    break;
                                }
                            }
                        }

                        if (destroy)
                        {
                            PhotonNetwork.Destroy(items[i].gameObject);
                        }
                        else if (IsItemValidConsumable(items[i]))
                        {
                            consumablesRandom.Add(i);
                        }
                    }
                    else
                    {
                        if (IsItemValidConsumable(items[i]))
                        {
                            consumablesRandom.Add(i);
                        }
                    }
                }
            }

            // Enemies follow the same tag rule. Survivors become cull candidates unless they are
            // cullExempt or one of the two seek types, which are never randomly removed.
            Zombie[] enemies = FindObjectsOfType(typeof(Zombie)) as Zombie[];

            for (int i = 0; i < enemies.Length; i++)
            {
                if (enemies[i].difficulty != Difficulty.INVALID)
                {
                    if (gameDifficulty < enemies[i].difficulty)
                    {
                        PhotonNetwork.Destroy(enemies[i].gameObject);
                    }
                    else
                    {
                        if (!enemies[i].cullExempt && enemies[i].enemy.type != EnemyTypes.ZombieSeek && enemies[i].enemy.type != EnemyTypes.BruteUnkillableSeek)
                        {
                            enemiesRandom.Add(i);
                        }
                    }
                }
                else
                {
                    if (!enemies[i].cullExempt && enemies[i].enemy.type != EnemyTypes.ZombieSeek && enemies[i].enemy.type != EnemyTypes.BruteUnkillableSeek)
                    {
                        enemiesRandom.Add(i);
                    }
                }
            }

            // Doors, locks, interest points and notes only have the difficulty-tag rule and are
            // never randomly culled.
            Door[] doors = FindObjectsOfType(typeof(Door)) as Door[];

            for (int i = 0; i < doors.Length; i++)
            {
                if (doors[i].difficulty != Difficulty.INVALID)
                {
                    if (gameDifficulty < doors[i].difficulty)
                    {
                        PhotonNetwork.Destroy(doors[i].gameObject);
                    }
                }
            }

            Lock[] locks = FindObjectsOfType(typeof(Lock)) as Lock[];

            for (int i = 0; i < locks.Length; i++)
            {
                if (locks[i].difficulty != Difficulty.INVALID)
                {
                    if (gameDifficulty < locks[i].difficulty)
                    {
                        PhotonNetwork.Destroy(locks[i].gameObject);
                    }
                }
            }

            Interest[] interests = FindObjectsOfType(typeof(Interest)) as Interest[];

            for (int i = 0; i < interests.Length; i++)
            {
                if (interests[i].difficulty != Difficulty.INVALID)
                {
                    if (gameDifficulty < interests[i].difficulty)
                    {
                        PhotonNetwork.Destroy(interests[i].gameObject);
                    }
                }
            }

            Note[] notes = FindObjectsOfType(typeof(Note)) as Note[];

            for (int i = 0; i < notes.Length; i++)
            {
                if (notes[i].difficulty != Difficulty.INVALID)
                {
                    if (gameDifficulty < notes[i].difficulty)
                    {
                        PhotonNetwork.Destroy(notes[i].gameObject);
                    }
                }
            }

            Debug.Log("GameManager: InitializeGame() - Beginning random removal of items and enemies");

            // Random culling stuff
            int playerAmount = 1;
            // diff lowers every cull rate by 0.05 for each player beyond the first. For example, 3
            // players give diff = 0.10; single player and offline keep 0.
            float diff = 0;

            if (PhotonNetwork.connected && PhotonNetwork.inRoom && PhotonNetwork.playerList.Length > 1)
            {
                Debug.Log("<color=yellow>We're online. Getting list of players as " + PhotonNetwork.playerList.Length);
                playerAmount = PhotonNetwork.playerList.Length;
                diff = ((playerAmount - 1) * 0.05f);

                Debug.Log("Change is: " + diff.ToString());
            }

            // amount starts at 1, so a gameDifficulty that matches none of the three branches
            // removes exactly one consumable.
            int amount = 1;
            System.Random random = new System.Random();

            // Cull consumables
            if (consumablesRandom != null && consumablesRandom.Count > 0)
            {
                // Example: HARD with 3 players and 47 candidates gives 47 * (0.30 - 0.10) = 9.4,
                // truncated to 9 items removed. NORMAL with 6 players gives 0.20 - 0.25, a
                // negative rate, which the clamp below turns into 0.
                if (gameDifficulty == Difficulty.NORMAL)
                {
                    amount = ((int)(consumablesRandom.Count * (0.20f - diff)));
                }
                else if (gameDifficulty == Difficulty.HARD)
                {
                    amount = ((int)(consumablesRandom.Count * (0.30f - diff)));
                }
                else if (gameDifficulty == Difficulty.BIOHAZARD)
                {
                    amount = ((int)(consumablesRandom.Count * (0.40f - diff)));
                }
                if (amount < 0)
                    amount = 0;

                Debug.Log("GameManager: InitializeGame() - Total amount of consumables: " + consumablesRandom.Count);
                Debug.Log("GameManager: InitializeGame() - Removing Items Amount: " + amount);

                // Orders the candidate positions by random keys and takes the first amount of
                // them, so the picked positions are distinct. Each one maps through
                // consumablesRandom back to an index in items.
                int[] children = Enumerable.Range(0, consumablesRandom.Count).OrderBy(t => random.Next(0, (consumablesRandom.Count - 1))).Take(amount).ToArray();

                for (int i = 0; i < children.Length; i++)
                {
                    if (items[consumablesRandom[children[i]]].gameObject != null)
                    {
                        PhotonNetwork.Destroy(items[consumablesRandom[children[i]]].gameObject);
                    }
                }
            }

            // Cull enemies
            amount = 1;

            // Enemy rates differ from the consumable ones: NORMAL culls 25%, HARD 20%, BIOHAZARD
            // none. Example: NORMAL, 3 players and 30 candidates give 30 * 0.15 = 4.5, so 4
            // enemies are removed. For any other difficulty value amount stays 1.
            if (gameDifficulty == Difficulty.NORMAL)
            {
                amount = ((int)(enemiesRandom.Count * (0.25f - diff)));
            }
            else if (gameDifficulty == Difficulty.HARD)
            {
                amount = ((int)(enemiesRandom.Count * (0.2f - diff)));
            }
            else if (gameDifficulty == Difficulty.BIOHAZARD)
            {
                amount = 0;
            }

            if (amount < 0)
                amount = 0;

            Debug.Log("GameManager: InitializeGame() - Total amount of enemies: " + enemiesRandom.Count);
            Debug.Log("GameManager: InitializeGame() - Removing Enemies Amount: " + amount);

            // Unlike the consumable pass, this one also requires amount > 0 before it sorts
            // anything.
            if (enemiesRandom != null && enemiesRandom.Count > 0 && amount > 0)
            {
                // A fresh System.Random for the enemy pick, separate from the one used for
                // consumables.
                random = new System.Random();

                int[] children = Enumerable.Range(0, enemiesRandom.Count).OrderBy(t => random.Next(0, (enemiesRandom.Count - 1))).Take(amount).ToArray();

                for (int i = 0; i < children.Length; i++)
                {
                    if (enemies[enemiesRandom[children[i]]].gameObject != null)
                    {
                        PhotonNetwork.Destroy(enemies[enemiesRandom[children[i]]].gameObject);
                    }
                }
            }
        }
        else
        {
            // Clients do no culling of their own; the master's PhotonNetwork.Destroy calls remove
            // those objects. Here they only hide the map icons of weapon, ammo and healing items.
            Item[] items = FindObjectsOfType(typeof(Item)) as Item[];

            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] == null)
                    continue;

                if (inventoryController.IsWeapon(items[i].item) || inventoryController.IsAmmo(items[i].item) || inventoryController.IsHealing(items[i].item))
                {
                    items[i].GetComponent<TORVATRA.DMMapIcon>().enabled = false;
                }
            }
        }

        Debug.Log("GameManager: InitializeGame() - Handling Spawn Point Selection");

        // Locate and load handle respawn/death stuff

        // Get spawn locations
        GameObject[] spawns = GameObject.FindGameObjectsWithTag("Spawn");

        // Without any Spawn-tagged object the player cannot be placed. The game leaves for the
        // main menu and firstTimeSetupDone stays false.
        if (spawns == null || spawns.Length == 0)
        {
            Debug.Log("GameManager: InitializeGame() - There were no spawn points. We cannot start the game. Returning to main menu.");
            ReturnToMainMenu();
            return;
        }

        GameObject chosenSpawn = spawns[0];

        // The spawn index is read from the room property "<player ID>SP", for example "2SP" for
        // player ID 2. A missing key returns 0 and an out-of-range value is ignored, so both end
        // up at spawns[0].
        int chosenSpawnId = this.GetRoomProperty<int>((PhotonNetwork.player.ID.ToString()) + "SP");

        if (chosenSpawnId >= 0 && chosenSpawnId < spawns.Length)
        {
            Debug.Log("GameManager: InitializeGame() - Spawning at: " + chosenSpawnId);
            chosenSpawn = spawns[chosenSpawnId];
        }

        Debug.Log("GameManager: InitializeGame() - Spawning player prefab");

        // Spawn the player as attained by room master
        GameObject player = null;

        // Each of the four known characters has its own networked prefab. Any other character
        // value spawns the "Mason" prefab.
        if (gameCharacter == Character.MASON)
        {
            player = PhotonNetwork.Instantiate("Mason2", chosenSpawn.transform.position, chosenSpawn.transform.rotation, 0);
        }
        else if (gameCharacter == Character.ALENDRA)
        {
            player = PhotonNetwork.Instantiate("Alendra2", chosenSpawn.transform.position, chosenSpawn.transform.rotation, 0);
        }
        else if (gameCharacter == Character.ETHAN)
        {
            player = PhotonNetwork.Instantiate("Ethan2", chosenSpawn.transform.position, chosenSpawn.transform.rotation, 0);
        }
        else if (gameCharacter == Character.QUIES)
        {
            player = PhotonNetwork.Instantiate("Quies2", chosenSpawn.transform.position, chosenSpawn.transform.rotation, 0);
        }
        else
        {
            player = PhotonNetwork.Instantiate("Mason", chosenSpawn.transform.position, chosenSpawn.transform.rotation, 0);
        }

        // mainPlayer marks this instance as the locally controlled one, and the SetUpCharacter
        // check further down tests it.
        Player p = player.GetComponent<Player>();
        p.player.mainPlayer = true;

        curPlayer = p;

        // Both map configurations follow the spawned player's transform.
        TORVATRA.DMMap.instance.configs[0].objectToFocusOn = player.transform;
        TORVATRA.DMMap.instance.configs[1].objectToFocusOn = player.transform;

        p.melee.tag = "Melee";
        p.meleeTR.tag = "Melee";

        // The camera starts centred on the player at z = -1.
        p.mainCamera.transform.position = new Vector3(player.transform.position.x, player.transform.position.y, -1);

        p.player.cameraPos = Vector3.zero;

        // Every panel controller gets both the Player component and its inner player data, and the
        // Player gets references back to the controllers, so either side can reach the other.
        curPlayer.UpdatePlayerName(PhotonNetwork.player.name, true);
        curPlayer.gameManager = this;
        inventoryController.curPlayer = p.player;
        inventoryController.curPlayerScript = curPlayer;
        noteController.curPlayerScript = curPlayer;
        noteController.curPlayer = p.player;
        lockController.curPlayerScript = curPlayer;
        lockController.curPlayer = p.player;
        controlsController.curPlayerScript = curPlayer;
        controlsController.curPlayer = p.player;
        optionsController.curPlayerScript = curPlayer;
        optionsController.curPlayer = p.player;
        ingameOptionsController.curPlayerScript = curPlayer;
        ingameOptionsController.curPlayer = p.player;
        inspectionController.curPlayer = curPlayer;
        inspectionController.SetPlayerObjects();

        curPlayer.inventoryController = inventoryController;
        curPlayer.noteController = noteController;
        curPlayer.lockController = lockController;
        curPlayer.ingameOptionsController = ingameOptionsController;
        curPlayer.gameOverController = gameOverController;
        curPlayer.victoryController = victoryController;

        if (p.player.mainPlayer)
        {
            SetUpCharacter(p);
        }

        // Assign additional player money for onslaught mode
        if (SceneManager.GetActiveScene().name == "Lab" || SceneManager.GetActiveScene().name == "Sunken" || SceneManager.GetActiveScene().name == "Lyceum" || SceneManager.GetActiveScene().name == "Torrid")
        {
            // Onslaught scenes start the local player with a score: 70 for Character.MASON and 130
            // for any other character. Nothing is set outside a room unless offline mode is on.
            if (PhotonNetwork.offlineMode || PhotonNetwork.inRoom)
            {
                if (gameCharacter == Character.MASON)
                {
                    PhotonNetwork.player.SetScore(70);
                }
                else
                {
                    PhotonNetwork.player.SetScore(130);
                }
            }
        }

        // Clientside spawning END.

        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("GameManager: InitializeGame() - As host, setting room property to tell clients to begin.");
            // Setting "bg" to 1 is what lets waiting clients past the check in Update.
            this.SetRoomProperty<int>("bg", 1);
        }

        // Voice recording restarts only in real online rooms, never in offline mode.
        if(!PhotonNetwork.offlineMode && PhotonNetwork.inRoom)
        {
            ingameOptionsController.RestartRecorder();
        }

        // Banner text chosen by scene. Tutorial and unlisted scenes leave both strings empty, and
        // the fade-ins below still run with that empty text.
        string middleAlertMessage = string.Empty;
        string middleAlertTinyMessage = string.Empty;

        switch (SceneManager.GetActiveScene().name)
        {
            case "Tutorial":
                break;
            case "Outbreak":
                middleAlertMessage = "Arzt Memorial Hospital";
                middleAlertTinyMessage = "Central Lobby - 10:37PM";
                break;
            case "Chasmal":
                middleAlertMessage = "Hospital Underground";
                middleAlertTinyMessage = "Parking Garage - 11:24PM";
                break;
            case "Miasma":
                middleAlertMessage = "Medical Lyceum";
                middleAlertTinyMessage = "Maintenance Tunnels - 12:41AM";
                break;
            case "Enkindle":
                middleAlertMessage = "Research Laboratory";
                middleAlertTinyMessage = "Reception Approach - 2:02AM";
                break;
            case "Lab":
            case "Lyceum":
            case "Sunken":
            case "Torrid":
                middleAlertMessage = "Onslaught";
                middleAlertTinyMessage = "Prepare for the incoming threat!";
                break;
        }

        middleAlert.FadeIn(middleAlertMessage, 5.5f);
        middleAlertTiny.FadeIn(middleAlertTinyMessage, 5.5f);

        // Set last. Any earlier return leaves setup unfinished, and Update will call
        // InitializeGame again on the next frame if its conditions still hold.
        firstTimeSetupDone = true;

        Debug.Log("GameManager: InitializeGame() - Finished function successfully.");
    }

    /// <summary>
    /// Decides which surviving pickups may be randomly culled. Null and cullExempt items never are,
    /// and only the listed ammo, herbs, aid spray and three melee weapons qualify, so keys, guns
    /// and quest items are never picked.
    /// </summary>
    public bool IsItemValidConsumable(Item item)
    {
        if(item == null)
        {
            return false;
        }

        if (item.cullExempt)
        {
            return false;
        }

        if(item.item.name == Items.HandgunMagazine || item.item.name == Items.ShotgunShells || item.item.name == Items.AssaultRifleRounds || item.item.name == Items.MagnumRounds
            || item.item.name == Items.GrenadeAmmo || item.item.name == Items.GreenHerb || item.item.name == Items.RedHerb || item.item.name == Items.BlueHerb 
            || item.item.name == Items.PurpleHerb || item.item.name == Items.GoldHerb || item.item.name == Items.Knife || item.item.name == Items.Axe
            || item.item.name == Items.Pick || item.item.name == Items.AidSpray)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// RPC that creates a plain local copy from Resources on each receiving client. The copy is not
    /// networked, so every receiver has its own independent object.
    /// </summary>
    [PunRPC]
    public void InstantiatePrefabLocal(string name, Vector3 position, Quaternion rotation)
    {
        Instantiate(Resources.Load(name), position, rotation);
    }

    /// <summary>
    /// Network-instantiates a prefab owned by this client, with -1 marking an absent count. Count 5
    /// with count2 -1 sends [5]; 5 and 3 send [5, 3]. When count is -1, no data is sent even if
    /// count2 is set.
    /// </summary>
    public void InstantiatePrefab(string name, Vector3 position, Quaternion rotation, int count = -1, int count2 = -1)
    {
        if(count != -1)
        {
            int totalCounts = 1;

            if(count2 != -1)
            {
                totalCounts = 2;
            }

            object[] instantiationData = new object[totalCounts];
            instantiationData[0] = count;

            if(count2 != -1)
            {
                instantiationData[1] = count2;
            }

            GameObject n = PhotonNetwork.Instantiate(name, position, rotation, 0, instantiationData);
        }
        else
        {
            GameObject n = PhotonNetwork.Instantiate(name, position, rotation, 0);
        }
    }

    /// <summary>
    /// Scene-owned variant used for dropped items. Only the master client creates anything; other
    /// callers get null. It uses the same -1 convention for instantiation data and always spawns
    /// with identity rotation.
    /// </summary>
    public GameObject InstantiateScenePrefab(string prefabName, Vector3 pos, int count = -1, int count2 = -1)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return null;
        }

        if (count != -1)
        {
            int totalCounts = 1;

            if (count2 != -1)
            {
                totalCounts = 2;
            }

            object[] instantiationData = new object[totalCounts];
            instantiationData[0] = count;

            if (count2 != -1)
            {
                instantiationData[1] = count2;
            }

            return PhotonNetwork.InstantiateSceneObject(prefabName, pos, Quaternion.identity, 0, instantiationData);
        }
        else
        {
            return PhotonNetwork.InstantiateSceneObject(prefabName, pos, Quaternion.identity, 0, null);
        }
    }

    /// <summary>
    /// RPC honoured only when the master client sent it. It stores a kick notice through
    /// DisplayErrorNotice and leaves for the main menu.
    /// </summary>
    [PunRPC]
    public void KickPlayer(PhotonMessageInfo info)
    {
        if (!info.sender.isMasterClient)
        {
            return;
        }

        DisplayErrorNotice(0, "Kicked from Game", "You have been kicked from the game by the server administrator.");

        ReturnToMainMenu(false);
    }

    /// <summary>
    /// Stops rumble and tears down voice, then resets the sfire, svalid and kills player properties
    /// to 0 while still connected. After that it starts the main-menu load through LoadLevel,
    /// disconnects if connected, and always clears offline mode.
    /// </summary>
    public void ReturnToMainMenu(bool rst = true)
    {
        VibrateControllerStop();
        ObliterateSpeakersAndRecorders();

        SetPlayerProperty<int>("sfire", 0);
        SetPlayerProperty<int>("svalid", 0);
        SetPlayerProperty<int>("kills", 0);

        LoadLevel("MainMenu");

        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }

        PhotonNetwork.offlineMode = false;
    }

    /// <summary>
    /// Speakers this client owns have transmission turned off and are destroyed over the network.
    /// Other players' speakers are only destroyed locally. The voice client disconnects afterwards
    /// in either case.
    /// </summary>
    public void ObliterateSpeakersAndRecorders()
    {
        PhotonVoiceSpeaker[] speakers = FindObjectsOfType(typeof(PhotonVoiceSpeaker)) as PhotonVoiceSpeaker[];

        if (speakers != null)
        {
            for (int i = 0; i < speakers.Length; i++)
            {
                // Checked first so that only this client's own voice objects are destroyed with
                // the networked call.
                if (speakers[i].photonView.isMine)
                {
                    Debug.Log("<color=yellow>Leaving room and destroying my speaker/recorder</color>");
                    speakers[i].GetComponent<PhotonVoiceRecorder>().Transmit = false;
                    PhotonNetwork.Destroy(speakers[i].gameObject);
                }
                else if (speakers[i] != null && speakers[i].gameObject != null)
                {
                    Destroy(speakers[i].gameObject);
                }
            }
        }

        PhotonVoiceNetwork.Disconnect();
    }

    /// <summary>
    /// Every scene change goes through the Fader. Entering any scene not in the menu list destroys
    /// the BackgroundAudio object, and going to MainMenu clears the stored equipment selections
    /// first.
    /// </summary>
    public void LoadLevel(string name)
    {
        if (name != "MainMenu" && name != "Options" && name != "GameSetup" && name != "SinglePlayer" && name != "Splash" && name != "TitleScreen" && name != "ControllerRemap" && name != "Stats" && !name.Contains("Story") && name != "Credits")
        {
            GameObject bga = GameObject.Find("BackgroundAudio");

            if (bga != null)
            {
                Destroy(bga);
            }
        }

        if(name == "MainMenu")
        {
            ResetInventorySelections();
        }

        FindObjectOfType<Fader>().LoadScene(name);
    }

    /// <summary>
    /// Loads a tile map from Resources by name, for example "chasmal" as given by
    /// GetLevelAndTileLevel. A missing resource returns to the main menu. The collider tag and
    /// layer are set before SpriteTile.Tile.LoadLevel so that the load can use them, and the light
    /// material is applied after loading.
    /// </summary>
    public void LoadTileLevel(string level)
    {
        Debug.Log("GameManager: LoadTileLevel() - Beginning to load: " + level);

        UnityEngine.Object levelTile = Resources.Load(level);

        if (levelTile == null)
        {
            ReturnToMainMenu();
            return;
        }

        TextAsset dc = (TextAsset)levelTile;

        SpriteTile.Tile.SetColliderTag("Wall");
        SpriteTile.Tile.SetColliderLayer(LayerMask.NameToLayer("Wall"));

        SpriteTile.Tile.LoadLevel(dc);

        if (lightMaterial != null)
        {
            SpriteTile.Tile.SetTileMaterial(lightMaterial);
        }

        Debug.Log("GameManager: LoadTileLevel() - Tile level: " + level + " was loaded successfully.");
    }

    public void ExitGame()
    {
        FindObjectOfType<Fader>().ExitGame();
    }

    /// <summary>
    /// Leaves any room and disconnects before switching modes. Turning offline on also disables
    /// voice auto-connect, auto-disconnect and auto-transmit, and creates a local room named
    /// "Offline" so the room and property helpers have a room to work on.
    /// </summary>
    public void OfflineMode(bool state)
    {
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom();
        }

        if (PhotonNetwork.connected)
        {
            PhotonNetwork.Disconnect();
        }

        PhotonNetwork.offlineMode = state;

        if (state)
        {
            PhotonVoiceSettings.Instance.AutoConnect = false;
            PhotonVoiceSettings.Instance.AutoDisconnect = false;
            PhotonVoiceSettings.Instance.AutoTransmit = false;

            PhotonNetwork.CreateRoom("Offline");
        }
    }

    void OnJoinedRoom()
    {
        
    }

    /// <summary>
    /// Refuses while controls, options, lock, note, in-game options, game-over or victory panels
    /// are open. Otherwise it hides the map and chat, blocks player actions and enables the
    /// inventory; ResumeGame is the usual way back.
    /// </summary>
    private void EnterInventoryView()
    {
        if (controlsController.inUse || optionsController.inUse || lockController.inUse || noteController.inUse || ingameOptionsController.inUse || gameOverController.inUse || victoryController.inUse)
        {
            return;
        }

        TORVATRA.DMMap.instance.gameObject.SetActive(false);

        if (chatBoxController != null)
            chatBoxController.SetVisibility(false);

        curPlayer.player.blockPlayerAction = true;
        inventoryController.Enable();
    }

    /// <summary>
    /// Same pattern for documents. The note view and the lock view each refuse while the other one
    /// is open.
    /// </summary>
    public void EnterNoteView(string[] noteText)
    {
        if (controlsController.inUse || optionsController.inUse || inventoryController.inUse || ingameOptionsController.inUse || gameOverController.inUse || victoryController.inUse || lockController.inUse)
        {
            return;
        }

        TORVATRA.DMMap.instance.gameObject.SetActive(false);

        if (chatBoxController != null)
            chatBoxController.SetVisibility(false);

        curPlayer.player.blockPlayerAction = true;
        noteController.Enable(noteText);
    }

    /// <summary>
    /// Lock view entry, reached from AllowLockInteract after the master grants the lock. It still
    /// refuses if another panel is open.
    /// </summary>
    public void EnterLockView(Lock locked)
    {
        if (controlsController.inUse || optionsController.inUse || inventoryController.inUse || ingameOptionsController.inUse || gameOverController.inUse || victoryController.inUse || noteController.inUse)
        {
            return;
        }

        TORVATRA.DMMap.instance.gameObject.SetActive(false);

        if (chatBoxController != null)
            chatBoxController.SetVisibility(false);

        curPlayer.player.blockPlayerAction = true;
        lockController.Enable(locked);
    }

    /// <summary>
    /// In-game options may open over the victory screen: that screen is hidden with
    /// ShowHideAll(false), and ResumeGame shows it again.
    /// </summary>
    private void EnterIngameOptionsView()
    {
        if (controlsController.inUse || optionsController.inUse || inventoryController.inUse || lockController.inUse || noteController.inUse || gameOverController.inUse)
        {
            return;
        }

        if (victoryController.inUse)
        {
            victoryController.ShowHideAll(false);
        }

        TORVATRA.DMMap.instance.gameObject.SetActive(false);

        if (chatBoxController != null)
            chatBoxController.SetVisibility(false);

        curPlayer.player.blockPlayerAction = true;
        ingameOptionsController.Enable();
    }

    /// <summary>
    /// Works as a toggle: if options are already open they are closed and nothing else happens.
    /// Update relies on this when Options is pressed twice.
    /// </summary>
    public void EnterOptionsView()
    {
        if (optionsController.inUse)
        {
            optionsController.ExitButton();
            return;
        }

        if (controlsController.inUse || ingameOptionsController.inUse || inventoryController.inUse || lockController.inUse || noteController.inUse || gameOverController.inUse)
        {
            return;
        }

        if (victoryController.inUse)
        {
            victoryController.ShowHideAll(false);
        }

        TORVATRA.DMMap.instance.gameObject.SetActive(false);

        if (chatBoxController != null)
            chatBoxController.SetVisibility(false);

        curPlayer.player.blockPlayerAction = true;
        optionsController.Enable();
    }

    /// <summary>
    /// Controls view entry. It refuses while options are open and, like the options views, hides
    /// the victory screen.
    /// </summary>
    public void EnterControlsView()
    {
        if (optionsController.inUse || controlsController.inUse || ingameOptionsController.inUse || inventoryController.inUse || lockController.inUse || noteController.inUse || gameOverController.inUse)
        {
            return;
        }

        if (victoryController.inUse)
        {
            victoryController.ShowHideAll(false);
        }

        TORVATRA.DMMap.instance.gameObject.SetActive(false);

        if (chatBoxController != null)
            chatBoxController.SetVisibility(false);

        curPlayer.player.blockPlayerAction = true;
        controlsController.Enable();
    }

    /// <summary>
    /// Closes every panel that may be open, including the controls remapper, hides the map, then
    /// enables victoryController with argument 0. EnterVictoryView does the same with argument 2.
    /// </summary>
    public void EnterGameOverView()
    {
        // Inventory close
        if (inventoryController.inUse)
        {
            inventoryController.ExitButton();
        }

        // Documents close
        if (noteController.inUse)
        {
            noteController.ExitButton();
        }

        // Ingame options close
        if (ingameOptionsController.inUse)
        {
            ingameOptionsController.ExitButton();
        }

        // Lock controller close
        if (lockController.inUse)
        {
            lockController.ExitButton();
        }

        // Controls close
        if (controlsController.inUse)
        {
            controlsController.mapper.Close(false);
            controlsController.ExitButton();
        }

        // Options close
        if (optionsController.inUse)
        {
            optionsController.ExitButton();
        }

        // Close map if it's open
        if (mapController.IsMapEnabled())
        {
            TORVATRA.DMMap.instance.gameObject.SetActive(false);
        }

        victoryController.Enable(0);
    }

    public void EnterVictoryView()
    {
        if (inventoryController.inUse)
        {
            inventoryController.ExitButton();
        }

        // Documents close
        if (noteController.inUse)
        {
            noteController.ExitButton();
        }

        // Ingame options close
        if (ingameOptionsController.inUse)
        {
            ingameOptionsController.ExitButton();
        }

        // Lock controller close
        if (lockController.inUse)
        {
            lockController.ExitButton();
        }

        // Controls close
        if (controlsController.inUse)
        {
            controlsController.mapper.Close(false);
            controlsController.ExitButton();
        }

        // Options close
        if (optionsController.inUse)
        {
            optionsController.ExitButton();
        }

        // Close map if it's open
        if (mapController.IsMapEnabled())
        {
            TORVATRA.DMMap.instance.gameObject.SetActive(false);
        }

        victoryController.Enable(2);
    }

    /// <summary>
    /// RPC that switches each receiving client to the victory screen through EnterVictoryView.
    /// </summary>
    [PunRPC]
    public void Victory()
    {
        EnterVictoryView();
    }

    /// <summary>
    /// Undoes what the view-entry methods did: chat is shown, the victory screen is restored with
    /// focus on its scores button, and player actions are unblocked. Update's Map toggle requires
    /// useCooldown &lt;= 0, so the 0.5 set here refuses that toggle until the cooldown drops back.
    /// </summary>
    public void ResumeGame()
    {
        if (chatBoxController != null)
        {
            chatBoxController.SetVisibility(true);
        }

        if (victoryController.inUse)
        {
            victoryController.ShowHideAll(true);

            if (victoryController.scores)
                EventSystem.current.SetSelectedGameObject(victoryController.scores);
        }

         if(curPlayer != null)
        {
            curPlayer.useCooldown = 0.5f;
            curPlayer.player.blockPlayerAction = false;

            curPlayer.SetAHAIcon(false);
        }
    }

    /// <summary>
    /// Makes OnDisconnectedFromPhoton act at most once per GameManager instance.
    /// </summary>
    bool disconnectedFromPhotonAlreadyCalled = false;
    /// <summary>
    /// Photon callback, ignored in menu scenes. With reconnectOnDisconnect set, any pending error
    /// notice is deleted and the flag is cleared. Otherwise, when not in offline mode, a
    /// Disconnected notice is stored and the game returns to the main menu.
    /// </summary>
    public void OnDisconnectedFromPhoton()
    {
        if (SceneManager.GetActiveScene().name == "MainMenu" || SceneManager.GetActiveScene().name == "GameSetup" || SceneManager.GetActiveScene().name == "Options" || SceneManager.GetActiveScene().name == "SinglePlayer" || SceneManager.GetActiveScene().name == "TitleScreen" || SceneManager.GetActiveScene().name == "Stats" || SceneManager.GetActiveScene().name == "Credits" || SceneManager.GetActiveScene().name.Contains("Story") || SceneManager.GetActiveScene().name == "Splash" || SceneManager.GetActiveScene().name == "ControllerRemap")
        {
            return;
        }

        if (disconnectedFromPhotonAlreadyCalled)
        {
            return;
        }

        disconnectedFromPhotonAlreadyCalled = true;

        if (reconnectOnDisconnect)
        {
            Debug.Log("<color=green>Reconnect was set, so we're not disconnecting...");

            if (PlayerPrefs.HasKey("errorType.txt"))
            {
                PlayerPrefs.DeleteKey("errorType.txt");
            }

            if (PlayerPrefs.HasKey("errorTitle.txt"))
            {
                PlayerPrefs.DeleteKey("errorTitle.txt");
            }

            if (PlayerPrefs.HasKey("errorText.txt"))
            {
                PlayerPrefs.DeleteKey("errorText.txt");
            }

            reconnectOnDisconnect = false;
        }
        else
        {
            if (!PhotonNetwork.offlineMode)
            {
                Debug.Log("Player connection may have dropped. Returning to main menu.");

                DisplayErrorNotice(0, "Disconnected", "You have been disconnected from the network server.");

                ReturnToMainMenu();
            }
        }
    }

    /// <summary>
    /// Only the master client handles a player who left. It announces the departure, then respawns
    /// the leaver's inventory as scene objects taken from their custom properties.
    /// </summary>
    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if (SceneManager.GetActiveScene().name == "MainMenu" || SceneManager.GetActiveScene().name == "GameSetup" || SceneManager.GetActiveScene().name == "Options" || SceneManager.GetActiveScene().name == "SinglePlayer" || SceneManager.GetActiveScene().name == "TitleScreen" || SceneManager.GetActiveScene().name == "Stats" || SceneManager.GetActiveScene().name.Contains("Story") || SceneManager.GetActiveScene().name == "Credits" || SceneManager.GetActiveScene().name == "Splash" || SceneManager.GetActiveScene().name == "ControllerRemap")
        {
            return;
        }

        Debug.Log("Player Disconnected " + player.name);

        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        PostEventLog("Player " + player.name + " has left the game.", true);

        // Handle inventory cleanup
        ExitGames.Client.Photon.Hashtable properties = player.customProperties;

        // The drop position falls back in steps: first the first Spawn-tagged object, then the
        // host's own player if one has spawned, then the first listed player with Health above 0
        // whose Player object is found by name.
        Vector3 finalPosition = GameObject.FindGameObjectWithTag("Spawn").transform.position;

        if (curPlayer != null)
        {
            finalPosition = curPlayer.gameObject.transform.position;
        }

        string slot0Possible = string.Empty;

        // Takes the first player in the list whose Health is above 0. That name is matched against
        // the Player objects below.
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            int health = (int)PhotonNetwork.playerList[i].customProperties["Health"];

            if (health > 0)
            {
                slot0Possible = PhotonNetwork.playerList[i].name;
                break;
            }
        }

        players = FindObjectsOfType(typeof(Player)) as Player[];

        string disconnectedSlot0Name = string.Empty;

        if (players != null)
        {
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].player.name == slot0Possible)
                {
                    finalPosition = players[i].gameObject.transform.position;

                    disconnectedSlot0Name = players[i].photonView.owner.name;
                }
            }
        }

        // Reads slots 0 through 8 inclusive, nine in all, from keys such as "Slot3Name" and
        // "Slot3Count". A slot missing either key, holding the default item or having no prefab is
        // skipped; each remaining one is spawned with its count as instantiation data.
        for (int i = 0; i <= 8; i++)
        {
            string slot = "Slot" + i.ToString() + "Name";
            string count = "Slot" + i.ToString() + "Count";

            if (properties.ContainsKey(slot) && properties.ContainsKey(count))
            {
                int item = (int)properties[slot];
                int itemCount = (int)properties[count];

                if (item == Items.DefaultItem)
                {
                    continue;
                }

                string prefab = ItemToPrefab(item);

                if (prefab == string.Empty)
                {
                    continue;
                }

                InstantiateScenePrefab(prefab, finalPosition, itemCount, -1);
            }
        }

        // The announcement only appears when a living player's Player object was found. The items
        // are still dropped at a fallback position otherwise.
        if(disconnectedSlot0Name != string.Empty)
        {
            PostEventLog(player.name + "'s inventory has dropped at " + disconnectedSlot0Name + "'s location.", true);
        }
    }

    /// <summary>
    /// Maps an EnemyTypes value to its Resources prefab name. Unknown values return an empty
    /// string.
    /// </summary>
    public string EnemyToPrefab(int enemy)
    {
        string prefab = string.Empty;

        switch (enemy)
        {
            case EnemyTypes.Zombie:
                prefab = "Zombie";
                break;
            case EnemyTypes.ZombieSeek:
                prefab = "ZombieSeek";
                break;
            case EnemyTypes.BruteUnkillableSeek:
                prefab = "Zombie Brute Unkillable";
                break;
            case EnemyTypes.Brute:
                prefab = "Zombie Brute";
                break;
            case EnemyTypes.ZombiePoison:
                prefab = "Zombie Poison";
                break;
            case EnemyTypes.ZombieStrong:
                prefab = "Zombie Strong";
                break;
            case EnemyTypes.ZombieSeekFire:
                prefab = "ZombieSeekFire";
                break;
            case EnemyTypes.Hound:
                prefab = "Zombie Hound";
                break;
            case EnemyTypes.Monstrosity:
                prefab = "Zombie Monstrosity";
                break;
            case EnemyTypes.ZombieHoundSeek:
                prefab = "Zombie Hound Seek";
                break;
            case EnemyTypes.ZombieSeekStrong:
                prefab = "ZombieSeekStrong";
                break;
            case EnemyTypes.ZombieSeekPoison:
                prefab = "ZombieSeekPoison";
                break;
            case EnemyTypes.ZombieSeekMonstrosity:
                prefab = "ZombieSeekMonstrosity";
                break;
            case EnemyTypes.ZombieSeekBrute:
                prefab = "ZombieSeekBrute";
                break;
            case EnemyTypes.ZombieSeekElectric:
                prefab = "ZombieSeekElectric";
                break;
            case EnemyTypes.BruteElectric:
                prefab = "Zombie Brute Electric";
                break;
            case EnemyTypes.BruteFire:
                prefab = "Zombie Brute Fire";
                break;
            case EnemyTypes.ZombieSeekBruteFire:
                prefab = "ZombieSeekBruteFire";
                break;
            case EnemyTypes.ZombieSeekBruteElectric:
                prefab = "ZombieSeekBruteElectric";
                break;
            case EnemyTypes.HoundNormal:
                prefab = "Zombie Hound Normal";
                break;
            case EnemyTypes.HoundElectric:
                prefab = "Zombie Hound Electric";
                break;
            case EnemyTypes.ZombieHoundSeekElectric:
                prefab = "Zombie Hound Seek Electric";
                break;
            case EnemyTypes.ZombieHoundSeekNormal:
                prefab = "Zombie Hound Seek Normal";
                break;

        }

        return prefab;
    }

    /// <summary>
    /// Maps an Items id to the prefab spawned when that item is dropped. An empty result tells
    /// DiscardItem and the disconnect handler to spawn nothing. Prefab names need not match display
    /// names; herbs, for instance, spawn potion prefabs.
    /// </summary>
    public string ItemToPrefab(int item)
    {
        string prefab = string.Empty;

        switch (item)
        {
            case Items.Handgun:
                prefab = "Handgun";
                break;
            case Items.HandgunMagazine:
                prefab = "Magazine";
                break;
            case Items.AidSpray:
                prefab = "Aid Spray";
                break;
            case Items.GreenHerb:
                prefab = "Green Potion";
                break;
            case Items.RedHerb:
                prefab = "Red Potion";
                break;
            case Items.BlueHerb:
                prefab = "Blue Potion";
                break;
            case Items.PurpleHerb:
                prefab = "Purple Potion";
                break;
            case Items.GoldHerb:
                prefab = "Gold Potion";
                break;
            case Items.Shotgun:
                prefab = "Shotgun";
                break;
            case Items.ShotgunShells:
                prefab = "Shotgun Shells";
                break;
            case Items.Magnum:
                prefab = "Magnum";
                break;
            case Items.MagnumRounds:
                prefab = "Magnum Rounds";
                break;
            case Items.SilverKey:
                prefab = "Silver Key";
                break;
            case Items.GoldKey:
                prefab = "Gold Key";
                break;
            case Items.AssaultRifle:
                prefab = "Assault Rifle";
                break;
            case Items.AssaultRifleRounds:
                prefab = "Assault Rifle Rounds";
                break;
            case Items.Knife:
                prefab = "Knife";
                break;
            case Items.KeycardPlain:
                prefab = "Keycard Plain";
                break;
            case Items.KeycardRed:
                prefab = "Keycard Red";
                break;
            case Items.KeycardBlue:
                prefab = "Keycard Blue";
                break;
            case Items.KeycardYellow:
                prefab = "Keycard Yellow";
                break;
            case Items.KeycardOrange:
                prefab = "Keycard Orange";
                break;
            case Items.Crank:
                prefab = "Crank";
                break;
            case Items.Floppy:
                prefab = "Floppy";
                break;
            case Items.CD:
                prefab = "CD";
                break;
            case Items.C4:
                prefab = "C4";
                break;
            case Items.Detonator:
                prefab = "Detonator";
                break;
            case Items.Pistol:
                prefab = "Pistol";
                break;
            case Items.Axe:
                prefab = "Axe";
                break;
            case Items.Pick:
                prefab = "Pick";
                break;
            case Items.PistolB:
                prefab = "PistolB";
                break;
            case Items.PistolC:
                prefab = "PistolC";
                break;
            case Items.ShotgunB:
                prefab = "Old Shotgun";
                break;
            case Items.AssaultRifleB:
                prefab = "DMR";
                break;
            case Items.GrenadeAmmo:
                prefab = "Grenade Rounds";
                break;
            case Items.GrenadeLauncherA:
                prefab = "Grenade Launcher A";
                break;
            case Items.GrenadeLauncherB:
                prefab = "Grenade Launcher B";
                break;
        }

        return prefab;
    }

    /// <summary>
    /// Icons assigned in the inspector and returned by NameToSprite and NameToInvSprite.
    /// transparentSprite is the fallback for unknown items.
    /// </summary>
    public Sprite transparentSprite; 
    public Sprite crosshairSprite;
    public Sprite inputFieldBackground;
    public Sprite handgunSprite;
    public Sprite magazineSprite;
    public Sprite aidSpraySprite;
    public Sprite greenHerbSprite;
    public Sprite redHerbSprite;
    public Sprite blueHerbSprite;
    public Sprite purpleHerbSprite;
    public Sprite goldHerbSprite;
    public Sprite shotgunSprite;
    public Sprite shotgunShellsSprite;
    public Sprite magnumSprite;
    public Sprite magnumRoundsSprite;
    public Sprite silverKeySprite;
    public Sprite goldKeySprite;
    public Sprite assaultRifleSprite;
    public Sprite assaultRifleRoundsSprite;
    public Sprite knifeSprite;
    public Sprite keycardPlainSprite;
    public Sprite keycardRedSprite;
    public Sprite keycardBlueSprite;
    public Sprite keycardYellowSprite;
    public Sprite keycardOrangeSprite;
    public Sprite crankSprite;
    public Sprite floppySprite;
    public Sprite cdSprite;
    public Sprite c4Sprite;
    public Sprite detonatorSprite;
    public Sprite pistolSprite;
    public Sprite axeSprite;
    public Sprite pickSprite;
    public Sprite pistolBSprite;
    public Sprite pistolCSprite;
    public Sprite shotgunBSprite;
    public Sprite assaultRifleBSprite;
    public Sprite grenadeAmmoSprite;
    public Sprite grenadeLauncherASprite;
    public Sprite grenadeLauncherBSprite;

    /// <summary>
    /// Inventory icon for an Items id. Any id not listed, including the default item, gets
    /// transparentSprite.
    /// </summary>
    public Sprite NameToSprite(int name)
    {
        switch (name)
        {
            case Items.Handgun: // handgun
                return handgunSprite;
            case Items.HandgunMagazine: // handgun ammo
                return magazineSprite;
            case Items.AidSpray: // aid spray
                return aidSpraySprite;
            case Items.GreenHerb: // green herb
                return greenHerbSprite;
            case Items.RedHerb:
                return redHerbSprite;
            case Items.BlueHerb:
                return blueHerbSprite;
            case Items.PurpleHerb:
                return purpleHerbSprite;
            case Items.GoldHerb:
                return goldHerbSprite;
            case Items.Shotgun:
                return shotgunSprite;
            case Items.ShotgunShells:
                return shotgunShellsSprite;
            case Items.Magnum:
                return magnumSprite;
            case Items.MagnumRounds:
                return magnumRoundsSprite;
            case Items.SilverKey:
                return silverKeySprite;
            case Items.GoldKey:
                return goldKeySprite;
            case Items.AssaultRifle:
                return assaultRifleSprite;
            case Items.AssaultRifleRounds:
                return assaultRifleRoundsSprite;
            case Items.Knife:
                return knifeSprite;
            case Items.KeycardPlain:
                return keycardPlainSprite;
            case Items.KeycardBlue:
                return keycardBlueSprite;
            case Items.KeycardRed:
                return keycardRedSprite;
            case Items.KeycardYellow:
                return keycardYellowSprite;
            case Items.KeycardOrange:
                return keycardOrangeSprite;
            case Items.Crank:
                return crankSprite;
            case Items.Floppy:
                return floppySprite;
            case Items.CD:
                return cdSprite;
            case Items.C4:
                return c4Sprite;
            case Items.Detonator:
                return detonatorSprite;
            case Items.Pistol:
                return pistolSprite;
            case Items.Axe:
                return axeSprite;
            case Items.Pick:
                return pickSprite;
            case Items.PistolB:
                return pistolBSprite;
            case Items.PistolC:
                return pistolCSprite;
            case Items.ShotgunB:
                return shotgunBSprite;
            case Items.AssaultRifleB:
                return assaultRifleBSprite;
            case Items.GrenadeAmmo:
                return grenadeAmmoSprite;
            case Items.GrenadeLauncherA:
                return grenadeLauncherASprite;
            case Items.GrenadeLauncherB:
                return grenadeLauncherBSprite;
            default:
                return transparentSprite;
        }
    }

    /// <summary>
    /// Maximum combined ammo for the five ammo item ids, taken from the Weapon constants. Every
    /// other id returns 0.
    /// </summary>
    public int GetMaxCombinedAmmo(int type)
    {
        int amount = 0;

        switch (type)
        {
            case Items.HandgunMagazine: // handgun rounds
                amount = Weapon.HANDGUN_MAX_CLIP_COMBINED_SIZE;
                break;
            case Items.ShotgunShells: // shells
                amount = Weapon.SHOTGUN_MAX_CLIP_COMBINED_SIZE;
                break;
            case Items.MagnumRounds: // magnum rounds
                amount = Weapon.MAGNUM_MAX_CLIP_COMBINED_SIZE;
                break;
            case Items.AssaultRifleRounds: // assault rifle
                amount = Weapon.AR_MAX_CLIP_COMBINED_SIZE;
                break;
            case Items.GrenadeAmmo: // grenade rounds
                amount = Weapon.GRA_MAX_CLIP_COMBINED_SIZE;
                break;
        }

        return amount;
    }

    /// <summary>
    /// Display name for an Items id, empty for unknown ids. The string overload further down works
    /// differently, by substring matching.
    /// </summary>
    public string NameToName(int name)
    {
        switch (name)
        {
            case Items.Handgun: // handgun
                return "Handgun";
            case Items.HandgunMagazine: // handgun ammo
                return "Handgun Bullets";
            case Items.AidSpray: // aid spray
                return "Aid Spray";
            case Items.GreenHerb: // green herb
                return "Green Salve";
            case Items.RedHerb:
                return "Red Salve";
            case Items.BlueHerb:
                return "Blue Salve";
            case Items.PurpleHerb:
                return "Purple Salve";
            case Items.GoldHerb:
                return "Gold Salve";
            case Items.Shotgun:
                return "Shotgun";
            case Items.ShotgunShells:
                return "Shotgun Shells";
            case Items.Magnum:
                return "Magnum";
            case Items.MagnumRounds:
                return "Magnum Rounds";
            case Items.SilverKey:
                return "Silver Key";
            case Items.GoldKey:
                return "Gold Key";
            case Items.AssaultRifle:
                return "Assault Rifle";
            case Items.AssaultRifleRounds:
                return "Assault Rifle Rounds";
            case Items.Knife:
                return "Knife";
            case Items.KeycardPlain:
                return "Keycard";
            case Items.KeycardRed:
                return "Red Keycard";
            case Items.KeycardBlue:
                return "Blue Keycard";
            case Items.KeycardYellow:
                return "Yellow Keycard";
            case Items.KeycardOrange:
                return "Orange Keycard";
            case Items.Crank:
                return "Crank";
            case Items.Floppy:
                return "Floppy";
            case Items.CD:
                return "CD";
            case Items.C4:
                return "C4";
            case Items.Detonator:
                return "Detonator";
            case Items.Pistol:
                return "HP Handgun";
            case Items.Axe:
                return "Fire Axe";
            case Items.Pick:
                return "Ice Pick";
            case Items.PistolB:
                return "Valery";
            case Items.PistolC:
                return "Kraus";
            case Items.ShotgunB:
                return "Old Shotgun";
            case Items.AssaultRifleB:
                return "DMR";
            case Items.GrenadeAmmo:
                return "Grenade Rounds";
            case Items.GrenadeLauncherA:
                return "M150 Grenade Launcher";
            case Items.GrenadeLauncherB:
                return "M400 Grenade Launcher";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Long item description, with blank lines splitting paragraphs. Unknown ids return an empty
    /// string.
    /// </summary>
    public string NameToDescription(int name)
    {

        switch (name)
        {
            case Items.Handgun: // handgun
                return "Kunai 90 Special.\n\nA typical law enforcement sidearm.\n\nIt fires 9mm parabellum rounds.";
            case Items.HandgunMagazine: // handgun ammo
                return "A box containing 9mm parabellum rounds for handguns.";
            case Items.AidSpray: // aid spray
                return "Anti-bacterial spray that heals wounds.";
            case Items.GreenHerb: // green herb
                return "A basic healing salve.\n\nIt's not particularly effective on its own...";
            case Items.RedHerb:
                return "A chemical that enhances the healing properties of other salves.\n\nIt cannot be used on its own...";
            case Items.BlueHerb:
                return "An effective anti-venom that can cure many common ailments.";
            case Items.PurpleHerb:
                return "An advanced healing salve that is highly effective.\n\nIt will heal even the most advanced wounds.";
            case Items.GoldHerb:
                return "An extremely rare, highly effective healing salve.\n\nIt will restore perfect health and remove any poisons.";
            case Items.Shotgun:
                return "A Kaufmann & Klein pump-action shotgun.\n\nIt fires 12-gauge shotgun shells.";
            case Items.ShotgunShells:
                return "A box containing hunting grade 12-gauge shotgun shells.";
            case Items.Magnum:
                return "A massive handcannon that fires .357 magnum rounds.\n\nIts formidable firepower makes it an effective weapon against advanced threats.";
            case Items.MagnumRounds:
                return "A box containing .357 magnum rounds that provide superior stopping power.";
            case Items.SilverKey:
                return "An old silver key with signs of constant use.";
            case Items.GoldKey:
                return "A faded gold key with no immediate markings.";
            case Items.AssaultRifle:
                return "A civilian version of the R16 assault rifle. It fires 5.56mm rounds.\n\nUnlike its military counterpart, this model can only be fired in semi-auto mode.";
            case Items.AssaultRifleRounds:
                return "A box containing 5.56mm rifle rounds.";
            case Items.Knife:
                return "A survival knife with a serrated edge.\n\nIt's not much, although better than your bare hands.";
            case Items.KeycardPlain:
                return "A standard-looking keycard.\n\nIt can probably release a lock somewhere...";
            case Items.KeycardRed:
                return "A red keycard that looks exceedingly important.\n\nIt can probably release a lock somewhere...";
            case Items.KeycardBlue:
                return "A blue keycard.\n\nIt can probably release a lock somewhere...";
            case Items.KeycardYellow:
                return "A yellow keycard with caution written on the back.\n\nIt can probably release a lock somewhere...";
            case Items.KeycardOrange:
                return "An orange keycard with an unknown marking on the back.\n\nIt can probably release a lock somewhere...";
            case Items.Crank:
                return "A crank with a square end.\n\nThere should be machinery nearby that can be operated with this.";
            case Items.Floppy:
                return "A high-capacity floppy disk.";
            case Items.CD:
                return "A circular disc.\n\nThere must be a terminal nearby that can use this.";
            case Items.C4:
                return "An improvised plastic explosive device.\n\nThis has enough firepower to take out a wall.\n\nIt needs a detonator to be used.";
            case Items.Detonator:
                return "A detonator that can be used as a catalyst with a plastic explosive.";
            case Items.Pistol:
                return "A Lehmann & Brooks semi-auto.\n\nCustom modifications have increased stopping power.\n\nIt fires 9mm parabellum rounds.";
            case Items.Axe:
                return "A fire axe designed for destroying barriers.\n\nIt's sharp edge and hefty weight make it an effective weapon.";
            case Items.Pick:
                return "An ice pick typically used for climbing.\n\nIt wasn't designed to be a weapon and will likely break quickly.";
            case Items.PistolB:
                return "A semi-automatic handgun with a hair trigger.\n\nIt supports a large magazine but has no stopping power.\n\nIt fires 9mm parabellum rounds.";
            case Items.PistolC:
                return "A unique handgun with extreme stopping power.\n\nIt's difficult to handle and has an extremely small magazine.\n\nIt fires 9mm parabellum rounds.";
            case Items.ShotgunB:
                return "An old hunting shotgun.\n\nIt fires 12-gauge shotgun shells.";
            case Items.AssaultRifleB:
                return "Civilian-version of a designated marksman rifle.\n\nBullets fired will be able to pierce soft targets.\n\nIt fires 5.56mm rounds.";
            case Items.GrenadeAmmo:
                return "Explosive shells designed for grenade launchers.\n\nThe resulting explosions provide excellent crowd control.";
            case Items.GrenadeLauncherA:
                return "M150 anti-personnel grenade launcher with good range.\n\nIt has been retrofitted from the military model.\n\nIt uses standard grenade rounds.";
            case Items.GrenadeLauncherB:
                return "M400 anti-tank launcher with poor range but powerful modifications to increase damage.\n\nIt uses standard grenade rounds.";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns false for healing items, keys, quest items and the three melee weapons. Everything
    /// else returns true, including guns, ammo and unknown ids.
    /// </summary>
    public bool ShouldDisplayItemCount(int item)
    {
        if (item == Items.GreenHerb || item == Items.RedHerb || item == Items.BlueHerb || item == Items.PurpleHerb || item == Items.GoldHerb || item == Items.AidSpray || item == Items.SilverKey || item == Items.GoldKey || item == Items.KeycardPlain || item == Items.KeycardRed || item == Items.KeycardBlue || item == Items.KeycardOrange || item == Items.KeycardYellow || item == Items.Crank || item == Items.Floppy || item == Items.CD || item == Items.C4 || item == Items.Detonator || item == Items.Knife || item == Items.Axe || item == Items.Pick)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns an empty string for any value that is not one of the four Character constants.
    /// </summary>
    public string CharacterName(int character)
    {
        string name = string.Empty;

        if(character == Character.MASON)
        {
            name = "Mason";
        }
        else if (character == Character.ALENDRA)
        {
            name = "Alendra";
        }
        else if (character == Character.ETHAN)
        {
            name = "Ethan";
        }
        else if (character == Character.QUIES)
        {
            name = "Quies";
        }

        return name;
    }

    /// <summary>
    /// Rich-text description built with Unity color tags. Unknown characters return an empty
    /// string.
    /// </summary>
    public string CharacterDescription(int character)
    {
        string name = string.Empty;

        if (character == Character.MASON)
        {
            name = "A seasoned police officer and military veteran. Mason has lived in the area most of his life.\n\n<color=yellow>Age:</color> 34\n<color=yellow>Height:</color> 178cm\n<color=yellow>Weight:</color> 79kg\n\n<color=orange>Traits:</color>\n     <color=green>+ Damage Resistance\n     + Starts with Sidearm</color>";
        }
        else if (character == Character.ALENDRA)
        {
            name = "A computer scientist and engineer. Alendra bypasses simple locks without a key.\n\n<color=yellow>Age:</color> 29\n<color=yellow>Height:</color> 160cm\n<color=yellow>Weight:</color> 68kg\n\n<color=orange>Traits:</color>\n     <color=green>+ Starts with Lockpick</color>\n     <color=red>- Weak Against Attacks</color>";
        }
        else if (character == Character.ETHAN)
        {
            name = "A college student working on his bioscience degree. Ethan heals faster when using first aid.\n\n<color=yellow>Age:</color> 18\n<color=yellow>Height:</color> 170cm\n<color=yellow>Weight:</color> 73kg\n\n<color=orange>Traits:</color>\n     <color=green>+ Healing Boost</color>\n     <color=green>+ Starts with Healing Item</color>";
        }
        else if (character == Character.QUIES)
        {
            name = "A para-legal working on her law degree. Quies can carry additional items in her backpack.\n\n<color=yellow>Age:</color> 23\n<color=yellow>Height:</color> 162cm\n<color=yellow>Weight:</color> 69kg\n\n<color=orange>Traits:</color>\n     <color=green>+ Larger Inventory</color>\n     <color=red>- Can't Combine Heal Items</color>";
        }

        return name;
    }

    /// <summary>
    /// Maps a scenario to its scene name and tile-map resource. The onslaught scenarios reuse
    /// campaign tile maps: LAB uses "enkindle", LYCEUM "miasma", and SUNKEN and TORRID both
    /// "chasmal". Unknown scenarios give two empty strings.
    /// </summary>
    public void GetLevelAndTileLevel(int scenario, out string level, out string levelTile)
    {
        if (scenario == Scenario.TUTORIAL)
        {
            level = "Tutorial";
            levelTile = "tutorial";
        }
        else if (scenario == Scenario.OUTBREAK)
        {
            level = "Outbreak";
            levelTile = "outbreak";
        }
        else if (scenario == Scenario.CHASMAL)
        {
            level = "Chasmal";
            levelTile = "chasmal";
        }
        else if (scenario == Scenario.MIASMA)
        {
            level = "Miasma";
            levelTile = "miasma";
        }
        else if (scenario == Scenario.ENKINDLE)
        {
            level = "Enkindle";
            levelTile = "enkindle";
        }
        else if (scenario == Scenario.LAB)
        {
            level = "Lab";
            levelTile = "enkindle";
        }
        else if (scenario == Scenario.LYCEUM)
        {
            level = "Lyceum";
            levelTile = "miasma";
        }
        else if (scenario == Scenario.SUNKEN)
        {
            level = "Sunken";
            levelTile = "chasmal";
        }
        else if (scenario == Scenario.TORRID)
        {
            level = "Torrid";
            levelTile = "chasmal";
        }
        else
        {
            level = string.Empty;
            levelTile = string.Empty;
        }
    }

    /// <summary>
    /// Log-friendly scenario name, empty for unknown values.
    /// </summary>
    public string ScenarioName(int scenario)
    {
        string name = string.Empty;

        if (scenario == Scenario.TUTORIAL)
        {
            name = "Tutorial";
        }
        else if (scenario == Scenario.OUTBREAK)
        {
            name = "Outbreak";
        }
        else if (scenario == Scenario.CHASMAL)
        {
            name = "Chasmal";
        }
        else if (scenario == Scenario.MIASMA)
        {
            name = "Miasma";
        }
        else if (scenario == Scenario.ENKINDLE)
        {
            name = "Enkindle";
        }
        else if (scenario == Scenario.LAB)
        {
            name = "Lab";
        }
        else if (scenario == Scenario.LYCEUM)
        {
            name = "Lyceum";
        }
        else if (scenario == Scenario.SUNKEN)
        {
            name = "Sunken";
        }
        else if (scenario == Scenario.TORRID)
        {
            name = "Torrid";
        }

        return name;
    }

    /// <summary>
    /// Menu text for a scenario, with recommended player counts in rich-text color tags. Unknown
    /// values return an empty string.
    /// </summary>
    public string ScenarioDescription(int scenario)
    {
        string name = string.Empty;

        if (scenario == Scenario.TUTORIAL)
        {
            name = "Learn the basics of survival.\n<color=orange>1 Player Recommended</color>\n<color=yellow>Consumables cannot be used!</color>";
        }
        else if (scenario == Scenario.OUTBREAK)
        {
            name = "Arzt Memorial Hospital was at the epicenter of the outbreak.\n<color=orange>1-4 Players Recommended</color>";
        }
        else if (scenario == Scenario.CHASMAL)
        {
            name = "The underground tunnels would offer no safe refuge.\n<color=orange>1-4 Players Recommended</color>";
        }
        else if (scenario == Scenario.MIASMA)
        {
            name = "Only shadows remain from the lyceum's festival.\n<color=orange>1-4 Players Recommended</color>";
        }
        else if (scenario == Scenario.ENKINDLE)
        {
            name = "The source of the outbreak...\n<color=orange>1-4 Players Recommended</color>";
        }
        else if (scenario == Scenario.LAB)
        {
            name = "Grotesque horrors roam the labs.\n<color=orange>2-4 Players Recommended</color>\n<color=yellow>Onslaught Mode</color>";
        }
        else if (scenario == Scenario.LYCEUM)
        {
            name = "Failed defense of the medical college.\n<color=orange>2-4 Players Recommended</color>\n<color=yellow>Onslaught Mode</color>";
        }
        else if (scenario == Scenario.SUNKEN)
        {
            name = "Tormented souls trapped within.\n<color=orange>2-4 Players Recommended</color>\n<color=yellow>Onslaught Mode</color>";
        }
        else if (scenario == Scenario.TORRID)
        {
            name = "Flames wouldn't purify the contagion.\n<color=orange>2-4 Players Recommended</color>\n<color=yellow>Onslaught Mode</color>";
        }

        return name;
    }

    /// <summary>
    /// Empty string for anything other than the three Difficulty constants.
    /// </summary>
    public string DifficultyName(int difficulty)
    {
        string name = string.Empty;

        if (difficulty == Difficulty.NORMAL)
        {
            name = "Normal";
        }
        else if (difficulty == Difficulty.HARD)
        {
            name = "Hard";
        }
        else if (difficulty == Difficulty.BIOHAZARD)
        {
            name = "Biohazard";
        }

        return name;
    }

    public string DifficultyDescription(int difficulty)
    {
        string name = string.Empty;

        if (difficulty == Difficulty.NORMAL)
        {
            name = "Challenges are reasonable. Supplies are numerous. You will survive, but won't learn the whole story.";
        }
        else if (difficulty == Difficulty.HARD)
        {
            name = "Numerous new threats. No time for preparation. Your survival isn't guaranteed, but you'll learn more about the outbreak.";
        }
        else if (difficulty == Difficulty.BIOHAZARD)
        {
            name = "Ridiculous odds. Virtually no supplies. No aspect of the nightmare can be avoided. You will know the truth of the outbreak.";
        }

        return name;
    }

    /// <summary>
    /// Drops an inventory item into the world as a scene object carrying its count. It only spawns
    /// on the master client, because InstantiateScenePrefab returns null elsewhere. Null items,
    /// default items and items without a prefab are ignored.
    /// </summary>
    public void DiscardItem(InventoryItem item, Vector3 position, Quaternion rotation)
    {
        if (item == null || item.name == Items.DefaultItem)
        {
            return;
        }

        if(item.name == Items.DefaultItem)
        {
            return;
        }

        string prefab = ItemToPrefab(item.name);

        if (prefab == string.Empty)
        {
            return;
        }

        InstantiateScenePrefab(prefab, position, item.count, -1);
    }

    /// <summary>
    /// Applies character perks to a freshly spawned player and syncs them with SyncPlayerInfo. The
    /// character is read from the player's own "chr" property rather than from gameCharacter.
    /// </summary>
    public void SetUpCharacter(Player p)
    {
        int charIDI = p.GetPlayerProperty<int>("chr");

        p.player.character = charIDI;

        p.player.poisoned = false;

        // freeSlot counts filled slots from the start of the first four. Example: slot 0 holds an
        // item and slot 1 is empty, so freeSlot is 1; the starting item goes to slot 1 and is not
        // equipped, because only freeSlot 0 equips it.
        int freeSlot = 0;

        for (int i = 0; i < 4; i++)
        {
            // Stop at the first empty slot
            if (p.player.inventory.items[i].name == Items.DefaultItem)
            {
                break;
            }
            else
            {
                freeSlot++;
            }
        }

        // Health and starting item depend on the character. This branch also sets lockpick; the
        // QUIES branch enlarges inventorySize to 6; any unmatched value falls to the final branch
        // with 120 health.
        if (charIDI == Character.ALENDRA)
        {
            Debug.Log("GameManager : SetupCharacter() - Local player is Alendra");
            p.player.health = 100;
            p.player.maxHealth = 100;
            p.player.lockpick = true;

            p.player.inventory.items[freeSlot].name = Items.Knife; // Give knife
            p.player.inventory.items[freeSlot].count = 20; // Give knife

            if (freeSlot == 0)
                p.player.inventory.equippedItem = freeSlot;
        }
        else if (charIDI == Character.ETHAN)
        {
            Debug.Log("GameManager : SetupCharacter() - Local player is Ethan");
            p.player.health = 105;
            p.player.maxHealth = 105;

            p.player.inventory.items[freeSlot].name = Items.GreenHerb; // Give herb
            p.player.inventory.items[freeSlot].count = 1; // Give herb
        }
        else if (charIDI == Character.QUIES)
        {
            Debug.Log("GameManager : SetupCharacter() - Local player is Quies");
            p.player.health = 100;
            p.player.maxHealth = 100;
            p.player.inventory.inventorySize = 6;

            p.player.inventory.items[freeSlot].name = Items.Axe; // Give fire axe
            p.player.inventory.items[freeSlot].count = 10; // Give fire axe

            if (freeSlot == 0)
                p.player.inventory.equippedItem = freeSlot;
        }
        else
        {
            Debug.Log("GameManager : SetupCharacter() - Local player is Mason");
            p.player.health = 120;
            p.player.maxHealth = 120; // Default is Mason

            p.player.inventory.items[freeSlot].name = Items.Pistol; // Give Hp handgun
            p.player.inventory.items[freeSlot].count = 9; // Give Hp handgun

            if (freeSlot == 0)
                p.player.inventory.equippedItem = freeSlot;
        }

        // Offline play raises both health and maxHealth by difficulty: +100 on NORMAL, +50 on
        // HARD, +25 on BIOHAZARD. Example: the final branch's 120 becomes 220 on NORMAL.
        if(PhotonNetwork.offlineMode)
        {
            Debug.Log("<color=purple>Giving single player boost!</color>");

            if(gameDifficulty == Difficulty.NORMAL)
            {
                p.player.health += 100;
                p.player.maxHealth += 100;
            }
            else if (gameDifficulty == Difficulty.HARD)
            {
                p.player.health += 50;
                p.player.maxHealth += 50;
            }
            else if (gameDifficulty == Difficulty.BIOHAZARD)
            {
                p.player.health += 25;
                p.player.maxHealth += 25;
            }
        }

        // Called after every change, so the synced state includes the offline bonus.
        p.SyncPlayerInfo();
    }

    /// <summary>
    /// Does nothing without a chat box. network = true uses the chat box's networked posting;
    /// otherwise only this client sees the line.
    /// </summary>
    public void PostEventLog(string text, bool network = false)
    {
        if (chatBoxController == null)
            return;

        if (network)
        {
            chatBoxController.PostEventLogNetwork(text);
        }
        else
        {
            chatBoxController.PostEventLog(text);
        }
    }

    /// <summary>
    /// Found by name in Start, where blockadeBar is also hidden.
    /// </summary>
    public Text objectiveText;
    public GameObject blockadeBar;
    public ProgressBar.ProgressBarBehaviour blockadeBarActual;

    /// <summary>
    /// RPC that always rewrites the objective line. Outside Tutorial and onslaught scenes it also
    /// flashes an "Objective Updated" banner, unless middleAlert's text is already showing. The
    /// wave-start sound plays only when the location-enter text is fully transparent (alpha &lt;=
    /// 0).
    /// </summary>
    [PunRPC]
    public void UpdateObjectiveText(string objective)
    {
        if (objectiveText != null)
        {
            objectiveText.text = "<color=white>Current Objective:</color> <color=silver>" + objective + "</color>";

            if (!middleAlert.text.enabled)
            {
                if (SceneManager.GetActiveScene().name != "Tutorial" && !IsOnslaught())
                {
                    middleAlert.FadeIn("Objective Updated", 4);
                    middleAlertTiny.FadeIn(objective, 4);

                    if (playerLocationEnterText.text.color.a <= 0)
                    {
                        PlayWaveStartSound();
                    }
                }
            }
        }
    }

    /// <summary>
    /// The sound helpers share the AudioSource added in Start. PlayOneShot lets their clips
    /// overlap.
    /// </summary>
    public void PlayClickSound()
    {
        audioSource.PlayOneShot(clickSFX);
    }

    public void PlayNotificationSound()
    {
        audioSource.PlayOneShot(notifySFX);
    }

    public void PlayWaveStartSound()
    {
        audioSource.PlayOneShot(waveStartSFX);
    }

    public void PlayWaveEndSound()
    {
        audioSource.PlayOneShot(waveEndSFX);
    }

    /// <summary>
    /// Unhooks both scene callbacks on the first unload of any scene, so this GameManager only
    /// reacts to loads until then.
    /// </summary>
    private void sceneUnloaded(Scene scene)
    {
        SceneManager.sceneLoaded -= sceneLoaded;
        SceneManager.sceneUnloaded -= sceneUnloaded;
    }

    /// <summary>
    /// Marks the level as loaded for a fixed set of build indices; any other index leaves
    /// levelWasLoaded unchanged. It is one of the conditions Update needs before InitializeGame.
    /// </summary>
    private void sceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode loadMode)
    {
        var buildIndex = scene.buildIndex;

        Debug.Log("GameManager : OnLevelWasLoaded() - Scene loaded: " + buildIndex);

        if (buildIndex == 2 || buildIndex == 5 || buildIndex == 8 || buildIndex == 12 || buildIndex == 14 || buildIndex == 15 || buildIndex == 16 || buildIndex == 17 || buildIndex == 18 || buildIndex == 19)
        {
            Debug.Log("GameManager : OnLevelWasLoaded() - setting levelWasLoaded = true");
            levelWasLoaded = true;
        }
    }

    /// <summary>
    /// Sets the same left and right force on every joystick that supports vibration and restarts
    /// the countdown. A second call replaces the remaining time rather than adding to it.
    /// </summary>
    public void VibrateController(float time, float leftForce, float rightForce)
    {
        foreach (Joystick joystick in rwPlayer.controllers.Joysticks)
        {
            if (!joystick.supportsVibration)
                continue;

            joystick.SetVibration(leftForce, rightForce);
        }

        vibrateTimer = time;
    }

    /// <summary>
    /// Stops vibration at once on every capable joystick and zeroes the timer so Update does not
    /// stop it again. ReturnToMainMenu and the restart handler call it.
    /// </summary>
    public void VibrateControllerStop()
    {
        foreach (Joystick joystick in rwPlayer.controllers.Joysticks)
        {
            if (!joystick.supportsVibration)
                continue;

            joystick.StopVibration();
        }

        vibrateTimer = 0;
    }

    /// <summary>
    /// Master-only reset. It clears Level and TileLevel and sets "bg" to 0 so clients wait again in
    /// the next level. It also sets "rst" to 1, which OnPhotonCustomRoomPropertiesChanged on every
    /// client turns into a load of GameSetup.
    /// </summary>
    public void ReturnToMultiplayerLobby()
    {
        // Reset the game so the host can start over again.

        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        SetRoomProperty<string>("Level", null);
        SetRoomProperty<string>("TileLevel", null);
        SetRoomProperty<int>("rst", 1);
        SetRoomProperty<int>("bg", 0);
    }

    /// <summary>
    /// Master-side check that decides whether the sending player may pick up an item. Requests for
    /// a missing view, or for a view without an Item, are dropped without any reply.
    /// </summary>
    [PunRPC]
    public void CanIPickUp(int viewId, PhotonMessageInfo info)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        PhotonView itemView = PhotonView.Find(viewId);

        if (itemView == null)
        {
            return;
        }

        if (itemView.gameObject == null)
        {
            return;
        }

        Item item = itemView.gameObject.GetComponent<Item>();

        if (item == null)
        {
            return;
        }

        // Tracks whether the current contention owner is still in the room's player list.
        bool doesOwnerPlayerExist = false;

        if(item.underContention)
        {
            for(int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                if(PhotonNetwork.playerList[i].ID == item.underContentionOwner)
                {
                    doesOwnerPlayerExist = true;
                    break;
                }
            }
        }

        // Grants the pickup when the item is free, already held by the sender, held by someone who
        // left, or held by a player whose Health is 0 or less. Because of short-circuiting,
        // PhotonPlayer.Find is only reached when the owner is still in the room. Example: player 2
        // holds the item and is alive, player 3 asks, so player 3 gets the "Unable to pick up"
        // message.
        if (!item.underContention || ((item.underContentionOwner == info.sender.ID) || !doesOwnerPlayerExist || ((int)PhotonPlayer.Find(item.underContentionOwner).customProperties["Health"] <= 0)))
        {
            // Reserves the item for the sender before replying, so a competing request that
            // arrives next is refused.
            item.SetContention(true, info.sender.ID, false);

            // The reply is sent only to the player who asked.
            photonView.RPC("AllowItemPickup", info.sender, viewId);
        }
        else
        {
            photonView.RPC("InspectMsg", info.sender, "Unable to pick up the <color=yellow>" + NameToName(item.item.name) + "</color>");
        }
    }

    /// <summary>
    /// Runs on the requester after the master grants the pickup. It re-resolves the view, ignores
    /// default items, hides chat and map, and hands the item to the inventory's pickup mode.
    /// </summary>
    [PunRPC]
    public void AllowItemPickup(int viewId)
    {
        PhotonView itemView = PhotonView.Find(viewId);

        if(itemView == null)
        {
            return;
        }

        if(itemView.gameObject == null)
        {
            return;
        }

        Item item = itemView.gameObject.GetComponent<Item>();

        if (item == null || item.item.name == Items.DefaultItem)
        {
            return;
        }

        if (chatBoxController != null)
            chatBoxController.SetVisibility(false);

        TORVATRA.DMMap.instance.gameObject.SetActive(false);

        inventoryController.EnterPickupMode(item);
    }

    /// <summary>
    /// Same check as CanIPickUp, applied to locks. The reply opens the lock view, and a refusal
    /// sends a generic message.
    /// </summary>
    [PunRPC]
    public void CanILock(int viewId, PhotonMessageInfo info)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        PhotonView lockView = PhotonView.Find(viewId);

        if (lockView == null)
        {
            return;
        }

        if (lockView.gameObject == null)
        {
            return;
        }

        Lock li = lockView.gameObject.GetComponent<Lock>();

        if (li == null)
        {
            return;
        }

        bool doesOwnerPlayerExist = false;

        if (li.underContention)
        {
            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                if (PhotonNetwork.playerList[i].ID == li.underContentionOwner)
                {
                    doesOwnerPlayerExist = true;
                    break;
                }
            }
        }

        if (!li.underContention || ((li.underContentionOwner == info.sender.ID) || !doesOwnerPlayerExist || ((int)PhotonPlayer.Find(li.underContentionOwner).customProperties["Health"] <= 0)))
        {
            li.SetContention(true, info.sender.ID);

            photonView.RPC("AllowLockInteract", info.sender, viewId);
        }
        else
        {
            photonView.RPC("InspectMsg", info.sender, "Unable to interact with the object.");
        }
    }

    /// <summary>
    /// Runs on the requester. It plays the use sound on the local player and opens the lock view,
    /// which still refuses if another panel is open.
    /// </summary>
    [PunRPC]
    public void AllowLockInteract(int viewId)
    {
        PhotonView lockView = PhotonView.Find(viewId);

        if (lockView == null)
        {
            return;
        }

        if (lockView.gameObject == null)
        {
            return;
        }

        Lock item = lockView.gameObject.GetComponent<Lock>();

        if (item == null)
        {
            return;
        }

        curPlayer.weaponFireSource.PlayOneShot(curPlayer.useSFX);
        EnterLockView(item);
    }

    /// <summary>
    /// Banner faders found in Start. middleAlert is public; the two private ones are only used in
    /// this class.
    /// </summary>
    public UITextFader middleAlert;
    private UITextFader middleAlertTiny;
    private UITextFader playerLocationEnterText;

    /// <summary>
    /// RPC that shows a message in the inspection panel for 3 seconds. It is skipped when there is
    /// no inspection controller.
    /// </summary>
    [PunRPC]
    public void InspectMsg(string message)
    {
        if (inspectionController == null)
            return;

        inspectionController.Enable(message, 3.0f);
    }

    /// <summary>
    /// Sends a one-key hashtable. Photon merges it into the room's properties, and every client
    /// then receives OnPhotonCustomRoomPropertiesChanged.
    /// </summary>
    public void SetRoomProperty<T>(string key, T value)
    {
        ExitGames.Client.Photon.Hashtable property = new ExitGames.Client.Photon.Hashtable() { { key, value } };
        PhotonNetwork.room.SetCustomProperties(property);
    }

    /// <summary>
    /// Returns default(T) when the key is missing: 0 for int, null for string. A value of another
    /// type throws on the cast.
    /// </summary>
    public T GetRoomProperty<T>(string key)
    {
        if (PhotonNetwork.room.customProperties.ContainsKey(key))
        {
            return (T)PhotonNetwork.room.customProperties[key];
        }

        // Default
        return default(T);
    }

    /// <summary>
    /// Same lookup on the local player's properties. Offline sessions keep their settings here.
    /// </summary>
    public T GetPlayerProperty<T>(string key)
    {
        if(PhotonNetwork.player.customProperties.ContainsKey(key))
        {
            return (T)PhotonNetwork.player.customProperties[key];
        }

        // Default
        return default(T);
    }

    /// <summary>
    /// Indexes PhotonNetwork.playerList, so pNum is a position in that list, not a player ID.
    /// </summary>
    public T GetPlayerProperty<T>(int pNum, string key)
    {
        if (PhotonNetwork.playerList[pNum].customProperties.ContainsKey(key))
        {
            return (T)PhotonNetwork.playerList[pNum].customProperties[key];
        }

        // Default
        return default(T);
    }

    /// <summary>
    /// Int-only variant that returns -1 instead of 0 for a missing key, which keeps an absent key
    /// apart from a stored zero.
    /// </summary>
    public int GetPlayerProperty(int pNum, string key)
    {
        if (PhotonNetwork.playerList[pNum].customProperties.ContainsKey(key))
        {
            return (int)PhotonNetwork.playerList[pNum].customProperties[key];
        }

        // Default
        return -1;
    }

    /// <summary>
    /// Same one-key update, applied to the local player.
    /// </summary>
    public void SetPlayerProperty<T>(string key, T value)
    {
        ExitGames.Client.Photon.Hashtable property = new ExitGames.Client.Photon.Hashtable() { { key, value } };
        PhotonNetwork.player.SetCustomProperties(property);
    }

    /// <summary>
    /// Stores an error type, title and text in PlayerPrefs for later display. If an error type is
    /// already stored, the new notice is dropped, so the first error since the keys were last
    /// cleared wins.
    /// </summary>
    public void DisplayErrorNotice(int type, string title, string text)
    {
        if (PlayerPrefs.HasKey("errorType.txt"))
        {
            return;
        }

        PlayerPrefs.SetInt("errorType.txt", type);
        PlayerPrefs.SetString("errorTitle.txt", title);
        PlayerPrefs.SetString("errorText.txt", text);
    }

    /// <summary>
    /// Picks an icon with substring tests in a fixed order; the first match wins and matching is
    /// case-sensitive. Example: "Handgun Bullets" fails the first test because of its exclusion,
    /// fails every weapon test, then matches "Bullets" and gets magazineSprite.
    /// </summary>
    public Sprite NameToInvSprite(string item)
    {
        if (item.Contains("Handgun") && !item.Contains("Handgun Bullets"))
        {
            return handgunSprite;
        }
        else if (item.Contains("Pistol"))
        {
            return pistolSprite;
        }
        else if (item.Contains("Valery"))
        {
            return pistolBSprite;
        }
        else if (item.Contains("Kauf"))
        {
            return pistolCSprite;
        }
        else if (item.Contains("Magnum"))
        {
            return magnumSprite;
        }
        else if (item.Contains("Old"))
        {
            return shotgunBSprite;
        }
        else if (item.Contains("New"))
        {
            return shotgunSprite;
        }
        else if (item.Contains("AK"))
        {
            return assaultRifleSprite;
        }
        else if (item.Contains("DMR"))
        {
            return assaultRifleBSprite;
        }
        else if (item.Contains("Knife"))
        {
            return knifeSprite;
        }
        else if (item.Contains("Axe"))
        {
            return axeSprite;
        }
        else if (item.Contains("Pick"))
        {
            return pickSprite;
        }
        else if (item.Contains("Bullets"))
        {
            return magazineSprite;
        }
        else if (item.Contains("Rounds"))
        {
            return shotgunShellsSprite;
        }
        else if (item.Contains("AR"))
        {
            return assaultRifleRoundsSprite;
        }
        else if (item.Contains("Big"))
        {
            return magnumRoundsSprite;
        }
        else if (item.Contains("Aid"))
        {
            return aidSpraySprite;
        }
        else if (item.Contains("Green"))
        {
            return greenHerbSprite;
        }
        else if (item.Contains("Red"))
        {
            return redHerbSprite;
        }
        else if (item.Contains("Blue"))
        {
            return blueHerbSprite;
        }
        else if (item.Contains("Purple"))
        {
            return purpleHerbSprite;
        }
        else if (item.Contains("Gold"))
        {
            return goldHerbSprite;
        }
        else if (item.Contains("Grenades"))
        {
            return grenadeAmmoSprite;
        }
        else if (item.Contains("GLA"))
        {
            return grenadeLauncherASprite;
        }
        else if(item.Contains("GLB"))
        {
            return grenadeLauncherBSprite;
        }

        // Default
        return transparentSprite;
    }

    /// <summary>
    /// Only three Steam inventory ids have names here. Anything else returns "N/A".
    /// </summary>
    public string SteamInvIDToName(int item)
    {
        switch(item)
        {
            case 100:
                return "Handgun";

            case 200:
                return "Handgun Bullets";

            case 300:
                return "First Aid Spray";
        }

        return "N/A";
    }

    /// <summary>
    /// Same kind of substring cascade as NameToInvSprite, but here the launcher tests come before
    /// the ammo tests. Ids are grouped by their hundreds digit, which the IsSteamInvItem checks
    /// read: 1xx weapons, 2xx ammo, 3xx healing, and -1 when nothing matches.
    /// </summary>
    public int NameToSteamID(string item)
    {
        if (item.Contains("Handgun") && !item.Contains("Handgun Bullets"))
        {
            return 100;
        }
        else if (item.Contains("Pistol"))
        {
            return 101;
        }
        else if (item.Contains("Valery"))
        {
            return 102;
        }
        else if (item.Contains("Kauf"))
        {
            return 103;
        }
        else if (item.Contains("Magnum"))
        {
            return 104;
        }
        else if (item.Contains("Old"))
        {
            return 105;
        }
        else if (item.Contains("New"))
        {
            return 106;
        }
        else if (item.Contains("AK"))
        {
            return 107;
        }
        else if (item.Contains("DMR"))
        {
            return 108;
        }
        else if (item.Contains("Knife"))
        {
            return 109;
        }
        else if (item.Contains("Axe"))
        {
            return 110;
        }
        else if (item.Contains("Pick"))
        {
            return 111;
        }
        else if (item.Contains("GLA"))
        {
            return 112;
        }
        else if (item.Contains("GLB"))
        {
            return 113;
        }
        else if (item.Contains("Bullets"))
        {
            return 200;
        }
        else if (item.Contains("Rounds"))
        {
            return 201;
        }
        else if (item.Contains("AR"))
        {
            return 202;
        }
        else if (item.Contains("Big"))
        {
            return 203;
        }
        else if (item.Contains("Grenades"))
        {
            return 204;
        }
        else if (item.Contains("Aid"))
        {
            return 300;
        }
        else if (item.Contains("Green"))
        {
            return 301;
        }
        else if (item.Contains("Red"))
        {
            return 302;
        }
        else if (item.Contains("Blue"))
        {
            return 303;
        }
        else if (item.Contains("Purple"))
        {
            return 304;
        }
        else if (item.Contains("Gold"))
        {
            return 305;
        }

        return -1;
    }

    /// <summary>
    /// Hundreds-digit test. For example, 104 / 100.0 = 1.04 floors to 1, a weapon; -1 floors to -1
    /// and matches no group.
    /// </summary>
    public bool IsSteamInvItemWeapon(int item)
    {
        if(Math.Floor(item / 100.0) == 1.0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 2xx ids, for example 204 / 100.0 = 2.04, which floors to 2.
    /// </summary>
    public bool IsSteamInvItemAmmo(int item)
    {
        if (Math.Floor(item / 100.0) == 2.0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// 3xx ids, for example 300 / 100.0 = 3.0.
    /// </summary>
    public bool IsSteamInvItemHealing(int item)
    {
        if (Math.Floor(item / 100.0) == 3.0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// String overload that uses the same match order as NameToSteamID but returns a different set
    /// of numeric ids. It returns -1 when nothing matches.
    /// </summary>
    public int NameToName(string item)
    {
        if (item.Contains("Handgun") && !item.Contains("Handgun Bullets"))
        {
            return 1;
        }
        else if (item.Contains("Pistol"))
        {
            return 28;
        }
        else if (item.Contains("Valery"))
        {
            return 31;
        }
        else if (item.Contains("Kauf"))
        {
            return 32;
        }
        else if (item.Contains("Magnum"))
        {
            return 11;
        }
        else if (item.Contains("Old"))
        {
            return 34;
        }
        else if (item.Contains("New"))
        {
            return 8;
        }
        else if (item.Contains("AK"))
        {
            return 15;
        }
        else if (item.Contains("DMR"))
        {
            return 35;
        }
        else if (item.Contains("Knife"))
        {
            return 17;
        }
        else if (item.Contains("Axe"))
        {
            return 29;
        }
        else if (item.Contains("Pick"))
        {
            return 30;
        }
        else if(item.Contains("GLA"))
        {
            return 36;
        }
        else if (item.Contains("GLB"))
        {
            return 37;
        }
        else if (item.Contains("Bullets"))
        {
            return 2;
        }
        else if (item.Contains("Rounds"))
        {
            return 9;
        }
        else if (item.Contains("AR"))
        {
            return 16;
        }
        else if (item.Contains("Big"))
        {
            return 12;
        }
        else if (item.Contains("Grenades"))
        {
            return 38;
        }
        else if (item.Contains("Aid"))
        {
            return 3;
        }
        else if (item.Contains("Green"))
        {
            return 4;
        }
        else if (item.Contains("Red"))
        {
            return 5;
        }
        else if (item.Contains("Blue"))
        {
            return 6;
        }
        else if (item.Contains("Purple"))
        {
            return 7;
        }
        else if (item.Contains("Gold"))
        {
            return 10;
        }

        return -1;
    }

    /// <summary>
    /// Same cascade and results as the string overload of NameToName.
    /// </summary>
    public int UINameToNameID(string item)
    {
        if (item.Contains("Handgun") && !item.Contains("Handgun Bullets"))
        {
            return 1;
        }
        else if (item.Contains("Pistol"))
        {
            return 28;
        }
        else if (item.Contains("Valery"))
        {
            return 31;
        }
        else if (item.Contains("Kauf"))
        {
            return 32;
        }
        else if (item.Contains("Magnum"))
        {
            return 11;
        }
        else if (item.Contains("Old"))
        {
            return 34;
        }
        else if (item.Contains("New"))
        {
            return 8;
        }
        else if (item.Contains("AK"))
        {
            return 15;
        }
        else if (item.Contains("DMR"))
        {
            return 35;
        }
        else if (item.Contains("Knife"))
        {
            return 17;
        }
        else if (item.Contains("Axe"))
        {
            return 29;
        }
        else if (item.Contains("Pick"))
        {
            return 30;
        }
        else if (item.Contains("GLA"))
        {
            return 36;
        }
        else if (item.Contains("GLB"))
        {
            return 37;
        }
        else if (item.Contains("Bullets"))
        {
            return 2;
        }
        else if (item.Contains("Rounds"))
        {
            return 9;
        }
        else if (item.Contains("AR"))
        {
            return 16;
        }
        else if (item.Contains("Big"))
        {
            return 12;
        }
        else if (item.Contains("Grenades"))
        {
            return 38;
        }
        else if (item.Contains("Aid"))
        {
            return 3;
        }
        else if (item.Contains("Green"))
        {
            return 4;
        }
        else if (item.Contains("Red"))
        {
            return 5;
        }
        else if (item.Contains("Blue"))
        {
            return 6;
        }
        else if (item.Contains("Purple"))
        {
            return 7;
        }
        else if (item.Contains("Gold"))
        {
            return 10;
        }

        return -1;
    }

    /// <summary>
    /// Clears the ew, ea and eh player properties by setting each one to null. LoadLevel calls this
    /// before loading MainMenu.
    /// </summary>
    public void ResetInventorySelections()
    {
        SetPlayerProperty<string>("ew", null);
        SetPlayerProperty<string>("ea", null);
        SetPlayerProperty<string>("eh", null);
    }

    /// <summary>
    /// True when any AmISelected object in the scene reports selected. It scans the whole scene on
    /// each call, and Update only calls it after Options, Cancel or Escape has been pressed.
    /// </summary>
    public bool AreDropdownsOpen()
    {
        AmISelected[] dropdowns = FindObjectsOfType(typeof(AmISelected)) as AmISelected[];

        for (int i = 0; i < dropdowns.Length; i++)
        {
            if (dropdowns[i].selected)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ends the session with a "Host Left" notice when the master changes in a level scene before
    /// setup is done, unless a reconnect is expected. Once setup is done, a master switch is left
    /// alone.
    /// </summary>
    void OnMasterClientSwitched(PhotonPlayer newMaster)
    {
        if (SceneManager.GetActiveScene().name != "Tutorial" && SceneManager.GetActiveScene().name != "Outbreak" && SceneManager.GetActiveScene().name != "Miasma" && SceneManager.GetActiveScene().name != "Enkindle" && SceneManager.GetActiveScene().name != "Lab" && SceneManager.GetActiveScene().name != "Sunken" && SceneManager.GetActiveScene().name != "Lyceum" && SceneManager.GetActiveScene().name != "Torrid" && SceneManager.GetActiveScene().name != "Chasmal")
        {
            return;
        }

        if (firstTimeSetupDone)
        {
            return;
        }

        if (reconnectOnDisconnect)
        {
            return;
        }

        Debug.Log("<color=red>Master client has LEFT. Returning to title.</color>");

        DisplayErrorNotice(0, "Host Left", "The host has ended the game.");

        ReturnToMainMenu();
    }

    /// <summary>
    /// Acts only in level scenes. An "rst" key with a non-zero value restarts the session:
    /// vibration stops, the master destroys all networked objects, the message queue pauses, and
    /// GameSetup loads. Update turns the queue back on in the next level scene.
    /// </summary>
    void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable props)
    {
        if (SceneManager.GetActiveScene().name != "Tutorial" && SceneManager.GetActiveScene().name != "Outbreak" && SceneManager.GetActiveScene().name != "Miasma" && SceneManager.GetActiveScene().name != "Enkindle" && SceneManager.GetActiveScene().name != "Lab" && SceneManager.GetActiveScene().name != "Sunken" && SceneManager.GetActiveScene().name != "Lyceum" && SceneManager.GetActiveScene().name != "Torrid" && SceneManager.GetActiveScene().name != "Chasmal")
        {
            return;
        }

        Debug.Log("<color=green>VictoryControoller</color> :: OnPhotoNCustomRoomPropertiesChanged() - Inside function.");

        if (props.ContainsKey("rst"))
        {
            Debug.Log("<color=green>rst is</color>: " + (int)props["rst"]);

            if ((int)props["rst"] != 0)
            {
                Debug.Log("<color=green>Restart called</color>");

                VibrateControllerStop();

                if (PhotonNetwork.isMasterClient)
                {
                    PhotonNetwork.DestroyAll();
                }

                PhotonNetwork.isMessageQueueRunning = false;

                LoadLevel("GameSetup");
            }
        }
    }

    /// <summary>
    /// Index -1 means use the saved defaultRegion.txt preference if there is one; any other index
    /// is used directly; with neither, regionVal stays 0. The value is matched against the
    /// RegionNum constants to force a Photon cloud region, and unmatched values use
    /// CloudRegionCode.none.
    /// </summary>
    public void SetBestCloudRegion(int index = -1)
    {
        int regionVal = 0;

        if (index == -1 && PlayerPrefs.HasKey("defaultRegion.txt"))
        {
            regionVal = PlayerPrefs.GetInt("defaultRegion.txt");

            Debug.Log("Using region from saved file: " + regionVal);
        }
        else if (index != -1)
        {
            Debug.Log("PAssed in region isn't bogus. Using it: " + regionVal);

            regionVal = index;
        }
        else
        {
            Debug.Log("No saved region and passed in value is bogus. Defaulting to best ping.");
        }

        switch (regionVal)
        {
            case RegionNum.BEST_PING:
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.none);
                break;
            case RegionNum.ASIA:
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.asia);
                break;
            case RegionNum.AUSTRALIA:
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.au);
                break;
            case RegionNum.CANADA:
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.cae);
                break;
            case RegionNum.EUROPE:
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.eu);
                break;
            case RegionNum.INDIA:
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.eu);
                break;
            case RegionNum.JAPAN:
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.jp);
                break;
            case RegionNum.SOUTH_AMERICA:
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.sa);
                break;
            case RegionNum.SOUTH_KOREA:
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.asia);
                break;
            case RegionNum.USEAST:
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.us);
                break;
            case RegionNum.USWEST:
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.usw);
                break;
            default:
                PhotonNetwork.OverrideBestCloudServer(CloudRegionCode.none);
                break;
        }

        Debug.Log("End of region setting. Region was: " + regionVal);
    }

    /// <summary>
    /// For id 0, opens a Steam store page in the system browser. Other ids do nothing.
    /// </summary>
    public void OpenHyperlink(int id)
    {
        if(id == 0)
        {
            Application.OpenURL("http://store.steampowered.com/app/514990/");
        }
    }

    /// <summary>
    /// Destroys every voice recorder object locally. Unlike ObliterateSpeakersAndRecorders, it uses
    /// plain Destroy and does not disconnect voice.
    /// </summary>
    public void DestroyPhotonVoice()
    {
        PhotonVoiceRecorder[] voices = FindObjectsOfType(typeof(PhotonVoiceRecorder)) as PhotonVoiceRecorder[];

        if (voices == null)
        {
            Debug.Log("No photon voices found to remove. Aborting...");
            return;
        }

        for (int i = 0; i < voices.Length; i++)
        {
            Debug.Log("Removing photon voice recorder game object");
            Destroy(voices[i].gameObject);
        }
    }

    /// <summary>
    /// Points for a kill by enemy type, for example 90 for any brute variant and 35 for every hound
    /// type. Unlisted types give 0.
    /// </summary>
    public int GetPointsBasedOnKill(int enemy)
    {
        int amount = 0;

        switch(enemy)
        {
            case EnemyTypes.Zombie:
            case EnemyTypes.ZombieSeek:
                amount = 45;
                break;
            case EnemyTypes.ZombieSeekElectric:
                amount = 50;
                break;
            case EnemyTypes.ZombieSeekFire:
                amount = 50;
                break;
            case EnemyTypes.ZombiePoison:
                amount = 60;
                break;
            case EnemyTypes.ZombieSeekPoison:
                amount = 60;
                break;
            case EnemyTypes.ZombieStrong:
                amount = 70;
                break;
            case EnemyTypes.ZombieSeekStrong:
                amount = 70;
                break;
            case EnemyTypes.Brute:
                amount = 90;
                break;
            case EnemyTypes.ZombieSeekBrute:
                amount = 90;
                break;
            case EnemyTypes.BruteElectric:
                amount = 90;
                break;
            case EnemyTypes.BruteFire:
                amount = 90;
                break;
            case EnemyTypes.ZombieSeekBruteFire:
                amount = 90;
                break;
            case EnemyTypes.ZombieSeekBruteElectric:
                amount = 90;
                break;
            case EnemyTypes.BruteUnkillableSeek:
                amount = 100;
                break;
            case EnemyTypes.Hound:
                amount = 35;
                break;
            case EnemyTypes.ZombieHoundSeek:
                amount = 35;
                break;
            case EnemyTypes.HoundNormal:
                amount = 35;
                break;
            case EnemyTypes.HoundElectric:
                amount = 35;
                break;
            case EnemyTypes.ZombieHoundSeekNormal:
                amount = 35;
                break;
            case EnemyTypes.ZombieHoundSeekElectric:
                amount = 35;
                break;
            case EnemyTypes.Monstrosity:
                amount = 105;
                break;
            case EnemyTypes.ZombieSeekMonstrosity:
                amount = 105;
                break;
        }

        return amount;
    }

    /// <summary>
    /// True only in the four onslaught scenes. UpdateObjectiveText uses it to suppress the
    /// objective banner.
    /// </summary>
    private bool IsOnslaught()
    {
        if (SceneManager.GetActiveScene().name == "Lab" || SceneManager.GetActiveScene().name == "Sunken" || SceneManager.GetActiveScene().name == "Lyceum" || SceneManager.GetActiveScene().name == "Torrid")
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// RPC that clears the icon on the local player, if one has spawned.
    /// </summary>
    [PunRPC]
    public void UpdateAHAIcon()
    {
        if (curPlayer == null)
        {
            return;
        }

        curPlayer.SetAHAIcon(false);
    }
}
