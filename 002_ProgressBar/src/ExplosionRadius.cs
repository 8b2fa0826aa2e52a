using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Trigger hitbox that damages each zombie and player view at most once and stays live for
/// MAX_DAMAGE_TIME seconds.
/// </summary>
public class ExplosionRadius : MonoBehaviour {

    public bool hurtEnemy = true;
    public int inflictEnemyDamage = 200;
    public bool hurtPlayer;
    public int inflictPlayerDamage = 15;
    public bool poison;
    private GameManager gameManager;
    private PhotonView photonView;
    private List<int> pViewsHit = new List<int>();
    private BoxCollider2D boxCol;
    private float timeAlive;
    private const float MAX_DAMAGE_TIME = 0.25f;

	// Use this for initialization
	void Start () {
        gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();
        photonView = GetComponent<PhotonView>();
        boxCol = GetComponent<BoxCollider2D>();
    
        if (photonView != null && photonView.instantiationData != null && photonView.instantiationData.Length > 0)
        {
            Debug.Log("Explosion got damage passed in!");
            // The first instantiation value replaces enemy damage; it must be a boxed int or the
            // cast throws.
            inflictEnemyDamage = (int)photonView.instantiationData[0];
        }
    }

    private void Update()
    {
        // Disable the hitbox a little while later.
        if(boxCol != null && boxCol.enabled)
        {
            timeAlive += Time.deltaTime;
            if(timeAlive >= MAX_DAMAGE_TIME)
            {
                // After 0.25 seconds targets entering the trigger take no damage.
                boxCol.enabled = false;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Non host doesn't own the explosion so we shouldn't see what it hits, but each client
        // sees its own player hit
        if(!photonView.isMine && collision.gameObject.tag != "Player") {
            return;
        }

        if (hurtEnemy && collision.gameObject.tag == "Zombie")
        {
            PhotonView pv = collision.gameObject.GetComponent<PhotonView>();
            if (pv == null)
            {
                return;
            }
            // See if this is the first time we have hit this particular target with the explosion
            if (pViewsHit.Contains(pv.viewID))
                return;

            // Recording the view keeps a target that leaves and re-enters from being hit twice.
            pViewsHit.Add(pv.viewID);
            Zombie z = collision.gameObject.GetComponent<Zombie>();

            // Create force against him
            Vector3 force = transform.position - z.transform.position;
            force.Normalize();
            // Flip our normalized direction and amplify it with the speed we want
            // So it looks like the enemy is knocked AWAY from us, rather than to us
            z.TakeDamage(inflictEnemyDamage, true);
            z.SmartDetect(gameManager.curPlayer.gameObject);
            // The direction is normalized, so the push away has magnitude 700.
            z.ApplyForce(force * -1 * 700); // -1 causes it to flip directions
            z.photonView.RPC("SpawnBloodStrike", PhotonTargets.All, z.transform.position);
        }

        if (hurtPlayer && collision.gameObject.tag == "Player")
        {
            PhotonView collider = collision.gameObject.GetComponent<PhotonView>();
            if (collider == null || !collider.isMine)
            {
                return;
            }
            // See if this is the first time we have hit this particular target with the explosion
            if (pViewsHit.Contains(collider.viewID))
                return;

            pViewsHit.Add(collider.viewID);

            bool applyPoison = false;
            // With poison set, about one hit in five passes true as the second damage argument.
            if(poison && (Random.Range(0.0f, 1.0f) <= 0.2f))
            {
                applyPoison = true;
            }

            gameManager.curPlayer.TakeDamage(inflictPlayerDamage, applyPoison);
            gameManager.curPlayer.ToggleBloodSplatter(gameManager.curPlayer.transform.position, false, 0, true);
            gameManager.VibrateController(1.0f, 0.5f, 0.5f);
        }
    }       
}
