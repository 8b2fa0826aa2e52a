/*
 * Drives a networked Photon enemy. The master client, or an offline game, runs targeting, path
 * following and attacks, while other clients only ease toward the position and rotation the view's
 * owner streams in OnPhotonSerializeView. Awake wraps the serialized startup values into a
 * GameEnemy and scales its health from instantiation data; Start caches components, builds three
 * audio sources and starts the moan loop. On the master, Update picks a target, refreshes a
 * PolyNav2D route every 1.5 seconds and builds up force in trueForce, which FixedUpdate applies
 * and clears. Player collisions trigger a random grab, strike or cloud attack, melee weapon
 * triggers deal damage and knockback, and RPCs mirror state changes to other clients. On
 * destruction after death it credits horde spawners, drops items and powerups on the master, and
 * spawns death effects locally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Zombie : Photon.MonoBehaviour
{

    /// <summary>
    /// Set by OnApplicationQuit so OnDestroy can skip all death handling while the application
    /// shuts down.
    /// </summary>
    private bool isQuitting;

    /// <summary>
    /// Used for every RPC sent here and for the isMine checks in serialization and DestroyMe.
    /// </summary>
    public PhotonView photonView;
    /// <summary>
    /// Latest position received from the owner. Non-master clients lerp from onUpdatePos toward it,
    /// and skip that step while it is still the zero vector, before any packet has arrived.
    /// </summary>
    Vector3 truePosition = Vector3.zero;
    Vector3 onUpdatePos = Vector3.zero;
    /// <summary>
    /// Interpolation progress. Each received packet resets it to 0, and Update advances it by nine
    /// per second, so the received position is reached in about 0.11 s.
    /// </summary>
    float fraction;
    /// <summary>
    /// Rotation counterpart of truePosition; Update leaves rotation alone while this still equals
    /// identity.
    /// </summary>
    Quaternion trueRotation = Quaternion.identity;
    Quaternion onUpdateRot = Quaternion.identity;
    /// <summary>
    /// Force gathered during Update and by ApplyForce/ApplyForceNetwork, which scale outside forces
    /// by 100 before adding them. It is applied once and zeroed in the next FixedUpdate.
    /// </summary>
    Vector3 trueForce = Vector3.zero;
    Vector3 lastUpdatePos = Vector3.zero;

    public bool cullExempt;
    /// <summary>
    /// When set, TargetNearestPlayer picks a random player anywhere whenever there is no target,
    /// and a player disconnect clears the target so a new one is chosen.
    /// </summary>
    public bool endlessSeek;

    public GameEnemy enemy;
    public int difficulty = Difficulty.INVALID;

    //network data (for when we instantiate an enemy over the network.):
    public int startupType;
    /// <summary>
    /// Awake feeds these startup values, together with the others below, into a new GameEnemy; the
    /// instantiation data may then raise health further.
    /// </summary>
    public int startupHealth = 500;
    public int startupMaxHealth = 500;
    public int startupSpeed = 220;
    public float startupDetectionRadius = 10f;
    public bool startupPlayerDetected;
    public bool startupPoisoned;
    public InventoryItem[] startupDropItems;

    /// <summary>
    /// Velocity cap applied in every FixedUpdate, and the threshold below which Update adds forward
    /// force. Start overwrites it with 0.45 whatever this default or the inspector holds.
    /// </summary>
    public float maxSpeed = 0.8f;

    /// <summary>
    /// Flags for the attacks InitiateGrab may choose from. Each enabled attack is equally likely;
    /// with none enabled, a collision produces no attack.
    /// </summary>
    public bool attackGrab = true;
    public bool attackStrike;
    public bool attackCloud;

    private Rigidbody2D rb2d;
    private GameManager gameManager;
    /// <summary>
    /// Player cache, refreshed by FindPlayerWithViewID and by endless seek before use.
    /// </summary>
    private GameObject[] players;
    /// <summary>
    /// On the master this is set by TargetNearestPlayer and SmartDetect; other clients resolve it
    /// from a view ID in UpdateHuntingState.
    /// </summary>
    public GameObject targetPlayer;

    public AudioClip playerHitSFX;
    public AudioClip zombieHitSFX;
    public AudioClip deathSFX;
    public AudioClip moanSFX;
    public AudioClip strikeSFX;
    public AudioClip eatSFX;
    public AudioClip vomitSFX;
    public AudioClip footstepsSFX;
    public AudioClip criticalSFX;
    AudioSource hitSource;
    AudioSource growlSource;
    AudioSource footstepsSource;
    /// <summary>
    /// Limits the small blood stain from melee hits to one every 2.5 s; Update counts it down.
    /// </summary>
    float smallBloodSpawnTimer;
    /// <summary>
    /// Cooldown on this client of 1.1 s between melee hits accepted from the local player's weapon
    /// trigger.
    /// </summary>
    float localMeleeHitTimer;

    /// <summary>
    /// Counts down between route checks and is reset to 1.5 s after each one.
    /// </summary>
    private float updateSeekTimer;

    /// <summary>
    /// True when the last check found the target nearby with direct line of sight. The enemy then
    /// steers straight at it, and TargetNearestPlayer keeps the current target without a range
    /// check.
    /// </summary>
    public bool blindSeek;
    /// <summary>
    /// Remaining route points from PolyNav2D, with element 0 as the next point to reach. Null or
    /// empty means steer straight at the target.
    /// </summary>
    private Vector2[] waypoints;
    /// <summary>
    /// Route checks in Update run only while this is false.
    /// </summary>
    private bool waypointLock;

    /// <summary>
    /// Set when a path result arrives; LateUpdate clears it and draws the route once.
    /// </summary>
    private bool drawDebugLines;

    /// <summary>
    /// Animation states sent over RPC as plain ints; SetAnimator acts only on these two values.
    /// </summary>
    private static class EnemyState
    {
        public const int IDLE = 0;
        public const int WALKING = 1;
    }
    /// <summary>
    /// Last state applied by SetAnimator. Callers compare against it so they don't send the same
    /// RPC every frame.
    /// </summary>
    private int animationState;
    Animator animator;
    Animator[] childAnimator;

    Collider2D c2d;
    /// <summary>
    /// True while touching the targeted player. It stops the forward push so the enemy only turns,
    /// and it is cleared on collision exit, on retargeting, or when the target is lost.
    /// </summary>
    private bool stopAndTurn;


    /// <summary>
    /// Runs before Start, so enemy exists before any Update or RPC uses it. The startup fields must
    /// already hold the network values at this point.
    /// </summary>
    private void Awake()
    {
        c2d = GetComponent<Collider2D>();

        //First, set up the enemy object with the network data.
        UpdateInternalState(new GameEnemy(startupType, startupHealth, startupMaxHealth, startupSpeed, startupDetectionRadius, startupPlayerDetected, startupPoisoned, startupDropItems));

        //Now make adjustments based on the "ROOM RST" number.
        if (photonView != null && photonView.instantiationData != null && photonView.instantiationData.Length > 0)
        {
            Debug.Log("<color=yellow>Enemy health was: " + enemy.health + "</color>.");

            //If the RST number is set, EG: higher difficulty, then increase the health of the enemy...
            if ((int)photonView.instantiationData[0] > 0)
            {
                // When the first instantiation value is positive, health gains three times health
                // divided by it, using integer division. Example: 500 health with 2 gives 500 +
                // 250 * 3 = 1250; with 4 it gives 500 + 125 * 3 = 875.
                enemy.health = enemy.health + ((enemy.health / (int)(photonView.instantiationData[0])) * 3);
            }
            Debug.Log("<color=yellow>Enemy health now: " + enemy.health + "</color>.");

            if (photonView.instantiationData.Length > 1)
            {
                Debug.Log("<color=yellow>Enemy speed was: " + enemy.speed + "</color>.");
                Debug.Log("<color=yellow>Enemy speed now: " + enemy.speed + "</color>.");
            }

            Debug.Log("Enemy had valid instantiation information.");
        }
    }

    // Use this for initialization
    void Start()
    {
        // Interpolation smooths the rigidbody's rendered motion between physics steps.
        rb2d = GetComponent<Rigidbody2D>();
        rb2d.interpolation = RigidbodyInterpolation2D.Interpolate;
        // Needs an object named GameScripts that carries a GameManager; every Update, FixedUpdate
        // and collision handler reads its state.
        gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();
        players = GameObject.FindGameObjectsWithTag("Player");
        animator = GetComponent<Animator>();
        // Animators start disabled at half speed. SetAnimator enables them only for walking, so an
        // idle enemy holds its pose.
        if (animator)
        {
            animator.enabled = false;
            animator.speed = 0.5f;
        }
        childAnimator = GetComponentsInChildren<Animator>();
        if (childAnimator != null && childAnimator.Length > 0)
        {
            for (int i = 0; i < childAnimator.Length; i++)
            {
                childAnimator[i].enabled = false;
                childAnimator[i].speed = 0.5f;
            }
        }

        // Three separate sources let hits, moans and the looping footsteps overlap; all are fully
        // 3D with linear rolloff.
        hitSource = gameObject.AddComponent<AudioSource>();
        hitSource.minDistance = Constants.AUDIOSTART;
        hitSource.maxDistance = Constants.AUDIOFALLOFF;
        hitSource.spatialBlend = 1;
        hitSource.panStereo = 1;
        hitSource.rolloffMode = AudioRolloffMode.Linear;

        growlSource = gameObject.AddComponent<AudioSource>();
        growlSource.minDistance = 0.1f;
        growlSource.maxDistance = 3.5f;
        growlSource.spatialBlend = 1;
        growlSource.panStereo = 1;
        growlSource.rolloffMode = AudioRolloffMode.Linear;
        growlSource.volume = 1;

        // Footsteps loop, and Update starts or stops this source according to animationState.
        footstepsSource = gameObject.AddComponent<AudioSource>();
        footstepsSource.maxDistance = 3f;
        footstepsSource.minDistance = 0.1f;
        footstepsSource.spatialBlend = 1;
        footstepsSource.rolloffMode = AudioRolloffMode.Linear;
        footstepsSource.panStereo = 1;
        footstepsSource.volume = 0.5f;
        footstepsSource.loop = true;
        footstepsSource.clip = footstepsSFX;

        // SoundOut never exits, so the moans continue for the object's whole lifetime.
        StartCoroutine(SoundOut());

        maxSpeed = 0.45f;
    }

    /// <summary>
    /// Draws the route at most once per received path, after Update has had its chance to change
    /// waypoints this frame.
    /// </summary>
    private void LateUpdate()
    {
        if (drawDebugLines)
        {
            drawDebugLines = false;
            DrawDebugLinesOneOff();
        }
    }
    // Update is called once per frame
    void Update()
    {

        // Nothing runs until the GameManager has finished its first-time setup.
        if (!gameManager.firstTimeSetupDone)
        {
            return;
        }

        // With no victory controller, or after a victory or team wipe, the enemy goes idle and
        // silent. Only the master sends the idle state: it applies it locally first, then sends it
        // to the others.
        if (gameManager.victoryController == null
            || gameManager.victoryController.state == VictoryController.EndState.VICTORY
            || gameManager.victoryController.state == VictoryController.EndState.TEAMWIPE
           )
        {

            if (PhotonNetwork.isMasterClient && animationState != EnemyState.IDLE)
            {
                SetAnimator(EnemyState.IDLE);
                photonView.RPC("SetAnimator", PhotonTargets.Others, EnemyState.IDLE);
            }

            if (footstepsSource.isPlaying)
            {
                footstepsSource.Stop();
            }

            return;
        }


        if (smallBloodSpawnTimer > 0f)
        {
            smallBloodSpawnTimer -= Time.deltaTime;
        }

        if (localMeleeHitTimer > 0f)
        {
            localMeleeHitTimer -= Time.deltaTime;
        }

        // A hard cap of 0.7 on every client; FixedUpdate then applies the tighter maxSpeed cap.
        if (rb2d.velocity.magnitude > 0.7f)
        {
            rb2d.velocity = Vector3.ClampMagnitude(rb2d.velocity, 0.7f);
        }

        //if moving, play sound...
        if (animationState == EnemyState.WALKING)
        {
            if (!footstepsSource.isPlaying)
            {
                footstepsSource.Play();
            }
        }
        else
        {
            if (footstepsSource.isPlaying)
            {
                footstepsSource.Stop();
            }
        }

        // The hold countdown runs on all clients, because UpdateAttackState and SetHoldingTime set
        // holdingTime everywhere. While the hold lasts, the enemy is forced idle.
        if (enemy.holdingTime > 0f)
        {
            if (animationState != EnemyState.IDLE)
            {
                photonView.RPC("SetAnimator", PhotonTargets.All, EnemyState.IDLE);
            }

            enemy.holdingTime -= Time.deltaTime;
            // Once the timer passes zero, the hold ends and the held player is forgotten, which
            // lets InitiateGrab fire again.
            if (enemy.holdingTime < 0f)
            {
                enemy.holdingTime = 0f;
                enemy.isHoldingPlayer = false;
                enemy.holdingPlayer = null;
            }
        }


        // Non-master clients only follow the streamed transform and never run the AI below.
        if (!PhotonNetwork.isMasterClient)
        {

            fraction += Time.deltaTime * 9;

            // If the position is 3 or more units off on either axis, it snaps instead of sliding,
            // and fraction jumps to 1 to end the lerp.
            if (truePosition != Vector3.zero)
            {
                float thisX = Mathf.Abs(transform.position.x - truePosition.x);
                float thisY = Mathf.Abs(transform.position.y - truePosition.y);
                if (thisX >= 3 || thisY >= 3)
                {
                    transform.position = truePosition;
                    fraction = 1;
                }
                else
                {
                    // Vector3.Lerp clamps fraction at 1, so once truePosition is reached the
                    // object stays there until the next packet.
                    transform.position = Vector3.Lerp(onUpdatePos, truePosition, fraction);
                }
            }

            if (trueRotation != Quaternion.identity)
            {
                transform.rotation = Quaternion.Lerp(
                    onUpdateRot, trueRotation, fraction
                    );
            }
            return;
        }

        //if the enemy is currently grabbing a player, don't move.
        if (enemy.holdingTime > 0f)
        {
            return;
        }

        // Everything from here runs only on the master.
        TargetNearestPlayer();

        // Without a target the enemy stops driving itself; FixedUpdate still caps whatever
        // velocity is left.
        if (!targetPlayer || targetPlayer == null)
        {
            stopAndTurn = false;
            return;
        }

        // The enemy moves only once a player has been detected, either by the range search or by
        // being hit.
        if (enemy.playerDetected)
        {

            // Drops the first waypoint once the enemy's collider covers it, so the next point
            // becomes the heading.
            if (waypoints != null && waypoints.Length > 0)
            {
                //check it real quick.
                if (c2d.OverlapPoint(waypoints[0]))
                {
                    waypoints = RemoveIndices(waypoints, 0);
                }
            }

            updateSeekTimer -= Time.deltaTime;

            // Every 1.5 s, looks for the target among colliders on the Players layer within
            // detectionRadius / 9. If there is clear line of sight to it, the enemy switches to
            // blind seek and discards the route.
            if (!waypointLock && updateSeekTimer <= 0f)
            {
                //try to find another route to the player that doesnt go through the wall....
                Collider2D[] playersNearby = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), enemy.detectionRadius / 9, 1 << LayerMask.NameToLayer("Players"));

                blindSeek = false;

                foreach (Collider2D col in playersNearby)
                {
                    if (col.gameObject == targetPlayer)
                    {
                        //do a direct LOS check, skip the route check.
                        if (PolyNav2D.current.CheckLOS(new Vector2(transform.position.x, transform.position.y), new Vector2(targetPlayer.transform.position.x, targetPlayer.transform.position.y)))
                        {
                            //we found the player, go blind style.
                            blindSeek = true;
                            waypoints = null;
                            break;
                        }
                    }
                }

                // Otherwise asks PolyNav2D for a route. The result arrives through
                // SetNewWaypoints, so waypoints changes only when that callback runs.
                if (!blindSeek)
                {
                    Vector2 from = new Vector2(transform.position.x, transform.position.y);
                    Vector2 to = new Vector2(targetPlayer.transform.position.x, targetPlayer.transform.position.y);
                    PolyNav2D.current.FindPath(from, to, SetNewWaypoints);

                    if (animationState != EnemyState.WALKING)
                    {
                        photonView.RPC("SetAnimator", PhotonTargets.All, EnemyState.WALKING);
                    }
                }


                updateSeekTimer = 1.5f;
            }
            Vector3 direction = Vector3.zero;


            // With no route left, the enemy heads straight for the target; otherwise it heads for
            // the next waypoint.
            if (waypoints == null || waypoints.Length == 0)
            {
                direction = targetPlayer.transform.position - transform.position;
            }
            else
            {
                direction = new Vector3(waypoints[0].x, waypoints[0].y, 0f) - transform.position;
            }

            // Nothing more is done on a frame where the enemy sits exactly on the point it is
            // heading for.
            if (direction == Vector3.zero)
            {
                return;
            }

            // True when exactly one waypoint remains but is out of line of sight; the enemy then
            // still turns toward it instead of keeping its old heading.
            bool hasOneLeftButContinueAnyway = waypoints != null && waypoints.Length == 1 && !PolyNav2D.current.CheckLOS(new Vector2(transform.position.x, transform.position.y), waypoints[0]);

            // Turning happens only when blind seeking, in that one-point case, or when the next
            // waypoint is visible; otherwise the enemy keeps its heading and still pushes forward.
            // Each frame the Slerp covers a fraction deltaTime * 3 of the remaining angle.
            if (blindSeek || hasOneLeftButContinueAnyway || (waypoints != null && waypoints.Length > 0 && PolyNav2D.current.CheckLOS(new Vector2(transform.position.x, transform.position.y), waypoints[0])))
            {
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                Quaternion newRotation = Quaternion.AngleAxis(angle, Vector3.forward);
                transform.rotation = Quaternion.Slerp(transform.rotation, newRotation, Time.deltaTime * 3f);
            }



            // The push follows the current facing, not direction, so movement trails the turn
            // above. eulerAngles.magnitude equals the z angle when the x and y rotations are zero,
            // as with rotations about Vector3.forward.
            if (!stopAndTurn)
            {
                float rot = transform.eulerAngles.magnitude * Mathf.Deg2Rad;
                Vector3 f = new Vector3(0f, 0f, 0f);
                f.x += Mathf.Cos(rot);
                f.y += Mathf.Sin(rot);
                // Force is added only while below maxSpeed. Example: speed 220 gives 220 * 140 =
                // 30800 per second, about 513 in a 1/60 s frame.
                if (rb2d.velocity.magnitude < this.maxSpeed)
                {
                    trueForce += f * (enemy.speed * 140f) * Time.deltaTime;

                }

                if (animationState != EnemyState.WALKING)
                {
                    photonView.RPC("SetAnimator", PhotonTargets.All, EnemyState.WALKING);
                }
            }
        }

    }

    /// <summary>
    /// Applies the force gathered since the last physics step exactly once, then caps velocity at
    /// maxSpeed. This early exit covers only a missing controller and a team wipe.
    /// </summary>
    private void FixedUpdate()
    {
        if (!gameManager.firstTimeSetupDone)
        {
            return;
        }

        if (gameManager.victoryController == null || gameManager.victoryController.state == VictoryController.EndState.TEAMWIPE)
        {

            if (PhotonNetwork.isMasterClient && animationState != EnemyState.IDLE)
            {
                SetAnimator(EnemyState.IDLE);
                photonView.RPC("SetAnimator", PhotonTargets.Others, EnemyState.IDLE);
            }

            if (footstepsSource.isPlaying)
            {
                footstepsSource.Stop();
            }

            return;
        }


        if (trueForce != Vector3.zero)
        {
            rb2d.AddForce(trueForce, ForceMode2D.Force);
            trueForce = Vector3.zero;
        }

        rb2d.velocity = Vector3.ClampMagnitude(rb2d.velocity, maxSpeed);
    }

    public Vector3 EqualizeForce(Vector3 inForce)
    {
        return inForce;
    }

    /// <summary>
    /// Copies every element except RemoveAt, in order, into an array one shorter: [a, b, c] with
    /// RemoveAt 0 gives [b, c]. Callers pass index 0 of a non-empty array; an empty input would
    /// fail when allocating the new array.
    /// </summary>
    private Vector2[] RemoveIndices(Vector2[] IndicesArray, int RemoveAt)
    {
        Vector2[] newIndicesArray = new Vector2[IndicesArray.Length - 1];

        int i = 0;
        int j = 0;
        while (i < IndicesArray.Length)
        {
            if (i != RemoveAt)
            {
                newIndicesArray[j] = IndicesArray[i];
                j++;
            }

            i++;
        }

        return newIndicesArray;
    }

    /// <summary>
    /// Callback for PolyNav2D.FindPath. A null or empty result leaves the current waypoints
    /// unchanged. Otherwise the first point is dropped and the rest become the route: [p0, p1, p2]
    /// becomes [p1, p2].
    /// </summary>
    private void SetNewWaypoints(Vector2[] paths)
    {
        if (paths == null || (paths != null && paths.Length == 0))
        {
            //No valid path found...
            drawDebugLines = true;
            waypointLock = false;
            return;
        }

        //"normally" the path will contain the player itself, remove it as we pause en-route to get closer.
        if (paths != null && paths.Length > 0)
        {
            paths = RemoveIndices(paths, 0);
        }

        waypoints = paths;
        waypointLock = false;
        drawDebugLines = true;
    }

    /// <summary>
    /// Debug builds only. Draws cyan segments from the rigidbody to the first waypoint and then
    /// between consecutive waypoints, each visible for one second.
    /// </summary>
    private void DrawDebugLinesOneOff()
    {
        if (Debug.isDebugBuild && waypoints != null)
        {
            for (int i = 0; i < waypoints.Length; i++)
            {
                if (i == 0)
                {
                    Debug.DrawLine(new Vector3(rb2d.position.x, rb2d.position.y, 0f), new Vector3(waypoints[i].x, waypoints[i].y, 0f), Color.cyan, 1);
                }
                else
                {
                    Debug.DrawLine(new Vector3(waypoints[i - 1].x, waypoints[i - 1].y, 0f), new Vector3(waypoints[i].x, waypoints[i].y, 0f), Color.cyan, 1);
                }
            }
        }
    }

    /// <summary>
    /// Retries an attack on every physics step of contact, so a player whose hold or
    /// invulnerability runs out while still touching is attacked again.
    /// </summary>
    void OnCollisionStay2D(Collision2D collision)
    {
        if (!rb2d)
        {
            return;
        }

        if (!gameManager.firstTimeSetupDone || gameManager.victoryController == null || gameManager.victoryController.state == VictoryController.EndState.TEAMWIPE)
        {
            return;
        }
        InitiateGrab(collision);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (!rb2d)
        {
            return;
        }

        if (!gameManager.firstTimeSetupDone)
        {
            return;
        }

        if (gameManager.victoryController == null || gameManager.victoryController.state == VictoryController.EndState.TEAMWIPE)
        {
            if (PhotonNetwork.isMasterClient && animationState != EnemyState.IDLE)
            {
                SetAnimator(EnemyState.IDLE);
                photonView.RPC("SetAnimator", PhotonTargets.Others, EnemyState.IDLE);
            }

            if (footstepsSource.isPlaying)
            {
                footstepsSource.Stop();
            }

            return;
        }

        // Compares PhotonView IDs rather than object references. Touching the current target makes
        // the enemy stop pushing and only turn.
        if (collision.gameObject.tag == "Player" && targetPlayer != null && collision.gameObject.GetPhotonView().viewID == targetPlayer.GetPhotonView().viewID)
        {
            stopAndTurn = true;
        }

        InitiateGrab(collision);
    }

    void OnCollisionExit2D(Collision2D collision)
    {
        if (!rb2d)
        {
            return;
        }

        if (!gameManager.firstTimeSetupDone)
        {
            return;
        }

        if (gameManager.victoryController == null || gameManager.victoryController.state == VictoryController.EndState.TEAMWIPE)
        {
            if (PhotonNetwork.isMasterClient && animationState != EnemyState.IDLE)
            {
                SetAnimator(EnemyState.IDLE);
                photonView.RPC("SetAnimator", PhotonTargets.Others, EnemyState.IDLE);
            }

            if (footstepsSource.isPlaying)
            {
                footstepsSource.Stop();
            }

            return;
        }

        // Leaving the target, or having no target at all, resumes forward movement.
        if ((collision.gameObject.tag == "Player" && targetPlayer != null && collision.gameObject.GetPhotonView().viewID == targetPlayer.GetPhotonView().viewID) || targetPlayer == null)
        {
            stopAndTurn = false;
        }
    }

    /// <summary>
    /// Handles hits from melee trigger colliders whose parent object is a player.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {

        if (!gameManager.firstTimeSetupDone)
        {
            return;
        }

        if (gameManager.victoryController == null || gameManager.victoryController.state == VictoryController.EndState.TEAMWIPE)
        {
            if (PhotonNetwork.isMasterClient && animationState != EnemyState.IDLE)
            {
                SetAnimator(EnemyState.IDLE);
                photonView.RPC("SetAnimator", PhotonTargets.Others, EnemyState.IDLE);
            }

            if (footstepsSource.isPlaying)
            {
                footstepsSource.Stop();
            }

            return;
        }

        if (collision.gameObject.tag == "Melee")
        {

            // Only the client that owns the attacking player processes the hit, so damage and RPCs
            // are sent once. The timer below then rejects repeat triggers for 1.1 s.
            PhotonView initiator = collision.transform.parent.gameObject.GetComponent<PhotonView>();
            if (initiator == null || (!initiator.isMine))
            {
                return;
            }

            if (localMeleeHitTimer > 0f)
            {
                return;
            }

            localMeleeHitTimer = 1.1f;
            // Pauses this enemy's movement for one second on all clients through the hold timer.
            photonView.RPC("SetHoldingTime", PhotonTargets.All, 1f);

            Player player = collision.gameObject.transform.parent.gameObject.GetComponent<Player>();

            if (player == null)
            {
                return;
            }

            int dmg = 0;
            float knockbackForce = 0f;
            int critChance = 0;

            // An equipped index outside 0 to 7 counts as bare-handed melee. A weapon name the
            // switch does not match leaves damage, knockback and crit chance at zero.
            if (player.player.inventory.equippedItem < 0 || player.player.inventory.equippedItem > 7)
            {
                dmg = Weapon.MELEE_DAMAGE;
                knockbackForce = Weapon.MELEE_KNOCKBACK;
                critChance = 35;
            }
            else
            {
                switch (player.player.inventory.items[player.player.inventory.equippedItem].name)
                {
                    case Items.Knife:
                        dmg = Weapon.KNIFE_DAMAGE;
                        knockbackForce = Weapon.KNIFE_KNOCKBACK;
                        critChance = 40;
                        break;
                    case Items.Axe:
                        dmg = Weapon.AXE_DAMAGE;
                        knockbackForce = Weapon.AXE_KNOCKBACK;
                        critChance = 45;
                        break;
                    case Items.Pick:
                        dmg = Weapon.PICK_DAMAGE;
                        knockbackForce = Weapon.PICK_KNOCKBACK;
                        critChance = 50;
                        break;
                }
            }

            // Knockback is scaled by 10 here, by 100 more inside ApplyForce/ApplyForceNetwork, and
            // doubled on a critical. Example: a knockback of 5 becomes 50 (100 on a crit), then a
            // force of 5000 (or 10000).
            knockbackForce *= 10f;

            bool didCrit = false;
            // DidCritical on the attacking player rolls against critChance. A crit doubles damage
            // and knockback and adds to the Steam critical stat.
            if ((didCrit = player.DidCritical(critChance)) == true)
            {
                Debug.Log("Melee Critical Hit!");
                dmg *= 2;
                knockbackForce *= 2f;

                if (gameManager.GetSteamStats() != null)
                    gameManager.GetSteamStats().IncrementStat(Stats.STAT_TOTAL_CRITICAL, 1, true);
            }

            // Damage is applied before SmartDetect, so a killing blow still credits this attacker.
            // SmartDetect then targets the attacker only if no target is set.
            TakeDamage(dmg, true, collision.gameObject.transform.parent.gameObject);
            SmartDetect(collision.gameObject.transform.parent.gameObject);

            // Knockback follows the attacking player's facing, using the same angle-to-vector
            // conversion as movement.
            float rot = collision.transform.parent.eulerAngles.magnitude * Mathf.Deg2Rad;
            Vector3 f = new Vector3(0f, 0f, 0f);
            f.x += Mathf.Cos(rot);
            f.y += Mathf.Sin(rot);
            ApplyForce(f * knockbackForce);

            if (didCrit)
            {
                photonView.RPC("PlaySound", PhotonTargets.All, Sounds.CRITICAL);
                photonView.RPC("SpawnBloodCritical", PhotonTargets.All, new Vector3(transform.position.x, transform.position.y, transform.position.z));
            }
            else
            {
                photonView.RPC("SpawnBloodStrike", PhotonTargets.All, new Vector3(transform.position.x, transform.position.y, transform.position.z));
            }

            if (smallBloodSpawnTimer <= 0f)
            {
                gameManager.photonView.RPC("InstantiatePrefabLocal", PhotonTargets.All, "BloodStainSmall", transform.position, transform.rotation);
                smallBloodSpawnTimer = 2.5f;
            }
        }


    }

    void UpdateInternalState(GameEnemy state)
    {
        enemy = state;
    }

    /// <summary>
    /// Subtracts damage locally and sends the same amount to the others through
    /// InflictDamageNetwork, so every copy tracks health. At zero or below it credits the attacker,
    /// records stats and removes the enemy: directly when offline, otherwise by asking the master,
    /// where DestroyMe acts only if the master owns the view.
    /// </summary>
    public void TakeDamage(int damage, bool showEffects, GameObject attacker = null)
    {
        enemy.health -= damage;

        photonView.RPC("InflictDamageNetwork", PhotonTargets.Others, damage);

        if (showEffects)
        {
            photonView.RPC("PlaySound", PhotonTargets.All, Sounds.ZOMBIEHIT);
        }

        if (enemy.health <= 0)
        {
            if (attacker != null)
            {
                // The attacker must carry a Player component; the new kill count is written to the
                // local PhotonNetwork.player's custom properties.
                attacker.GetComponent<Player>().player.kills++;
                SetPlayerProperty("kills", attacker.GetComponent<Player>().player.kills);

                // Same scene list as IsOnslaught.
                if (SceneManager.GetActiveScene().name == "Lab" || SceneManager.GetActiveScene().name == "Sunken" || SceneManager.GetActiveScene().name == "Lyceum" || SceneManager.GetActiveScene().name == "Torrid")
                {
                    AddPointsBasedOnKill();
                }

                if (gameManager.GetSteamStats() != null)
                    gameManager.GetSteamStats().IncrementStat(Stats.STAT_ALL_KILLS, 1, true);

                // Types are grouped into zombie, brute, hound and monstrosity stats; a type in
                // none of these lists adds only to the all-kills stat.
                if (enemy.type == EnemyTypes.Zombie || enemy.type == EnemyTypes.ZombieSeek || enemy.type == EnemyTypes.ZombiePoison || enemy.type == EnemyTypes.ZombieStrong ||
                    enemy.type == EnemyTypes.ZombieSeekFire || enemy.type == EnemyTypes.ZombieSeekStrong || enemy.type == EnemyTypes.ZombieSeekPoison || enemy.type == EnemyTypes.ZombieSeekElectric)
                {
                    if (gameManager.GetSteamStats() != null)
                        gameManager.GetSteamStats().IncrementStat(Stats.STAT_ZOMBIE_KILLS, 1, true);
                }
                else if (enemy.type == EnemyTypes.BruteUnkillableSeek || enemy.type == EnemyTypes.Brute || enemy.type == EnemyTypes.ZombieSeekBrute || enemy.type == EnemyTypes.BruteElectric ||
                        enemy.type == EnemyTypes.BruteFire || enemy.type == EnemyTypes.ZombieSeekBruteFire || enemy.type == EnemyTypes.ZombieSeekBruteElectric)
                {
                    if (gameManager.GetSteamStats() != null)
                        gameManager.GetSteamStats().IncrementStat(Stats.STAT_BRUTE_KILLS, 1, true);
                }
                else if (enemy.type == EnemyTypes.Hound || enemy.type == EnemyTypes.ZombieHoundSeek || enemy.type == EnemyTypes.HoundNormal || enemy.type == EnemyTypes.HoundElectric ||
                    enemy.type == EnemyTypes.ZombieHoundSeekNormal || enemy.type == EnemyTypes.ZombieHoundSeekElectric)
                {
                    if (gameManager.GetSteamStats() != null)
                        gameManager.GetSteamStats().IncrementStat(Stats.STAT_HOUND_KILLS, 1, true);
                }
                else if (enemy.type == EnemyTypes.Monstrosity || enemy.type == EnemyTypes.ZombieSeekMonstrosity)
                {
                    if (gameManager.GetSteamStats() != null)
                        gameManager.GetSteamStats().IncrementStat(Stats.STAT_MONSTROSITY_KILLS, 1, true);
                }
            }

            if (PhotonNetwork.offlineMode)
            {
                Destroy(gameObject);
            }
            else
            {
                photonView.RPC("DestroyMe", PhotonTargets.MasterClient);
            }
        }
    }

    /// <summary>
    /// Adds the GameManager's points for this enemy type to the local player's score. Does nothing
    /// when online but disconnected, or while the enemy still has health.
    /// </summary>
    public void AddPointsBasedOnKill()
    {
        if (!PhotonNetwork.offlineMode && !PhotonNetwork.connected)
            return;

        if (enemy.health > 0)
        {
            //Zed is not dead
            return;
        }

        PhotonNetwork.player.AddScore(gameManager.GetPointsBasedOnKill(enemy.type));
    }

    /// <summary>
    /// Refreshes the player list and returns the first player whose PhotonView ID matches, or null
    /// if none does.
    /// </summary>
    private GameObject FindPlayerWithViewID(int id)
    {
        players = GameObject.FindGameObjectsWithTag("Player");
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].gameObject.GetComponent<PhotonView>().viewID == id)
            {
                return players[i].gameObject;
            }
        }
        return null;
    }

    ////////ENEMY AI
    public void SmartDetect(GameObject attacker)
    {
        // Takes the attacker as target only when nothing is detected or the target is gone, so a
        // second attacker does not redirect an ongoing chase. The choice is sent to other clients
        // by view ID.
        if (!enemy.playerDetected || targetPlayer == null)
        {
            targetPlayer = attacker;
            enemy.playerDetected = true;
            stopAndTurn = false;
            photonView.RPC("UpdateHuntingState", PhotonTargets.Others, enemy.playerDetected, targetPlayer.GetComponent<PhotonView>().viewID);
        }
    }

    /// <summary>
    /// Target selection, called from Update before movement and effective only on the master.
    /// </summary>
    private void TargetNearestPlayer()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // With endlessSeek and no target, picks a player uniformly at random from the whole scene,
        // regardless of distance.
        if (endlessSeek && targetPlayer == null)
        {
            //find any player.
            players = GameObject.FindGameObjectsWithTag("Player");
            if (players == null || players.Length <= 0)
            {
                return;
            }
            targetPlayer = players[Random.Range(0, players.Length)].gameObject;

            enemy.playerDetected = true;
            stopAndTurn = false;
            blindSeek = false;

            photonView.RPC("UpdateHuntingState", PhotonTargets.Others, enemy.playerDetected, targetPlayer.GetComponent<PhotonView>().viewID);
            return;
        }
        else
        {
            // A blind-seeking enemy keeps its target without any range check.
            if (targetPlayer != null)
            {
                if (blindSeek) return;
            }
            // This query covers every layer with the same radius of detectionRadius / 9 as the
            // route check; a detectionRadius of 10 gives about 1.11 units.
            Collider2D[] playersNearby = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), enemy.detectionRadius / 9);
            // A target still within range is kept.
            if (System.Array.Exists(playersNearby, p => p.gameObject == targetPlayer))
            {
                return;
            }
            // Otherwise switches to the first Player-tagged collider in range, in the order the
            // physics query returns them.
            for (int ii = 0; ii < playersNearby.Length; ii++)
            {
                if ((playersNearby[ii].tag == "Player") && targetPlayer != playersNearby[ii].gameObject)
                {
                    enemy.playerDetected = true;
                    targetPlayer = playersNearby[ii].gameObject;
                    photonView.RPC("UpdateHuntingState", PhotonTargets.Others, enemy.playerDetected, targetPlayer.GetComponent<PhotonView>().viewID);
                    return;
                }
            }
        }

        // Reached when no candidate was in range. A target kept from earlier stays set; detection
        // is cleared only when there is no target.
        if (targetPlayer == null)
        {
            enemy.playerDetected = false;
            stopAndTurn = false;
        }

    }
    /// <summary>
    /// Pushes the enemy opposite its current facing with the given magnitude, through ApplyForce.
    /// </summary>
    public void JoltBackwards(float force)
    {
        float rot = transform.eulerAngles.magnitude * Mathf.Deg2Rad;
        Vector3 f = new Vector3(0f, 0f, 0f);
        f = new Vector3(0f, 0f, 0f);
        f.x -= Mathf.Cos(rot);
        f.y -= Mathf.Sin(rot);
        ApplyForce(f * force);
    }

    /// <summary>
    /// On an online non-master, the scaled force is added locally and the raw force is also sent to
    /// the master, which adds it to its own copy. Offline or on the master, the force goes straight
    /// to ApplyForceNetwork.
    /// </summary>
    public void ApplyForce(Vector3 force)
    {
        if (!PhotonNetwork.offlineMode && !PhotonNetwork.isMasterClient)
        {
            trueForce += (force * 100f);

            photonView.RPC("ApplyForceNetwork", PhotonTargets.MasterClient, force);
            return;
        }
        ApplyForceNetwork(force);

    }

    [PunRPC]
    void ApplyForceNetwork(Vector3 force)
    {
        // Ignored on online non-masters, so only the master or an offline game builds up force
        // through this path, scaled by 100.
        if (!PhotonNetwork.offlineMode && !PhotonNetwork.isMasterClient)
            return;

        trueForce += (force * 100f);
    }

    /// <summary>
    /// Sets holdingTime on each client; Update counts it down and keeps the enemy idle meanwhile.
    /// </summary>
    [PunRPC]
    void SetHoldingTime(float time)
    {
        enemy.holdingTime = time;
    }


    /// <summary>
    /// Starts an attack on a Player-tagged collision when the enemy holds nobody and its hold timer
    /// has run out. Only a player whose GamePlayer has mainPlayer set is attacked.
    /// </summary>
    public void InitiateGrab(Collision2D collision)
    {
        if (collision.gameObject.tag == "Player" && !enemy.isHoldingPlayer && enemy.holdingTime <= 0f)
        {
            Player player = collision.gameObject.GetComponent<Player>();
            GamePlayer gamePlayer = player.player;

            if (!gamePlayer.mainPlayer)
            {
                return;
            }
            if (gamePlayer.holdTime > 0f || gamePlayer.invulnTime > 0f) //invulnTime is when, right after you release the player, they unlock their input and are still momentarly "held" to prevent softlocks caused by physics.
            {
                return;
            }

            if (player != null && gamePlayer != null)
            {

                // The enemy stops before picking an attack, even when no attack turns out to be
                // enabled.
                rb2d.velocity = Vector3.zero;
                rb2d.angularVelocity = 0f;

                List<string> attackOptions = new List<string>();

                if (attackGrab)
                    attackOptions.Add("grab");

                if (attackStrike)
                    attackOptions.Add("strike");

                if (attackCloud)
                    attackOptions.Add("cloud");

                if (attackOptions.Count <= 0)
                {
                    return;
                }

                // Uniform pick: with grab and strike enabled, each has a 50% chance.
                int randChoice = Random.Range(0, attackOptions.Count);

                if (attackOptions[randChoice] == "grab")
                {
                    AttemptGrabAndHoldPlayer(player, collision.gameObject);

                }
                else if (attackOptions[randChoice] == "strike")
                {
                    AttemptStrikePlayer(player, collision.gameObject);
                }
                else if (attackOptions[randChoice] == "cloud")
                {
                    AttemptCloudPlayer(player, collision.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Casts a 2D ray along the current facing, limited to the named layer when one is given and
    /// across all layers otherwise; the red debug ray lasts 0.5 s.
    /// </summary>
    public RaycastHit2D checkInFront(float distance, string layer = null)
    {
        float rot = transform.eulerAngles.magnitude * Mathf.Deg2Rad;
        Vector3 f = new Vector3(0f, 0f, 0f);
        f.x += Mathf.Cos(rot);
        f.y += Mathf.Sin(rot);
        Ray ray = new Ray(transform.position, f);

        int calcLayer = -1;
        if (layer != null)
        {
            calcLayer = 1 << LayerMask.NameToLayer(layer);
        }

        Debug.DrawRay(transform.position, f, Color.red, 0.5f);

        RaycastHit2D hit2d;

        if (calcLayer != -1)
        {
            hit2d = Physics2D.Raycast(transform.position, f, distance, calcLayer);
        }
        else
        {
            hit2d = Physics2D.Raycast(transform.position, f, distance);
        }

        return hit2d;
    }

    /// <summary>
    /// Succeeds only if the ray 0.35 units ahead on the Players layer hits this same player. A grab
    /// holds the enemy for 4 s, immobilises the player for 2 s, keeps them from being attacked
    /// again for 3 s, deals 25 damage and mirrors the hold to other clients.
    /// </summary>
    public bool AttemptGrabAndHoldPlayer(Player pScript, GameObject pObj)
    {
        RaycastHit2D hit2d = checkInFront(0.35f, "Players");

        if (hit2d && hit2d.collider.gameObject == pObj)
        {
            enemy.holdingPlayer = pScript;
            enemy.isHoldingPlayer = true;
            enemy.holdingTime = 4f;
            pScript.player.holdTime = 2f; //keeps the player in "immobilized" state longer so the player knows they were hit. 
            pScript.DisplayHoldingIndicator("<color=red>Grabbed!</color>");
            pScript.player.invulnTime = 3f;
            pScript.player.holdZombie = this;

            bool poison = false;
            // The float overload of Random.Range includes both ends, so a value of at most 0.2 is
            // about a one-in-five chance, and only for a poisoned enemy.
            if (enemy.poisoned && Random.Range(0f, 1f) <= 0.2f)
            {
                poison = true;
            }
            pScript.TakeDamage(25, poison);

            photonView.RPC("UpdateAttackState", PhotonTargets.Others, true, 4f);
            photonView.RPC("SpawnBloodStrike", PhotonTargets.All, new Vector3(hit2d.transform.position.x, hit2d.transform.position.y, transform.position.z));
            pScript.photonView.RPC("PlaySound", PhotonTargets.All, Sounds.PLAYERHIT);
            photonView.RPC("PlaySound", PhotonTargets.All, Sounds.ZOMBIEEAT);

            gameManager.VibrateController(1f, 0.5f, 0.5f);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Like a grab but with a shorter 1.5 s hold and no player hold time. The player is pushed
    /// along the enemy's facing twice: through Player.ApplyForce with 15, and by a direct impulse
    /// of 200 on their rigidbody.
    /// </summary>
    public bool AttemptStrikePlayer(Player pScript, GameObject pObj)
    {

        RaycastHit2D hit2d = checkInFront(0.35f, "Players");

        if (hit2d && hit2d.collider.gameObject == pObj)
        {
            enemy.holdingPlayer = pScript;
            enemy.isHoldingPlayer = true;
            enemy.holdingTime = 1.5f;
            pScript.player.invulnTime = 3f;

            bool poison = false;
            if (enemy.poisoned && Random.Range(0f, 1f) <= 0.2f)
            {
                poison = true;
            }

            pScript.TakeDamage(25, poison);

            float rot = transform.eulerAngles.magnitude * Mathf.Deg2Rad;
            Vector3 f = new Vector3(0f, 0f, 0f);
            f.x += Mathf.Cos(rot);
            f.y += Mathf.Sin(rot);
            pScript.ApplyForce(f * 15f);

            photonView.RPC("UpdateAttackState", PhotonTargets.Others, true, 1.5f);
            photonView.RPC("SpawnBloodStrike", PhotonTargets.All, new Vector3(hit2d.point.x, hit2d.point.y, transform.position.z));

            photonView.RPC("PlaySound", PhotonTargets.All, Sounds.STRIKEHIT);

            gameManager.VibrateController(1f, 0.5f, 0.5f);

            pObj.GetComponent<Rigidbody2D>().AddForce(f * 200f, ForceMode2D.Impulse);


            return true;
        }

        return false;
    }

    /// <summary>
    /// Runs on every client, so each client spawns its own local effect.
    /// </summary>
    [PunRPC]
    public void SpawnBloodStrike(Vector3 position)
    {
        Debug.Log("Spawning blood strike effect");
        gameManager.InstantiatePrefabLocal("BloodStrike", position, Quaternion.identity);
    }

    [PunRPC]
    public void SpawnBloodCritical(Vector3 position)
    {
        Debug.Log("Spawning blood critical effect");
        gameManager.InstantiatePrefabLocal("BloodCritical", position, Quaternion.identity);
    }


    /// <summary>
    /// Holds the enemy for 2 s and spawns a toxic prefab at the ray's hit point, using the poison
    /// variant when the enemy is poisoned. No damage is dealt here, and the player's
    /// invulnerability is left unchanged.
    /// </summary>
    public bool AttemptCloudPlayer(Player pScript, GameObject pObj)
    {

        RaycastHit2D hit2d = checkInFront(0.35f, "Players");

        if (hit2d && hit2d.collider.gameObject == pObj)
        {
            enemy.holdingPlayer = pScript;
            enemy.isHoldingPlayer = true;
            enemy.holdingTime = 2f;
            if (enemy.poisoned)
            {
                photonView.RPC("SpawnPoisonToxicAttack", PhotonTargets.All, new Vector3(hit2d.point.x, hit2d.point.y, transform.position.z));
            }
            else
            {
                photonView.RPC("SpawnToxicAttack", PhotonTargets.All, new Vector3(hit2d.point.x, hit2d.point.y, transform.position.z));
            }

            photonView.RPC("UpdateAttackState", PhotonTargets.Others, true, 2f);
            photonView.RPC("PlaySound", PhotonTargets.All, Sounds.VOMIT);

            return true;
        }

        return false;
    }

    [PunRPC]
    public void SpawnToxicAttack(Vector3 position)
    {

        Debug.Log("Spawning toxic attack");
        gameManager.InstantiatePrefabLocal("ToxicAttack", position, Quaternion.identity);
    }

    [PunRPC]
    public void SpawnPoisonToxicAttack(Vector3 position)
    {
        Debug.Log("Spawning poison toxic attack");
        gameManager.InstantiatePrefabLocal("ToxicPoisonAttack", position, Quaternion.identity);
    }

    ///////NETWORKING
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The owner writes position and then rotation, and the reader must read them in that same
        // order. Each packet restarts interpolation from wherever the object currently is.
        if (stream.isWriting)
        {
            if (photonView.isMine)
            {
                stream.SendNext(transform.position);
                stream.SendNext(transform.rotation);
            }
        }
        else
        {
            if (!photonView.isMine)
            {
                //the master client receives these short calculations.. not the owner.

                truePosition = (Vector3)stream.ReceiveNext();
                onUpdatePos = transform.position;
                fraction = 0;

                trueRotation = (Quaternion)stream.ReceiveNext();
                onUpdateRot = transform.rotation;
            }
        }
    }

    /// <summary>
    /// Mirrors TakeDamage on the other clients. Only health changes here; death handling stays with
    /// the client that called TakeDamage.
    /// </summary>
    [PunRPC]
    public void InflictDamageNetwork(int damage)
    {
        enemy.health -= damage;
    }

    /// <summary>
    /// An id of -1 clears detection but keeps targetPlayer. Otherwise the target is looked up by
    /// view ID and becomes null if that player is no longer in the scene.
    /// </summary>
    [PunRPC]
    void UpdateHuntingState(bool playerDetected, int id)
    {
        if (id == -1)
        {
            enemy.playerDetected = false;
            return;
        }

        targetPlayer = FindPlayerWithViewID(id);
        enemy.playerDetected = playerDetected;
    }

    /// <summary>
    /// Mirrors the attacking client's hold, so the Update countdown here keeps the enemy idle for
    /// the same time.
    /// </summary>
    [PunRPC]
    void UpdateAttackState(bool isHolding, float holdingTime)
    {
        enemy.isHoldingPlayer = isHolding;
        enemy.holdingTime = holdingTime;
    }

    /// <summary>
    /// Only the owner of the view network-destroys it. Health is forced to 0 first, so OnDestroy
    /// treats the enemy as dead on this client.
    /// </summary>
    [PunRPC]
    void DestroyMe()
    {
        if (!photonView.isMine)
        {
            return;
        }
        enemy.health = 0;
        PhotonNetwork.Destroy(gameObject);
    }

    /// <summary>
    /// Plays a one-shot on the hit source; unknown codes and unassigned clips are ignored.
    /// </summary>
    [PunRPC]
    public void PlaySound(int sound)
    {
        switch (sound)
        {
            case Sounds.PLAYERHIT:
                if (playerHitSFX != null)
                {
                    hitSource.PlayOneShot(playerHitSFX);
                }
                break;
            case Sounds.ZOMBIEHIT:
                if (zombieHitSFX != null)
                {
                    hitSource.PlayOneShot(zombieHitSFX);
                }
                break;
            case Sounds.STRIKEHIT:
                if (strikeSFX != null)
                {
                    hitSource.PlayOneShot(strikeSFX);
                }
                break;
            case Sounds.ZOMBIEEAT:
                if (eatSFX != null)
                {
                    hitSource.PlayOneShot(eatSFX);
                }
                break;
            case Sounds.VOMIT:
                if (vomitSFX != null)
                {
                    hitSource.PlayOneShot(vomitSFX);
                }
                break;
            case Sounds.CRITICAL:
                if (criticalSFX != null)
                {
                    hitSource.PlayOneShot(criticalSFX);
                }
                break;
        }
    }

    /// <summary>
    /// Sets one custom property on the local player; Photon merges it into the existing properties.
    /// </summary>
    public void SetPlayerProperty<T>(string key, T value)
    {
        ExitGames.Client.Photon.Hashtable setValue = new ExitGames.Client.Photon.Hashtable() { { key, value } };
        PhotonNetwork.player.SetCustomProperties(setValue);
    }

    /// <summary>
    /// Only endless seekers react: they drop their target so TargetNearestPlayer picks a new random
    /// one on the next Update.
    /// </summary>
    private void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        if (endlessSeek)
        {
            enemy.playerDetected = false;
            targetPlayer = null;
            blindSeek = false;
        }
    }

    /// <summary>
    /// Plays a moan, then waits a random 5 to 10 s, with no exit; the loop stops only when the
    /// object is destroyed or deactivated.
    /// </summary>
    IEnumerator SoundOut()
    {
        while (true)
        {
            growlSource.PlayOneShot(moanSFX);
            yield return new WaitForSeconds(Random.Range(5f, 10f));
        }
    }


    /// <summary>
    /// Death handling runs on every client when the object goes away. It is skipped when online
    /// outside a room, while the application quits, or when the room's rst property is non-zero.
    /// </summary>
    void OnDestroy()
    {
        if (!PhotonNetwork.offlineMode && !PhotonNetwork.inRoom)
        {
            return;
        }

        // If loading necro 188, we don't want the zombies killing themselves
        if (isQuitting) { return; }
        int necroDeath = gameManager.GetRoomProperty<int>("rst"); //really bad, but.. it'll work I think?
        if (necroDeath != 0)
        {
            return;
        }

        // Every horde spawner in the scene counts the death, not just one of them.
        if (enemy.health <= 0)
        {
            // Report to hordes that this zombie died
            MonsterSpawn[] monsterSpawns = FindObjectsOfType<MonsterSpawn>();
            if (monsterSpawns != null)
            {
                for (int i = 0; i < monsterSpawns.Length; i++)
                {
                    if (monsterSpawns[i].isHorde)
                    {
                        monsterSpawns[i].deaths++;
                    }
                }
            }
        }

        //Item drops are game mechanics and only handled by the master client (or offline).
        if (PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient)
        {
            if (enemy.health > 0)
            {
                //zed not dead.
                return;
            }

            //drops
            if (enemy.dropItems != null && enemy.dropItems.Length > 0)
            {
                // Each discarded entry is reset to the default item with count 0, so a second pass
                // drops nothing.
                for (int i = 0; i < enemy.dropItems.Length; i++)
                {
                    if (enemy.dropItems[i].name != Items.DefaultItem)
                    {
                        gameManager.DiscardItem(new InventoryItem(enemy.dropItems[i].name, enemy.dropItems[i].count), transform.position, transform.rotation);
                        enemy.dropItems[i].name = Items.DefaultItem;
                        enemy.dropItems[i].count = 0;
                    }
                }
            }

            //In the onslaught scenes the zombies may also drop powerups.
            bool hasDropped = false;
            if (IsOnslaught())
            {
                // Draws a number from 0 to 999. Below 45 (4.5%) spawns credits, 45 to 114 (7%)
                // spawns a damage powerup, and anything higher drops nothing.
                int randDrop = Random.Range(0, 1000);
                Debug.Log("<color=yellow>Random drop chance for powerup: " + randDrop + "</Color>");
                if (randDrop < 45)
                {
                    //credits spawn on zed death
                    gameManager.InstantiateScenePrefab("Powerup Credits", transform.position, -1, -1);
                    hasDropped = true;
                }
                else if (randDrop < 115)
                {
                    gameManager.InstantiateScenePrefab("Powerup Damage", transform.position, -1, -1);
                    hasDropped = true;
                }
            }
        }

        //NON-PUN spawn the zombie death effects locally.
        switch (enemy.type)
        {
            case EnemyTypes.Zombie:
            case EnemyTypes.ZombieSeek:
            case EnemyTypes.ZombieSeekFire:
            case EnemyTypes.ZombieSeekStrong:
            case EnemyTypes.ZombieStrong:
            case EnemyTypes.ZombiePoison:
            case EnemyTypes.ZombieSeekPoison:
            case EnemyTypes.ZombieSeekElectric:
            // default shares the zombie effect, so unlisted types fall back to it. On the master
            // or offline, a living enemy has already returned above; other clients reach this
            // point whatever its health.
            default:
                gameManager.InstantiatePrefabLocal("Zombie Die", transform.position, transform.rotation);
                break;
            case EnemyTypes.BruteUnkillableSeek:
            case EnemyTypes.Brute:
            case EnemyTypes.ZombieSeekBrute:
            case EnemyTypes.BruteElectric:
            case EnemyTypes.BruteFire:
            case EnemyTypes.ZombieSeekBruteFire:
            case EnemyTypes.ZombieSeekBruteElectric:
                gameManager.InstantiatePrefabLocal("Zombie Brute Die", transform.position, transform.rotation);
                break;
            case EnemyTypes.Hound:
            case EnemyTypes.ZombieHoundSeek:
            case EnemyTypes.HoundNormal:
            case EnemyTypes.HoundElectric:
            case EnemyTypes.ZombieHoundSeekNormal:
            case EnemyTypes.ZombieHoundSeekElectric:
                gameManager.InstantiatePrefabLocal("Zombie Hound Die", transform.position, transform.rotation);
                break;
            case EnemyTypes.Monstrosity:
            case EnemyTypes.ZombieSeekMonstrosity:
                gameManager.InstantiatePrefabLocal("Zombie Monstrosity Die", transform.position, transform.rotation);
                break;
        }

        // Remains and a large stain are spawned for every enemy type.
        gameManager.InstantiatePrefabLocal("Remains2", transform.position, transform.rotation);
        gameManager.InstantiatePrefabLocal("BloodStain4", transform.position, transform.rotation);
    }

    /// <summary>
    /// True only in the four named scenes, the same list TakeDamage uses for kill points.
    /// </summary>
    private bool IsOnslaught()
    {
        if (SceneManager.GetActiveScene().name == "Lab" || SceneManager.GetActiveScene().name == "Sunken" || SceneManager.GetActiveScene().name == "Lyceum"
         || SceneManager.GetActiveScene().name == "Torrid")
        {
            return true;
        }
        return false;
    }

    // https://forum.unity.com/threads/how-do-i-ondestroy-only-when-played-quits.28219/
    void OnApplicationQuit()
    {
        // Unity calls this before destroying objects on quit, which lets OnDestroy tell a shutdown
        // apart from a death.
        isQuitting = true;
    }

    /// <summary>
    /// Applied on each client through RPC. Without a root Animator nothing is recorded, so
    /// animationState keeps its old value. IDLE disables the root and all child animators, WALKING
    /// enables them, and any other value changes only animationState.
    /// </summary>
    [PunRPC]
    public void SetAnimator(int state)
    {
        if (!animator)
        {
            return;
        }

        animationState = state;

        if (state == EnemyState.IDLE)
        {
            Debug.Log("Setting enemy to idle");
            animator.enabled = false;

            if (childAnimator != null)
            {
                for (int i = 0; i < childAnimator.Length; i++)
                {
                    childAnimator[i].enabled = false;
                }
            }
        }
        else if (state == EnemyState.WALKING)
        {
            Debug.Log("Setting enemy to walking");
            animator.enabled = true;

            if (childAnimator != null)
            {
                for (int i = 0; i < childAnimator.Length; i++)
                {
                    childAnimator[i].enabled = true;
                }
            }
        }
    }
}
