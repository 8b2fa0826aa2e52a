/*
 * Drives one networked player character in a top-down 2D game. Awake caches child objects, audio
 * sources and scene references, then each frame is split three ways: Update handles input and
 * timers, FixedUpdate handles rotation, movement and forces, and LateUpdate handles the camera.
 * The copy flagged player.mainPlayer reads input through MainPlayerUpdate to aim, fire, swing,
 * reload, interact and build barricades; other copies instead interpolate toward the pose received
 * in OnPhotonSerializeView. Inventory slots, health and shot counts are mirrored into Photon
 * player custom properties. Effects and sounds reach other clients through PunRPC methods whose
 * sendNetwork flag stops an RPC from being re-broadcast.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

#region Photon Imports
using ExitGames.Client.Photon;
using Photon;
#endregion

/// <summary>
/// Photon.MonoBehaviour base gives this component access to its PhotonView. Most gameplay paths
/// first check photonView.isMine or player.mainPlayer, so the same script behaves differently on
/// the owning client and on remote copies.
/// </summary>
public class Player : Photon.MonoBehaviour
{
    /// <summary>
    /// Gameplay state for this character: inventory, health, camera settings, hold and
    /// invulnerability timers, and more. UpdateInternalState replaces the whole object, so code
    /// should not keep a separate reference to it across frames.
    /// </summary>
    public GamePlayer player = new GamePlayer();

    public GameManager gameManager;
    public PhotonView photonView;

    /// <summary>
    /// Interpolation progress for remote position updates. OnPhotonSerializeView resets it to 0 on
    /// each packet, and OtherPlayerUpdate advances it by 9 per second, so Lerp reaches the received
    /// position about 0.11 s after the packet arrives.
    /// </summary>
    private float fraction = 0;
    /// <summary>
    /// Same as fraction but for rotation; it is reset with each packet and advanced at 9 per
    /// second.
    /// </summary>
    private float fractionRot = 0;

    public float speed = 0.8f;
    public float turnSpeed = 125.0f;

    /// <summary>
    /// Dead zone for stick axes. RotatePlayer and MovePlayer ignore axis values whose magnitude is
    /// below it, and the quick-turn check needs the vertical axis below its negative. Awake
    /// overwrites it from PlayerPrefs on the owning client.
    /// </summary>
    public float turnSensitivity = 0.35f;

    /// <summary>
    /// Cleared at the start of every MainPlayerUpdate and set again while Attack is held without
    /// aiming. MovePlayer then uses a forward speed factor of 55 instead of 46 and shows the run
    /// sprite.
    /// </summary>
    private bool running = false;

    /// <summary>
    /// True while a weapon is raised. AimWeapon sets it, and ToggleLasersight also sets it on
    /// remote copies. It blocks Use, barricade building and walking, and it halves turn speed.
    /// </summary>
    public bool aiming = false;
    /// <summary>
    /// Target rotation the body turns toward in FixedUpdate. Euler angles of exactly zero act as
    /// the marker for "no target", so code clears the target by zeroing eulerAngles.
    /// </summary>
    private Quaternion aimingLocation;
    /// <summary>
    /// Quick-turn timer, set to 1 when the 180-degree turn starts. While it is positive and the
    /// player is not aiming, RotatePlayer only counts it down and MovePlayer keeps the body still.
    /// Reaching zero clears aimingLocation.
    /// </summary>
    private float spinTimer;
    /// <summary>
    /// Seconds before the next attack is allowed. Raising the weapon sets it to 0.55, each shot
    /// sets it to the weapon's cooldown, and a reload sets it to the reload time. While it is
    /// positive, AimWeapon keeps aiming on even after the button is released.
    /// </summary>
    private float fireCooldown = 0;
    /// <summary>
    /// Runs alongside fireCooldown during a reload, so that the end of a grab in FixedUpdate can
    /// restore the "Reloading..." text instead of hiding the indicator.
    /// </summary>
    private float reloadingCooldown = 0;
    /// <summary>
    /// Public so other components can set it. While positive it blocks Use, reloads and flashlight
    /// toggling, and Update counts it down to 0 unless a grab or victory screen is active.
    /// </summary>
    public float useCooldown = 0;

    /// <summary>
    /// Base wait in seconds between barricades. The actual wait is this plus barricadesBuilt, so
    /// the third barricade built starts a 33-second wait.
    /// </summary>
    private const float BARRICADE_TIMEOUT = 30;
    /// <summary>
    /// Counts down while player.poisoned is set. When it reaches 0 it is reset to 15 and one poison
    /// tick is applied, so ticks come every 15 seconds after the first.
    /// </summary>
    public float poisonTimer = 0;
    /// <summary>
    /// Seconds left before another barricade may be built. MainPlayerUpdate counts it down and
    /// mirrors it as a percentage on gameManager.blockadeBar.
    /// </summary>
    private float barricadeTimeout = 0;

    public Rigidbody2D rb2d = null;
    private Camera cam = null;
    private Vector3 size;
    /// <summary>
    /// Force added up between physics steps by MovePlayer, ApplyForce and ApplyForceNetwork.
    /// FixedUpdate adds one fifth of it to the rigidbody and then clears it, so input from several
    /// frames merges into a single push.
    /// </summary>
    private Vector3 trueForce = Vector3.zero;

    /// <summary>
    /// Last position received from the owner. Vector3.zero means nothing has arrived yet, and
    /// OtherPlayerUpdate does not move the body until it changes.
    /// </summary>
    private Vector3 truePosition = Vector3.zero;
    /// <summary>
    /// Position at the moment the last packet arrived; it is the start point of the Lerp toward
    /// truePosition.
    /// </summary>
    private Vector3 onUpdatePos = Vector3.zero;

    /// <summary>
    /// Last rotation received from the owner. Identity means nothing has arrived yet.
    /// </summary>
    private Quaternion trueRotation = Quaternion.identity;
    private Quaternion onUpdateRot = Quaternion.identity;

    /// <summary>
    /// Laser line shown while aiming a firearm. Awake places it in the Foreground sorting layer at
    /// order 6, above the melee trail at 5 and below the wall impact particles at 8.
    /// </summary>
    private LineRenderer aimLine;
    private GameObject aimDot;

    /// <summary>
    /// Icon shown above the player when something usable is in front. SetAHAIcon sets its colour
    /// and visibility, and Awake starts it hidden.
    /// </summary>
    private GameObject noticeSprite;
    private SpriteRenderer noticeSpriteActual;
    public Animator animator;

    private ParticleSystem bulletImpactPS;
    public ParticleSystem bulletImpactBloodPS;
    private ParticleSystem bulletImpactBloodPS2;
    private ParticleSystem bulletImpactBloodPS3;
    /// <summary>
    /// Limits small blood stains caused by this player's shots to one every 1.5 s, however many
    /// zombies are hit.
    /// </summary>
    private float smallBloodTimeout = 0;
    /// <summary>
    /// Same limit for stains left when this player takes damage in TakeDamage.
    /// </summary>
    private float smallBloodPersonalTimeout = 0;

    /// <summary>
    /// Time left in the current swing. ToggleMeleeAnimation sets it to 0.45 s, and Update sweeps
    /// the melee object clockwise at 360 degrees per second, so one swing covers about 162 degrees.
    /// </summary>
    private float meleeTimer;
    public GameObject melee;
    public TrailRenderer meleeTR;
    /// <summary>
    /// Local position the melee object returns to at the start of each swing, because RotateAround
    /// moves it away from this position during the swing.
    /// </summary>
    private Vector3 meleeStartingLocalPosition;
    private GameObject muzzleFlashAnim;
    private GameObject loadingIndicator;
    private TextMesh loadingIndicatorText;
    private Light flashLight;
    private Light muzzleflashLight;
    /// <summary>
    /// Time left on the muzzle flash, set to 0.15 s per shot. While it is positive, AimWeapon
    /// neither switches the sprite back to aiming nor lowers the weapon.
    /// </summary>
    private float muzzleFlashCooldown = 0;

    public AudioClip handgunFireSFX;
    public AudioClip aimHandgunSFX;
    public AudioClip fireDingSFX;
    public AudioClip useSFX;
    public AudioClip reloadHandgunSFX;
    public AudioClip emptyGunSFX;

    public AudioClip hitSFX;
    public AudioClip failSFX;
    
    public AudioClip shotgunFireSFX;
    public AudioClip reloadShotgunSFX;
    
    public AudioClip magnumFireSFX;
    public AudioClip reloadMagnumSFX;
    
    public AudioClip assaultRifleFireSFX;
    public AudioClip reloadAssaultRifleSFX;

    public AudioClip pistolFireSFX;
    public AudioClip reloadPistolSFX;

    public AudioClip handsFireSFX;
    public AudioClip knifeFireSFX;
    public AudioClip criticalSFX;

    public AudioClip purchaseSFX;

    public AudioClip grenadeFireSFX;
    public AudioClip reloadGrenadeSFX;

    public AudioClip footstepsSFX;

    public AudioClip powerupSFX;
    public AudioClip powerupDamageSFX;
    public AudioClip barricadeSFX;
    public AudioClip brokenWeaponSFX;
    
    /// <summary>
    /// Positional source for weapon sounds; PlaySound routes most sound IDs here.
    /// </summary>
    public AudioSource weaponFireSource;
    /// <summary>
    /// Positional source for hit sounds, kept separate so a hit sound does not share a source with
    /// gunfire.
    /// </summary>
    private AudioSource hitSource;
    /// <summary>
    /// Non-positional source used by scanForDanger for the heartbeat.
    /// </summary>
    private AudioSource heartbeatSource;
    /// <summary>
    /// Looping source whose clip is set in Awake. Update starts it while the networked sprite state
    /// is walking or running and stops it otherwise.
    /// </summary>
    private AudioSource footstepsSource;
    /// <summary>
    /// Source for power-up, barricade and broken-weapon sounds.
    /// </summary>
    private AudioSource powerupSource;
    
    public Material lightMat;
    
    public Sprite idleSprite;
    public Sprite aimSprite;
    public Sprite attackSprite;

    public Sprite playerIdleSprite;
    public Sprite playerPunchSprite;
    public Sprite playerKnifeSprite;
    public Sprite playerAxeSprite;
    public Sprite playerPickSprite;
    public Sprite playerHandgunSprite;
    public Sprite playerMagnumSprite;
    public Sprite playerShotgunSprite;
    public Sprite playerARSprite;
    public Sprite playerGrenadeSprite;

    private SpriteRenderer playerSpriteRenderer;
    public GameObject playerSpriteObject;
    public GameObject playerRunObject;
    public GameObject playerWalkObject;

    /// <summary>
    /// Sprite state IDs. They are stored in player.inventory.multiplayerState and sent to other
    /// clients through SetPlayerSprite, so every client must use the same values.
    /// </summary>
    public class SpriteState
    {
        public const int IDLE = 0;
        public const int AIMING = 1;
        public const int FIRING = 2;
        public const int RUNNING = 3;
        public const int WALKING = 4;
    }

    /// <summary>
    /// Grouped four IDs per weapon in the order attack, idle, run, walk, so each weapon's block
    /// starts at a multiple of 4.
    /// </summary>
    public class PAS // Player Animation States
    {
        public const int AR_ATTACK = 0;
        public const int AR_IDLE = 1;
        public const int AR_RUN = 2;
        public const int AR_WALK = 3;

        public const int GRENADE_ATTACK = 4;
        public const int GRENADE_IDLE = 5;
        public const int GRENADE_RUN = 6;
        public const int GRENADE_WALK = 7;

        public const int HANDGUN_ATTACK = 8;
        public const int HANDGUN_IDLE = 9;
        public const int HANDGUN_RUN = 10;
        public const int HANDGUN_WALK = 11;

        public const int KNIFE_ATTACK = 12;
        public const int KNIFE_IDLE = 13;
        public const int KNIFE_RUN = 14;
        public const int KNIFE_WALK = 15;
        
        public const int MAGNUM_ATTACK = 16;
        public const int MAGNUM_IDLE = 17;
        public const int MAGNUM_RUN = 18;
        public const int MAGNUM_WALK = 19;

        public const int SHOTGUN_ATTACK = 20;
        public const int SHOTGUN_IDLE = 21;
        public const int SHOTGUN_RUN = 22;
        public const int SHOTGUN_WALK = 23;
    }

    public InventoryController inventoryController;
    public NoteController noteController;
    public LockController lockController;
    public IngameOptionsController ingameOptionsController;
    public GameOverController gameOverController;
    public VictoryController victoryController;

    public GameObject mainCamera;
    public Camera mainCameraActual;

    /// <summary>
    /// Number of barricades this player has built; each one adds one second to the next barricade
    /// wait.
    /// </summary>
    private int barricadesBuilt;

    /// <summary>
    /// Looks up scene references, creates the audio sources and caches the child objects
    /// used by the player. Also consumes equipped inventory items for the local player.
    /// </summary>
    private void Awake()
    {
        // Both lookups are by object name, so the scene must contain objects named "GameScripts"
        // and "Main Camera", or GetComponent is called on a null result.
        gameManager = GameObject.Find ("GameScripts").GetComponent<GameManager> ();
        cam = GameObject.Find ("Main Camera").GetComponent<Camera> ();
        // Size of the attached collider's bounds, captured once at startup.
        size = GetComponent<Collider2D> ().bounds.size;
        rb2d = GetComponent<Rigidbody2D> ();

        // Weapon and hit sources are fully 3D with linear rolloff between Constants.AUDIOSTART and
        // Constants.AUDIOFALLOFF. Sounds played on remote copies through RPC therefore fade with
        // distance from the listener.
        weaponFireSource = gameObject.AddComponent<AudioSource>();
        weaponFireSource.maxDistance = Constants.AUDIOFALLOFF;
        weaponFireSource.minDistance = Constants.AUDIOSTART;
        weaponFireSource.spatialBlend = 1.0f;
        weaponFireSource.rolloffMode = AudioRolloffMode.Linear;
        weaponFireSource.panStereo = 1;

        hitSource = gameObject.AddComponent<AudioSource>();
        hitSource.maxDistance = Constants.AUDIOFALLOFF;
        hitSource.minDistance = Constants.AUDIOSTART;
        hitSource.spatialBlend = 1.0f;
        hitSource.rolloffMode = AudioRolloffMode.Linear;
        hitSource.panStereo = 1;

        // Left at the default 2D spatial blend, so the heartbeat plays at a fixed volume of 0.4
        // wherever the player is.
        heartbeatSource = gameObject.AddComponent<AudioSource>();
        heartbeatSource.volume = 0.4f;

        // Footsteps and power-up sounds carry only 3 units; beyond that distance linear rolloff
        // makes them silent.
        footstepsSource = gameObject.AddComponent<AudioSource>();
        footstepsSource.maxDistance = 3.0f;
        footstepsSource.minDistance = 0.1f;
        footstepsSource.spatialBlend = 1.0f;
        footstepsSource.rolloffMode = AudioRolloffMode.Linear;
        footstepsSource.panStereo = 1;
        footstepsSource.volume = 0.5f;
        footstepsSource.loop = true;
        footstepsSource.clip = footstepsSFX;

        powerupSource = gameObject.AddComponent<AudioSource>();
        powerupSource.maxDistance = 3.0f;
        powerupSource.minDistance = 0.1f;
        powerupSource.spatialBlend = 1.0f;
        powerupSource.rolloffMode = AudioRolloffMode.Linear;
        powerupSource.panStereo = 1;
        powerupSource.volume = 1.0f;
        powerupSource.loop = false;
        powerupSource.clip = powerupSFX;

        // Exactly one of PlayerSprite, PlayerRunSprite and PlayerWalkSprite is active at a time.
        // SetPlayerSprite switches between them, and the run and walk objects start hidden.
        playerSpriteObject = transform.FindChild ("PlayerSprite").gameObject;
        playerSpriteRenderer = playerSpriteObject.GetComponent<SpriteRenderer> ();

        playerRunObject = transform.FindChild ("PlayerRunSprite").gameObject;
        playerRunObject.SetActive (false);

        playerWalkObject = transform.FindChild ("PlayerWalkSprite").gameObject;
        playerWalkObject.SetActive (false);

        animator = GetComponent<Animator> ();

        // Sorting layer and order are set here so the laser draws over the Foreground layer.
        aimLine = GetComponent<LineRenderer> ();
        aimLine.sortingLayerName = "Foreground";
        aimLine.sortingOrder = 6;
        aimDot = transform.Find ("LaserDot").gameObject;
        aimDot.SetActive (false);

        // The wall impact system is found by tag and the three blood systems by object name. Any
        // system with neither a matching tag nor a matching name is ignored.
        ParticleSystem[] pitems = GetComponentsInChildren<ParticleSystem> ();
        for (int i = 0; i < pitems.Length; i++) {
            if (pitems [i].tag == "BulletImpactWall") {
                bulletImpactPS = pitems [i];
                bulletImpactPS.GetComponent<ParticleSystemRenderer> ().sortingLayerName = "Foreground";
                bulletImpactPS.GetComponent<ParticleSystemRenderer> ().sortingOrder = 8;
            } else if (pitems [i].name == "BulletImpactBloodPS") {
                bulletImpactBloodPS = pitems [i];
            } else if (pitems [i].name == "BulletImpactBloodPS2") {
                bulletImpactBloodPS2 = pitems [i];
            } else if (pitems [i].name == "BulletImpactBloodPS3") {
                bulletImpactBloodPS3 = pitems [i];
            }
        }
        
        // Flashlight and muzzle flash lights are found by tag. UpdateFlashlightReference and
        // UpdateMuzzleflashReference can later replace them.
        Light[] litems = GetComponentsInChildren<Light>();
        for (int i = 0; i < litems.Length; i++)
        {
            if (litems[i].tag == "Flashlight") {
                flashLight = litems [i];
            } else if (litems [i].tag == "Muzzleflash") {
                muzzleflashLight = litems [i];
            }
        }
        
        // Only the first transform tagged NoticeIcon is used; the loop breaks once it is found.
        Transform[] hitems = GetComponentsInChildren<Transform> ();
        for (int i = 0; i < hitems.Length; i++) {
            if (hitems [i].gameObject.tag == "NoticeIcon") {
                noticeSprite = hitems [i].gameObject;
                noticeSpriteActual = noticeSprite.GetComponent<SpriteRenderer> ();

                noticeSprite.SetActive (false);
                break;
            }
        }

        // The melee object is untagged and hidden until a swing, and its trail renderer gets its
        // own sorting order.
        melee = transform.Find ("Melee").gameObject;
        melee.tag = "Untagged";
        meleeStartingLocalPosition = melee.transform.localPosition;

        meleeTR = GetComponentInChildren<TrailRenderer> ();
        meleeTR.sortingLayerName = "Foreground";
        meleeTR.sortingOrder = 5;
        meleeTR.tag = "Untagged";
        melee.SetActive (false);

        muzzleFlashAnim = transform.Find ("MuzzleFlashAnim").gameObject;
        muzzleFlashAnim.SetActive (false);

        // The spinner and its text are used for the reload, grab and other holding messages.
        loadingIndicator = transform.Find ("LoadingIndicator").gameObject;
        loadingIndicatorText = transform.Find ("LoadingIndicator").transform.Find ("SpinnerText").gameObject.GetComponent<TextMesh> ();
        loadingIndicator.SetActive (false);

        // The hint child is shown only on the owning client's own character.
        if (!photonView.isMine) {
            GameObject hint = transform.Find ("Hint").gameObject;
            hint.SetActive(false);
        }

        mainCamera = GameObject.Find ("Main Camera");
        mainCameraActual = mainCamera.GetComponent<Camera> ();

        // In online games the minimap icon is tinted by the team number stored in room properties
        // under the owner's actor ID plus "SP". Values 0 to 3 map to red, blue, green and magenta;
        // any other value leaves the tint unchanged.
        if (!PhotonNetwork.offlineMode) {
            int team = (int)PhotonNetwork.room.customProperties [photonView.ownerId + "SP"];
            if (team == 0) {
                GetComponent<TORVATRA.DMMapIcon> ().tint = Color.red;
            } else if (team == 1) {
                GetComponent<TORVATRA.DMMapIcon> ().tint = Color.blue;
            } else if (team == 2) {
                GetComponent<TORVATRA.DMMapIcon> ().tint = Color.green;
            } else if (team == 3) {
                GetComponent<TORVATRA.DMMapIcon> ().tint = Color.magenta;
            }
        }

        // Runs only on the owning client: it applies the saved turn sensitivity, then consumes the
        // items chosen before the match.
        if (photonView.isMine) {
            if (PlayerPrefs.HasKey ("turnSensitivity.txt")) {
                turnSensitivity = PlayerPrefs.GetFloat ("turnSensitivity.txt");
                Debug.Log ("GameManager :: Awake() - Turn sensitivity found and set to: " + turnSensitivity);
            }

            // Outside the Tutorial scene, each of the three properties "ew", "ea" and "eh" that
            // holds a name other than "None" is converted to an inventory ID and consumed once.
            // The property is then set to null, so a later Awake with the same properties would
            // skip it.
            if (SteamManager.Initialized) {
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name != "Tutorial") {
					String weapon = (string) GetPlayerProperty<string> ("ew");
					String ammo = (string) GetPlayerProperty<string> ("ea");
					String heal = (string) GetPlayerProperty<string> ("eh");
					if (weapon != null && weapon != "None") {
						Debug.Log ("Attempting to consume and award weapon: " + weapon);
						gameManager.GetSteamInventory ().CheckIDAndConsumeItem (gameManager.NameToSteamID (weapon), 1);
						SetPlayerProperty<string> ("ew", null);
					}
					if (ammo != null && ammo != "None") {
						Debug.Log ("Attempting to consume and award ammo: " + ammo);
						gameManager.GetSteamInventory ().CheckIDAndConsumeItem (gameManager.NameToSteamID (ammo), 1);
						SetPlayerProperty<string> ("ea", null);
					}
					if (heal != null && heal != "None") {
						Debug.Log ("Attempting to consume and award healing: " + heal);
						gameManager.GetSteamInventory ().CheckIDAndConsumeItem (gameManager.NameToSteamID (heal), 1);
						SetPlayerProperty<string> ("eh", null);
					}
                }
            }
        }
    }

    /// <summary>
    /// Interpolation smooths the rigidbody between physics steps for rendering.
    /// </summary>
    private void Start()
    {
        rb2d.interpolation = RigidbodyInterpolation2D.Interpolate;

        // SetLocalPlayerSprite returns early when the requested state is already stored. Passing
        // through AIMING first makes the IDLE call apply and broadcast even if IDLE was already
        // stored.
        SetLocalPlayerSprite (SpriteState.AIMING);
        SetLocalPlayerSprite (SpriteState.IDLE);

        // Remote characters in online games get an indicator object that tracks them while they
        // are off screen.
        if (!PhotonNetwork.offlineMode && !photonView.isMine) {
            GameObject prefabRef = Instantiate (Resources.Load ("Indicator"), transform.position, transform.rotation) as GameObject;
            prefabRef.GetComponent<OffscreenIndicator> ().objectToTrack = gameObject;
        }

        // The coroutine loops only on the owning client; on other copies it ends at once.
        StartCoroutine (scanForDanger ());
    }

    /// <summary>
    /// Pushes every inventory slot, health, max health and the poison flag (1 or 0) in a single
    /// SetCustomProperties call. Only the mainPlayer copy does this, because SetPlayerProperty
    /// always writes to the local client's own properties.
    /// </summary>
    public void SyncPlayerInfo()
    {
        if (!player.mainPlayer) {
            return;
        }

        ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable ();

        for (int i = 0; i < player.inventory.items.Length; i++) {
            table.Add ("Slot" + i + "Name", player.inventory.items [i].name);
            table.Add ("Slot" + i + "Count", player.inventory.items [i].count);
        }

        table.Add ("Health", player.health);
        table.Add ("MaxHealth", player.maxHealth);
        table.Add ("Poison", player.poisoned ? 1 : 0);

        SetPlayerProperty (table);
    }

    private void Update()
    {
        // Nothing runs until the game manager finishes its first-time setup.
        if (!gameManager.firstTimeSetupDone) {
            return;
        }

        // Footsteps follow the networked sprite state rather than input, so remote copies play
        // them too.
        if (player.inventory.multiplayerState == SpriteState.RUNNING || player.inventory.multiplayerState == SpriteState.WALKING) {
            if (!footstepsSource.isPlaying) {
                footstepsSource.Play ();
            }
        } else {
            if (footstepsSource.isPlaying) {
                footstepsSource.Stop ();
            }
        }

        // Swing animation; when the timer runs out the melee object is hidden.
        if (melee.activeSelf && meleeTimer > 0) {
            melee.transform.RotateAround (transform.position, Vector3.forward, -360.0f * Time.deltaTime);
            meleeTimer -= Time.deltaTime;

            if (meleeTimer <= 0) {
                melee.SetActive (false);
            }
        }

        // When the flash timer drops below zero it is clamped to 0 and the light and flash
        // animation are turned off.
        if (muzzleFlashCooldown > 0) {
            muzzleFlashCooldown -= Time.deltaTime;

            if (muzzleFlashCooldown < 0) {
                muzzleFlashCooldown = 0;

                muzzleflashLight.enabled = false;
                muzzleFlashAnim.SetActive (false);
            }
        }

        // During victory or while grabbed (holdTime above 0), Update stops here. Only the walk or
        // run sprite is reset, so cooldowns, input and remote interpolation pause until the state
        // ends.
        if (victoryController != null && victoryController.inUse) {
            if (playerWalkObject.GetActive () || playerRunObject.GetActive ()) {
                SetLocalPlayerSprite (SpriteState.IDLE);
            }

            return;
        }

        if (player.holdTime > 0) {
            if (playerWalkObject.GetActive () || playerRunObject.GetActive ()) {
                SetLocalPlayerSprite (SpriteState.IDLE);
            }

            return;
        }

        // The use cooldown only counts down after the victory and grab checks, so it also pauses
        // while grabbed.
        if (useCooldown > 0) {
            useCooldown -= Time.deltaTime;

            if (useCooldown < 0) {
                useCooldown = 0;
            }
        }

		// While actions are blocked, the walk or run sprite is dropped to idle, and neither
		// MainPlayerUpdate nor OtherPlayerUpdate runs below.
		if (player.mainPlayer && player.blockPlayerAction) {
            if (playerWalkObject.GetActive () || playerRunObject.GetActive ()) {
                SetLocalPlayerSprite (SpriteState.IDLE);
            }
        }

		if (player.mainPlayer && !player.blockPlayerAction) {
			MainPlayerUpdate ();
		} else if (!player.mainPlayer) {
			OtherPlayerUpdate ();
		}
    }

    /// <summary>
    /// Time.deltaTime inside FixedUpdate equals the fixed timestep, so these timers tick once per
    /// physics step.
    /// </summary>
    private void FixedUpdate()
    {
        // Invulnerability
        if (player.invulnTime > 0) {
            player.invulnTime -= Time.deltaTime;
        }

        // Countdown of a grab. On the step where it crosses zero, the spinner is hidden, or its
        // text goes back to "Reloading..." if a reload is still running. The grabbing zombie is
        // sent JoltBackwards with 400 and the reference is cleared.
        if (player.holdTime > 0) {
            player.holdTime -= Time.deltaTime;

            if (player.holdTime < 0) {
                player.holdTime = 0;

                if (fireCooldown <= 0 && reloadingCooldown <= 0 && loadingIndicator.GetActive () && loadingIndicatorText.text == "<color=red>Grabbed!</color>") {
                    loadingIndicator.SetActive (false);
                } else if (reloadingCooldown > 0) {
                    loadingIndicatorText.text = "Reloading...";
                } else {
                    loadingIndicator.SetActive (false);
                }

                if (player.holdZombie != null) {
                    player.holdZombie.SendMessage ("JoltBackwards", 400.0f);
                    player.holdZombie = null;
                }
            }

            // The method returns even on the step the grab ends, so movement resumes on the next
            // physics step.
            return;
        }

        if (victoryController != null && victoryController.inUse) {
            return;
        }

        if (player.holdTime > 0) {
            return;
        }

        // Only the main player steers through physics here; remote copies are moved by
        // OtherPlayerUpdate instead.
        if (!player.mainPlayer || player.blockPlayerAction) {
            return;
        }

        // Rotation from input comes before movement, so the force is computed along the facing set
        // in this same step.
        if (photonView.isMine) {
            RotatePlayer ();
            MovePlayer ();

            // Turns toward a pending aim or quick-turn target at 8 times the timestep per step.
            // The target is cleared only once the rotation matches exactly; otherwise it keeps
            // easing in.
            if (aimingLocation.eulerAngles != Vector3.zero && transform.rotation != aimingLocation) {
                transform.rotation = Quaternion.Lerp (transform.rotation, aimingLocation, Time.deltaTime * 8);
                SetAHAIcon ();
            } else {
                aimingLocation.eulerAngles = Vector3.zero;
            }
        }

        // Only one fifth of the accumulated force is applied, then the total is cleared. For
        // example, a walking frame adds 2116 and the body receives about 423.
        if (trueForce != Vector3.zero) {
            rb2d.AddForce (trueForce / 5.0f);
            trueForce = Vector3.zero;
        }
    }

    private void MainPlayerUpdate()
    {
        if (smallBloodTimeout > 0) {
            smallBloodTimeout -= Time.deltaTime;
        }

        if (smallBloodPersonalTimeout > 0) {
            smallBloodPersonalTimeout -= Time.deltaTime;
        }

        // The bar shows the remaining share of the current wait. With two barricades built the
        // wait is 32 s, so 16 s left shows 50, and the bar is hidden when the wait ends.
        if (barricadeTimeout > 0) {
            barricadeTimeout -= Time.deltaTime;

            if (barricadeTimeout <= 0) {
                gameManager.blockadeBar.SetActive (false);
            } else {
                gameManager.blockadeBarActual.Value = (barricadeTimeout / (BARRICADE_TIMEOUT + barricadesBuilt)) * 100.0f;
            }
        }

        // Every 15 s while poisoned, a poison effect is broadcast and 5 damage is taken, but only
        // if health is above 5, so poison alone never brings health below 1. TakeDamage is called
        // with poison false, so the tick does not set the flag again.
        if (player.poisoned) {
            poisonTimer -= Time.deltaTime;

            if (poisonTimer <= 0) {
                poisonTimer = 15;

                photonView.RPC ("SpawnPoisonStrike", PhotonTargets.All, new Vector3 (transform.position.x, transform.position.y, transform.position.z));

                if (player.health > 5) {
                    Debug.Log ("Player has taken poison damage");
                    TakeDamage (5, false);
                    PlaySound (Sounds.PLAYERHIT);
                } else {
                    Debug.Log ("Poison would have killed player. Not taking damage");
                }
            }
        }

        // Cleared every frame so running lasts only while Attack is held this frame.
        running = false;

        // When the fire or reload cooldown ends, the spinner is hidden. A red "Grabbed!" text that
        // is still showing is cleared only when both cooldowns are done.
        if (fireCooldown > 0) {
            fireCooldown -= Time.deltaTime;

            if (fireCooldown <= 0) {
                fireCooldown = 0;
                loadingIndicator.SetActive (false);
            }
        }

        if (reloadingCooldown > 0) {
            reloadingCooldown -= Time.deltaTime;

            if (reloadingCooldown <= 0) {
                reloadingCooldown = 0;

                if (fireCooldown <= 0 && reloadingCooldown <= 0 && loadingIndicator.GetActive () && loadingIndicatorText.text == "<color=red>Grabbed!</color>") {
                    loadingIndicator.SetActive (false);
                }
            }
        }

        // Holding Attack without aiming makes the player run instead of attack.
        if (!aiming && gameManager.rwPlayer.GetButton ("Attack")) {
            running = true;
        }

        // Quick turn: pressing Attack while not aiming, with the stick pulled back past the dead
        // zone and no target pending, sets a target 180 degrees away and starts the one-second
        // spin.
        if (!aiming && gameManager.rwPlayer.GetButtonDown ("Attack") && gameManager.rwPlayer.GetAxis ("Move Vertical") < 0 && gameManager.rwPlayer.GetAxis ("Move Vertical") < turnSensitivity * -1.0f && aimingLocation.eulerAngles == Vector3.zero) {
            Vector3 combinedRotation = transform.rotation.eulerAngles;
            combinedRotation += new Vector3 (0, 0, 180);
            aimingLocation = Quaternion.Euler (combinedRotation);

            spinTimer = 1;
        }

        Use ();
        AimWeapon ();

        // Reloading needs the weapon raised and both the fire and use cooldowns finished.
        if (aiming && gameManager.rwPlayer.GetButtonDown ("Inventory") && fireCooldown <= 0 && useCooldown <= 0) {
            ReloadWeapon ();
        }

        // An empty or out-of-range slot (for example -1 when nothing is equipped) and the knife,
        // axe and pick go to MeleeAttack; every other slot goes to FireWeapon.
        if (player.inventory.equippedItem < 0 || player.inventory.equippedItem > 7 || player.inventory.items [player.inventory.equippedItem].name == Items.Knife ||
            player.inventory.items [player.inventory.equippedItem].name == Items.Axe || player.inventory.items [player.inventory.equippedItem].name == Items.Pick) {
            MeleeAttack ();
        } else {
            FireWeapon ();
        }

        if (gameManager.rwPlayer.GetButtonDown ("Flashlight")) {
            ToggleFlashlight ();
        }

        if (gameManager.rwPlayer.GetButtonDown ("Barricade")) {
            BuildBarricade ();
        }
    }

    /// <summary>
    /// Checks run in order: not aiming, no fire or reload cooldown, wait over, and no collider on
    /// the Enemies layer within 0.25 units. Each refusal except the first two shows a message and
    /// plays the fail sound.
    /// </summary>
    public void BuildBarricade()
    {
        if (aiming) {
            return;
        }

        if (fireCooldown > 0 || reloadingCooldown > 0) {
            return;
        }

        if (barricadeTimeout > 0) {
            gameManager.inspectionController.Enable ("I can't build another barricade yet.", 3.0f);
            weaponFireSource.PlayOneShot (failSFX);
            return;
        }

        // Check for zombies nearby
        int layerMask = 1 << LayerMask.NameToLayer ("Enemies");
        Collider2D[] found = Physics2D.OverlapCircleAll (new Vector2 (transform.position.x, transform.position.y), 0.25f, layerMask);
        if (found != null && found.Length > 0) {
            gameManager.inspectionController.Enable ("The creature is too close. I can't build here.", 3.0f);
            weaponFireSource.PlayOneShot (failSFX);
            return;
        }

        // The blocker is created through the game manager, while the smoke effect and the sound
        // are broadcast to every client.
        gameManager.InstantiatePrefab ("Blocker", transform.position, Quaternion.identity);
        gameManager.photonView.RPC ("InstantiatePrefabLocal", PhotonTargets.All, new object[]{ "Effect Smoke", transform.position, transform.rotation });
        photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.BARRICADE);

        barricadesBuilt++;

        if (gameManager.GetSteamStats () != null) {
            gameManager.GetSteamStats ().IncrementStat (Stats.STAT_BAR_BUILT, 1);
        }

        // The wait grows by one second per barricade already built, so the first barricade starts
        // a 31 s wait.
        barricadeTimeout = BARRICADE_TIMEOUT + barricadesBuilt;
        gameManager.blockadeBarActual.Value = 100.0f;
        gameManager.blockadeBarActual.TransitoryValue = 100.0f;
        gameManager.blockadeBar.SetActive (true);
    }
    
    public void DisplayHoldingIndicator(string text)
    {
        loadingIndicator.SetActive (true);
        loadingIndicatorText.text = text;
    }

    /// <summary>
    /// Runs after Update and FixedUpdate, so the camera follows this frame's final position. It is
    /// skipped during victory.
    /// </summary>
    private void LateUpdate()
    {
        if (photonView.isMine && !victoryController.inUse) {
            UpdateCamera ();
        }
    }

    /// Camera follows player:
    private void UpdateCamera()
    {
        Vector3 newcampos = player.cameraPos;

        // A zero cameraPos means no camera zone is active, so the camera follows the player. Both
        // branches ease position and orthographic size with a factor of Time.deltaTime, which at
        // 60 fps closes about 1/60 of the remaining gap each frame.
        if (player.cameraFollowsPlayer || newcampos == Vector3.zero) {
            Vector3 playerpos = new Vector3 (rb2d.transform.position.x, rb2d.transform.position.y, mainCamera.transform.position.z);
            mainCamera.transform.position = Vector3.Lerp (mainCamera.transform.position, playerpos, Time.deltaTime);
            mainCameraActual.orthographicSize = Mathf.Lerp (mainCameraActual.orthographicSize, player.cameraDistance, Time.deltaTime);
        } else {
            Vector3 camerapos = new Vector3 (newcampos.x, newcampos.y, mainCamera.transform.position.z);
            mainCamera.transform.position = Vector3.Lerp (mainCamera.transform.position, camerapos, Time.deltaTime);
            mainCameraActual.orthographicSize = Mathf.Lerp (mainCameraActual.orthographicSize, player.cameraDistance, Time.deltaTime);
        }
    }

    /// <summary>
    /// Remote copies snap to the received position when it is 3 or more units away on either axis;
    /// otherwise they ease from where they were when the packet arrived. Lerp clamps fraction at 1,
    /// so once the target is reached the copy holds there until the next packet.
    /// </summary>
    private void OtherPlayerUpdate()
    {
        if (!photonView.isMine) {
            if (truePosition != Vector3.zero) {
                float differenceX = Mathf.Abs (transform.position.x - truePosition.x);
                float differenceY = Mathf.Abs (transform.position.y - truePosition.y);

                if (differenceX >= 3.0f || differenceY >= 3.0f) {
                    transform.position = truePosition;
                    fraction = 1;
                } else {
                    fraction = fraction + Time.deltaTime * 9;
                    transform.position = Vector3.Lerp (onUpdatePos, truePosition, fraction);
                }
            }

            // Rotation is eased the same way, starting only after a first non-identity rotation
            // has arrived.
            if (trueRotation != Quaternion.identity) {
                fractionRot = fractionRot + Time.deltaTime * 9;
                transform.rotation = Quaternion.Lerp (onUpdateRot, trueRotation, fractionRot);
            }
        }

        // The aim line shows on a remote copy only when its networked weapon is not a melee item.
        if (aiming) {
            if (!IsItAMeleeWeapon (player.inventory.multiplayerWeapon)) {
                if (aimingLocation.eulerAngles != Vector3.zero) {
                    transform.rotation = Quaternion.Slerp (transform.rotation, aimingLocation, Time.deltaTime * 5);
                }

                aimLine.enabled = true;
            }
        } else {
            aiming = false;
            aimLine.enabled = false;
        }
    }

    /// <summary>
    /// Maps a Sounds ID to a clip and source, and is normally called as an RPC to all clients so
    /// everyone hears it. Both handgun and pistol reload IDs use the handgun reload clip. An
    /// unknown ID plays nothing.
    /// </summary>
    [PunRPC]
    public void PlaySound(int sound)
    {
        switch (sound) {
            case Sounds.PUNCH:
                weaponFireSource.PlayOneShot (handsFireSFX);
                break;
            case Sounds.KNIFE:
                weaponFireSource.PlayOneShot (knifeFireSFX);
                break;
            case Sounds.HANDGUNFIRE:
                weaponFireSource.PlayOneShot (handgunFireSFX);
                break;
            case Sounds.PISTOLFIRE:
                weaponFireSource.PlayOneShot (pistolFireSFX);
                break;
            case Sounds.SHOTGUNFIRE:
                weaponFireSource.PlayOneShot (shotgunFireSFX);
                break;
            case Sounds.MAGNUMFIRE:
                weaponFireSource.PlayOneShot (magnumFireSFX);
                break;
            case Sounds.ARFIRE:
                weaponFireSource.PlayOneShot (assaultRifleFireSFX);
                break;
            case Sounds.HANDGUNRELOAD:
            case Sounds.PISTOLRELOAD:
                weaponFireSource.PlayOneShot (reloadHandgunSFX);
                break;
            case Sounds.MAGNUMRELOAD:
                weaponFireSource.PlayOneShot (reloadMagnumSFX);
                break;
            case Sounds.SHOTGUNRELOAD:
                weaponFireSource.PlayOneShot (reloadShotgunSFX);
                break;
            case Sounds.ARRELOAD:
                weaponFireSource.PlayOneShot (reloadAssaultRifleSFX);
                break;
            case Sounds.GRENADEFIRE:
                weaponFireSource.PlayOneShot (grenadeFireSFX);
                break;
            case Sounds.GRRELOAD:
                weaponFireSource.PlayOneShot (reloadGrenadeSFX);
                break;
            case Sounds.PLAYERHIT:
                Debug.Log ("Player hit sFX");
                hitSource.PlayOneShot (hitSFX);
                break;
            case Sounds.ZOMBIEHIT:
                Debug.Log ("Zombie hit SFX");
                hitSource.PlayOneShot (hitSFX);
                break;
            case Sounds.EMPTYGUN:
                weaponFireSource.PlayOneShot (emptyGunSFX);
                break;
            case Sounds.AIMGUN:
                weaponFireSource.PlayOneShot (aimHandgunSFX);
                break;
            case Sounds.CRITICAL:
                weaponFireSource.PlayOneShot (criticalSFX);
                break;
            case Sounds.POWERUPCREDITS:
                powerupSource.PlayOneShot (powerupSFX);
                break;
            case Sounds.POWERUPDAMAGE:
                powerupSource.PlayOneShot (powerupDamageSFX);
                break;
            case Sounds.BARRICADE:
                powerupSource.PlayOneShot (barricadeSFX);
                break;
            case Sounds.BROKENWEAPON:
                powerupSource.PlayOneShot (brokenWeaponSFX);
                break;
        }
    }

    /// <summary>
    /// For a body rotated only about z, eulerAngles.magnitude equals the z angle, so the direction
    /// is the unit vector of the facing. An empty first name means the Objects, Interactable and
    /// Door layers; otherwise one or two named layers are used.
    /// </summary>
    public RaycastHit2D[] isInFront(string layerName = "", string layerName2 = "")
    {
        float angle = transform.eulerAngles.magnitude * Mathf.Deg2Rad;

        Vector3 direction = new Vector3 (0, 0, 0);
        direction = new Vector3 (0, 0, 0);
        direction.x += Mathf.Cos (angle);
        direction.y += Mathf.Sin (angle);

        int layerMask;
        if (layerName == string.Empty) {
            int mask1 = 1 << LayerMask.NameToLayer ("Objects");
            int mask2 = 1 << LayerMask.NameToLayer ("Interactable");
            int mask3 = 1 << LayerMask.NameToLayer ("Door");
            layerMask = mask1 | mask2 | mask3;
        } else {
            int mask1 = 1 << LayerMask.NameToLayer (layerName);
            if (layerName2 != string.Empty) {
                layerMask = mask1 | 1 << LayerMask.NameToLayer (layerName2);
            } else {
                layerMask = mask1;
            }
        }

        Debug.DrawRay (transform.position, direction, Color.magenta, 1.0f);
        // The cast starts a fifth of a unit behind the player and runs 0.4 units along the facing,
        // covering about 0.2 units behind to 0.2 units ahead, so objects touching the player are
        // still found.
        RaycastHit2D[] hits = Physics2D.RaycastAll (transform.position - (direction / 5.0f), direction / 10.0f, 0.4f, layerMask);
        return hits;
    }

    /// <summary>
    /// Handles the Interact press. It does nothing while aiming, while the chat box is in use or
    /// during the use cooldown.
    /// </summary>
    private void Use()
    {
        if (!gameManager.rwPlayer.GetButtonDown("Interact")) {
            return;
        }

        if (aiming) {
            return;
        }

        if (gameManager.chatBoxController != null && gameManager.chatBoxController.inUse) {
            return;
        }

        if (useCooldown > 0) {
            return;
        }

        RaycastHit2D[] hits = isInFront ();
        if (hits != null && hits.Length > 0) {
            // Hits with other tags are skipped. The first hit in array order with a handled tag is
            // acted on, and every branch returns, so at most one object is used per press.
            for (int i = 0; i < hits.Length; i++) {
                if (hits [i].collider.tag != "Item" && hits [i].collider.tag != "Note" && hits [i].collider.tag != "Lock" &&
                    hits [i].collider.tag != "Interest" && hits [i].collider.tag != "Door") {
                    continue;
                }

                if (hits [i].collider.tag == "Item") {
                    Item item = hits [i].collider.gameObject.GetComponent<Item> ();
                    // If the item is marked as being handled by another player whose Health
                    // property is above 0, the pick-up is refused. A contention owner with health
                    // 0 or below does not block it.
                    if (item.underContention) {
                        for (int j = 0; j < PhotonNetwork.playerList.Length; j++) {
                            if (PhotonNetwork.playerList [j].ID == PhotonNetwork.player.ID) {
                                continue;
                            }

                            if (PhotonNetwork.playerList [j].ID == item.underContentionOwner) {
                                float health = (int)PhotonNetwork.playerList [j].customProperties ["Health"];
                                if (health > 0) {
                                    gameManager.inspectionController.Enable ("<color=yellow>" + PhotonNetwork.playerList [j].name + "</color> is interacting with this item already.<BR>Wait until they're finished and try again.", 3.0f);
                                    return;
                                }
                            }
                        }
                    }

                    if (!player.inventory.IsThereRoom (item.item.name)) {
                        gameManager.inspectionController.Enable ("Not enough inventory space to pick\nup the <color=yellow>" + gameManager.NameToName (item.item.name) + "</color>.", 3.0f);
                        weaponFireSource.PlayOneShot (failSFX);
                        return;
                    }

                    // The pick-up is requested from the master client by view ID. This method only
                    // sends the request; it does not change the inventory.
                    gameManager.photonView.RPC ("CanIPickUp", PhotonTargets.MasterClient, new object[] { item.gameObject.GetPhotonView().viewID });
                    return;
                } else if (hits [i].collider.tag == "Note") {
                    Note note = hits [i].collider.gameObject.GetComponent<Note> ();
                    // Notes without a note controller or without content are ignored; otherwise
                    // the note is marked viewed and opened.
                    if (!noteController || !note || note.content == null || note.content.Length == 0) {
                        return;
                    }

                    weaponFireSource.PlayOneShot (useSFX);

                    note.viewed = true;
                    gameManager.EnterNoteView (note.content);
                    return;
                } else if (hits [i].collider.tag == "Lock") {
                    Lock lBase = hits [i].collider.gameObject.GetComponent<Lock> ();
                    // Locks that are already open are ignored. The same contention check as for
                    // items applies, and the master client is asked through CanILock.
                    if (!lockController || !lBase || lBase.alreadyUnlocked) {
                        return;
                    }
                    if (lBase.underContention) {
                        for (int j = 0; j < PhotonNetwork.playerList.Length; j++) {
                            if (PhotonNetwork.playerList [j].ID == PhotonNetwork.player.ID) {
                                continue;
                            }

                            if (PhotonNetwork.playerList [j].ID == lBase.underContentionOwner) {
                                float health = (int)PhotonNetwork.playerList [j].customProperties ["Health"];
                                if (health > 0) {
                                    gameManager.inspectionController.Enable ("<color=yellow>" + PhotonNetwork.playerList [j].name + "</color> is interacting with this object already.<BR>Wait until they're finished and try again.", 3.0f);
                                    return;
                                }
                            }
                        }
                    }

                    gameManager.photonView.RPC ("CanILock", PhotonTargets.MasterClient, new object[] { lBase.gameObject.GetPhotonView().viewID });
                    return;
                } else if (hits [i].collider.tag == "Interest") {
                    Interest interest = hits [i].collider.gameObject.GetComponent<Interest> ();
                    // Empty text is accepted only for a victory point, and a view-once interest
                    // that was already seen is ignored. A victory triggers the Victory RPC on all
                    // clients, a purchasable interest goes to HandlePurchase, and any other
                    // interest shows its text.
                    if (!gameManager.inspectionController || !interest || interest.interestText == null || (interest.interestText.Length == 0 && !interest.victory) || (interest.viewOnce && interest.viewed)) {
                        return;
                    }

                    weaponFireSource.PlayOneShot (useSFX);

                    if (interest.victory) {
                        gameManager.photonView.RPC ("Victory", PhotonTargets.All, new object[]{ });
                    } else if (interest.purchasable) {
                        HandlePurchase (interest);
                    } else {
                        gameManager.inspectionController.Enable (interest);
                        interest.viewed = true;
                    }

                    // Refreshes the notice icon, since a viewed or purchased interest changes its
                    // colour.
                    SetAHAIcon ();
                    return;
                } else if (hits [i].collider.tag == "Door") {
                    Door d = hits [i].collider.gameObject.GetComponent<Door> ();
                    // On a failed unlock with the "<SHOWREQS>" marker, the message lists the
                    // requirements not yet met. The lists unlockReqs and unlockReqsMet are indexed
                    // together, so they must have the same length.
                    if (!d.TryUnlock (player.lockpick)) {
                        weaponFireSource.PlayOneShot (failSFX);

                        if (d.interactText == "<SHOWREQS>") {
                            string reqString = "It's locked. I'll need the ";
                            int reqsUnmet = 0;
                            for (int j = 0; j < d.unlockReqsMet.Length; j++) {
                                if (!d.unlockReqsMet [j]) {
                                    reqsUnmet++;
                                }
                            }

                            for (int j = 0; j < d.unlockReqs.Length; j++) {
                                if (d.unlockReqsMet [j]) {
                                    continue;
                                }

                                reqString += "<color=yellow>" + gameManager.NameToName (d.unlockReqs [j]) + "</color>";
                                // Joining example with three unmet requirements A, B and C: the
                                // counter starts at 3, so A gets ", ", B gets " and " at 2, and C
                                // gets nothing at 1. The result reads "the A, B and C to unlock
                                // it."
                                if (reqsUnmet == 2) {
                                    reqString += " and ";
                                } else if (reqsUnmet > 1) {
                                    reqString += ", ";
                                }

                                reqsUnmet--;
                            }

                            reqString += " to unlock it.";
                            gameManager.inspectionController.Enable (reqString, 3.0f);
                        } else {
                            gameManager.inspectionController.Enable (d.interactText, 3.0f);
                        }
                    } else {
                        weaponFireSource.PlayOneShot (inventoryController.unlockDoorSFX);
                    }

                    return;
                }
            }
        }
    }

    /// <summary>
    /// Online, a purchase needs a room. Points are checked first and deducted only after
    /// AddItemToInventory accepts the item, so a full inventory costs nothing. On success AddToCost
    /// is called on the interest.
    /// </summary>
    public void HandlePurchase(Interest interest)
    {
        if (!PhotonNetwork.offlineMode && !PhotonNetwork.inRoom) {
            return;
        }

        if (!interest.purchasable) {
            return;
        }

        if (PhotonNetwork.player.GetScore () < interest.itemToPurchaseCost) {
            gameManager.inspectionController.Enable ("Not enough points to purchase the <color=yellow>" + gameManager.NameToName (interest.itemToPurchase) + "</color>.", 3.0f);
            Debug.Log ("Failed to purchase item because not enough points.");
            return;
        }

        InventoryItem item = new InventoryItem (interest.itemToPurchase, interest.itemToPurchaseCount);
        if (AddItemToInventory (item)) {
            PhotonNetwork.player.SetScore (PhotonNetwork.player.GetScore () - interest.itemToPurchaseCost);

            gameManager.inspectionController.Enable ("You've purchased the <color=yellow>" + gameManager.NameToName (interest.itemToPurchase) + "</color>.\nIt has been added to your inventory.", 3.0f);
            interest.AddToCost ();
            
            weaponFireSource.PlayOneShot (purchaseSFX);

            if (gameManager.GetSteamStats () != null) {
                gameManager.GetSteamStats ().IncrementStat (Stats.STAT_ON_BUY, 1);
            }

            Debug.Log ("Purchased item off wall.");
        } else {
            weaponFireSource.PlayOneShot (failSFX);
            Debug.Log ("Failed to purchase item because inventory is full.");
        }
    }

    /// <summary>
    /// On the first frame of Aim, the body auto-targets the nearest enemy within 2 units that is in
    /// line of sight. The Atan2 angle toward it becomes the target; for example, an enemy at offset
    /// (1, 1) gives 45 degrees.
    /// </summary>
    private void AimWeapon()
    {
        if (gameManager.rwPlayer.GetButtonDown ("Aim") && !aiming) {
            spinTimer = 0;

            Vector3 closestEnemy = GetClosestEnemy ();
            if (closestEnemy != Vector3.zero) {
                Vector3 diff = closestEnemy - transform.position;
                float angle = Mathf.Atan2 (diff.y, diff.x) * Mathf.Rad2Deg;

                aimingLocation = Quaternion.AngleAxis (angle, Vector3.forward);
            } else {
                aimingLocation.eulerAngles = Vector3.zero;
            }

            photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.AIMGUN);

            // Raising the weapon sets a 0.55 s cooldown, so no shot comes sooner and aiming stays
            // on for at least that long even if Aim is released.
            fireCooldown = 0.55f;

            // The laser and its network broadcast apply only to a valid slot holding a non-melee
            // item.
            if (player.inventory.equippedItem >= 0 && player.inventory.equippedItem <= 7 && !IsItAMeleeWeapon (player.inventory.items [player.inventory.equippedItem].name)) {
                ToggleLasersight (true, true);
            }

            SetAHAIcon ();
        }

        // Aiming stays on while the button is held or the cooldown runs. The sprite returns to
        // aiming only after the muzzle flash ends, so a shot's flash frame is not overwritten.
        if (gameManager.rwPlayer.GetButton ("Aim") || fireCooldown > 0) {
            aiming = true;

            if (muzzleFlashCooldown <= 0) {
                SetLocalPlayerSprite (SpriteState.AIMING);
            }

            if (player.inventory.equippedItem >= 0 && player.inventory.equippedItem <= 7 && !IsItAMeleeWeapon (player.inventory.items [player.inventory.equippedItem].name)) {
                aimLine.enabled = true;

                InventoryItem weapon = GetCurrentWeapon ();
                if (weapon != null) {
                    // The laser dot sits where CalculateFire's single ray first hits, then is
                    // nudged down in local space by 0.05 or 0.07 depending on the character.
                    RaycastHit2D hit = CalculateFire (weapon);

                    aimDot.SetActive (true);
                    aimDot.transform.position = new Vector3 (hit.point.x, hit.point.y, aimDot.transform.position.z);

                    if (player.character == Character.ALENDRA || player.character == Character.MASON) {
                        aimDot.transform.localPosition -= new Vector3 (0, 0.05f, 0);
                    } else if (player.character == Character.QUIES) {
                        aimDot.transform.localPosition -= new Vector3 (0, 0.07f, 0);
                    }
                }
            }
        } else {
            // Lowering waits until the fire cooldown and muzzle flash have both ended.
            if (fireCooldown > 0 || muzzleFlashCooldown > 0) {
                return;
            }

            if (aiming) {
                if (player.inventory.equippedItem >= 0 && player.inventory.equippedItem <= 7 && !IsItAMeleeWeapon (player.inventory.items [player.inventory.equippedItem].name)) {
                    ToggleLasersight (false, true);
                }

                aimingLocation.eulerAngles = Vector3.zero;
                // Passing true lets the icon update even though aiming is still true at this
                // point; aiming is cleared only afterwards.
                SetAHAIcon (true);
                SetLocalPlayerSprite (SpriteState.IDLE);
            }

            aiming = false;
            aimLine.enabled = false;
            aimDot.SetActive (false);
        }
    }

    /// <summary>
    /// Returns the position of the nearest enemy within 2 units that passes PolyNav2D's
    /// line-of-sight check, or Vector3.zero if there is none. Callers read zero as "no target".
    /// </summary>
    private Vector3 GetClosestEnemy()
    {
        int layerMask = 1 << LayerMask.NameToLayer ("Enemies");
        Collider2D[] found = Physics2D.OverlapCircleAll (new Vector2 (transform.position.x, transform.position.y), 2.0f, layerMask);
        if (found == null) {
            return Vector3.zero;
        }

        // Sorting by distance from the player means the first collider that passes the
        // line-of-sight check is the closest visible one.
        System.Array.Sort (found, (a, b) => Vector2.Distance (transform.position, a.transform.position).CompareTo (Vector2.Distance (transform.position, b.transform.position)));
        for (int i = 0; i < found.Length; i++) {
            if (found [i]) {
                if (PolyNav2D.current.CheckLOS (new Vector2 (transform.position.x, transform.position.y), new Vector2 (found [i].gameObject.transform.position.x, found [i].gameObject.transform.position.y))) {
                    return found [i].gameObject.transform.position;
                }
            }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Handles a firearm shot. It needs an Attack press, the weapon raised, a valid slot and no
    /// cooldown. An empty magazine starts a reload instead of firing.
    /// </summary>
    private void FireWeapon()
    {
        if (!gameManager.rwPlayer.GetButtonDown ("Attack")) {
            return;
        }

        if (!aiming) {
            return;
        }

        if (player.inventory.equippedItem < 0 || player.inventory.equippedItem > 7) {
            // melee attack is handled else where.
            return;
        }

        if (fireCooldown > 0) {
            return;
        }

        InventoryItem weapon = GetCurrentWeapon ();
        if (weapon.count <= 0) {
            ReloadWeapon ();
            return;
        }

        // Use up one round of the weapon's ammo
        weapon.count--;
        // The new round count is published at once, so other clients see the slot change.
        SetPlayerProperty ("Slot" + player.inventory.equippedItem + "Count", weapon.count);
        SetLocalPlayerSprite (SpriteState.AIMING);

        // Defaults for an unrecognised name are 0 damage, pierce 1, knockback 2.5 and no critical
        // chance. Each firearm branch replaces them with its Weapon constants and broadcasts its
        // sound.
        int damage = 0;
        int zombiesHit = 1;
        float forceMult = 2.5f;
        int criticalChance = 0;

        if (weapon.name == Items.Handgun) {
            damage = Weapon.HANDGUN_DAMAGE;
            photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.HANDGUNFIRE);
            fireCooldown = Weapon.HANDGUN_FIRE_COOLDOWN;
            zombiesHit = Weapon.HANDGUN_PIERCE;
            criticalChance = Weapon.HANDGUN_CRITICAL;
        } else if (weapon.name == Items.Pistol) {
            damage = Weapon.PISTOL_DAMAGE;
            photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.PISTOLFIRE);
            fireCooldown = Weapon.PISTOL_FIRE_COOLDOWN;
            zombiesHit = Weapon.PISTOL_PIERCE;
            criticalChance = Weapon.PISTOL_CRITICAL;
        } else if (weapon.name == Items.PistolB) {
            damage = Weapon.PISTOLB_DAMAGE;
            photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.PISTOLFIRE);
            fireCooldown = Weapon.PISTOLB_FIRE_COOLDOWN;
            zombiesHit = Weapon.PISTOLB_PIERCE;
            criticalChance = Weapon.PISTOLB_CRITICAL;
        } else if (weapon.name == Items.PistolC) {
            damage = Weapon.PISTOLC_DAMAGE;
            photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.PISTOLFIRE);
            fireCooldown = Weapon.PISTOLC_FIRE_COOLDOWN;
            zombiesHit = Weapon.PISTOLC_PIERCE;
            criticalChance = Weapon.PISTOLC_CRITICAL;
        } else if (weapon.name == Items.Shotgun) {
            photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.SHOTGUNFIRE);
            damage = Weapon.SHOTGUN_DAMAGE;
            fireCooldown = Weapon.SHOTGUN_FIRE_COOLDOWN;
            forceMult = Weapon.SHOTGUN_KNOCKBACK;
            zombiesHit = Weapon.SHOTGUN_PIERCE;
            criticalChance = Weapon.SHOTGUN_CRITICAL;
        } else if (weapon.name == Items.ShotgunB) {
            photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.SHOTGUNFIRE);
            damage = Weapon.SHOTGUNB_DAMAGE;
            fireCooldown = Weapon.SHOTGUNB_FIRE_COOLDOWN;
            forceMult = Weapon.SHOTGUNB_KNOCKBACK;
            zombiesHit = Weapon.SHOTGUNB_PIERCE;
            criticalChance = Weapon.SHOTGUNB_CRITICAL;
        } else if (weapon.name == Items.Magnum) {
            photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.MAGNUMFIRE);
            damage = Weapon.MAGNUM_DAMAGE;
            fireCooldown = Weapon.MAGNUM_FIRE_COOLDOWN;
            forceMult = Weapon.MAGNUM_KNOCKBACK;
            zombiesHit = Weapon.MAGNUM_PIERCE;
            criticalChance = Weapon.MAGNUM_CRITICAL;
        } else if (weapon.name == Items.AssaultRifle) {
            photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.ARFIRE);
            damage = Weapon.AR_DAMAGE;
            fireCooldown = Weapon.AR_FIRE_COOLDOWN;
            forceMult = Weapon.AR_KNOCKBACK;
            zombiesHit = Weapon.AR_PIERCE;
            criticalChance = Weapon.AR_CRITICAL;
        } else if (weapon.name == Items.AssaultRifleB) {
            photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.ARFIRE);
            damage = Weapon.ARB_DAMAGE;
            fireCooldown = Weapon.ARB_FIRE_COOLDOWN;
            forceMult = Weapon.ARB_KNOCKBACK;
            zombiesHit = Weapon.ARB_PIERCE;
            criticalChance = Weapon.ARB_CRITICAL;
        } else if (weapon.name == Items.GrenadeLauncherA) {
            photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.GRENADEFIRE);
            damage = Weapon.GRA_DAMAGE;
            fireCooldown = Weapon.GRA_FIRE_COOLDOWN;
            forceMult = Weapon.GRA_KNOCKBACK;
            zombiesHit = Weapon.GRA_PIERCE;
            criticalChance = Weapon.GRA_CRITICAL;
        } else if (weapon.name == Items.GrenadeLauncherB) {
            photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.GRENADEFIRE);
            damage = Weapon.GRB_DAMAGE;
            fireCooldown = Weapon.GRB_FIRE_COOLDOWN;
            forceMult = Weapon.GRB_KNOCKBACK;
            zombiesHit = Weapon.GRB_PIERCE;
            criticalChance = Weapon.GRB_CRITICAL;
        }

        // Knockback is scaled by 30 before use; the default 2.5 becomes 75, and a critical hit
        // doubles it again.
        forceMult *= 30.0f;

        float angle = transform.eulerAngles.magnitude * Mathf.Deg2Rad;
        Vector3 direction = new Vector3 (0, 0, 0);
        direction = new Vector3 (0, 0, 0);
        direction.x += Mathf.Cos (angle);
        direction.y += Mathf.Sin (angle);

        // Grenade launchers fire a networked projectile instead of a hitscan. The projectile
        // spawns a sixth of a unit ahead and receives direction, damage and a fuse of 3 s for
        // launcher A or 1.75 s for launcher B. The shot does not count toward shotsFired.
        if (weapon.name == Items.GrenadeLauncherA || weapon.name == Items.GrenadeLauncherB) {
            float timer = 5;
            if (weapon.name == Items.GrenadeLauncherA) {
                // No cooking
                timer = 3;
            } else if (weapon.name == Items.GrenadeLauncherB) {
                // Cooking
                timer = 1.75f;
            }

            object[] data = new object[] { direction, damage, timer };

            PhotonNetwork.Instantiate ("Grenade Bullet", transform.position + (direction / 6.0f), transform.rotation, 0, data);
            ToggleMuzzleflash ();

            gameManager.VibrateController (0.15f, 1, 1);
            return;
        }

        // Determine zombie damage and range
        RaycastHit2D[] hit = CalculateFireAll (weapon);
        // shotsFired counts hitscan shots. shotsHitValid below counts at most one per shot,
        // however many zombies it hits.
        player.shotsFired++;

        if (gameManager.GetSteamStats () != null) {
            gameManager.GetSteamStats ().IncrementStat (Stats.STAT_TOTAL_FIRE, 1);
        }

        if (hit != null && hit.Length > 0) {
            bool validHitFlagged = false;
            bool showedSparks = false;
            List<int> hitIDs = new List<int> ();

            for (int i = 0; i < hit.Length; i++) {
                // For non-shotguns, processing stops after the weapon's pierce count or the global
                // maximum. Shotgun rays were already trimmed inside CalculateFireAll.
                if (weapon.name != Items.Shotgun && weapon.name != Items.ShotgunB && (i >= zombiesHit || i >= Weapon.MAXIMUM_BULLET_PIERCE)) {
                    break;
                }

                if (hit [i]) {
                    RaycastHit2D hitItem = hit [i];
                    if (hitItem.collider.tag == "Zombie") {
                        bool critical = false;
                        // A critical is rolled separately for each zombie hit. A critical doubles
                        // both damage and knockback and spawns a critical effect on all clients.
                        if (critical = DidCritical (criticalChance)) {
                            Debug.Log ("Critical Hit!");
                        }

                        if (!validHitFlagged) {
                            player.shotsHitValid++;
                            validHitFlagged = true;

                            if (gameManager.GetSteamStats () != null) {
                                gameManager.GetSteamStats ().IncrementStat (Stats.STAT_TOTAL_FIRE_HIT, 1);

                                if (critical) {
                                    gameManager.GetSteamStats ().IncrementStat (Stats.STAT_TOTAL_CRITICAL, 1);
                                }
                            }
                        }

                        Zombie zombie = hitItem.collider.gameObject.GetComponent<Zombie> ();
                        if (zombie != null) {
                            zombie.ApplyForce (direction * forceMult * (critical ? 2 : 1));
                            zombie.SmartDetect (gameObject);
                            // Shotgun pellets can hit one zombie more than once. The second
                            // argument is true only for the first hit on a zombie in this shot,
                            // and the blood strike spawns once per zombie.
                            zombie.TakeDamage (critical ? damage * 2 : damage, !hitIDs.Contains (zombie.photonView.viewID), gameObject);

                            if (!hitIDs.Contains (zombie.photonView.viewID)) {
                                photonView.RPC ("SpawnBloodStrike", PhotonTargets.All, new object[]{ new Vector3 (hitItem.point.x, hitItem.point.y, transform.position.z) });

                                if (smallBloodTimeout <= 0) {
                                    gameManager.photonView.RPC ("InstantiatePrefabLocal", PhotonTargets.All, new object[]{ "BloodStainSmall", new Vector3 (hitItem.point.x, hitItem.point.y, transform.position.z), transform.rotation });
                                    smallBloodTimeout = 1.5f;
                                }
                            }

                            if (critical) {
                                photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.CRITICAL);
                                photonView.RPC ("SpawnBloodCritical", PhotonTargets.All, zombie.transform.position);
                            }

                            if (!hitIDs.Contains (zombie.photonView.viewID)) {
                                hitIDs.Add (zombie.photonView.viewID);
                            }
                        }
                    } else if (hitItem.collider.tag == "Wall" || hitItem.collider.tag == "Item" || hitItem.collider.tag == "Note" || hitItem.collider.tag == "Door" || hitItem.collider.tag == "Blocker") {
                        // Walls, items, notes, doors and blockers stop a non-shotgun shot at the
                        // first one. For shotguns every ray shows smoke, but sparks and the ding
                        // sound only for the first surface hit.
                        ToggleBulletImpact (new Vector3 (hitItem.point.x, hitItem.point.y, bulletImpactPS.transform.position.z), !showedSparks);

                        if (weapon.name != Items.Shotgun && weapon.name != Items.ShotgunB) {
                            break;
                        }

                        showedSparks = true;
                    } else if (hitItem.collider.tag == "Player") {
                        Player p = hitItem.collider.gameObject.GetComponent<Player> ();
                        if (p != null && !hitIDs.Contains (p.photonView.viewID)) {
                            photonView.RPC ("SpawnBloodStrike", PhotonTargets.All, new object[]{ new Vector3 (hitItem.point.x, hitItem.point.y, transform.position.z) });
                            hitIDs.Add (p.photonView.viewID);
                        }
                    }
                }
            }
        }

        ToggleMuzzleflash ();
        gameManager.VibrateController (0.15f, 1, 1);
        
        // The updated counters are published under "sfire" and "svalid" after every hitscan shot.
        SetPlayerProperty ("sfire", player.shotsFired);
        SetPlayerProperty ("svalid", player.shotsHitValid);
    }

    /// <summary>
    /// The chance is out of 1000. Range(0, 1000) gives 0 to 999, and rolls up to and including the
    /// chance succeed, so a chance of 50 succeeds on 51 of the 1000 rolls.
    /// </summary>
    public bool DidCritical(int chance)
    {
        int roll = UnityEngine.Random.Range (0, 1000);
        return roll <= chance;
    }

    /// <summary>
    /// Spawns a local effect; FireWeapon calls it as an RPC to all, so each client creates its own
    /// copy.
    /// </summary>
    [PunRPC]
    public void SpawnBloodCritical(Vector3 position)
    {
        Debug.Log ("Spawning blood critical effect");

        gameManager.InstantiatePrefabLocal ("BloodCritical",
            position, Quaternion.identity);
    }

    /// <summary>
    /// Returns current weapon data. You may then get Name and Count from it; Returns null if
    /// the equipped item is not a firearm.
    /// </summary>
    private InventoryItem GetCurrentWeapon()
    {
        // The slot index is used unchecked, so callers check that equippedItem is between 0 and 7
        // before calling.
        InventoryItem weapon = player.inventory.items [player.inventory.equippedItem];
        if (weapon.name != Items.Handgun && weapon.name != Items.Pistol && 
            weapon.name != Items.Shotgun && weapon.name != Items.ShotgunB && 
            weapon.name != Items.Magnum && weapon.name != Items.PistolB &&
            weapon.name != Items.AssaultRifle && weapon.name != Items.GrenadeLauncherA &&
            weapon.name != Items.PistolC && weapon.name != Items.AssaultRifleB &&
            weapon.name != Items.GrenadeLauncherB) {
            return null;
        }

        return weapon;
    }

    /// <summary>
    /// Compares item IDs; only punch, knife, axe and pick count as melee.
    /// </summary>
    public bool IsItAMeleeWeapon(int weapon)
    {
        if (weapon == Items.Punch || weapon == Items.Knife ||
            weapon == Items.Axe || weapon == Items.Pick) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Single nearest hit along the facing, limited to the weapon's range and to the enemy, player,
    /// wall, door and blocker layers. It places the laser dot.
    /// </summary>
    private RaycastHit2D CalculateFire(InventoryItem weapon)
    {
        float range = CalculateFirearmRange (weapon);

        float angle = transform.eulerAngles.magnitude * Mathf.Deg2Rad;
        Vector3 direction = new Vector3 (0, 0, 0);
        direction = new Vector3 (0, 0, 0);
        direction.x += Mathf.Cos (angle);
        direction.y += Mathf.Sin (angle);

        int mask1 = 1 << LayerMask.NameToLayer ("Enemies");
        int mask2 = 1 << LayerMask.NameToLayer ("Players");
        int mask3 = 1 << LayerMask.NameToLayer ("Wall");
        int mask4 = 1 << LayerMask.NameToLayer ("Player");
        int mask5 = 1 << LayerMask.NameToLayer ("Door");
        int mask6 = 1 << LayerMask.NameToLayer ("Blocker");
        LayerMask layerMask = mask1 | mask2 | mask3 | mask4 | mask5 | mask6;

        Debug.DrawRay (transform.position, direction, Color.yellow, 1.0f);
        return Physics2D.Raycast (transform.position, direction, range, layerMask);
    }

    /// <summary>
    /// Non-shotguns get every hit along one ray within range. Shotguns cast five rays: straight,
    /// plus and minus the spread, and plus and minus twice the spread. The spread is 5.5 degrees
    /// for Shotgun and 7 for ShotgunB.
    /// </summary>
    private RaycastHit2D[] CalculateFireAll(InventoryItem weapon)
    {
        float range = CalculateFirearmRange (weapon);

        float angle = transform.eulerAngles.magnitude * Mathf.Deg2Rad;
        Vector3 direction = new Vector3 (0, 0, 0);
        direction = new Vector3 (0, 0, 0);
        direction.x += Mathf.Cos (angle);
        direction.y += Mathf.Sin (angle);

        int mask1 = 1 << LayerMask.NameToLayer ("Enemies");
        int mask2 = 1 << LayerMask.NameToLayer ("Players");
        int mask3 = 1 << LayerMask.NameToLayer ("Wall");
        int mask4 = 1 << LayerMask.NameToLayer ("Player");
        int mask5 = 1 << LayerMask.NameToLayer ("Door");
        int mask6 = 1 << LayerMask.NameToLayer ("Blocker");
        LayerMask layerMask = mask1 | mask2 | mask3 | mask4 | mask5 | mask6;

        Debug.DrawRay (transform.position, direction, Color.yellow, 1.0f);

        // needs to be unique for shotgun shells
        if (weapon.name == Items.Shotgun || weapon.name == Items.ShotgunB) {
            // These values are degree offsets passed to CalculateMove, not distances; MAX_BULLET
            // caps how many hits each pellet ray keeps.
            int MAX_BULLET = 1;
            float MAX_RANGE = 7.0f;
            float MAX_RANGE_2 = 7.0f;

            if (weapon.name == Items.Shotgun) {
                MAX_BULLET = Weapon.SHOTGUN_PIERCE;
                MAX_RANGE = 5.5f;
                MAX_RANGE_2 = -5.5f;
            } else if (weapon.name == Items.ShotgunB) {
                MAX_BULLET = Weapon.SHOTGUNB_PIERCE;
                MAX_RANGE = 7.0f;
                MAX_RANGE_2 = -7.0f;
            }

            RaycastHit2D[] results = new RaycastHit2D[0];
            RaycastHit2D[] hit1 = Physics2D.RaycastAll (transform.position, direction, range, layerMask);

            if (hit1 != null && hit1.Length > 0) {
                // Each ray keeps at most MAX_BULLET hits, then is cut after the first Wall hit,
                // which stays in the list so FireWeapon can show the impact.
                if (hit1.Length > MAX_BULLET) {
                    Array.Resize (ref hit1, MAX_BULLET);
                }

                for (int i = 0; i < hit1.Length; i++) {
                    if (hit1 [i].collider.tag == "Wall") {
                        Array.Resize (ref hit1, i + 1);
                        break;
                    }
                }

                // The trimmed rays are appended in order straight, +spread, +2×spread, -spread,
                // -2×spread, so the pierce count applies to each pellet separately.
                results = Concat (results, hit1);
            }

            RaycastHit2D[] hit2 = Physics2D.RaycastAll (transform.position, CalculateMove (MAX_RANGE), range, layerMask);
            if (hit2 != null && hit2.Length > 0) {
                if (hit2.Length > MAX_BULLET) {
                    Array.Resize (ref hit2, MAX_BULLET);
                }

                for (int i = 0; i < hit2.Length; i++) {
                    if (hit2 [i].collider.tag == "Wall") {
                        Array.Resize (ref hit2, i + 1);
                        break;
                    }
                }

                results = Concat (results, hit2);
            }

            RaycastHit2D[] hit3 = Physics2D.RaycastAll (transform.position, CalculateMove (MAX_RANGE * 2), range, layerMask);
            if (hit3 != null && hit3.Length > 0) {
                if (hit3.Length > MAX_BULLET) {
                    Array.Resize (ref hit3, MAX_BULLET);
                }

                for (int i = 0; i < hit3.Length; i++) {
                    if (hit3 [i].collider.tag == "Wall") {
                        Array.Resize (ref hit3, i + 1);
                        break;
                    }
                }

                results = Concat (results, hit3);
            }

            RaycastHit2D[] hit4 = Physics2D.RaycastAll (transform.position, CalculateMove (MAX_RANGE_2), range, layerMask);
            if (hit4 != null && hit4.Length > 0) {
                if (hit4.Length > MAX_BULLET) {
                    Array.Resize (ref hit4, MAX_BULLET);
                }

                for (int i = 0; i < hit4.Length; i++) {
                    if (hit4 [i].collider.tag == "Wall") {
                        Array.Resize (ref hit4, i + 1);
                        break;
                    }
                }

                results = Concat (results, hit4);
            }

            RaycastHit2D[] hit5 = Physics2D.RaycastAll (transform.position, CalculateMove (MAX_RANGE_2 * 2), range, layerMask);
            if (hit5 != null && hit5.Length > 0) {
                if (hit5.Length > MAX_BULLET) {
                    Array.Resize (ref hit5, MAX_BULLET);
                }

                for (int i = 0; i < hit5.Length; i++) {
                    if (hit5 [i].collider.tag == "Wall") {
                        Array.Resize (ref hit5, i + 1);
                        break;
                    }
                }

                results = Concat (results, hit5);
            }
            
            Debug.Log (results.Length);
            return results;
        } else {
            return Physics2D.RaycastAll (transform.position, direction, range, layerMask);
        }
    }

    /// <summary>
    /// Unit vector for the facing rotated by extraDegrees. For example, facing 90 degrees with 5.5
    /// extra points at 95.5 degrees.
    /// </summary>
    public Vector3 CalculateMove(float extraDegrees = 0)
    {
        float angle = (transform.eulerAngles.magnitude + extraDegrees) * Mathf.Deg2Rad;
        Vector3 direction = new Vector3 (0, 0, 0);
        direction = new Vector3 (0, 0, 0);
        direction.x += Mathf.Cos (angle);
        direction.y += Mathf.Sin (angle);

        Debug.DrawRay (transform.position, direction, Color.yellow, 1.0f);
        return direction;
    }

    /// <summary>
    /// Returns a new array with y appended to x. Array.Resize assigns a new array to the parameter
    /// only, so the caller's x is not modified. A null argument throws ArgumentNullException.
    /// </summary>
    public T[] Concat<T>(T[] x, T[] y)
    {
        if (x == null) { 
            throw new ArgumentNullException ("x");
        }
        if (y == null) {
            throw new ArgumentNullException ("y");
        }
        int oldLen = x.Length;
        Array.Resize<T> (ref x, x.Length + y.Length);
        Array.Copy (y, 0, x, oldLen, y.Length);
        return x;
    }

    private float CalculateFirearmRange(InventoryItem weapon)
    {
        // Any name without its own range, including non-firearms, gets 2 units.
        float range = 2.0f;
        if (weapon.name == Items.Handgun) {
            range = Weapon.HANDGUN_RANGE;
        } else if (weapon.name == Items.Pistol) {
            range = Weapon.PISTOL_RANGE;
        } else if (weapon.name == Items.PistolB) {
            range = Weapon.PISTOLB_RANGE;
        } else if (weapon.name == Items.PistolC) {
            range = Weapon.PISTOLC_RANGE;
        } else if (weapon.name == Items.Shotgun) {
            range = Weapon.SHOTGUN_RANGE;
        } else if (weapon.name == Items.ShotgunB) {
            range = Weapon.SHOTGUNB_RANGE;
        } else if (weapon.name == Items.Magnum) {
            range = Weapon.MAGNUM_RANGE;
        } else if (weapon.name == Items.AssaultRifle) {
            range = Weapon.AR_RANGE;
        } else if (weapon.name == Items.AssaultRifleB) {
            range = Weapon.ARB_RANGE;
        } else if (weapon.name == Items.GrenadeLauncherA) {
            range = Weapon.GRA_RANGE;
        } else if (weapon.name == Items.GrenadeLauncherB) {
            range = Weapon.GRB_RANGE;
        }

        return range;
    }

    /// <summary>
    /// Handles a melee swing. It needs an Attack press, aiming and no cooldown. With no valid slot
    /// the swing is a punch with the default melee cooldown and punch sound.
    /// </summary>
    private void MeleeAttack()
    {
        if (!gameManager.rwPlayer.GetButtonDown ("Attack")) {
            return;
        }

        if (!aiming) {
            return;
        }

        if (fireCooldown > 0) {
            return;
        }

        bool hasWeapon = (player.inventory.equippedItem >= 0) && (player.inventory.equippedItem <= 7);
        InventoryItem currentWeapon = null;
        float delay = Weapon.MELEE_FIRE_COOLDOWN;
        int audioClip = Sounds.PUNCH;

        // Given the routing in MainPlayerUpdate, a valid slot here holds a knife, axe or pick. All
        // three use the knife sound with their own cooldown.
        if (hasWeapon) {
            currentWeapon = player.inventory.items [player.inventory.equippedItem];
            switch (currentWeapon.name) {
                case Items.Knife:
                    delay = Weapon.KNIFE_FIRE_COOLDOWN;
                    audioClip = Sounds.KNIFE;
                    break;
                case Items.Axe:
                    delay = Weapon.AXE_FIRE_COOLDOWN;
                    audioClip = Sounds.KNIFE;
                    break;
                case Items.Pick:
                    delay = Weapon.PICK_FIRE_COOLDOWN;
                    audioClip = Sounds.KNIFE;
                    break;
            }
        }

        photonView.RPC ("PlaySound", PhotonTargets.All, audioClip);
        gameManager.VibrateController (0.15f, 1, 1);
        fireCooldown = delay;

        ToggleMeleeAnimation ();
        // A melee tool's count is its durability; each swing costs 1. At 0 the slot is emptied and
        // published, the item is unequipped (-1) and the sprite is forced to punch-aiming.
        if (hasWeapon) {
            currentWeapon.count--;
            if (currentWeapon.count <= 0) {
                gameManager.inspectionController.Enable ("Your <color=yellow>" + gameManager.NameToName (currentWeapon.name) + "</color> broke!<BR>Your <color=yellow>bare hands</color> will be ineffective as a weapon!", 4.0f);
                photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.BROKENWEAPON);

                currentWeapon.name = Items.DefaultItem;
                currentWeapon.count = 0;
                SetPlayerProperty<int> ("Slot" + player.inventory.equippedItem.ToString () + "Name", Items.DefaultItem);
                SetPlayerProperty<int> ("Slot" + player.inventory.equippedItem.ToString () + "Count", 0);
                player.inventory.equippedItem = -1;
                inventoryController.RemoveInventorySpace ();
                SetLocalPlayerSprite (SpriteState.AIMING, true);
            } else {
                SetPlayerProperty<int> ("Slot" + player.inventory.equippedItem.ToString () + "Count", currentWeapon.count);
            }
        }
    }

    /// <summary>
    /// Fills the equipped firearm from the first inventory stack of its ammo type. It returns
    /// silently for a full magazine, a non-firearm, or a weapon with zero clip size or zero reload
    /// time.
    /// </summary>
    private void ReloadWeapon()
    {
        if (player.inventory.equippedItem < 0 || player.inventory.equippedItem > 7) {
            return;
        }

        InventoryItem weapon = player.inventory.items [player.inventory.equippedItem];

        // load info for this weapon
        int ammoType = -1;
        int ammoSize = 0;
        float reloadDelay = 0;
        int audioClip = Sounds.HANDGUNRELOAD;

        switch (weapon.name) {
            case Items.Handgun:
                ammoType = Weapon.HANDGUN_COMPATIBLE_AMMO;
                ammoSize = Weapon.HANDGUN_MAX_CLIP;
                reloadDelay = Weapon.HANDGUN_RELOAD_COOLDOWN;
                audioClip = Sounds.HANDGUNRELOAD;
                break;
            case Items.Pistol:
                ammoType = Weapon.PISTOL_COMPATIBLE_AMMO;
                ammoSize = Weapon.PISTOL_MAX_CLIP;
                reloadDelay = Weapon.PISTOL_RELOAD_COOLDOWN;
                audioClip = Sounds.PISTOLRELOAD;
                break;
            case Items.PistolB:
                ammoType = Weapon.PISTOLB_COMPATIBLE_AMMO;
                ammoSize = Weapon.PISTOLB_MAX_CLIP;
                reloadDelay = Weapon.PISTOLB_RELOAD_COOLDOWN;
                audioClip = Sounds.PISTOLRELOAD;
                break;
            case Items.PistolC:
                ammoType = Weapon.PISTOLC_COMPATIBLE_AMMO;
                ammoSize = Weapon.PISTOLC_MAX_CLIP;
                reloadDelay = Weapon.PISTOLC_RELOAD_COOLDOWN;
                audioClip = Sounds.PISTOLRELOAD;
                break;
            case Items.Shotgun:
                ammoType = Weapon.SHOTGUN_COMPATIBLE_AMMO;
                ammoSize = Weapon.SHOTGUN_MAX_CLIP;
                reloadDelay = Weapon.SHOTGUN_RELOAD_COOLDOWN;
                audioClip = Sounds.SHOTGUNRELOAD;
                break;
            case Items.ShotgunB:
                ammoType = Weapon.SHOTGUNB_COMPATIBLE_AMMO;
                ammoSize = Weapon.SHOTGUNB_MAX_CLIP;
                reloadDelay = Weapon.SHOTGUNB_RELOAD_COOLDOWN;
                audioClip = Sounds.SHOTGUNRELOAD;
                break;
            case Items.Magnum:
                ammoType = Weapon.MAGNUM_COMPATIBLE_AMMO;
                ammoSize = Weapon.MAGNUM_MAX_CLIP;
                reloadDelay = Weapon.MAGNUM_RELOAD_COOLDOWN;
                audioClip = Sounds.MAGNUMRELOAD;
                break;
            case Items.AssaultRifle:
                ammoType = Weapon.AR_COMPATIBLE_AMMO;
                ammoSize = Weapon.AR_MAX_CLIP;
                reloadDelay = Weapon.AR_RELOAD_COOLDOWN;
                audioClip = Sounds.ARRELOAD;
                break;
            case Items.AssaultRifleB:
                ammoType = Weapon.ARB_COMPATIBLE_AMMO;
                ammoSize = Weapon.ARB_MAX_CLIP;
                reloadDelay = Weapon.ARB_RELOAD_COOLDOWN;
                audioClip = Sounds.ARRELOAD;
                break;
            case Items.GrenadeLauncherA:
                ammoType = Weapon.GRA_COMPATIBLE_AMMO;
                ammoSize = Weapon.GRA_MAX_CLIP;
                reloadDelay = Weapon.GRA_RELOAD_COOLDOWN;
                audioClip = Sounds.GRRELOAD;
                break;
            case Items.GrenadeLauncherB:
                ammoType = Weapon.GRB_COMPATIBLE_AMMO;
                ammoSize = Weapon.GRB_MAX_CLIP;
                reloadDelay = Weapon.GRB_RELOAD_COOLDOWN;
                audioClip = Sounds.GRRELOAD;
                break;
        }

        if (weapon.count >= ammoSize) {
            return;
        }

        if (ammoType == -1) {
            return;
        }

        if (ammoSize <= 0 || reloadDelay <= 0) {
            return;
        }

        for (int i = 0; i < player.inventory.items.Length; i++) {
            if (player.inventory.items [i].name == ammoType) {
                // Takes only what the magazine needs, capped by the stack. For example, clip 12
                // holding 4 with a stack of 5 takes 5, leaving 9 and emptying the stack, whose
                // slot is then cleared and published.
                int addAmmo = ammoSize - weapon.count;
                if (addAmmo > player.inventory.items [i].count) {
                    addAmmo = player.inventory.items [i].count;
                }

                weapon.count += addAmmo;
                player.inventory.items [i].count -= addAmmo;

                if (player.inventory.items [i].count <= 0) {
                    // Remove ammo item
                    player.inventory.items [i] = new InventoryItem ();
                    SetPlayerProperty<int> ("Slot" + i.ToString () + "Name", Items.DefaultItem);
                    SetPlayerProperty<int> ("Slot" + i.ToString () + "Count", 0);
                    inventoryController.RemoveInventorySpace ();
                } else {
                    SetPlayerProperty<int> ("Slot" + i.ToString () + "Count", player.inventory.items [i].count);
                }

                SetPlayerProperty<int> ("Slot" + player.inventory.equippedItem.ToString () + "Count", weapon.count);
                photonView.RPC ("PlaySound", PhotonTargets.All, audioClip);

                // The reload sets both cooldowns, so firing waits for it and the spinner stays up
                // until it ends.
                fireCooldown = reloadDelay;
                reloadingCooldown = reloadDelay;
                DisplayHoldingIndicator ("Reloading...");

                return;
            }
        }

        // can't find ammo, so play failure
        photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.EMPTYGUN);
    }

    /// <summary>
    /// While a quick turn runs without aiming, input rotation is ignored and the timer counts down.
    /// When it ends, the target is cleared so FixedUpdate stops turning toward it.
    /// </summary>
    private void RotatePlayer()
    {
        if (!aiming && spinTimer > 0) {
            spinTimer -= Time.fixedDeltaTime;
            if (spinTimer <= 0) {
                aimingLocation.eulerAngles = Vector3.zero;
                spinTimer = 0;
            }

            return;
        }

        if (player.holdTime > 0) {
            return;
        }

        if (aiming && aimingLocation.eulerAngles != Vector3.zero) {
            return;
        }

        Vector3 movement = new Vector3 (gameManager.rwPlayer.GetAxis ("Move Horizontal"), gameManager.rwPlayer.GetAxis ("Move Vertical"), 0);
        // Horizontal input inside the dead zone does nothing.
        if (movement.x < 0 && movement.x > turnSensitivity * -1.0f) {
            return;
        }

        if (movement.x > 0 && movement.x < turnSensitivity) {
            return;
        }

        // Turn rate is turnSpeed times the axis per second, halved while aiming. At full stick,
        // 125 and a 0.02 s step give 2.5 degrees per step, or 1.25 while aiming. Subtracting makes
        // positive input turn clockwise.
        int TURN_SHARPNESS = 1;
        if (movement.x != 0) {
            if (aiming) {
                TURN_SHARPNESS = 2;
            }

            Vector3 combinedRotation = transform.rotation.eulerAngles;
            combinedRotation -= new Vector3 (0, 0, movement.x * (turnSpeed / TURN_SHARPNESS * Time.deltaTime));
            transform.rotation = Quaternion.Euler (combinedRotation);
            SetAHAIcon ();
        }
    }

    /// <summary>
    /// Adds forward or backward force from the vertical axis. It does nothing during a quick turn,
    /// inside the dead zone, or while aiming, and drops a walk or run sprite back to idle in those
    /// cases.
    /// </summary>
    private void MovePlayer()
    {
        if (spinTimer > 0) {
            if (playerWalkObject.GetActive () || playerRunObject.GetActive ()) {
                SetLocalPlayerSprite (SpriteState.IDLE);
            }

            return;
        }

        Vector3 movement = new Vector3 (gameManager.rwPlayer.GetAxis ("Move Horizontal"), gameManager.rwPlayer.GetAxis ("Move Vertical"), 0);
        if (movement.y < 0 && movement.y > turnSensitivity * -1.0f) {
            if (playerWalkObject.GetActive () || playerRunObject.GetActive ()) {
                SetLocalPlayerSprite (SpriteState.IDLE);
            }

            return;
        }

        if (movement.y > 0 && movement.y < turnSensitivity) {
            if (playerWalkObject.GetActive () || playerRunObject.GetActive ()) {
                SetLocalPlayerSprite (SpriteState.IDLE);
            }

            return;
        }

        if (!aiming && movement.y != 0) {
            float angle = transform.eulerAngles.magnitude * Mathf.Deg2Rad;
            Vector3 direction = new Vector3 (0, 0, 0);

            // The facing vector is scaled by SPEED_MOD and again by the same factor when added to
            // trueForce. Walking forward adds 46×46 = 2116, running 55×55 = 3025, and backing up
            // 22.5×46 = 1035 (22.5×55 if running). FixedUpdate then applies a fifth of these.
            float SPEED_MOD = 46.0f;
            if (running) {
                SPEED_MOD = 55.0f;
            }

            if (movement.y > 0) {
                direction.x += Mathf.Cos (angle) * SPEED_MOD;
                direction.y += Mathf.Sin (angle) * SPEED_MOD;

                if (running) {
                    if (!playerRunObject.GetActive ()) {
                        SetLocalPlayerSprite (SpriteState.RUNNING);
                    }
                } else {
                    if (!playerWalkObject.GetActive ()) {
                        SetLocalPlayerSprite (SpriteState.WALKING);
                    }
                }
            }

            if (movement.y < 0) {
                direction.x -= Mathf.Cos (angle) * 22.5f;
                direction.y -= Mathf.Sin (angle) * 22.5f;

                if (!playerWalkObject.GetActive ()) {
                    SetLocalPlayerSprite (SpriteState.WALKING);
                }
            }

            trueForce += direction * SPEED_MOD;
            SetAHAIcon ();
        } else {
            if (playerWalkObject.GetActive () || playerRunObject.GetActive ()) {
                SetLocalPlayerSprite (SpriteState.IDLE);
            }
        }
    }

    /// <summary>
    /// The first checks cover a destroyed component or object, since Unity's overloaded == reports
    /// destroyed objects as null. By default the icon updates only while not aiming.
    /// </summary>
    public void SetAHAIcon(bool overrideAim = false)
    {
        if (this == null || gameObject == null || noticeSprite == null)
        {
            return;
        }
        
        if (!aiming || overrideAim) {
            RaycastHit2D[] hits = isInFront ();

            if (hits != null && hits.Length > 0) {
                for (int i = 0; i < hits.Length; i++) {
                    if (hits [i].collider.tag != "Item" && hits [i].collider.tag != "Note" && hits [i].collider.tag != "Lock" &&
                        hits [i].collider.tag != "Interest" && hits [i].collider.tag != "Door") {
                        continue;
                    }

                    Interest interest = null;
                    if (hits [i].collider.tag == "Interest") {
                        interest = hits [i].collider.gameObject.GetComponent<Interest> ();
                    }

                    Lock foundLock = null;
                    if (hits [i].collider.tag == "Lock") {
                        foundLock = hits [i].collider.gameObject.GetComponent<Lock> ();
                    }

                    Note note = null;
                    if (hits [i].collider.tag == "Note") {
                        note = hits [i].collider.gameObject.GetComponent<Note> ();
                    }

                    // Items, notes and doors always show the icon. Locks show it unless already
                    // unlocked. Interests show it when they are not entry-triggered or are
                    // purchasable, and are not a view-once interest already seen.
                    if (hits [i].collider.tag == "Item" || hits [i].collider.tag == "Note" || (hits [i].collider.tag == "Interest" && interest != null && ((!interest.onEntry || interest.purchasable) && (!interest.viewOnce || !interest.viewed))
                        || (hits [i].collider.tag == "Door" || (hits [i].collider.tag == "Lock" && foundLock != null && !foundLock.alreadyUnlocked)))) {
                        noticeSprite.transform.rotation = Quaternion.identity;

                        // Colour: green if a purchase is affordable, red if not, grey for a viewed
                        // note or interest, green for an item (also enabling its map icon), and
                        // yellow otherwise. An item holding DefaultItem hides the icon.
                        Color iconColor = noticeSpriteActual.color;
                        if (interest != null && interest.purchasable) {
                            if (PhotonNetwork.player.GetScore () >= interest.itemToPurchaseCost) {
                                iconColor = new Color (0, 0.8f, 0.1f);
                            } else {
                                iconColor = new Color (1, 0, 0);
                            }
                        } else if ((interest != null && interest.viewed) || (note != null && note.viewed)) {
                            iconColor = new Color (0.7f, 0.7f, 0.7f);
                        } else if (hits [i].collider.tag == "Item") {
                            if (hits [i].collider.gameObject.GetComponent<Item> ().item.name == Items.DefaultItem) {
                                if (noticeSprite != null) {
                                    noticeSprite.SetActive (false);   
                                }
                                return;
                            }

                            if (hits [i].collider.gameObject.GetComponent<TORVATRA.DMMapIcon> ()) {
                                hits [i].collider.gameObject.GetComponent<TORVATRA.DMMapIcon> ().enabled = true;
                            }

                            iconColor = new Color (0, 0.8f, 0.1f);
                        } else {
                            iconColor = Color.yellow;
                        }

                        noticeSpriteActual.color = iconColor;

                        if (noticeSprite != null) {
                            noticeSprite.SetActive (true);   
                        }

                        return;
                    }
                }
            }
        }

        if (noticeSprite != null) {
            noticeSprite.SetActive (false);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
    }

    /// <summary>
    /// Trigger handling runs only for the owner and ignores this player's own child colliders.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!photonView.isMine) {
            return;
        }

        if (collision.transform.IsChildOf (transform)) {
            return;
        }

        // Entering a camera zone copies its distance, position and follow flag into the player
        // state, and UpdateCamera eases toward them.
        if (collision.gameObject.tag == "Camera") {
            CameraView camera = collision.gameObject.GetComponent<CameraView> ();
            if (camera == null) {
                return;
            }

            player.cameraDistance = camera.distance;
            player.cameraPos = camera.transform.position;
            player.cameraFollowsPlayer = camera.followPlayer;
        } else if (collision.gameObject.tag == "Interest") {
            Interest interest = collision.gameObject.GetComponent<Interest> ();

            // Entry-triggered interests fire once per entry unless they are view-once and already
            // seen. After the text is shown, a networked interest with a non-empty
            // objectiveOnEntry is destroyed for all clients.
            if (interest != null && interest.onEntry && interest.interestText != null) {
                if (!interest.viewOnce || !interest.viewed) {
                    if (interest.victory) {
                        gameManager.photonView.RPC ("Victory", PhotonTargets.All, new object[]{ });
                    } else {
                        gameManager.inspectionController.Enable (interest);
                        interest.viewed = true;

                        if (interest.gameObject != null && interest != null && interest.objectiveOnEntry != string.Empty && interest.GetComponent<PhotonView> () != null) {
                            PhotonNetwork.Destroy (interest.gameObject);
                        }
                    }
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!photonView.isMine) {
            return;
        }

        if (collision.transform.IsChildOf (transform)) {
            return;
        }

        if (collision.gameObject.tag == "Camera") {
            CameraView camera = collision.gameObject.GetComponent<CameraView> ();
            if (camera == null) {
                return;
            }

            // Leaving a zone restores player-follow with distance 1.5, but only if that zone is
            // the one currently applied. Leaving an older, overlapping zone does not undo a newer
            // one.
            if (camera.transform.position == player.cameraPos) {
                player.cameraFollowsPlayer = true;
                player.cameraPos = Vector3.zero;
                player.cameraDistance = 1.5f;
            }
        } else if (collision.gameObject.tag == "Interest") {
            Interest interest = collision.gameObject.GetComponent<Interest> ();
            // Leaving an entry-triggered interest closes the inspection text it opened.
            if (interest.onEntry) {
				gameManager.inspectionController.Exit ();
            }
        }
    }

    #region Player Interactions

    /// <summary>
    /// Replaces the whole state object with the one passed in.
    /// </summary>
    private void UpdateInternalState(GamePlayer state)
    {
        player = state;
    }

    /// <summary>
    /// On success the world item is asked to remove itself through NotifyDestroyMe.
    /// </summary>
    public bool AddItemToInventory(Item newItem)
    {
        if (AddItemToInventory (newItem.item)) {
            newItem.NotifyDestroyMe();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false for DefaultItem. freeSlot is the first empty slot, or the item count if none
    /// is empty; any slot at or beyond inventorySize counts as unavailable.
    /// </summary>
    public bool AddItemToInventory(InventoryItem newItem, bool tryAutoEquip = false)
    {
        Debug.Log ("<color=orange>Trying to add to player inventory: " + newItem.name + " " + newItem.count);
        if (newItem.name == Items.DefaultItem) {
            return false;
        }

        // Look for free slot
        int freeSlot = 0;
        foreach (InventoryItem item in player.inventory.items) {
            if (item.name == Items.DefaultItem) {
                break;
            }
            freeSlot++;
        }

        // Look for stack slot
        bool isAmmo = newItem.name == Items.HandgunMagazine || newItem.name == Items.ShotgunShells ||
            newItem.name == Items.MagnumRounds || newItem.name == Items.GrenadeAmmo || 
            newItem.name == Items.AssaultRifleRounds;
        // Ammo first tries the first stack of the same type below the combined maximum. If there
        // is none, it falls through to a free slot and fails only if that is also missing.
        if (isAmmo) {
            int max = gameManager.GetMaxCombinedAmmo (newItem.name);
            int stackSlot = 0;
            foreach (InventoryItem stackItem in player.inventory.items)
            {
                if (stackItem.name == newItem.name && stackItem.count < max) {
                    break;
                }
                stackSlot++;
            }

            // Not even an eligible stack. Try to add to free slot
            if (stackSlot >= player.inventory.inventorySize) {
                if (freeSlot >= player.inventory.inventorySize) {
                    return false;
                }
            } else {
                // Stack possible. Add to stack and free slot what remains, if free slot exists
                int remaining;
                // With a stack found, the call always returns true. For example, with a max of 30,
                // a stack of 25 and 10 new rounds, 5 are merged. The other 5 go into a free slot,
                // or are dropped at the player's feet if there is none.
                CombineAmmo (player.inventory.items [stackSlot], stackSlot, newItem, out remaining);

                if (freeSlot < player.inventory.inventorySize && remaining > 0) {
                    player.inventory.items [freeSlot] = new InventoryItem (newItem.name, remaining);
                    SetPlayerProperty<int> ("Slot" + freeSlot.ToString () + "Name", newItem.name);
                    SetPlayerProperty<int> ("Slot" + freeSlot.ToString () + "Count", newItem.count);
                } else if (remaining > 0) {
                        // Drop the remaining item
                        gameManager.DiscardItem (new InventoryItem (newItem.name, remaining), transform.position, transform.rotation);
                }

                return true;
            }
        }

        if (freeSlot >= player.inventory.inventorySize) {
            return false;
        }

        player.inventory.items [freeSlot] = new InventoryItem (newItem.name, newItem.count);
        SetPlayerProperty<int> ("Slot" + freeSlot.ToString () + "Name", newItem.name);
        SetPlayerProperty<int> ("Slot" + freeSlot.ToString () + "Count", newItem.count);

        // With tryAutoEquip, a newly placed weapon becomes the equipped slot.
        if (tryAutoEquip && gameManager.inventoryController.IsWeapon (player.inventory.items [freeSlot])) {
            player.inventory.equippedItem = freeSlot;
        }

        Debug.Log ("<color=orange>Finished adding to player inventory: " + newItem.name + " " + newItem.count + "</color>");
        return true;
    }

    // Moves ammo from secondary into primary up to the maximum; remaining holds what is left over. Updates networked properties.
    private bool CombineAmmo(InventoryItem primary, int primaryID, InventoryItem secondary, out int remaining)
    {
        // Check for max and compute available amount
        int maxCombinedAmmo = gameManager.GetMaxCombinedAmmo (primary.name);
        // A maximum of 0 or a full stack leaves both counts unchanged, plays the fail sound and
        // reports the whole secondary count as remaining.
        if (maxCombinedAmmo == 0 || maxCombinedAmmo == primary.count)
        {
            weaponFireSource.PlayOneShot (failSFX);
            remaining = secondary.count;
            return false;
        }

        // Account for max ammo, compute remaining, and set new counts
        int useAmount = maxCombinedAmmo - primary.count;
        if (useAmount > secondary.count) {
            useAmount = secondary.count;
        }

        primary.count += useAmount;
        secondary.count -= useAmount;

        SetPlayerProperty<int> ("Slot" + primaryID + "Count", primary.count);

        remaining = secondary.count;
        return true;
    }

    /// <summary>
    /// Adopts a new flashlight object and matches its state to player.flashlight.
    /// </summary>
    private void UpdateFlashlightReference(GameObject light)
    {
        flashLight = light.GetComponent<Light>();
        if (flashLight) {
            flashLight.enabled = player.flashlight;
        }
    }

    private void UpdateMuzzleflashReference(GameObject light)
    {
        muzzleflashLight = light.GetComponent<Light> ();
    }

    /// <summary>
    /// Blocked while the use cooldown runs. Other clients receive SetFlashlight with the explicit
    /// new state rather than a toggle, so their copies end at the sender's value.
    /// </summary>
    [PunRPC]
    private void ToggleFlashlight(bool sendNetwork = true)
    {
        if (useCooldown > 0) {
            return;
        }

        weaponFireSource.PlayOneShot (aimHandgunSFX);

        Debug.Log ("player.flashlight: " + player.flashlight);
        Debug.Log ("flashlight.enabled: " + flashLight.enabled);
        player.flashlight = !player.flashlight;
        flashLight.enabled = player.flashlight;

        Debug.Log ("player.flashlight: " + player.flashlight);
        Debug.Log ("flashlight.enabled: " + flashLight.enabled);

        if (sendNetwork) {
            photonView.RPC ("SetFlashlight", PhotonTargets.Others, player.flashlight);
        }
    }

    [PunRPC]
    private void SetFlashlight(bool state)
    {
        player.flashlight = state;
        flashLight.enabled = player.flashlight;

        weaponFireSource.PlayOneShot (aimHandgunSFX);
    }

    /// <summary>
    /// Lights the muzzle for 0.15 s and spawns smoke 15% of the way from the flash toward the
    /// player. Remote calls pass false, so the RPC is not sent again.
    /// </summary>
    [PunRPC]
    private void ToggleMuzzleflash(bool sendNetwork = true)
    {
        muzzleflashLight.enabled = true;
        muzzleFlashAnim.SetActive (true);
        muzzleFlashCooldown = 0.15f;

        gameManager.InstantiatePrefabLocal ("Effect Small Smoke", Vector3.Lerp(muzzleFlashAnim.transform.position, transform.position, 0.15f), Quaternion.identity);

        if (sendNetwork) {
            photonView.RPC ("ToggleMuzzleflash", PhotonTargets.Others, false);
        }
    }

    /// <summary>
    /// Sets aiming on remote copies, which OtherPlayerUpdate uses to show or hide the aim line.
    /// </summary>
    [PunRPC]
    private void ToggleLasersight(bool on, bool sendNetwork = true)
    {
        aiming = on;

        if (sendNetwork) {
            photonView.RPC ("ToggleLasersight", PhotonTargets.Others, on, false);
        }
    }

    /// <summary>
    /// Forwards pos to SpawnBloodStrike on all clients.
    /// </summary>
    [PunRPC]
    public void ToggleBloodSplatter(Vector3 pos, bool looping, int index, bool sendNetwork = true)
    {
        photonView.RPC ("SpawnBloodStrike", PhotonTargets.All, new object[]{ pos });
    }

    /// <summary>
    /// Sparks reuse the single wall-impact particle system, moving it to pos and lighting it for
    /// 0.22 s. Smoke is spawned for every impact.
    /// </summary>
    [PunRPC]
    private void ToggleBulletImpact(Vector3 pos, bool showSparks = true, bool sendNetwork = true)
    {
        if (showSparks) {
            bulletImpactPS.transform.position = pos;
            bulletImpactPS.Play ();
            bulletImpactPS.gameObject.GetComponent<LightTimer> ().Play (pos, 0.22f);
            weaponFireSource.PlayOneShot (fireDingSFX);   
        }

        gameManager.InstantiatePrefabLocal ("Effect Small Smoke", pos, Quaternion.identity);

        if (sendNetwork) {
            photonView.RPC ("ToggleBulletImpact", PhotonTargets.Others, pos, showSparks, false);
        }
    }

    /// <summary>
    /// Restarts the swing from its rest position. Remote copies turn off the melee collider, so
    /// only the owner's swing collider stays enabled.
    /// </summary>
    [PunRPC]
    private void ToggleMeleeAnimation(bool sendNetwork = true)
    {
        melee.transform.localPosition = meleeStartingLocalPosition;

        meleeTimer = 0.45f;
        melee.SetActive (true);

        if (!player.mainPlayer) {
            melee.GetComponent<CircleCollider2D> ().enabled = false;
        }

        if (sendNetwork) {
            photonView.RPC ("ToggleMeleeAnimation", PhotonTargets.Others, false);
        }
    }

    /// <summary>
    /// Returns false and plays the fail sound at full health. Integer division applies the offline
    /// boost, then the difficulty reduction, then the ETHAN bonus. For example, offline on HARD, 20
    /// becomes 30, then 23, then 30 for ETHAN; the result is capped at maxHealth.
    /// </summary>
    public bool RestoreHealth(int health)
    {
        if (player.health >= player.maxHealth) {
            weaponFireSource.PlayOneShot (failSFX);
            return false;
        }

        if (PhotonNetwork.offlineMode) {
            Debug.Log ("<color=purple>Healing offline and giving a boost!</color>");
            if (gameManager.gameDifficulty == Difficulty.NORMAL) {
                health *= 2;
            } else if (gameManager.gameDifficulty == Difficulty.HARD) {
                health += (health / 2);
            }
        }

        switch (gameManager.gameDifficulty) {
            case Difficulty.NORMAL:
                break;
            case Difficulty.HARD:
                health -= (health / 4);
                break;
            case Difficulty.BIOHAZARD:
                health -= (health / 3);
                break;
        }

        if (player.character == Character.ETHAN) {
            health += (health / 3);
        }

        player.health += health;
        if (player.health > player.maxHealth) {
            player.health = player.maxHealth;
        }

        SetPlayerProperty<int> ("Health", player.health);
        return true;
    }

    /// <summary>
    /// Only the owner applies damage, and none is applied once health is 0 or below. For example,
    /// 10 damage on BIOHAZARD becomes 15, and MASON then takes 15 - 1 = 14; integer division means
    /// damage under 10 gets no character change.
    /// </summary>
    public void TakeDamage(int damage, bool poison = false)
    {
        if (!photonView.isMine) {
            return;
        }

        if (player.health <= 0) {
            return;
        }

        switch (gameManager.gameDifficulty) {
            case Difficulty.NORMAL:
                break;
            case Difficulty.HARD:
                damage += (damage / 4);
                break;
            case Difficulty.BIOHAZARD:
                damage += (damage / 2);
                break;
        }

        switch (gameManager.gameCharacter) {
            case Character.MASON:
                Debug.Log ("Mason took this much less damage: " + (damage / 10));
                damage -= (damage / 10);
                break;
            case Character.ALENDRA:
                Debug.Log ("Alendra took this much more damage: " + (damage / 10));
                damage += (damage / 10);
                break;
        }

        if (damage < 0) {
            damage = 0;
        }

        Debug.Log ("Player :: TakeDamage() - Player takes: " + damage + " Game Difficulty: " + gameManager.gameDifficulty);

        player.health -= damage;
        SetPlayerProperty<int> ("Health", player.health);

        if (poison) {
            player.poisoned = true;
            SetPlayerProperty<int> ("Poison", 1);
        }

        photonView.RPC ("PlaySound", PhotonTargets.All, Sounds.PLAYERHIT);

        // On death the main player drops the inventory, spawns remains and a stain on all clients,
        // and enters game over. The object is then destroyed locally offline, or across the
        // network online.
        if (player.health <= 0) {
            if (player.mainPlayer) {
                if (gameManager.GetSteamStats () != null) {
                    gameManager.GetSteamStats ().IncrementStat (Stats.STAT_TOTAL_DEATHS, 1);
                }

                DropPlayerInventory ();

                gameManager.photonView.RPC ("InstantiatePrefabLocal", PhotonTargets.All, new object[]{ "Remains1", transform.position, transform.rotation });
                gameManager.photonView.RPC ("InstantiatePrefabLocal", PhotonTargets.All, new object[]{ "BloodStain4", transform.position, transform.rotation });

                gameManager.EnterGameOverView ();

                if (PhotonNetwork.offlineMode) {
                    Destroy (gameObject);
                } else {
                    gameManager.PostEventLog ("Player " + player.name + " has died.", true);
                    PhotonNetwork.Destroy (gameObject);
                }
            }
        } else {
            // Surviving a hit leaves at most one small stain per 1.5 s and refreshes an open
            // inventory view.
            if (smallBloodPersonalTimeout <= 0) {
                gameManager.photonView.RPC ("InstantiatePrefabLocal", PhotonTargets.All, new object[]{ "BloodStainSmall", transform.position, transform.rotation });
                smallBloodPersonalTimeout = 1.5f;
            }

            if (inventoryController.inUse) {
                inventoryController.SyncInventoryView (false);
            }
        }
    }

    /// <summary>
    /// Drops go to the first other player whose Health property is above 0. If there is none, they
    /// stay at this player's position.
    /// </summary>
    public void DropPlayerInventory()
    {
        if (!photonView.isMine) {
            return;
        }

        ExitGames.Client.Photon.Hashtable ownerProperties = photonView.owner.customProperties;

        Vector3 pos = transform.position;
        int dropTargetID = photonView.owner.ID;

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {
            if (PhotonNetwork.playerList [i].ID == photonView.owner.ID) {
                continue;
            }

            ExitGames.Client.Photon.Hashtable tbl = PhotonNetwork.playerList [i].customProperties;

            int health = (int)tbl ["Health"];
            if (health > 0) {
                dropTargetID = PhotonNetwork.playerList [i].ID;
                break;
            }
        }

        string msgName = string.Empty;

        // The drop position and the name in the log message come from the scene Player whose owner
        // matches the chosen target.
        Player[] players = FindObjectsOfType (typeof(Player)) as Player[];
        if (players != null) {
            for (int i = 0; i < players.Length; i++) {
                if (players [i].photonView.owner.ID == dropTargetID) {
                    pos = players [i].gameObject.transform.position;
                    msgName = players [i].photonView.owner.name;
                }
            }   
        }

        // Go through all item names
        for (int i = 0; i <= 8; i++)
        {
            string name = "Slot" + i.ToString () + "Name";
            string count = "Slot" + i.ToString () + "Count";

            if (ownerProperties.ContainsKey (name) && ownerProperties.ContainsKey (count)) {
                int nameValue = (int)ownerProperties [name];
                int countValue = (int)ownerProperties [count];

                if (nameValue == 0) {
                    continue;
                }

                // Find prefab and instantiate it at pos with quantity countValue
                string prefabName = gameManager.ItemToPrefab (nameValue);
                if (prefabName == string.Empty) {
                    continue;
                }

                InstantiateScenePrefab (prefabName, pos, countValue);

                player.inventory.items [i] = new InventoryItem (Items.DefaultItem, 0);
                SetPlayerProperty<int> ("Slot" + i.ToString () + "Name", Items.DefaultItem);
                SetPlayerProperty<int> ("Slot" + i.ToString () + "Count", 0);
            }
        }

        if (msgName != string.Empty) {
            gameManager.PostEventLog (player.name + "'s inventory has dropped at " + msgName + "'s location.", true);
        }
    }

    /// <summary>
    /// Only the master client creates scene objects. Other clients forward the same arguments to
    /// the master client by RPC.
    /// </summary>
    [PunRPC]
    public void InstantiateScenePrefab(string prefabName, Vector3 pos, int count)
    {
        if (PhotonNetwork.isMasterClient) {
            gameManager.InstantiateScenePrefab (prefabName, pos, count);
        } else {
            photonView.RPC ("InstantiateScenePrefab", PhotonTargets.MasterClient, new object[]{ prefabName, pos, count });
        }
    }

    /// <summary>
    /// Set and network local player animation states,
    /// based off of local information alone.
    /// </summary>
    private void SetLocalPlayerSprite(int state, bool overrideAnyway = false)
    {
        if (player.inventory.multiplayerState == state && !overrideAnyway) {
            return;
        }

        int character = player.character;
        int weapon = -1;

        if (state != SpriteState.IDLE && state != SpriteState.WALKING && state != SpriteState.RUNNING) {
            if (player.inventory.equippedItem != -1) {
                weapon = player.inventory.items [player.inventory.equippedItem].name;
            } else if (state == SpriteState.AIMING || state == SpriteState.FIRING) {
                weapon = Items.Punch;
            }
        }

        SetPlayerSprite (character, weapon, state);
        photonView.RPC ("SetPlayerSprite", PhotonTargets.Others, character, weapon, state);
    }

    [PunRPC]
    private void SetPlayerSprite(int character, int weapon, int state)
    {
        // Avoids redundant sprite frames unless
        // the weapon changes, or for idle,
        // running and walking states.
        if (weapon == player.inventory.multiplayerWeapon && state != SpriteState.IDLE 
			&& state != SpriteState.WALKING && state != SpriteState.RUNNING) {
            return;
        }

        // The state is recorded before the sprite changes, so SetLocalPlayerSprite's early-return
        // check uses the latest value.
        player.inventory.multiplayerState = state;
        player.inventory.multiplayerWeapon = weapon;

        if (state == SpriteState.WALKING) {
            playerWalkObject.SetActive (true);
            playerRunObject.SetActive (false);
            playerSpriteObject.SetActive (false);
        } else if (state == SpriteState.RUNNING) {
            Debug.Log ("Successfully set run sprite");

            playerRunObject.SetActive (true);
            playerWalkObject.SetActive (false);
            playerSpriteObject.SetActive (false);
        } else {
            playerSpriteObject.SetActive (true);
            playerWalkObject.SetActive (false);
            playerRunObject.SetActive (false);

            // Firearm variants share one sprite per family, and -1 or any unlisted item falls back
            // to the idle sprite.
            switch (weapon) {
                case Items.Punch:
                    playerSpriteRenderer.sprite = playerPunchSprite;
                    break;
                case Items.Knife:
                    playerSpriteRenderer.sprite = playerKnifeSprite;
                    break;
                case Items.Axe:
                    playerSpriteRenderer.sprite = playerAxeSprite;
                    break;
                case Items.Pick:
                    playerSpriteRenderer.sprite = playerPickSprite;
                    break;
                case Items.Pistol:
                case Items.PistolB:
                case Items.PistolC:
                case Items.Handgun:
                    playerSpriteRenderer.sprite = playerHandgunSprite;
                    break;
                case Items.Magnum:
                    playerSpriteRenderer.sprite = playerMagnumSprite;
                    break;
                case Items.ShotgunB:
                case Items.Shotgun:
                    playerSpriteRenderer.sprite = playerShotgunSprite;
                    break;
                case Items.AssaultRifleB:
                case Items.AssaultRifle:
                    playerSpriteRenderer.sprite = playerARSprite;
                    break;
                case Items.GrenadeLauncherA:
                case Items.GrenadeLauncherB:
                    playerSpriteRenderer.sprite = playerGrenadeSprite;
                    break;
                default:
                    playerSpriteRenderer.sprite = playerIdleSprite;
                    break;
            }
        }
    }

    /// <summary>
    /// Only the owner can destroy its networked object; on other clients this call does nothing.
    /// </summary>
    [PunRPC]
    private void DestroyMe()
    {
        if (photonView.isMine) {
            PhotonNetwork.Destroy (gameObject);
        }
    }

    /// <summary>
    /// Sets the display name; the sendNetwork argument does not change what happens.
    /// </summary>
    [PunRPC]
    public void UpdatePlayerName(string name, bool sendNetwork = false)
    {
        player.name = name;
    }

    /// <summary>
    /// Position is sent before rotation, and the receiver must read in that same order. Each packet
    /// resets both interpolation fractions so easing restarts from the current pose.
    /// </summary>
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isReading) {
            if (!photonView.isMine) {
                truePosition = (Vector3)stream.ReceiveNext ();
                onUpdatePos = transform.position;
                fraction = 0;

                trueRotation = (Quaternion)stream.ReceiveNext ();
                onUpdateRot = transform.rotation;
                fractionRot = 0;
            }
        } else {
            if (photonView.isMine) {
                stream.SendNext (transform.position);
                stream.SendNext (transform.rotation);
            }
        }
    }

    #region Heartbeat Sensor

    /// <summary>
    /// Every loop checks for an enemy within 2.25 units. If one is found, a heartbeat plays, the
    /// monster music rises, and the next check waits 0.8 s plus that collider's distance; for
    /// example, 2 units gives 2.8 s, so beats speed up as enemies close in.
    /// </summary>
    public IEnumerator scanForDanger()
    {
        if (photonView.isMine) {
            while (true)
            {
                float speedModifier = 0.8f;

                int layerMask = 1 << LayerMask.NameToLayer ("Enemies");
                // OverlapCircle returns one overlapping collider, not necessarily the closest one.
                Collider2D hit = Physics2D.OverlapCircle (new Vector2 (transform.position.x, transform.position.y), 2.25f, layerMask);
                if (hit) {
                    heartbeatSource.PlayOneShot (gameManager.heartbeatSFX);
                    speedModifier += Vector2.Distance (new Vector2 (hit.transform.position.x, hit.transform.position.y), new Vector2 (transform.position.x, transform.position.y));
                    gameManager.monsterMusic.StartRising ();
                } else {
                    gameManager.monsterMusic.StopRising ();
                }

                yield return new WaitForSeconds (speedModifier);
            }
        }
    }

    #endregion

    #region Main player attributes

    /// <summary>
    /// Only the main player accumulates external force. The factor of 5000 and FixedUpdate's
    /// division by 5 give a net factor of 1000.
    /// </summary>
    public void ApplyForce(Vector3 force)
    {
        if (player.mainPlayer) {
            trueForce += force * 100.0f * 50.0f;
        }
    }

    /// <summary>
    /// RPC version of ApplyForce with the same scaling and the same main-player check.
    /// </summary>
    [PunRPC]
    private void ApplyForceNetwork(Vector3 force)
    {
        if (!player.mainPlayer) {
            return;
        }

        trueForce += force * 100.0f * 50.0f;
    }

    /// <summary>
    /// Spawns a local blood effect; callers send it to all clients so each creates its own.
    /// </summary>
    [PunRPC]
    public void SpawnBloodStrike(Vector3 position)
    {
        Debug.Log ("Spawning blood strike effect");

        gameManager.InstantiatePrefabLocal ("BloodStrike",
            position, Quaternion.identity);
    }

    /// <summary>
    /// Poison ticks call this on all clients at the poisoned player's position.
    /// </summary>
    [PunRPC]
    public void SpawnPoisonStrike(Vector3 position)
    {
        Debug.Log ("Spawning poison strike effect");

        gameManager.InstantiatePrefabLocal ("PoisonStrike",
            position, Quaternion.identity);
    }

    #endregion

    #endregion

    #region Network and Photon Property Extensions

    /// <summary>
    /// Writes a single key into the current room's properties; it needs PhotonNetwork.room to be
    /// set.
    /// </summary>
    public void SetRoomProperty<T>(string key, T value)
    {
        ExitGames.Client.Photon.Hashtable room = new ExitGames.Client.Photon.Hashtable()
        {
            { key, value },
        };

        PhotonNetwork.room.SetCustomProperties (room);
    }

    /// <summary>
    /// Returns default(T) for a missing key. A stored value of another type makes the cast throw
    /// InvalidCastException.
    /// </summary>
    public T GetRoomProperty<T>(string key)
    {
        if (PhotonNetwork.room.customProperties.ContainsKey (key) == false) {
            return default(T);
        }

        return (T)PhotonNetwork.room.customProperties [key];
    }

    /// <summary>
    /// Always writes the local client's own properties, so the inventory and health keys used above
    /// describe whoever runs this code.
    /// </summary>
    public void SetPlayerProperty<T>(string key, T value)
    {
        ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable()
        {
            { key, value },
        };

        PhotonNetwork.player.SetCustomProperties (properties);
    }
    
    /// <summary>
    /// Sends a whole table in one update, as SyncPlayerInfo does.
    /// </summary>
    public void SetPlayerProperty(ExitGames.Client.Photon.Hashtable table)
    {
        PhotonNetwork.player.SetCustomProperties (table);
    }
    
    /// <summary>
    /// Reads from the local client's properties and returns default(T) for a missing key, which
    /// Awake relies on to get null strings.
    /// </summary>
    public T GetPlayerProperty<T>(string key)
    {
        if (PhotonNetwork.player.customProperties.ContainsKey (key) == false) {
            return default(T);
        }

        return (T)PhotonNetwork.player.customProperties [key];
    }

    #endregion

}
