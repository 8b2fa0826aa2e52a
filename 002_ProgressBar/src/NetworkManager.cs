/*
 * Runs a multiplayer lobby over Photon. It connects to the cloud, shows a filtered browser of
 * rooms, and creates or joins rooms. Inside a room it shows the player table, the scenario,
 * difficulty and character choices, equipment slots, chat and voice status. State shared between
 * clients lives in Photon custom properties: room keys such as "scn", "dif", "prv", "Level" and
 * "TileLevel" drive every client's screen through OnPhotonCustomRoomPropertiesChanged, and player
 * keys such as "chr", "lobby", "ew", "ea" and "eh" feed the player table and the
 * duplicate-character check. Start caches scene objects by name and then shows either the search
 * view or the game view, and SetSearchView and SetGameView switch between those two halves of the
 * UI. A game starts when the host writes Level and TileLevel; each client then arms a one-second
 * timer that Update turns into StartGame.
 */
using Crosstales.BadWord;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using LORMETRO.Widgets.Table;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class NetworkManager : Photon.PunBehaviour
{
    /// <summary>
    /// Used as the channel for the LobbyLoaded, PostEventLog and KickMe RPCs, so it must be the
    /// PhotonView on this object for those calls to reach their targets.
    /// </summary>
    public PhotonView photonView;
    /// <summary>
    /// Set true just before a disconnect this class starts itself. OnDisconnectedFromPhoton reads
    /// it to tell that case from a dropped connection, then clears it.
    /// </summary>
    private bool reconnectOnDisconnect = false;

    public GameObject buttonPrefab;
    public GameObject eventListTextPrefab;

    /// <summary>
    /// Prefix for rooms created without a typed name; StartServer appends a fresh GUID so
    /// concurrent hosts get distinct names.
    /// </summary>
    private const string roomName = "Outbreak-";
    /// <summary>
    /// Last snapshot from PhotonNetwork.GetRoomList. OnReceivedRoomListUpdate rebuilds the browser
    /// on its own only while this is null or empty.
    /// </summary>
    private RoomInfo[] roomsList;
    private float roomsListUpdateTimer;
    public float scrollSpeed = 10f;

    private GameObject connectingFader;
    private GameObject connectingCancel;
    private GameObject refreshBrowser;
    private GameObject autoJoin;
    private GameObject backToMain;

    private GameObject createServer;
    private GameObject createPrivateServer;
    private GameObject joinServerButton;
    private GameObject startGame;
    private GameObject leaveGame;

    private GameObject serverNameField;
    private GameObject serverJoinNameField;
    private GameObject joinServer;

    /// <summary>
    /// Server-browser table, torn down and rebuilt by UpdateRoomsListBrowserWindow. Column 0 of
    /// each row holds the raw room name that the join methods pass to Photon.
    /// </summary>
    private Table ListView2;
    private GameObject createBackground;
    private GameObject joinBackground;
    private GameObject serverBrowserText;
    private GameObject gamesNotFoundText;

    private GameObject roomOptionsBackground;

    private GameObject consumablesBetter;
    private GameObject consumableChoices;
    private GameObject consumableWeapon;
    private GameObject consumableAmmo;
    private GameObject consumableHealing;
    private GameObject weaponChoice;
    private GameObject ammoChoice;
    private GameObject healingChoice;

    private GameObject noneWeapon;
    private GameObject noneAmmo;
    private GameObject noneHealing;
    private GameObject exitWeapon;
    private GameObject exitAmmo;
    private GameObject exitHealing;

    private Text handgun;
    private Text handgunB;
    private Text handgunC;
    private Text handgunD;
    private Text magnum;
    private Text shotgunA;
    private Text shotgunB;
    private Text assaultRifleA;
    private Text assaultRifleB;
    private Text knife;
    private Text axe;
    private Text pick;

    private Text handgunBullets;
    private Text shotgunShells;
    private Text assaultRifleRounds;
    private Text magnumRounds;
    private Text grenadeLauncherA;
    private Text grenadeLauncherB;
    private Text grenadeRounds;

    private Text greenSalve;
    private Text redSalve;
    private Text blueSalve;
    private Text purpleSalve;
    private Text goldSalve;
    private Text firstAidSpray;

    private Image item1;
    private Image item2;
    private Image item3;
    private Image item4;

    private GameObject playerInventory;

    private GameObject scenarioChoice;
    private GameObject difficultyChoice;
    private GameObject characterChoice;

    private GameObject scenarioChoices;
    private GameObject difficultyChoices;
    private GameObject characterChoices;

    private GameObject tutorial;
    private GameObject outbreak;
    private GameObject chasmal;
    private GameObject miasma;
    private GameObject enkindle;
    private GameObject lab;
    private GameObject sunken;
    private GameObject lyceum;
    private GameObject torrid;

    private GameObject normal;
    private GameObject hard;
    private GameObject biohazard;

    private GameObject mason;
    private GameObject alendra;
    private GameObject ethan;
    private GameObject quies;

    private GameObject eventLog;
    private GameObject chatInput;

    private GameObject gameOptions;
    private GameObject playerOptions;

    private GameObject kickPlayer;
    private GameObject mutePlayer;
    private Scrollbar scrollbarVertical;

    private Text serverPlayersNumberText;

    private GameObject filterBackground;
    private Dropdown filterMapDropdown;
    private Dropdown filterDifficultyDropdown;
    private Dropdown filterPlayerDropdown;

    /// <summary>
    /// In-room player table with four fixed rows, one per slot. Its columns are host icon, voice
    /// icon, name and character. The two image columns hold sprite keys "1" to "4", which resolve
    /// through the dictionary built in Start.
    /// </summary>
    private Table playerListview2;
    private string serverName = string.Empty;

    public string serverNameHover = string.Empty;
    /// <summary>
    /// An index of -1 means no server row is hovered or selected.
    /// </summary>
    public int serverNameHoverIndex = -1;
    public string serverNameSelected = string.Empty;
    public int serverNameSelectedIndex = -1;

    private string joinServerName = string.Empty;
    private ScrollRect m_ScrollRect;

    private RectTransform m_RectTransform;
    private RectTransform m_ContentRectTransform;
    private RectTransform m_SelectedRectTransform;

    public GameObject loadScreen;
    public GameObject loadTextObj;
    public Text loadText;

    private GameObject characterBackground;
    private Text characterName;
    private Text characterDescription;

    private GameObject scenarioBackground;
    private Text scenarioName;
    private Text scenarioDescription;

    private GameObject difficultyBackground;
    private Text difficultyName;
    private Text difficultyDescription;

    private GameObject visibleToggle;
    private Toggle visibleToggleActual;

    public InputField chatInputFieldActual;
    public InputField serverNameFieldActual;
    public InputField serverJoinNameFieldActual;

    private GameObject serverToJoinName;
    private Text serverToJoinNameActual;

    /// <summary>
    /// Index into both PhotonNetwork.playerList and speakers, or -1 when no row is chosen.
    /// onTableSelected sets it; MutePlayer and KickPlayer read it.
    /// </summary>
    private int selectedPlayerIndex = -1;
    private int hoverPlayerIndex = -1;

    private float timeSinceSync;

    private GameManager gameManager;

    /// <summary>
    /// Seconds left before the pending game scene loads. It works together with levelToLoad: Update
    /// counts it down only while levelToLoad is non-empty and calls StartGame when it reaches zero.
    /// </summary>
    private float loadTimer;
    private string levelToLoad = string.Empty;

    public Sprite hostImage;
    public Sprite micImage;
    public Sprite muteImage;
    public Sprite transparentImage;

    /// <summary>
    /// Recorder on the local player's networked voice object. It is replaced each time that object
    /// is spawned again or found again by FetchSpeakerInformation.
    /// </summary>
    private PhotonVoiceRecorder myRec;
    /// <summary>
    /// Speaker components ordered like PhotonNetwork.playerList, so speakers[i] belongs to player
    /// i. A slot stays null when no speaker was found for that player.
    /// </summary>
    private PhotonVoiceSpeaker[] speakers;
    /// <summary>
    /// Gates the in-room part of Update. It starts true when the scene opens outside a room, and
    /// otherwise stays false until the LobbyLoaded RPC arrives.
    /// </summary>
    private bool lobbyLoadedDone = false;

    /// <summary>
    /// Countdown set to 1.5 seconds by LobbyLoaded and OnMasterClientSwitched; when it runs out,
    /// Update calls RestartRecorder.
    /// </summary>
    private float resetAllRecordersTimer = 0f;
    /// <summary>
    /// Update runs the duplicate-character check whenever this is zero or less, then sets it to 1.
    /// Player departures, property changes and local character picks set it back to zero, so the
    /// next frame checks again.
    /// </summary>
    private float duplicateCharacterTimer = 0f;
    private Text duplicateCharWarning;

    void Awake()
    {
        // Both handlers are removed again in sceneUnloaded the first time any scene unloads.
        SceneManager.sceneLoaded += sceneLoaded;
        SceneManager.sceneUnloaded += sceneUnloaded;
    }

    void Start()
    {
        // Voice settings applied before any room is joined: the voice client connects and
        // disconnects with the room, and transmission starts off until a recorder enables it.
        PhotonVoiceSettings.Instance.AutoConnect = true;
        PhotonVoiceSettings.Instance.AutoDisconnect = true;
        PhotonVoiceSettings.Instance.AutoTransmit = false;
        PhotonVoiceSettings.Instance.VoiceDetection = true;

        gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();

        // Ambience plays when the preference was never saved or is saved as 1; any other stored
        // value keeps it silent.
        if (!PlayerPrefs.HasKey("ambientAudio.txt") || (PlayerPrefs.HasKey("ambientAudio.txt") && PlayerPrefs.GetInt("ambientAudio.txt") == 1))
        {
            GameObject[] audioObj = GameObject.FindGameObjectsWithTag("Audio");

            // Only a single Audio-tagged object is started. Marking it DontDestroyOnLoad keeps it
            // playing across later scene loads.
            if (audioObj != null && audioObj.Length == 1)
            {
                Debug.Log("NetworkManager : Start() - Starting main menu ambience audio.");

                DontDestroyOnLoad(audioObj[0]);
                audioObj[0].GetComponent<AudioSource>().Play();
            }
        }

        if (GameObject.Find("Scrollbar Vertical") != null)
        {
            scrollbarVertical = GameObject.Find("Scrollbar Vertical").GetComponent<Scrollbar>();
            // Matches what PostEventLog does after each new message. Messages are prepended, so
            // this position keeps the newest line in view.
            scrollbarVertical.value = 1;
        }

        // GameObject.Find only returns active objects, so every lookup in this method has to
        // happen before the matching SetActive(false) hides that object.
        loadScreen = GameObject.Find("Load Screen");
        loadTextObj = GameObject.Find("Load Text");
        loadText = GameObject.Find("Load Text").GetComponent<Text>();

        loadScreen.SetActive(false);
        loadTextObj.SetActive(false);

        // Cache references to game objects
        roomOptionsBackground = GameObject.Find("Room Options Background");

        scenarioChoice = GameObject.Find("Scenario Choice");
        difficultyChoice = GameObject.Find("Difficulty Choice");
        characterChoice = GameObject.Find("Character Choice");

        tutorial = GameObject.Find("Tutorial");
        outbreak = GameObject.Find("Outbreak");
        chasmal = GameObject.Find("Chasmal");
        miasma = GameObject.Find("Miasma");
        enkindle = GameObject.Find("Enkindle");
        lab = GameObject.Find("Lab");
        sunken = GameObject.Find("Sunken");
        lyceum = GameObject.Find("Lyceum");
        torrid = GameObject.Find("Torrid");

        normal = GameObject.Find("Normal");
        hard = GameObject.Find("Hard");
        biohazard = GameObject.Find("Biohazard");

        mason = GameObject.Find("Mason");
        alendra = GameObject.Find("Alendra");
        ethan = GameObject.Find("Ethan");
        quies = GameObject.Find("Quies");

        scenarioChoices = GameObject.Find("Scenario Choices");
        difficultyChoices = GameObject.Find("Difficulty Choices");
        characterChoices = GameObject.Find("Character Choices");

        // Hidden only after all three lookups above, for the same reason: a later Find could not
        // locate them once inactive.
        scenarioChoices.SetActive(false);
        difficultyChoices.SetActive(false);
        characterChoices.SetActive(false);

        consumablesBetter = GameObject.Find("Consumables Better");

        consumableChoices = GameObject.Find("Consumable Choices");
        consumableWeapon = GameObject.Find("Consumable Weapon");
        consumableAmmo = GameObject.Find("ConsumableAmmo");
        consumableHealing = GameObject.Find("ConsumableHealing");
        weaponChoice = GameObject.Find("WeaponChoice");
        ammoChoice = GameObject.Find("AmmoChoice");
        healingChoice = GameObject.Find("HealingChoice");
        noneWeapon = GameObject.Find("None Weapon");
        noneAmmo = GameObject.Find("None Ammo");
        noneHealing = GameObject.Find("None Healing");
        exitWeapon = GameObject.Find("Exit Weapon");
        exitAmmo = GameObject.Find("Exit Ammo");
        exitHealing = GameObject.Find("Exit Healing");

        handgun = GameObject.Find("Handgun").GetComponentInChildren<Text>();
        handgunB = GameObject.Find("Handgun B").GetComponentInChildren<Text>();
        handgunC = GameObject.Find("Handgun C").GetComponentInChildren<Text>();
        handgunD = GameObject.Find("Handgun D").GetComponentInChildren<Text>();
        magnum = GameObject.Find("Magnum").GetComponentInChildren<Text>();
        shotgunA = GameObject.Find("Shotgun A").GetComponentInChildren<Text>();
        shotgunB = GameObject.Find("Shotgun B").GetComponentInChildren<Text>();
        assaultRifleA = GameObject.Find("Assault Rifle A").GetComponentInChildren<Text>();
        assaultRifleB = GameObject.Find("Assault Rifle B").GetComponentInChildren<Text>();
        knife = GameObject.Find("Knife").GetComponentInChildren<Text>();
        axe = GameObject.Find("Axe").GetComponentInChildren<Text>();
        pick = GameObject.Find("Pick").GetComponentInChildren<Text>();

        handgunBullets = GameObject.Find("Handgun Bullets").GetComponentInChildren<Text>();
        shotgunShells = GameObject.Find("Shotgun Shells").GetComponentInChildren<Text>();
        assaultRifleRounds = GameObject.Find("Assault Rifle Rounds").GetComponentInChildren<Text>();
        magnumRounds = GameObject.Find("Magnum Rounds").GetComponentInChildren<Text>();
        grenadeLauncherA = GameObject.Find("Grenade Launcher A").GetComponentInChildren<Text>();
        grenadeLauncherB = GameObject.Find("Grenade Launcher B").GetComponentInChildren<Text>();
        grenadeRounds = GameObject.Find("Grenade Rounds").GetComponentInChildren<Text>();

        greenSalve = GameObject.Find("Green Salve").GetComponentInChildren<Text>();
        redSalve = GameObject.Find("Red Salve").GetComponentInChildren<Text>();
        blueSalve = GameObject.Find("Blue Salve").GetComponentInChildren<Text>();
        purpleSalve = GameObject.Find("Purple Salve").GetComponentInChildren<Text>();
        goldSalve = GameObject.Find("Gold Salve").GetComponentInChildren<Text>();
        firstAidSpray = GameObject.Find("First Aid Spray").GetComponentInChildren<Text>();

        item1 = GameObject.Find("Item1Image").GetComponent<Image>();
        item2 = GameObject.Find("Item2Image").GetComponent<Image>();
        item3 = GameObject.Find("Item3Image").GetComponent<Image>();
        item4 = GameObject.Find("Item4Image").GetComponent<Image>();

        playerInventory = GameObject.Find("Player Inventory");

        duplicateCharWarning = GameObject.Find("DuplicateCharWarning").GetComponent<Text>();

        // The equipment pop-ups start closed; OpenWeaponChoice, OpenAmmoChoice and
        // OpenHealingChoice reopen them.
        consumableChoices.SetActive(false);
        consumableWeapon.SetActive(false);
        consumableAmmo.SetActive(false);
        consumableHealing.SetActive(false);

        connectingFader = GameObject.Find("ConnectingFader");
        connectingCancel = GameObject.Find("Connecting Cancel");

        autoJoin = GameObject.Find("Auto Join");
        refreshBrowser = GameObject.Find("Refresh Browser");
        backToMain = GameObject.Find("Back to Main");

        createServer = GameObject.Find("Create Server");
        createPrivateServer = GameObject.Find("Create Private");
        joinServerButton = GameObject.Find("Join Server");
        joinServer = GameObject.Find("Join By Server Name");

        createBackground = GameObject.Find("Create Background");
        joinBackground = GameObject.Find("Join Background");
        serverBrowserText = GameObject.Find("Server Browser Text");
        gamesNotFoundText = GameObject.Find("Games Not Found Text");

        startGame = GameObject.Find("Start Game");
        leaveGame = GameObject.Find("Leave Game");

        serverNameField = GameObject.Find("Server Name");
        if (serverNameField != null)
        {
            serverNameFieldActual = serverNameField.GetComponent<InputField>();
        }

        serverJoinNameField = GameObject.Find("Join Server Name");
        if (serverJoinNameField != null)
        {
            serverJoinNameFieldActual = serverJoinNameField.GetComponent<InputField>();
        }

        kickPlayer = GameObject.Find("Kick Player");
        // Kick and mute stay disabled until onTableSelected picks a row that allows them.
        kickPlayer.GetComponent<Button>().interactable = false;

        mutePlayer = GameObject.Find("Mute Player");
        mutePlayer.GetComponent<Button>().interactable = false;

        ListView2 = GameObject.Find("ListView2").GetComponent<Table>();

        // Keys stored as strings in the player table's image columns: "1" is the host marker, "2"
        // is blank, "3" is the speaking microphone and "4" is muted.
        Dictionary<string, Sprite> playerListSprites = new Dictionary<string, Sprite>();
        playerListSprites.Add("1", hostImage);
        playerListSprites.Add("2", transparentImage);
        playerListSprites.Add("3", micImage);
        playerListSprites.Add("4", muteImage);

        playerListview2 = GameObject.Find("PlayerListview2").GetComponent<Table>();
        playerListview2.ResetTable();
        // Four columns in the order that rows[i].datum.elements[0..3] is indexed everywhere else:
        // host icon, voice icon, player name, character name.
        playerListview2.AddImageColumn("", null, 16, 16);
        playerListview2.AddImageColumn("", null, 16, 16);
        playerListview2.AddTextColumn("<color=white>Player</color>", null, 158, 148);
        playerListview2.AddTextColumn("<color=white>Character</color>", null, 258, 258);
        playerListview2.Initialize(onTableSelected, playerListSprites);

        // Creates the four placeholder rows with uids "0" to "3". RefreshPlayerList and Update
        // write into rows[0] to rows[3] by index, and onTableSelected maps these uids back to
        // player indices, so all four rows must exist.
        for (int i = 0; i < 4; i++)
        {
            Datum datum = Datum.Body(i.ToString());
            datum.elements.Add("2");
            datum.elements.Add("2");
            datum.elements.Add("Empty");
            datum.elements.Add(string.Empty);
            playerListview2.data.Add(datum);
        }

        playerListview2.StartRenderEngine();

        scenarioBackground = GameObject.Find("Scenario Background");
        scenarioName = GameObject.Find("Scenario Name").GetComponent<Text>();
        scenarioName.supportRichText = true;
        scenarioDescription = GameObject.Find("Scenario Description").GetComponent<Text>();
        scenarioDescription.supportRichText = true;

        characterBackground = GameObject.Find("Character Background");
        characterName = GameObject.Find("Character Name").GetComponent<Text>();
        characterName.supportRichText = true;
        characterDescription = GameObject.Find("Character Description").GetComponent<Text>();
        characterDescription.supportRichText = true;

        difficultyBackground = GameObject.Find("Difficulty Background");
        difficultyName = GameObject.Find("Difficulty Name").GetComponent<Text>();
        difficultyName.supportRichText = true;
        difficultyDescription = GameObject.Find("Difficulty Description").GetComponent<Text>();
        difficultyDescription.supportRichText = true;

        serverToJoinName = GameObject.Find("Server To Join Name");
        serverToJoinNameActual = serverToJoinName.GetComponent<Text>();
        serverToJoinNameActual.supportRichText = true;

        serverPlayersNumberText = GameObject.Find("Server Players Number Text").GetComponent<Text>();

        visibleToggle = GameObject.Find("VisibleToggle");
        visibleToggleActual = visibleToggle.GetComponent<Toggle>();

        filterBackground = GameObject.Find("Filter Background");
        filterMapDropdown = GameObject.Find("FilterMapDropdown").GetComponent<Dropdown>();
        filterDifficultyDropdown = GameObject.Find("FilterDifficultyDropdown").GetComponent<Dropdown>();
        filterPlayerDropdown = GameObject.Find("FilterPlayerDropdown").GetComponent<Dropdown>();

        if (GameObject.Find("Viewport") != null)
        {
            m_RectTransform = GameObject.Find("Viewport").GetComponent<RectTransform>();
        }

        eventLog = GameObject.Find("Event Log");
        chatInput = GameObject.Find("Chat Input");
        if (chatInput != null)
        {
            chatInputFieldActual = chatInput.GetComponent<InputField>();
        }

        gameOptions = GameObject.Find("Options Background");
        playerOptions = GameObject.Find("Player Options Background");

        // Already being in a room means this scene was reached by coming back from a game, so the
        // room view is shown. Otherwise the defaults are set and the browser is shown.
        if (PhotonNetwork.inRoom)
        {
            SetGameView();
        }
        else
        {
            InitiateScenarioChange(Scenario.TUTORIAL);
            InitiateDifficultyChange(Difficulty.NORMAL);
            SetSearchView();
        }

        // Only connect to the photon network if we're not already connected
        if (!PhotonNetwork.inRoom)
        {
            // A connection attempt still in flight is stopped first. Setting reconnectOnDisconnect
            // makes the disconnect this causes count as deliberate rather than as a dropped
            // connection.
            if (PhotonNetwork.connecting)
            {
                Debug.Log("Stopping network thread");
                reconnectOnDisconnect = true;
                PhotonNetwork.networkingPeer.StopThread();
            }

            Debug.Log("NetworkManager :: Start() - Connecting to photon using game version: " + "1.0PC");

            // Photon only shows rooms to clients that connect with the same game version string,
            // so changing this literal splits players into separate pools.
            PhotonNetwork.ConnectToBestCloudServer("1.0PC");
            PhotonNetwork.automaticallySyncScene = true;
        }
        else
        {
            // Resumes the message queue that StartGame paused before leaving for the game scene.
            PhotonNetwork.isMessageQueueRunning = true;

            // On return, the host reopens the room that InitiateStartGame closed. It also restores
            // visibility from "prv": 1 hides the room, and any other non-zero value, 0 or a
            // missing key leaves it visible.
            if (PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.room.open = true;
                int privateValue = 0;

                if ((privateValue = GetRoomProperty<int>("prv")) != 0)
                {
                    PhotonNetwork.room.visible = privateValue == 1 ? false : true;
                }
                else
                {
                    PhotonNetwork.room.visible = true;
                }

                // The toggle's on state means private, so it is the inverse of room visibility.
                visibleToggleActual.isOn = !PhotonNetwork.room.visible;

                Debug.Log("Setting scn from last scn");

                // "lscn" and "ldif" keep the host's last choices, written by
                // InitiateScenarioChange and InitiateDifficultyChange, so the room keeps its
                // settings across a finished game.
                InitiateScenarioChange(GetRoomProperty<int>("lscn"));

                Debug.Log("Setting dif from last dif");

                InitiateDifficultyChange(GetRoomProperty<int>("ldif"));
            }
            else
            {
                // Clients that are not the host only mirror "prv" into the toggle. A value of 1
                // shows it on, and 0 or a missing key shows it off.
                int privateValue = 0;

                if ((privateValue = GetRoomProperty<int>("prv")) != 0)
                {
                    visibleToggleActual.isOn = privateValue == 1 ? true : false;
                }
                else
                {
                    visibleToggleActual.isOn = false;
                }

                Debug.Log("NetworkManager : Start() - Starting back up message queue.");
            }
        }

        if (SteamManager.Initialized)
        {
            gameManager.GetSteamInventory().CheckAndAwardItem(0);
        }

        // The player sets "lobby" to 1 on return so the host's poll in Update can see that this
        // client has reached the lobby scene; lobbyLoadedDone stays false until the host's
        // LobbyLoaded RPC comes back.
        if (PhotonNetwork.connected && PhotonNetwork.inRoom)
        {
            this.SetPlayerProperty<int>("lobby", 1);
            Debug.Log("<color=green>I'm now in the lobby because I returned from a game!</color>");
            connectingFader.SetActive(false);
        }
        // We are not in a game so we don't need to worry about this
        else
        {
            lobbyLoadedDone = true;
            Debug.Log("<color=green>I wasn't starting in a room, so we'll just say init happened!</color>");
        }
    }

    void Update()
    {
        // Runs even without a gameManager. It restarts the message queue whenever no load is
        // pending, and is skipped during a countdown so the pause in StartGame holds until the
        // scene changes.
        if (levelToLoad == string.Empty && loadTimer <= 0 && !PhotonNetwork.isMessageQueueRunning)
        {
            PhotonNetwork.isMessageQueueRunning = true;
        }

        if (gameManager == null)
        {
            return;
        }

        // Counts down the delay armed by OnPhotonCustomRoomPropertiesChanged; reaching zero hands
        // the stored scene name to StartGame.
        if (loadTimer > 0 && levelToLoad != string.Empty)
        {
            loadTimer -= Time.deltaTime;

            if (loadTimer <= 0)
            {
                StartGame(levelToLoad);
            }
        }

        if (PhotonNetwork.connected && PhotonNetwork.inRoom)
        {
            // The host polls every player each frame. GetPlayerProperty gives -1 for a missing
            // "lobby" key, so a player who has not reported yet blocks the RPC and the rest of
            // Update for that frame.
            if (PhotonNetwork.isMasterClient && !lobbyLoadedDone)
            {
                bool allPlayersInLobby = true;

                for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
                {
                    Debug.Log("Player " + i + " Lobby Setting: " + GetPlayerProperty(i, "lobby"));
                    if (GetPlayerProperty(i, "lobby") != 1)
                    {
                        allPlayersInLobby = false;
                    }
                }

                if (allPlayersInLobby)
                {
                    // Sent to All, so the host also runs LobbyLoaded, which sets lobbyLoadedDone
                    // and stops this poll.
                    photonView.RPC("LobbyLoaded", PhotonTargets.All);
                }
                else
                {
                    return;
                }
            }
            else if (!lobbyLoadedDone)
            {
                return;
            }

            if (PhotonNetwork.connected && PhotonNetwork.inRoom && duplicateCharacterTimer <= 0)
            {
                Debug.Log("Checking for duplicate players");

                if (DuplicateCharacters())
                {
                    duplicateCharWarning.text = "<color=red>Two or more players selected same character</color>";
                }
                else
                {
                    duplicateCharWarning.text = string.Empty;
                }

                duplicateCharacterTimer = 1.0f;
            }

            // When the recorder restart fires, this frame returns early, so the speaker list is
            // rebuilt on the next frame after the new voice object exists.
            if (resetAllRecordersTimer > 0)
            {
                resetAllRecordersTimer -= Time.deltaTime;

                if (resetAllRecordersTimer <= 0)
                {
                    RestartRecorder();
                    return;
                }
            }

            // If the speakers were deleted, such as by leaving the game, create a new list automatically
            FetchSpeakerInformation();

            // Icons are updated only when every player has a matching speaker slot; otherwise the
            // voice column keeps its previous values for this frame.
            if (speakers.Length != PhotonNetwork.playerList.Length)
            {
                Debug.Log("Speakers don't match player length. Number of specs is: " + speakers.Length);
            }
            else
            {
                for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
                {
                    if (speakers == null || i >= speakers.Length || speakers[i] == null)
                    {
                        continue;
                    }

                    // The local row reflects the recorder: speaking while Transmit is on shows
                    // "3", silent while on shows "2", and Transmit off shows the muted "4".
                    if (PhotonNetwork.playerList[i].isLocal)
                    {
                        if (myRec == null && speakers[i].GetComponent<PhotonView>().isMine)
                        {
                            myRec = speakers[i].GetComponent<PhotonVoiceRecorder>();
                        }

                        if (myRec.Transmit)
                        {
                            if (myRec.IsTransmitting)
                            {
                                playerListview2.rows[i].datum.elements[1].value = "3";
                            }
                            else
                            {
                                playerListview2.rows[i].datum.elements[1].value = "2";
                            }
                        }
                        else
                        {
                            playerListview2.rows[i].datum.elements[1].value = "4";
                        }
                    }
                    else
                    {
                        // A remote row shows muted when MutePlayer has set that speaker's volume
                        // to 0, speaking while its audio is playing, and blank otherwise.
                        if (speakers[i].GetComponent<AudioSource>().volume == 0)
                        {
                            playerListview2.rows[i].datum.elements[1].value = "4";
                        }
                        else if (speakers[i].IsPlaying)
                        {
                            playerListview2.rows[i].datum.elements[1].value = "3";
                        }
                        else
                        {
                            playerListview2.rows[i].datum.elements[1].value = "2";
                        }
                    }
                }
            }
        }

        // Quit always counts. Cancel counts only while none of the three text fields has focus, so
        // pressing it while typing does not leave the screen.
        if (Input.GetButtonDown("Quit") || (Input.GetButtonDown("Cancel") && (serverNameField == null || (serverNameField != null && !serverNameFieldActual.isFocused)) &&
            (serverJoinNameFieldActual == null || (serverJoinNameFieldActual != null && !serverJoinNameFieldActual.isFocused)) &&
            (chatInputFieldActual == null || (chatInputFieldActual != null && !chatInputFieldActual.isFocused))))
        {
            // An open dropdown takes the key itself, so the whole handler is skipped.
            if(gameManager.AreDropdownsOpen())
            {
                return;
            }

            // Innermost open pop-up first: each press closes one menu, and leaving happens only
            // when no menu is open and no game load is pending.
            if (scenarioChoices.GetActive())
            {
                CloseScenarioMenu();
            }
            else if (difficultyChoices.GetActive())
            {
                CloseDifficultyMenu();
            }
            else if (characterChoices.GetActive())
            {
                CloseCharacterMenu();
            }
            else if (consumableWeapon != null && consumableWeapon.GetActive())
            {
                CloseInventorySelectWeapon();
            }
            else if (consumableAmmo != null && consumableAmmo.GetActive())
            {
                CloseInventorySelectAmmo();
            }
            else if (consumableHealing != null && consumableHealing.GetActive())
            {
                CloseInventorySelectHealing();
            }
            else if (loadTimer <= 0 && !loadScreen.GetActive())
            { 
                gameManager.PlayClickSound();

                // If we're in the context of a room, leave the room
                if (PhotonNetwork.inRoom)
                {
                    LeaveRoom();
                }
                else
                {
                    DisconnectFromPhoton();
                    gameManager.LoadLevel("MainMenu");
                }
            }
        }
    }

    private void SetPlayerBrowserColumns()
    {
    }

    /// <summary>
    /// Click handler for the player table. It maps the row uid to selectedPlayerIndex and then sets
    /// the kick and mute buttons to match that player. Uids other than "0" to "3" leave the
    /// previous selection in place.
    /// </summary>
    private void onTableSelected(Datum datum)
    {
        print("You Clicked: " + datum.uid + " value is: " + datum.elements[0].value);
        if (!playerListview2.GetComponent<TableNavigate>().hasFocus)
        {
            playerListview2.GetComponent<TableNavigate>().OnSelect(null);
        }

        if (datum.uid == "0")
        {
            selectedPlayerIndex = 0;
        }

        if (datum.uid == "1")
        {
            selectedPlayerIndex = 1;
        }

        if (datum.uid == "2")
        {
            selectedPlayerIndex = 2;
        }

        if (datum.uid == "3")
        {
            selectedPlayerIndex = 3;
        }

        // Kick is enabled only for the host, and only when the selected slot holds a player other
        // than the local one.
        if (PhotonNetwork.isMasterClient)
        {
            if (selectedPlayerIndex >= 0 && selectedPlayerIndex < PhotonNetwork.playerList.Length && !PhotonNetwork.playerList[selectedPlayerIndex].isLocal)
            {
                // Master client can only kick other players, never himself
                kickPlayer.GetComponent<Button>().interactable = true;
            }
            else
            {
                kickPlayer.GetComponent<Button>().interactable = false;
            }
        }
        else
        {
            kickPlayer.GetComponent<Button>().interactable = false;
        }

        gameManager.PlayClickSound();

        // Without a speaker for the selected slot, mute is disabled and its label reset, and the
        // method returns before moving focus.
        if(speakers == null || selectedPlayerIndex >= speakers.Length || speakers[selectedPlayerIndex] == null)
        { 
            mutePlayer.GetComponent<Button>().interactable = false;
            mutePlayer.GetComponentInChildren<Text>().text = "Mute";
            return;
        }
        else
        {
            mutePlayer.GetComponent<Button>().interactable = true;

            // For the local player the label follows myRec.Transmit. For others it follows the
            // speaker's volume, which MutePlayer sets to 0 when muting.
            if (speakers[selectedPlayerIndex].GetComponent<PhotonView>().isMine)
            {
                if (myRec.Transmit)
                {
                    mutePlayer.GetComponentInChildren<Text>().text = "Mute";
                }
                else
                {
                    mutePlayer.GetComponentInChildren<Text>().text = "Unmute";
                }
            }
            else
            {
                if (speakers[selectedPlayerIndex].GetComponent<AudioSource>().volume <= 0.0f)
                {
                    mutePlayer.GetComponentInChildren<Text>().text = "Unmute";
                }
                else
                {
                    mutePlayer.GetComponentInChildren<Text>().text = "Mute";
                }
            }
        }

        // Any exception from moving focus to the mute button is swallowed, so the selection above
        // still takes effect.
        try
        {
            if (mutePlayer && !EventSystem.current.alreadySelecting)
            {
                EventSystem.current.SetSelectedGameObject(mutePlayer);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Entering the lobby ends the connecting phase: the fader is hidden, focus moves to the
    /// auto-join button, and the region is logged.
    /// </summary>
    void OnJoinedLobby()
    {
        PhotonNetwork.automaticallySyncScene = true;

        connectingFader.SetActive(false);

        EventSystem.current.SetSelectedGameObject(autoJoin);

        gameManager.lastSelect = autoJoin;

        PostEventLog("<color=yellow>Connected to the network on " + PhotonNetwork.networkingPeer.CloudRegion + ".</color>");
    }

    void OnLeftLobby()
    {
    }

    /// <summary>
    /// Runs for both created and joined rooms. It clears any browser selection and resets "lchr" to
    /// -1 before SetGameView picks a character.
    /// </summary>
    void OnJoinedRoom()
    {
        PostEventLog("<color=green>Successfully joined game: " + PhotonNetwork.room.name + ".</color>");

        loadScreen.SetActive(false);
        loadTextObj.SetActive(false);

        serverNameHover = string.Empty;
        serverNameHoverIndex = -1;
        serverNameSelected = string.Empty;
        serverNameSelectedIndex = -1;
        serverToJoinNameActual.text = "<color=yellow>Server Selected:</color> None";
        this.SetPlayerProperty<int>("lchr", -1);

        SetGameView();

        visibleToggleActual.isOn = !PhotonNetwork.room.visible;

        Debug.Log("Instantiating Photon Voice");

        // Spawns this player's voice object over the network in group 0; its recorder becomes
        // myRec and transmits from the start.
        GameObject photonVoiceSpeaker = PhotonNetwork.Instantiate("PhotonVoicePrefab", Vector3.zero, Quaternion.identity, 0);
        myRec = photonVoiceSpeaker.GetComponent<PhotonVoiceRecorder>();

        Debug.Log("<color=red>Setting transmit</color>");
        myRec.Transmit = true;
        myRec.toTransmit = true;
    }

    /// <summary>
    /// Failure to create or join a room undoes the load screen and returns to the browser.
    /// </summary>
    void OnPhotonCreateRoomFailed()
    {
        PostEventLog("<color=red>Failed to create game.</color>");

        loadScreen.SetActive(false);
        loadTextObj.SetActive(false);

        SetSearchView();
    }

    void OnPhotonJoinRoomFailed()
    {
        PostEventLog("<color=red>Failed to join game.</color>");

        loadScreen.SetActive(false);
        loadTextObj.SetActive(false);

        SetSearchView();
    }

    /// <summary>
    /// Leaving the room clears the player selection. If the connection itself is gone, a new cloud
    /// connection is started with the same version string as Start.
    /// </summary>
    void OnLeftRoom()
    {
        Debug.Log("NetworkManager : OnLeftRoom() - You Left the room");
        selectedPlayerIndex = -1;

        if (!PhotonNetwork.connected)
        {
            Debug.Log("NetworkManager : OnLeftRoom() - Attempting to connect to Photon Network");
            Debug.Log("NetworkManager :: OnLeftRoom() - Connecting to photon using game version: " + "1.0PC");
            PhotonNetwork.ConnectToBestCloudServer("1.0PC");
            PhotonNetwork.automaticallySyncScene = true;
        }
    }

    void OnDisconnectedFromPhoton()
    {
        // A deliberate disconnect only clears the stored error-notice preferences and resets the
        // flag.
        if (reconnectOnDisconnect)
        {
            // We manually disconnected and don't need to do anything else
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
        else if (!PhotonNetwork.offlineMode)
        {
            Debug.Log("Player connection may have dropped. Returning to main menu.");
            gameManager.DisplayErrorNotice(0, "Disconnected from Game", "You have been disconnected from the network server.");
            gameManager.LoadLevel("MainMenu");
        }
    }

    void OnReceivedRoomListUpdate()
    {
        Debug.Log("<color=orange>Received room list!</color>");

        // The browser is rebuilt automatically only when no rooms were listed before. Once rooms
        // are shown, later updates change only the counter text below, so an open selection is not
        // wiped.
        bool resetSelection = roomsList == null || roomsList.Length == 0;

        if (resetSelection)
        {
            serverNameSelected = string.Empty;
            serverNameSelectedIndex = -1;
            serverToJoinNameActual.text = "<color=yellow>Server Selected:</color> None";
            UpdateRoomsListBrowserWindow();
        }

        // Update the players online counter
        serverPlayersNumberText.text = "<color=yellow>" + PhotonNetwork.countOfPlayers + " player(s)</color> online with <color=yellow>" + PhotonNetwork.countOfPlayersInRooms + " player(s)</color> currently in <color=yellow>" + PhotonNetwork.countOfRooms + " game(s)</color>";
    }

    /// <summary>
    /// Rebuilds the browser from a fresh room list, applying the three filter dropdowns. It also
    /// clears the current selection because row positions change.
    /// </summary>
    public void UpdateRoomsListBrowserWindow()
    {
        roomsList = PhotonNetwork.GetRoomList();

        Debug.Log("Room List Length: " + roomsList.Length);

        serverNameSelected = string.Empty;
        serverToJoinNameActual.text = "<color=yellow>Server Selected:</color> None";

        ListView2.ResetTable();
        ListView2.AddTextColumn("<color=silver>Server Name</color>", null, 450, 430);
        ListView2.AddTextColumn("<color=silver>Scenario</color>", null, 150, 150);
        ListView2.AddTextColumn("<color=silver>Difficulty</color>", null, 100, 150);
        ListView2.AddTextColumn("<color=silver>Players</color>", null, 200, 200);
        ListView2.Initialize(onServerTableSelected);

        if (roomsList == null || roomsList.Length < 1)
        {
            gamesNotFoundText.SetActive(true);
        }
        else
        {
            string mapFilter = "Any";
            // The text of a dropdown's option is used as the filter value. A value index past the
            // end of the options falls back to "Any".
            if (filterMapDropdown.value < filterMapDropdown.options.Count)
            {
                mapFilter = filterMapDropdown.options[filterMapDropdown.value].text;
            }

            string difFilter = "Any";
            if (filterDifficultyDropdown.value < filterDifficultyDropdown.options.Count)
            {
                difFilter = filterDifficultyDropdown.options[filterDifficultyDropdown.value].text;
            }

            string plyrFilter = "Any";
            if (filterPlayerDropdown.value < filterPlayerDropdown.options.Count)
            {
                plyrFilter = filterPlayerDropdown.options[filterPlayerDropdown.value].text;
            }

            Debug.Log("NetworkManager :: UpdateRoomsListBrowserWindow - Refreshing Room List. Filters are: " + mapFilter + " " + difFilter + " " + plyrFilter);

            gamesNotFoundText.SetActive(false);
            // Each accepted room becomes one row, and the loop stops once 50 rows exist even if
            // more rooms match.
            for (int i = 0; i < roomsList.Length; i++)
            {
                // Limit the list to 50 items
                if (ListView2.data.Count >= 50)
                {
                    break;
                }

                int scenarioChoice = 0;
                int difficultyChoice = 0;

                // Rooms missing "scn" or "dif" are left out. Only rooms whose lobby-visible
                // properties were set, as StartServer does, can be listed.
                if (roomsList[i].customProperties.ContainsKey("scn"))
                {
                    scenarioChoice = (int)roomsList[i].customProperties["scn"];
                }
                else
                {
                    continue;
                }

                if (roomsList[i].customProperties.ContainsKey("dif"))
                {
                    difficultyChoice = (int)roomsList[i].customProperties["dif"];
                }
                else
                {
                    continue;
                }

                // Scenario and difficulty filters compare display names from gameManager against
                // the dropdown text, so the dropdown options must match those names exactly.
                if (mapFilter != "Any")
                {
                    if (gameManager.ScenarioName(scenarioChoice) != mapFilter)
                    {
                        continue;
                    }
                }

                if (difFilter != "Any")
                {
                    if (gameManager.DifficultyName(difficultyChoice) != difFilter)
                    {
                        continue;
                    }
                }

                // The player filter is a minimum. For example, a filter of "3" drops a room
                // holding 2 players but keeps rooms with 3 or 4.
                if (plyrFilter != "Any")
                {
                    if (plyrFilter == "1")
                    {
                        if (roomsList[i].playerCount < 1)
                        {
                            continue;
                        }
                    }
                    else if (plyrFilter == "2")
                    {
                        if (roomsList[i].playerCount < 2)
                        {
                            continue;
                        }
                    }
                    else if (plyrFilter == "3")
                    {
                        if (roomsList[i].playerCount < 3)
                        {
                            continue;
                        }
                    }
                    else if (plyrFilter == "4")
                    {
                        if (roomsList[i].playerCount < 4)
                        {
                            continue;
                        }
                    }
                }

                // The uid is the current row count, so accepted rows get consecutive ids from "0"
                // even when rooms were skipped.
                Datum datum = Datum.Body(ListView2.data.Count.ToString());
                datum.elements.Add(roomsList[i].name);
                datum.elements.Add("<color=white>" + gameManager.ScenarioName(scenarioChoice) + "</color>");
                datum.elements.Add("<color=white>" + gameManager.DifficultyName(difficultyChoice) + "</color>");
                datum.elements.Add("<color=white>" + roomsList[i].playerCount + "/" + roomsList[i].maxPlayers + "</color>");
                ListView2.data.Add(datum);
            }
        }

        ListView2.StartRenderEngine();
    }

    /// <summary>
    /// Click handler for the browser. It stores the raw room name from column 0 for
    /// JoinServerButton and shows it in the label.
    /// </summary>
    void onServerTableSelected(Datum datum)
    {
        print("You Clicked: " + datum.uid + " value is: " + datum.elements[0].value);
        if (!ListView2.GetComponent<TableNavigate>().hasFocus)
        {
            ListView2.GetComponent<TableNavigate>().OnSelect(null);
        }

        Debug.Log("Server: " + datum.elements[0].value);
        serverNameSelected = datum.elements[0].value;
        serverToJoinNameActual.text = "<color=yellow>Server Selected:</color> " + serverNameSelected;

        // The label prefix is 39 characters, so cutting at 75 keeps the first 36 characters of a
        // longer name; a 40-character name shows as its first 36 characters plus "...".
        if (serverNameSelected.Length > 36)
        {
            serverToJoinNameActual.text = serverToJoinNameActual.text.Substring(0, 75) + "...";
        }

        gameManager.PlayClickSound();
    }

    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {

    }

    void OnConnectionFail()
    {

    }

    /// <summary>
    /// A newcomer changes the table and the host's control states, so the list is redrawn and the
    /// join is logged.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        Debug.Log("Player connected to game!");

        RefreshPlayerList();
        PostEventLog("<color=yellow>Player " + player.name + " has joined!</color>");
    }

    /// <summary>
    /// Sent as an RPC or run locally. It rebuilds the speaker list and destroys the local voice
    /// object over the network, then spawns a new one. The new recorder's transmit state comes from
    /// the "mtr" player property, where 1 means muted, so a mute chosen in MutePlayer survives the
    /// restart.
    /// </summary>
    [PunRPC]
    public void RestartRecorder()
    {
        Debug.Log("Restarting recorders!");

        // Initialize the speakers array for everyone
        // Tries to keep the index of the speaker at the same time as the player position
        FetchSpeakerInformation();

        bool transmitStatus = true;

        if (myRec != null)
        {
            transmitStatus = myRec.Transmit;
            Debug.Log("<color=green>Deleting my photon voice instance</color>");
            myRec.Transmit = false;
            PhotonNetwork.Destroy(myRec.gameObject);
        }

        transmitStatus = gameManager.GetPlayerProperty<int>("mtr") == 1 ? false : true;

        Debug.Log("Instantiating Photon Voice");

        GameObject photonVoiceSpeaker = PhotonNetwork.Instantiate("PhotonVoicePrefab", Vector3.zero, Quaternion.identity, 0);
        myRec = photonVoiceSpeaker.GetComponent<PhotonVoiceRecorder>();
        Debug.Log("Made my new voice object. Setting Trasmit to the previous value of: " + transmitStatus);
        myRec.Transmit = transmitStatus;
        myRec.toTransmit = transmitStatus;
    }

    /// <summary>
    /// Resetting the timer makes the next Update check for duplicate characters again without the
    /// departed player.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        duplicateCharacterTimer = 0f;

        RefreshPlayerList();
        PostEventLog("<color=yellow>Player " + player.name + " has left.</color>");
    }

    /// <summary>
    /// Unsubscribes both handlers so this instance no longer reacts to scene events.
    /// </summary>
    void sceneUnloaded(Scene scene)
    {
        SceneManager.sceneLoaded -= sceneLoaded;
        SceneManager.sceneUnloaded -= sceneUnloaded;
    }

    // This is the key function that is called every scene load so you have a chance
    // to set your singletons back up
    void sceneLoaded(Scene scene, LoadSceneMode loadMode)
    {
        int level = scene.buildIndex;

        Debug.Log("<color=orange>NetworkManager : OnLevelWasLoaded() - Level loaded: </color>" + level.ToString());

        // On any of these build indices the object destroys itself, which ends its Photon
        // callbacks as well.
        if (level == 2 || level == 5 || level == 8 || level == 12 || level == 14 || level == 15 || level == 16 || level == 17 || level == 18 || level == 19)
        {
            Debug.Log("<color=yellow>NetworkManager : OnLevelWasLoaded() - Destroying NetworkManager game object.</color>");
            Destroy(this.gameObject);
        }
        // We're loading the lobby after leaving a game
        else if (level == 3 && !PhotonNetwork.offlineMode && PhotonNetwork.inRoom)
        {
            Debug.Log("<color=orange>NetworkManager : OnLeftRoom()</color> - Restarting messaging queue, resetting game room properties.");

            PhotonNetwork.isMessageQueueRunning = true;
            // Reset some room properties if we're the host
            if (PhotonNetwork.isMasterClient)
            {
                this.SetRoomProperty<int>("rst", 0);
            }

            // Reset core properties so that we don't carry them into the next game
            this.SetPlayerProperty<int>("sfire", 0);
            this.SetPlayerProperty<int>("svalid", 0);
            this.SetPlayerProperty<int>("kills", 0);
        }

    }

    /// <summary>
    /// RPC from the host once every player reports "lobby" 1. Clearing the flag to 0 makes the next
    /// return from a game start the handshake fresh, and the recorder restart is scheduled for 1.5
    /// seconds later.
    /// </summary>
    [PunRPC]
    public void LobbyLoaded()
    {
        Debug.Log("<color=green>Inside LobbyLoaded</color>");
        resetAllRecordersTimer = 1.5f;
        this.SetPlayerProperty<int>("lobby", 0);
        lobbyLoadedDone = true;
    }

    /// <summary>
    /// Photon calls this on every client when room properties change. "scn", "dif" and "prv"
    /// refresh the matching widgets, and the Level/TileLevel pair starts the game load.
    /// </summary>
    void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable props)
    {
        if (props.ContainsKey("scn"))
        {
            UpdateScenarioGUI((int)props["scn"]);
        }

        if (props.ContainsKey("dif"))
        {
            UpdateDifficultyGUI((int)props["dif"]);
        }

        if (props.ContainsKey("prv") && visibleToggleActual != null)
        {
            int newPrivateValue = (int)props["prv"];
            Debug.Log("NetworkManager : OnPhotonCustomRoomPropertiesChanged() - Room private toggle set to: " + newPrivateValue);
            visibleToggleActual.isOn = newPrivateValue == 1 ? true : false;
        }

        //handle level loading
        bool levelLoaded = false;
        // This local shadows the field of the same name and is copied into it only when a load is
        // actually scheduled.
        string levelToLoad = string.Empty;
        // Both keys must exist before loading, but they may arrive in either order.
        // GetRoomProperty returns null for a missing string key, so whichever change completes the
        // pair triggers the load. InitiateStartGame sends both in one hash, which satisfies the
        // first test.
        if (props.ContainsKey("Level") && GetRoomProperty<string>("TileLevel") != null)
        {
            levelLoaded = true;
            levelToLoad = (string)props["Level"];
        }

        if (props.ContainsKey("TileLevel") && !levelLoaded)
        {
            //first check to see if Level already exists in property list prior to loading house since order of operations varies from host to client
            if ((levelToLoad = GetRoomProperty<string>("Level")) != null)
            {
                levelLoaded = true;
            }
        }

        // Without a scene name this change was about something else, so the player table is simply
        // refreshed.
        if (levelLoaded && levelToLoad != string.Empty)
        {
            // If the load screen objects are already gone, nothing is scheduled.
            if (loadText == null || loadScreen == null || loadTextObj == null)
            {
                return;
            }

            loadText.text = "Starting...";
            loadScreen.SetActive(true);
            loadTextObj.SetActive(true);

            this.levelToLoad = levelToLoad;

            // Delay the start briefly so the load chain can finish first
            loadTimer = 1f;

            Debug.Log("NetworkManager : OnPhotonCustomRoomPropertiesChanged() - Scene and Tile level received. Starting game...");
        }
        else
        {
            RefreshPlayerList();
        }
    }

    /// <summary>
    /// Any player property change, such as a character pick or a lobby flag, marks the duplicate
    /// check as due and redraws the table.
    /// </summary>
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        duplicateCharacterTimer = 0f;
        RefreshPlayerList();
    }

    void OnPhotonRandomJoinFailed()
    {
        PostEventLog("<color=red>Unable to find a game to join.</color>");
        loadScreen.SetActive(false);
        loadTextObj.SetActive(false);
    }

    void OnConnectedToPhoton()
    {
    }

    /// <summary>
    /// Creates a room for up to four players, hidden from the browser when priv is true. The caller
    /// must be connected, inside the lobby and not already in a room.
    /// </summary>
    public void StartServer(bool priv = false)
    {
        if (!PhotonNetwork.connected || !PhotonNetwork.insideLobby)
        {
            PostEventLog("<color=red>Wait to connect to the service before making a server.</color>");
            return;
        }

        if (PhotonNetwork.room != null)
        {
            PostEventLog("<color=red>You cannot start a new server until you leave this one.</color>");
            return;
        }

        RoomOptions roomOptions = new RoomOptions();
        roomOptions.maxPlayers = 4;
        roomOptions.isOpen = true;

        if (priv)
        {
            roomOptions.isVisible = false;
        }
        else
        {
            roomOptions.isVisible = true;
        }

        // Add a few custom properties
        Hashtable customProp = new Hashtable()
        {
            { "scn", 0},
            { "dif", 0}
        };

        // Tell the server the names of the custom properties (8 max)
        roomOptions.customRoomPropertiesForLobby = new string[] { "scn", "dif" };
        roomOptions.customRoomProperties = customProp;

        if (serverName != string.Empty)
        {
            // Names longer than 45 characters are cut to their first 44; for example, a
            // 50-character name becomes 44 characters, while a 45-character name is kept as it is.
            if (serverName.Length > 45)
            {
                serverName = serverName.Substring(0, 44);
            }

            // A true return only means the request was sent. The outcome arrives later in
            // OnJoinedRoom or OnPhotonCreateRoomFailed, which clear the load screen.
            if (PhotonNetwork.CreateRoom(serverName, roomOptions, TypedLobby.Default))
            {
                Debug.Log("Created game!");
                loadText.text = "Creating game '" + serverName + "'...";
                loadScreen.SetActive(true);
                loadTextObj.SetActive(true);
            }
            else
            {
                PostEventLog("<color=red>Failed to start a new server.</color>");
            }
        }
        else if (PhotonNetwork.CreateRoom(roomName + System.Guid.NewGuid().ToString("N"), roomOptions, TypedLobby.Default)) // Always add a new ID to the room to make sure it's unique and all players can concurrently host a server
        {
            loadText.text = "Creating game...";
            loadScreen.SetActive(true);
            loadTextObj.SetActive(true);
        }
        else
        {
            PostEventLog("<color=red>Failed to start a new server.</color>");
        }
    }

    /// <summary>
    /// Joins the room picked in the browser. Voice objects are torn down first so no old speaker or
    /// recorder is carried into the new room.
    /// </summary>
    public void JoinServerButton()
    {
        if (!PhotonNetwork.connected || !PhotonNetwork.insideLobby)
        {
            PostEventLog("<color=red>Wait to connect to the service before trying to join a game.</color>");
            return;
        }

        if (PhotonNetwork.room != null)
        {
            PostEventLog("<color=red>You cannot join a new game until you've left your current game.</color>");
            return;
        }

        if (serverNameSelected == string.Empty)
        {
            PostEventLog("<color=red>You must select a valid room in the browser before trying to join.</color>");
            return;
        }

        loadText.text = "Attempting to join game...";
        loadScreen.SetActive(true);
        loadTextObj.SetActive(true);

        ObliterateSpeakersAndRecorders();
        PhotonNetwork.JoinRoom(serverNameSelected);
    }

    /// <summary>
    /// Joins a room by the name typed into the join field, as stored by JoinServerNameEntered. The
    /// name must not be empty and must not contain color tags, which are checked without regard to
    /// case.
    /// </summary>
    public void JoinServer()
    {
        if (!PhotonNetwork.connected || !PhotonNetwork.insideLobby)
        {
            PostEventLog("<color=red>Wait to connect to the service before making a server.</color>");
            return;
        }

        if (PhotonNetwork.room != null)
        {
            PostEventLog("<color=red>You cannot join a new server until you leave this one.</color>");
            return;
        }

        if (joinServerName == null || joinServerName == string.Empty)
        {
            PostEventLog("<color=red>Enter a valid server name to join.</color>");
            return;
        }

        if (joinServerName.ToLower().IndexOf("<color") != -1 || joinServerName.ToLower().IndexOf("</color") != -1)
        {
            PostEventLog("<color=red>Error:</color> Rich text is unsupported in server names!");
            return;
        }

        ObliterateSpeakersAndRecorders();

        if (PhotonNetwork.JoinRoom(joinServerName))
        {
            loadText.text = "Attempting to join game...";
            loadScreen.SetActive(true);
            loadTextObj.SetActive(true);
        }
    }

    /// <summary>
    /// Joins a random room from the filtered browser. Random.Range with integers excludes its upper
    /// bound, so the index always falls on an existing row; with 3 rows it is 0, 1 or 2.
    /// </summary>
    public void AutoJoinRoom()
    {
        if (!PhotonNetwork.connected || !PhotonNetwork.insideLobby)
        {
            PostEventLog("<color=red>Wait until you connect before trying to join a game.</color>");
            return;
        }

        if (PhotonNetwork.inRoom)
        {
            PostEventLog("<color=red>Leave this game before trying to join another.</color>");
            return;
        }

        if (ListView2.data.Count <= 0)
        {
            PostEventLog("<color=red>There are no rooms in the filtered view.</color>");
            return;
        }

        PostEventLog("Attempting to find a game...");

        loadText.text = "Finding a game...";
        loadScreen.SetActive(true);
        loadTextObj.SetActive(true);

        int index = UnityEngine.Random.Range(0, ListView2.data.Count);
        string nameToUse = ListView2.data[index].elements[0].value;

        ObliterateSpeakersAndRecorders();

        PhotonNetwork.JoinRoom(nameToUse);
    }

    /// <summary>
    /// Shows the load screen and joins the room with the given name, with none of the checks or
    /// voice teardown the other join paths perform.
    /// </summary>
    void RoomButtonClick(string id)
    {
        loadText.text = "Attempting to join game...";
        loadScreen.SetActive(true);
        loadTextObj.SetActive(true);

        PhotonNetwork.JoinRoom(id);
    }

    /// <summary>
    /// Also callable as an RPC. Zeroing loadTimer cancels a pending game load. Voice objects are
    /// destroyed before leaving so the local one is removed while the network view is still valid.
    /// </summary>
    [PunRPC]
    public void LeaveRoom()
    {
        if (PhotonNetwork.room == null)
        {
            PostEventLog("<color=red>You are not in a game so you cannot leave.</color>");
            return;
        }

        loadTimer = 0;

        PostEventLog("<color=yellow>You have left the game.</color>");

        ObliterateSpeakersAndRecorders();

        PhotonNetwork.LeaveRoom();

        // Runs while the game view is still active, since RefreshPlayerList returns early once
        // SetSearchView hides the start button.
        RefreshPlayerList(true);

        SetSearchView();

        // The connecting fader stays up until OnJoinedLobby hides it after the client is back in
        // the lobby.
        connectingFader.SetActive(true);
        if ((bool)connectingCancel)
        {
            EventSystem.current.SetSelectedGameObject(connectingCancel);
        }
    }

    /// <summary>
    /// Destroys every voice speaker in the scene and disconnects the voice client. The local
    /// player's speaker is removed with PhotonNetwork.Destroy so other clients drop it too; the
    /// others are destroyed only locally.
    /// </summary>
    public void ObliterateSpeakersAndRecorders()
    {
        Debug.Log("<color=purple>OBLITERATING!!!</color>");
        // Find objects that are speaker object
        PhotonVoiceSpeaker[] speakers = FindObjectsOfType<PhotonVoiceSpeaker>();
        if (speakers != null)
        {
            for (int i = 0; i < speakers.Length; i++)
            {
                if (speakers[i].photonView.isMine)
                {
                    Debug.Log("<color=yellow>Leaving room and destroying my speaker/recorder</color>");

                    // Stop transmitting and destroy the photon voice object
                    speakers[i].GetComponent<PhotonVoiceRecorder>().Transmit = false;
                    PhotonNetwork.Destroy(speakers[i].gameObject);
                }
                else
                {
                    if (speakers[i] != null && speakers[i].gameObject != null)
                    {
                        Destroy(speakers[i].gameObject);
                    }
                }
            }
        }

        PhotonVoiceNetwork.Disconnect();
    }

    /// <summary>
    /// Rebuilds speakers so index i matches PhotonNetwork.playerList[i]. It does this by matching
    /// each speaker's PhotonView owner ID to the player's ID, and it also picks up myRec from the
    /// local player's own speaker.
    /// </summary>
    public void FetchSpeakerInformation()
    {
        speakers = new PhotonVoiceSpeaker[PhotonNetwork.playerList.Length];
        PhotonVoiceSpeaker[] foundSpeakers = FindObjectsOfType<PhotonVoiceSpeaker>();

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            int playerID = PhotonNetwork.playerList[i].ID;

            for (int p = 0; p < foundSpeakers.Length; p++)
            {
                // Speakers with no view or owner, or owned by someone else, are skipped. If
                // several speakers share an owner, the last one found fills the slot.
                if( foundSpeakers[p] == null 
                    || foundSpeakers[p].photonView == null 
                    || foundSpeakers[p].photonView.owner == null
                    || foundSpeakers[p].photonView.owner.ID != playerID)
                {
                    continue;
                }

                if (PhotonNetwork.playerList[i].isLocal && foundSpeakers[p].GetComponent<PhotonView>().isMine)
                {
                    myRec = foundSpeakers[p].GetComponent<PhotonVoiceRecorder>();
                    speakers[i] = foundSpeakers[p];
                }
                else
                {
                    speakers[i] = foundSpeakers[p];
                }
            }
        }
    }

    /// <summary>
    /// For the local player this toggles microphone transmission and stores it in "mtr", which
    /// RestartRecorder later reads. For another player it silences or restores that speaker's
    /// volume locally and stores a "spk" key for the owner; an owner ID of 7, for example, gives
    /// the key "spk7".
    /// </summary>
    public void MutePlayer()
    {
        if (selectedPlayerIndex >= 0 && selectedPlayerIndex < PhotonNetwork.playerList.Length)
        {
            if (PhotonNetwork.playerList[selectedPlayerIndex].isLocal)
            {
                myRec.Transmit = !myRec.Transmit;

                if (myRec.Transmit)
                {
                    gameManager.SetPlayerProperty<int>("mtr", 0);
                    mutePlayer.GetComponentInChildren<Text>().text = "Mute";
                }
                else
                {
                    gameManager.SetPlayerProperty<int>("mtr", 1);
                    mutePlayer.GetComponentInChildren<Text>().text = "Unmute";
                }

                Debug.Log("My own muted microphone state changed to: " + myRec.Transmit);
            }
            else if (speakers[selectedPlayerIndex] != null)
            {
                if (speakers[selectedPlayerIndex].GetComponent<AudioSource>().volume != 0)
                {
                    speakers[selectedPlayerIndex].GetComponent<AudioSource>().volume = 0f;
                    gameManager.SetPlayerProperty<int>("spk" + speakers[selectedPlayerIndex].GetComponent<PhotonView>().owner.ID.ToString(), 1);
                    mutePlayer.GetComponentInChildren<Text>().text = "Unmute";
                    Debug.Log("Player " + selectedPlayerIndex + " is muted");
                }
                else
                {
                    // Unmuting restores the saved voice volume, or 1.0 when no preference was
                    // saved.
                    float voiceAudio = 1.0f;

                    if (PlayerPrefs.HasKey("voiceAudio.txt"))
                    {
                        voiceAudio = PlayerPrefs.GetFloat("voiceAudio.txt");
                    }

                    speakers[selectedPlayerIndex].GetComponent<AudioSource>().volume = voiceAudio;
                    gameManager.SetPlayerProperty<int>("spk" + speakers[selectedPlayerIndex].GetComponent<PhotonView>().owner.ID.ToString(), 0);
                    mutePlayer.GetComponentInChildren<Text>().text = "Mute";
                    Debug.Log("Player " + selectedPlayerIndex + " is unmuted");
                }
            }
        }
    }

    /// <summary>
    /// Runs on the kicked client, and only when the sender is the host. Leaving
    /// reconnectOnDisconnect false sends the disconnect that follows through the branch of
    /// OnDisconnectedFromPhoton that loads the main menu.
    /// </summary>
    [PunRPC]
    public void KickMe(PhotonMessageInfo info)
    {
        if (!info.sender.isMasterClient)
        {
            return;
        }

        reconnectOnDisconnect = false;
        gameManager.DisplayErrorNotice(0, "Kicked from Game", "You have been kicked from the game by the server administrator.");
        ObliterateSpeakersAndRecorders();
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Chat input handler. The text is filtered for bad words, limited to 200 characters and
    /// rejected if it contains color tags. The sender's copy shows the name in green and the RPC
    /// sent to others shows it in yellow, and the input is cleared afterwards.
    /// </summary>
    public void MessageEntered(string text)
    {
        if (PhotonNetwork.room == null)
        {
            return;
        }

        if (text == null || text == string.Empty)
        {
            return;
        }

        text = BadWordManager.ReplaceAll(text);

        bool allowed = true;

        if (text.Length > 200)
        {
            PostEventLog("<color=red>Error:</color> Message entered is too long. Max is 200 characters!");
            allowed = false;
        }

        if (text.ToLower().IndexOf("<color") != -1 || text.ToLower().IndexOf("</color") != -1)
        {
            PostEventLog("<color=red>Error:</color> Rich text is unsupported in messages!");
        }
        else if(allowed)
        {
            PostEventLog("<color=white>" + text + "</color> <color=green>:(" + PhotonNetwork.player.name + ")</color>");
            photonView.RPC("PostEventLog", PhotonTargets.Others, new object[] { "<color=white>" + text + "</color> <color=yellow>:(" + PhotonNetwork.player.name + ")</color>" });
        }

        if (chatInput != null)
        {
            InputField field = chatInput.GetComponent<InputField>();
            field.text = string.Empty;
        }
    }

    /// <summary>
    /// Stores the name StartServer will use once it has passed the bad-word filter and the
    /// color-tag check. Any "*" left in the filtered name replaces it with a default name and puts
    /// that default back into the field.
    /// </summary>
    public void ServerNameEntered(string name)
    {
        if (name == null || name == string.Empty)
        {
            return;
        }

        name = BadWordManager.ReplaceAll(name);

        if (name.ToLower().IndexOf("<color") != -1 || name.ToLower().IndexOf("</color") != -1)
        {
            PostEventLog("<color=red>Error:</color> Rich text is unsupported in server names!");
            return;
        }

        if (name.Contains("*"))
        {
            serverName = "Outbreak Server";

            if (serverNameField != null)
            {
                InputField field = serverNameField.GetComponent<InputField>();
                field.text = serverName;
            }

            PostEventLog("<color=yellow>You cannot use foul language in a server name.</color>");
            return;
        }

        serverName = name;
    }

    public void JoinServerNameEntered()
    {
        if (serverJoinNameField != null)
        {
            InputField field = serverJoinNameField.GetComponent<InputField>();
            joinServerName = field.text;
        }
    }

    /// <summary>
    /// Marks the disconnect as deliberate so OnDisconnectedFromPhoton does not treat it as a
    /// dropped connection.
    /// </summary>
    public void DisconnectFromPhoton()
    {
        reconnectOnDisconnect = true;
        PhotonNetwork.Disconnect();
    }

    // Not really a RefreshList function, but a general handler for anything that messes with the player/team lists
    void RefreshPlayerList(bool reset = false)
    {
        // Returns early unless the room controls exist and the game view is showing, since the
        // start button is active only there.
        if (!scenarioChoice || !difficultyChoice || !startGame.activeSelf)
        {
            return;
        }

        // Only the host can change privacy, scenario, difficulty or start the game; everyone else
        // sees these controls disabled.
        if (PhotonNetwork.isMasterClient)
        {
            visibleToggleActual.interactable = true;
            scenarioChoice.GetComponent<Button>().interactable = true;
            difficultyChoice.GetComponent<Button>().interactable = true;
            startGame.GetComponent<Button>().interactable = true;
        }
        else
        {
            visibleToggleActual.interactable = false;
            scenarioChoice.GetComponent<Button>().interactable = false;
            difficultyChoice.GetComponent<Button>().interactable = false;
            startGame.GetComponent<Button>().interactable = false;
        }

        PhotonPlayer[] playerList = PhotonNetwork.playerList;

        playerListview2.headerRow.datum.elements[0].value = string.Empty;
        playerListview2.headerRow.datum.elements[1].value = string.Empty;
        playerListview2.headerRow.datum.elements[2].value = "<color=silver>Player</color>";
        playerListview2.headerRow.datum.elements[3].value = "<color=silver>Character</color>";

        // All four rows are blanked first, so slots of players who left are cleared before present
        // players are written back.
        playerListview2.rows[0].datum.elements[0].value = "2";
        playerListview2.rows[0].datum.elements[1].value = "2";
        playerListview2.rows[0].datum.elements[2].value = string.Empty;
        playerListview2.rows[0].datum.elements[3].value = string.Empty;

        playerListview2.rows[1].datum.elements[0].value = "2";
        playerListview2.rows[1].datum.elements[1].value = "2";
        playerListview2.rows[1].datum.elements[2].value = string.Empty;
        playerListview2.rows[1].datum.elements[3].value = string.Empty;

        playerListview2.rows[2].datum.elements[0].value = "2";
        playerListview2.rows[2].datum.elements[1].value = "2";
        playerListview2.rows[2].datum.elements[2].value = string.Empty;
        playerListview2.rows[2].datum.elements[3].value = string.Empty;

        playerListview2.rows[3].datum.elements[0].value = "2";
        playerListview2.rows[3].datum.elements[1].value = "2";
        playerListview2.rows[3].datum.elements[2].value = string.Empty;
        playerListview2.rows[3].datum.elements[3].value = string.Empty;

        for (int i = 0; i < playerList.Length; i++)
        {
            // A player with no "chr" gets -1, and that value is passed to CharacterName as it is.
            int character = GetPlayerProperty(i, "chr");

            string hostTag = string.Empty;

            // The host row gets sprite key "1", and the local player's name is shown in yellow
            // instead of white.
            if (playerList[i].isMasterClient)
            {
                playerListview2.rows[i].datum.elements[0].value = "1";
                hostTag = "*";
            }

            if (playerList[i].isLocal && FindObjectOfType<PhotonVoiceRecorder>() != null && FindObjectOfType<PhotonVoiceRecorder>().IsTransmitting)
            {
                playerListview2.rows[i].datum.elements[1].value = "3";
            }

            string color = "<color=white>";

            if (playerList[i].isLocal)
            {
                color = "<color=yellow>";
            }

            playerListview2.rows[i].datum.elements[2].value = color + playerList[i].name + "</color>";
            playerListview2.rows[i].datum.elements[3].value = "<color=green>" + gameManager.CharacterName(character) + "</color>";
        }
    }

    /// <summary>
    /// Host-only start. It checks player count and unique characters, which debug builds only warn
    /// about, then resolves the scenario's scenes. It closes and hides the room and writes Level,
    /// TileLevel and one "&lt;ID&gt;SP" slot index per player in a single property update, which
    /// every client handles in OnPhotonCustomRoomPropertiesChanged.
    /// </summary>
    public void InitiateStartGame()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            PostEventLog("<color=yellow>Only the host can start the game.</color>");
            return;
        }

        if (PhotonNetwork.playerList.Length < 2)
        {
            PostEventLog("<color=yellow>Two or more players are required to start.</color>");

            if (!Debug.isDebugBuild)
            {
                return;
            }
        }

        if (DuplicateCharacters())
        {
            PostEventLog("<color=yellow>All players must select a unique character!</color>");

            if (!Debug.isDebugBuild)
            {
                return;
            }
        }

        int scenarioChoice = this.GetRoomProperty<int>("scn");

        string levelToLoad = string.Empty;
        string tileLevelToLoad = string.Empty;
        gameManager.GetLevelAndTileLevel(scenarioChoice, out levelToLoad, out tileLevelToLoad);

        // GetLevelAndTileLevel must give both names; if either is empty the room stays open and
        // nothing is sent.
        if (levelToLoad == string.Empty || tileLevelToLoad == string.Empty)
        {
            PostEventLog("<color=red>Cannot load the selected map.</color>");
            return;
        }

        string[] gameInfo = { levelToLoad, tileLevelToLoad };

        // Close the room and hide it so no new players can join
        PhotonNetwork.room.open = false;
        PhotonNetwork.room.visible = false;

        Hashtable customProp = new Hashtable()
        {
            { "Level", levelToLoad },
            { "TileLevel", tileLevelToLoad}
        };

        // Set speakers indexes for all clients
        for(int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            customProp[PhotonNetwork.playerList[i].ID.ToString() + "SP"] = i;
        }

        SetRoomPropertyHash(customProp);

        Debug.Log("NetworkManager : InitializeStartGame() - Set client room properties. Beginning game...");
    }

    /// <summary>
    /// Returns the lowest character index from 0 to 3 that no other player holds, or 0 when all
    /// four are taken.
    /// </summary>
    int GetFreeCharacter()
    {
        for (int i = 0; i < 4; i++)
        {
            if (IsCharacterFree(i))
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Only other players count; the local player's own pick does not make a character taken.
    /// </summary>
    bool IsCharacterFree(int chr)
    {
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            if (PhotonNetwork.playerList[i].isLocal)
            {
                continue;
            }

            int character = GetPlayerProperty(i, "chr");

            if (chr == character)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Copies each player's "chr" into four slots, with -1 marking empty or unset ones, and reports
    /// whether any real value repeats.
    /// </summary>
    bool DuplicateCharacters()
    {
        int[] charArray = { -1, -1, -1, -1 };

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            charArray[i] = GetPlayerProperty(i, "chr");
        }

        return !CheckUniqueness(charArray);
    }

    /// <summary>
    /// Values of -1 are ignored. For example, {0, 2, 0, -1} returns false at the second 0, while
    /// {-1, -1, 1, 3} returns true.
    /// </summary>
    bool CheckUniqueness(int[] values)
    {
        HashSet<int> uniqueValues = new HashSet<int>();

        foreach (int value in values)
        {
            // Skip -1 values, as they represent empty spots
            if (value == -1)
            {
                continue;
            }

            // Check if the value has already been seen
            if (uniqueValues.Contains(value))
            {
                return false; // Found a duplicate
            }

            // Add the value to the set of unique values
            uniqueValues.Add(value);
        }

        return true; // All values are unique
    }

    /// <summary>
    /// Host-only. A true argument hides the room and stores "prv" = 1, and false stores 0; other
    /// clients mirror this into their toggle when the property change arrives.
    /// </summary>
    public void InitiatePrivateChange(bool change)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        PhotonNetwork.room.visible = !change;
        int privateValue = change ? 1 : 0;

        if (PhotonNetwork.inRoom)
        {
            this.SetRoomProperty<int>("prv", privateValue);
        }
    }

    /// <summary>
    /// Applies a character pick. It shows the name and description and stores the pick in both
    /// "chr" and "lchr", where "lchr" carries it back to SetGameView when the player returns from a
    /// game. It then redraws the equipment icons and the player table.
    /// </summary>
    public void InitiatePlayerChange(int change)
    {
        if (characterName != null)
        {
            characterName.text = "<color=yellow>Character:</color> " + gameManager.CharacterName(change);
        }

        if (characterDescription != null)
        {
            characterDescription.text = gameManager.CharacterDescription(change);
        }

        this.SetPlayerProperty<int>("chr", change);
        this.SetPlayerProperty<int>("lchr", change);
        duplicateCharacterTimer = 0f;
        UpdateInventoryIcons();
        RefreshPlayerList();
    }

    /// <summary>
    /// Every caller updates its own labels, but only the host in a room writes "scn" and "lscn",
    /// which then updates other clients through the property callback.
    /// </summary>
    public void InitiateScenarioChange(int change)
    {
        int newScn = change;

        if (PhotonNetwork.connected && PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
        {
            this.SetRoomProperty<int>("scn", newScn);
            this.SetRoomProperty<int>("lscn", newScn);
            Debug.Log("<color=yellow>Setting lscn");
        }

        UpdateScenarioGUI(newScn);
    }

    public void UpdateScenarioGUI(int scn)
    {
        if (scenarioName != null)
        {
            scenarioName.text = "<color=yellow>Scenario:</color> " + gameManager.ScenarioName(scn);
        }

        if (scenarioDescription != null)
        {
            scenarioDescription.text = gameManager.ScenarioDescription(scn);
        }
    }

    /// <summary>
    /// Same pattern as InitiateScenarioChange, for "dif" and "ldif", except the labels are updated
    /// before the properties are written.
    /// </summary>
    public void InitiateDifficultyChange(int change)
    {
        UpdateDifficultyGUI(change);

        if (PhotonNetwork.connected && PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
        {
            this.SetRoomProperty<int>("dif", change);
            this.SetRoomProperty<int>("ldif", change);
            Debug.Log("<color=yellow>Setting ldif");
        }
    }

    public void UpdateDifficultyGUI(int dif)
    {
        if (difficultyName != null)
        {
            difficultyName.text = "<color=yellow>Difficulty:</color> " + gameManager.DifficultyName(dif);
        }

        if (difficultyDescription != null)
        {
            difficultyDescription.text = gameManager.DifficultyDescription(dif);
        }
    }

    /// <summary>
    /// Switches the screen from the browser to the room panels. It clears any browser selection,
    /// redraws the table, picks a character and focuses the leave button.
    /// </summary>
    void SetGameView()
    {
        serverNameSelected = string.Empty;
        serverNameSelectedIndex = -1;
        serverToJoinNameActual.text = "<color=yellow>Server Selected: None</color>";

        serverToJoinName.SetActive(false);
        gamesNotFoundText.SetActive(false);

        createBackground.SetActive(false);
        joinBackground.SetActive(false);
        serverBrowserText.SetActive(false);

        if (serverNameField != null)
        {
            serverNameField.SetActive(false);
        }

        if (serverJoinNameField != null)
        {
            serverJoinNameField.SetActive(false);
        }

        autoJoin.SetActive(false);
        refreshBrowser.SetActive(false);
        backToMain.SetActive(false);

        createServer.SetActive(false);
        createPrivateServer.SetActive(false);
        joinServerButton.SetActive(false);

        if (joinServer != null)
        {
            joinServer.SetActive(false);
        }

        ListView2.gameObject.SetActive(false);

        filterBackground.SetActive(false);
        serverPlayersNumberText.gameObject.SetActive(false);

        leaveGame.SetActive(true);
        startGame.SetActive(true);

        if (eventLog != null)
        {
            eventLog.SetActive(true);
        }

        if (chatInput != null)
        {
            chatInput.SetActive(true);
        }

        gameOptions.SetActive(true);
        playerOptions.SetActive(true);
        characterBackground.SetActive(true);
        scenarioBackground.SetActive(true);
        difficultyBackground.SetActive(true);

        visibleToggle.SetActive(true);

        kickPlayer.SetActive(true);
        kickPlayer.GetComponent<Button>().interactable = false;
        mutePlayer.SetActive(true);
        mutePlayer.GetComponent<Button>().interactable = false;

        consumablesBetter.SetActive(true);
        playerInventory.SetActive(true);

        playerListview2.gameObject.SetActive(true);

        scenarioChoices.SetActive(false);
        difficultyChoices.SetActive(false);
        characterChoices.SetActive(false);

        scenarioChoice.SetActive(true);
        difficultyChoice.SetActive(true);
        characterChoice.SetActive(true);

        roomOptionsBackground.SetActive(true);

        RefreshPlayerList();

        // A missing "lchr" reads as 0 through GetPlayerProperty<int>, not -1. Only the explicit -1
        // set in OnJoinedRoom reaches the default-character preference, and that preference is
        // used only if no other player holds it; otherwise the first free character is taken.
        if (this.GetPlayerProperty<int>("lchr") != -1)
        {
            InitiatePlayerChange(this.GetPlayerProperty<int>("lchr"));
        }
        else if (PlayerPrefs.HasKey("defaultCharacter.txt"))
        {
            if (IsCharacterFree(PlayerPrefs.GetInt("defaultCharacter.txt")))
            {
                InitiatePlayerChange(PlayerPrefs.GetInt("defaultCharacter.txt"));
            }
            else
            {
                InitiatePlayerChange(GetFreeCharacter());
            }
        }
        else
        {
            InitiatePlayerChange(GetFreeCharacter());
        }

        if (GameObject.Find("Leave Game"))
        {
            EventSystem.current.SetSelectedGameObject(GameObject.Find("Leave Game"));
        }
    }

    /// <summary>
    /// Switches back to the browser. It destroys every voice speaker locally, clears the selection,
    /// hides the room panels, sets focus by connection state and finally rebuilds the room list.
    /// </summary>
    void SetSearchView()
    {
        // Destroy all photon voice speakers so that we don't get joining errors
        PhotonVoiceSpeaker[] speakers = FindObjectsOfType<PhotonVoiceSpeaker>();
        if (speakers != null)
        {
            for (int i = 0; i < speakers.Length; i++)
            {
                Debug.Log("Found speakers. Killing them!");
                speakers[i].enabled = false;
                speakers[i].GetComponent<PhotonVoiceRecorder>().Transmit = false;
                speakers[i].GetComponent<PhotonVoiceRecorder>().enabled = false;
                Destroy(speakers[i].gameObject);
            }
        }

        serverNameSelected = string.Empty;
        serverNameSelectedIndex = -1;
        serverToJoinNameActual.text = "<color=yellow>Server Selected:</color> None";

        serverToJoinName.SetActive(true);
        gamesNotFoundText.SetActive(true);

        createBackground.SetActive(true);
        joinBackground.SetActive(true);
        serverBrowserText.SetActive(true);

        if (serverNameField != null)
        {
            serverNameField.SetActive(true);
        }

        if (serverJoinNameField != null)
        {
            serverJoinNameField.SetActive(true);
        }

        autoJoin.SetActive(true);
        refreshBrowser.SetActive(true);
        backToMain.SetActive(true);

        createServer.SetActive(true);
        createPrivateServer.SetActive(true);
        joinServerButton.SetActive(true);

        if (joinServer != null)
        {
            joinServer.SetActive(true);
        }

        ListView2.gameObject.SetActive(true);

        filterBackground.SetActive(true);
        serverPlayersNumberText.gameObject.SetActive(true);

        leaveGame.SetActive(false);
        startGame.SetActive(false);

        if (eventLog != null)
        {
            eventLog.SetActive(true);
        }

        if (chatInput != null)
        {
            chatInput.SetActive(false);
        }

        gameOptions.SetActive(false);
        playerOptions.SetActive(false);
        characterBackground.SetActive(false);
        scenarioBackground.SetActive(false);
        difficultyBackground.SetActive(false);

        visibleToggle.SetActive(false);

        kickPlayer.SetActive(false);
        mutePlayer.SetActive(false);

        consumablesBetter.SetActive(false);
        playerInventory.SetActive(false);

        playerListview2.gameObject.SetActive(false);

        scenarioChoices.SetActive(false);
        difficultyChoices.SetActive(false);
        characterChoices.SetActive(false);

        scenarioChoice.SetActive(false);
        difficultyChoice.SetActive(false);
        characterChoice.SetActive(false);

        roomOptionsBackground.SetActive(false);

        duplicateCharWarning.text = string.Empty;

        // Only change the selected game if we're connected
        if (PhotonNetwork.insideLobby)
        {
            if ((bool)autoJoin)
            {
                EventSystem.current.SetSelectedGameObject(autoJoin);
            }
        }
        else if(!PhotonNetwork.inRoom)
        {
            connectingFader.SetActive(true);
            if ((bool)connectingCancel)
            {
                EventSystem.current.SetSelectedGameObject(connectingCancel);
            }
        }

        UpdateRoomsListBrowserWindow();
    }

    /// <summary>
    /// Host-only. It sends KickMe to just the selected remote player, then clears the selection and
    /// disables kick and mute until a new row is picked.
    /// </summary>
    public void KickPlayer()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        if (selectedPlayerIndex >= 0 && selectedPlayerIndex < PhotonNetwork.playerList.Length)
        {
            if (!PhotonNetwork.playerList[selectedPlayerIndex].isLocal)
            {
                photonView.RPC("KickMe", PhotonNetwork.playerList[selectedPlayerIndex]);
                selectedPlayerIndex = -1;
                hoverPlayerIndex = -1;
                EventSystem.current.SetSelectedGameObject(leaveGame);
                kickPlayer.GetComponent<Button>().interactable = false;
                mutePlayer.GetComponent<Button>().interactable = false;
                mutePlayer.GetComponentInChildren<Text>().text = "Mute";                
            }
        }
    }

    /// <summary>
    /// Opens the scenario list with the button for the current "scn" focused; any value not matched
    /// below falls back to the tutorial button.
    /// </summary>
    public void OpenScenarioMenu()
    {
        scenarioChoices.SetActive(true);

        if (GetRoomProperty<int>("scn") == Scenario.OUTBREAK)
        {
            if ((bool)outbreak)
            {
                EventSystem.current.SetSelectedGameObject(outbreak);
            }
        }
        else if (GetRoomProperty<int>("scn") == Scenario.CHASMAL)
        {
            if ((bool)chasmal)
            {
                EventSystem.current.SetSelectedGameObject(chasmal);
            }
        }
        else if (GetRoomProperty<int>("scn") == Scenario.MIASMA)
        {
            if ((bool)miasma)
            {
                EventSystem.current.SetSelectedGameObject(miasma);
            }
        }
        else if (GetRoomProperty<int>("scn") == Scenario.ENKINDLE)
        {
            if ((bool)enkindle)
            {
                EventSystem.current.SetSelectedGameObject(enkindle);
            }
        }
        else if (GetRoomProperty<int>("scn") == Scenario.LAB)
        {
            if ((bool)lab)
            {
                EventSystem.current.SetSelectedGameObject(lab);
            }
        }
        else if (GetRoomProperty<int>("scn") == Scenario.LYCEUM)
        {
            if ((bool)lyceum)
            {
                EventSystem.current.SetSelectedGameObject(lyceum);
            }
        }
        else if (GetRoomProperty<int>("scn") == Scenario.SUNKEN)
        {
            if ((bool)sunken)
            {
                EventSystem.current.SetSelectedGameObject(sunken);
            }
        }
        else if (GetRoomProperty<int>("scn") == Scenario.TORRID)
        {
            if ((bool)torrid)
            {
                EventSystem.current.SetSelectedGameObject(torrid);
            }
        }
        else
        {
            if ((bool)tutorial)
            {
                EventSystem.current.SetSelectedGameObject(tutorial);
            }
        }
    }

    public void CloseScenarioMenu()
    {
        Debug.Log("Closing Scenario Menu");

        scenarioChoices.SetActive(false);

        if ((bool)scenarioChoice)
        {
            EventSystem.current.SetSelectedGameObject(scenarioChoice);
        }
    }
    
    /// <summary>
    /// Opens the difficulty list with the current choice focused; values other than hard and
    /// biohazard focus the normal button.
    /// </summary>
    public void OpenDifficultyMenu()
    {
        difficultyChoices.SetActive(true);

        if (GetRoomProperty<int>("dif") == Difficulty.HARD)
        {
            if ((bool)hard)
            {
                EventSystem.current.SetSelectedGameObject(hard);
            }
        }
        else if (GetRoomProperty<int>("dif") == Difficulty.BIOHAZARD)
        {
            if ((bool)biohazard)
            {
                EventSystem.current.SetSelectedGameObject(biohazard);
            }
        }
        else
        {
            if ((bool)normal)
            {
                EventSystem.current.SetSelectedGameObject(normal);
            }
        }
    }

    public void CloseDifficultyMenu()
    {
        Debug.Log("Closing Difficulty Menu");

        difficultyChoices.SetActive(false);

        if ((bool)difficultyChoice)
        {
            EventSystem.current.SetSelectedGameObject(difficultyChoice);
        }
    }

    /// <summary>
    /// Opens the character list with the current "chr" focused; a missing value reads as 0 and
    /// falls to the default branch.
    /// </summary>
    public void OpenCharacterMenu()
    {
        characterChoices.SetActive(true);

        if (GetPlayerProperty<int>("chr") == Character.ALENDRA)
        {
            if ((bool)alendra)
            {
                EventSystem.current.SetSelectedGameObject(alendra);
            }
        }
        else if (GetPlayerProperty<int>("chr") == Character.ETHAN)
        {
            if ((bool)ethan)
            {
                EventSystem.current.SetSelectedGameObject(ethan);
            }
        }
        else if (GetPlayerProperty<int>("chr") == Character.QUIES)
        {
            if ((bool)quies)
            {
                EventSystem.current.SetSelectedGameObject(quies);
            }
        }
        else
        {
            if ((bool)mason)
            {
                EventSystem.current.SetSelectedGameObject(mason);
            }
        }
    }

    public void CloseCharacterMenu()
    {
        Debug.Log("Closing Character Menu");

        characterChoices.SetActive(false);

        if ((bool)characterChoice)
        {
            EventSystem.current.SetSelectedGameObject(characterChoice);
        }
    }

    /// <summary>
    /// Stores the weapon in "ew" when it is "None" or owned in the Steam inventory; the pop-up
    /// closes either way.
    /// </summary>
    public void SetEquipWeapon(string name)
    {
        if (name == "None" || gameManager.GetSteamInventory().DoesPlayerHaveItem(gameManager.NameToSteamID(name)))
        {
            this.SetPlayerProperty<string>("ew", name);
            UpdateInventoryIcons();
        }

        CloseInventorySelectWeapon();
    }

    public void SetEquipAmmo(string name)
    {
        if (name == "None" || gameManager.GetSteamInventory().DoesPlayerHaveItem(gameManager.NameToSteamID(name)))
        {
            this.SetPlayerProperty<string>("ea", name);
            UpdateInventoryIcons();
        }

        CloseInventorySelectAmmo();
    }

    public void SetEquipHealing(string name)
    {
        if (name == "None" || gameManager.GetSteamInventory().DoesPlayerHaveItem(gameManager.NameToSteamID(name)))
        {
            this.SetPlayerProperty<string>("eh", name);
            UpdateInventoryIcons();
        }

        CloseInventorySelectHealing();
    }

    /// <summary>
    /// Opening a choice focuses its "None" entry so a controller can always back out with no item.
    /// </summary>
    public void OpenWeaponChoice()
    {
        consumableChoices.SetActive(true);
        consumableWeapon.SetActive(true);

        if ((bool)noneWeapon)
        {
            EventSystem.current.SetSelectedGameObject(noneWeapon);
        }
    }

    public void OpenAmmoChoice()
    {
        consumableChoices.SetActive(true);
        consumableAmmo.SetActive(true);

        if ((bool)noneAmmo)
        {
            EventSystem.current.SetSelectedGameObject(noneAmmo);
        }
    }

    public void OpenHealingChoice()
    {
        consumableChoices.SetActive(true);
        consumableHealing.SetActive(true);

        if ((bool)noneHealing)
        {
            EventSystem.current.SetSelectedGameObject(noneHealing);
        }
    }

    /// <summary>
    /// Closing returns focus to the slot button that opened the pop-up.
    /// </summary>
    public void CloseInventorySelectWeapon()
    {
        CloseInventoryChoices();

        if ((bool)weaponChoice)
        {
            EventSystem.current.SetSelectedGameObject(weaponChoice);
        }
    }

    public void CloseInventorySelectAmmo()
    {
        CloseInventoryChoices();

        if ((bool)ammoChoice)
        {
            EventSystem.current.SetSelectedGameObject(ammoChoice);
        }
    }

    public void CloseInventorySelectHealing()
    {
        CloseInventoryChoices();

        if ((bool)healingChoice)
        {
            EventSystem.current.SetSelectedGameObject(healingChoice);
        }
    }

    public void CloseInventoryChoices()
    {
        consumableChoices.SetActive(false);
        consumableWeapon.SetActive(false);
        consumableAmmo.SetActive(false);
        consumableHealing.SetActive(false);
    }

    /// <summary>
    /// Counts owned inventory items by Steam definition ID and writes "x" plus the count into the
    /// matching text of the equipment menus. For example, three items sharing one ID show "x3". IDs
    /// with no case below are ignored, and texts for items no longer owned keep whatever they
    /// showed before.
    /// </summary>
    public void UpdateFromInventory()
    {
        Debug.Log("Inside UpdateFromInventory");

        List<int> types = new List<int>();

        Dictionary<int, int> counter = new Dictionary<int, int>();

        for (int i = 0; i < gameManager.GetSteamInventory().GetInventory().Count; i++)
        {
            int index = gameManager.GetSteamInventory().GetInventory()[i].item.m_iDefinition.m_SteamItemDef;

            if (!types.Contains(index))
            {
                types.Add(index);
            }

            if (!counter.ContainsKey(index))
            {
                counter.Add(index, 1);
            }
            else
            {
                counter[index] += 1;
            }
        }

        foreach (int index in types)
        {
            string value = "<color=yellow>x" + counter[index] + "</color>";

            Text slotText = null;

            switch (index)
            {
                case 100:
                    slotText = handgun;
                    break;
                case 101:
                    slotText = handgunB;
                    break;
                case 102:
                    slotText = handgunC;
                    break;
                case 103:
                    slotText = handgunD;
                    break;
                case 104:
                    slotText = magnum;
                    break;
                case 105:
                    slotText = shotgunB;
                    break;
                case 106:
                    slotText = shotgunA;
                    break;
                case 107:
                    slotText = assaultRifleA;
                    break;
                case 108:
                    slotText = assaultRifleB;
                    break;
                case 109:
                    slotText = knife;
                    break;
                case 110:
                    slotText = axe;
                    break;
                case 111:
                    slotText = pick;
                    break;
                case 112:
                    slotText = grenadeLauncherA;
                    break;
                case 113:
                    slotText = grenadeLauncherB;
                    break;
                case 200:
                    slotText = handgunBullets;
                    break;
                case 201:
                    slotText = shotgunShells;
                    break;
                case 202:
                    slotText = assaultRifleRounds;
                    break;
                case 203:
                    slotText = magnumRounds;
                    break;
                case 204:
                    slotText = grenadeRounds;
                    break;
                case 300:
                    slotText = firstAidSpray;
                    break;
                case 301:
                    slotText = greenSalve;
                    break;
                case 302:
                    slotText = redSalve;
                    break;
                case 303:
                    slotText = blueSalve;
                    break;
                case 304:
                    slotText = purpleSalve;
                    break;
                case 305:
                    slotText = goldSalve;
                    break;
                default:
                    break;
            }

            if (slotText != null)
            {
                SetInvText(slotText, value);
            }
        }

        UpdateInventoryIcons();
    }

    public void SetInvText(Text slot, string text)
    {
        slot.text = text;
    }

    /// <summary>
    /// Clears the four icon slots, then fills them in order: the item fixed by the character, then
    /// the equipped weapon, ammo and healing, skipping unset or "None" entries. At most 1 + 3 = 4
    /// are placed, so the index stays within the array. For example, character 1 with only weapon
    /// and healing set shows knife, weapon, healing and one blank slot.
    /// </summary>
    public void UpdateInventoryIcons()
    {
        Image[] itemSlots = new Image[] { item1, item2, item3, item4 };

        int itemIndex = 0;

        for (int i = 0; i < itemSlots.Length; i++)
        {
            itemSlots[i].sprite = gameManager.transparentSprite;
        }

        // Always make sure the first object reflects the character equip
        if (this.GetPlayerProperty<int>("chr") == 0)
        {
            itemSlots[itemIndex].sprite = gameManager.pistolSprite;
            itemIndex++;
        }
        else if (this.GetPlayerProperty<int>("chr") == 1)
        {
            itemSlots[itemIndex].sprite = gameManager.knifeSprite;
            itemIndex++;
        }
        else if (this.GetPlayerProperty<int>("chr") == 2)
        {
            itemSlots[itemIndex].sprite = gameManager.greenHerbSprite;
            itemIndex++;
        }
        else if( this.GetPlayerProperty<int>("chr") == 3)
        {
            itemSlots[itemIndex].sprite = gameManager.axeSprite;
            itemIndex++;
        }

        if (this.GetPlayerProperty<string>("ew") != null && this.GetPlayerProperty<string>("ew") != "None")
        {
            itemSlots[itemIndex].sprite = gameManager.NameToInvSprite(this.GetPlayerProperty<string>("ew"));
            itemIndex++;
        }

        if (this.GetPlayerProperty<string>("ea") != null && this.GetPlayerProperty<string>("ea") != "None")
        {
            itemSlots[itemIndex].sprite = gameManager.NameToInvSprite(this.GetPlayerProperty<string>("ea"));
            itemIndex++;
        }

        if (this.GetPlayerProperty<string>("eh") != null && this.GetPlayerProperty<string>("eh") != "None")
        {
            itemSlots[itemIndex].sprite = gameManager.NameToInvSprite(this.GetPlayerProperty<string>("eh"));
            itemIndex++;
        }
    }

    /// <summary>
    /// A new host means voice objects may need rebuilding, so a recorder restart is scheduled as
    /// after LobbyLoaded.
    /// </summary>
    private void OnMasterClientSwitched(PhotonPlayer newMaster)
    {
        Debug.Log("<color=purple>Inside OnMasterClientSwitched</color>");
        resetAllRecordersTimer = 1.5f;
    }

    /// <summary>
    /// Receives the scene name that OnPhotonCustomRoomPropertiesChanged stored and Update passes
    /// on. It shows the chosen scenario and difficulty and pauses the message queue before loading.
    /// </summary>
    [PunRPC]
    void StartGame(string gameInfo)
    {
        loadText.text = "Loading <color=yellow>" + gameManager.ScenarioName(this.GetRoomProperty<int>("scn")) + "</color>\non <color=yellow>" + 
            gameManager.DifficultyName(this.GetRoomProperty<int>("dif")) + "</color>";

        // Disable the PUN message queue so that currently pending network messages are cleared out and no new ones are executed
        // This will stop unexecuted lobby messages from coming in after you load and causing an error
        PhotonNetwork.isMessageQueueRunning = false;

        Debug.Log("NetworkManager : StartGame() - Disabling message queue. Loading scene: " + gameInfo);
        gameManager.LoadLevel(gameInfo);
    }

    /// <summary>
    /// Also called as an RPC for chat. New messages go on top. Once the log exceeds 2048 characters
    /// it is cut at the first "&lt;color" found at or after position 1024, or at exactly 1024
    /// characters when none is found, so a log of 2100 characters with a tag at 1100 keeps its
    /// first 1100 characters.
    /// </summary>
    [PunRPC]
    void PostEventLog(string message)
    {
        if (GameObject.Find("Event List Text") != null)
        {
            Text text = GameObject.Find("Event List Text").GetComponent<Text>();

            if (text.text.Length > 2048)
            {
                int index = text.text.IndexOf("<color", 1024);

                if (index != -1 && index != 0)
                {
                    text.text = text.text.Substring(0, index);
                }
                else
                {
                    text.text = text.text.Substring(0, 1024);
                }
            }

            text.text = message + "\n" + text.text;
        }

        // The scrollbar is looked up again on demand when Start found none, and is then moved to
        // show the newest message.
        if (scrollbarVertical == null && GameObject.Find("Scrollbar Vertical") != null)
        {
            scrollbarVertical = GameObject.Find("Scrollbar Vertical").GetComponent<Scrollbar>();
        }

        if (scrollbarVertical != null)
        {
            scrollbarVertical.value = 1;
        }
    }

    /// <summary>
    /// Sends the hash without an expected-value check or web forwarding, so several keys reach
    /// other clients in one property change.
    /// </summary>
    public void SetRoomPropertyHash(Hashtable hash)
    {
        Debug.Log("<color=red>Setting room property</color>");

        PhotonNetwork.room.SetCustomProperties(hash, null, false);
    }

    public void SetRoomProperty<T>(string key, T value)
    {
        Debug.Log("<color=red>Setting room property</color>");

        Hashtable prop = new Hashtable()
        {
            { key, value }
        };

        PhotonNetwork.room.SetCustomProperties(prop, null, false);
    }

    /// <summary>
    /// Reads a room property, returning default(T) when the key is absent: 0 for int and null for
    /// string. A stored value of another type makes the cast throw.
    /// </summary>
    public T GetRoomProperty<T>(string key)
    {
        if (!PhotonNetwork.room.customProperties.ContainsKey(key))
        {
            return default(T);
        }

        return (T) PhotonNetwork.room.customProperties[key];
    }

    public void SetPlayerProperty<T>(string key, T value)
    {
        Hashtable prop = new Hashtable()
        {
            { key, value }
        };

        PhotonNetwork.player.SetCustomProperties(prop, null, false);
    }

    /// <summary>
    /// Reads an integer property of the player at position pNum in PhotonNetwork.playerList,
    /// returning -1 when the key is absent; the "lobby" poll, the duplicate check and
    /// RefreshPlayerList rely on that -1.
    /// </summary>
    public int GetPlayerProperty(int pNum, string key)
    {
        if (!PhotonNetwork.playerList[pNum].customProperties.ContainsKey(key))
        {
            return -1;
        }

        return (int)PhotonNetwork.playerList[pNum].customProperties[key];
    }

    /// <summary>
    /// Reads a property of the local player, returning default(T) when absent, so a missing int key
    /// gives 0 rather than -1.
    /// </summary>
    public T GetPlayerProperty<T>(string key)
    {
        if (!PhotonNetwork.player.customProperties.ContainsKey(key))
        {
            return default(T);
        }

        return (T)PhotonNetwork.player.customProperties[key];
    }
}
