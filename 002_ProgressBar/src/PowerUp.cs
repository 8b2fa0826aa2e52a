using UnityEngine;

/// <summary>
/// Pickup that is touched locally but resolved only on the master client, which also removes it
/// after aliveTimer seconds.
/// </summary>
public class PowerUp : MonoBehaviour
{
    private PhotonView photonView; // The photon view of this object

    // The game manager
    private GameManager gameManager;

    // Is this power up already activated? (Used for preventing two players from activating the power up simulatniously)
    bool alreadyActivated; 
    
    // The amount of damage this power up does to enemies
    public int damageEnemies;

    // How much to award the player in Credits
    public int awardCredits;

    // Do we want to award an item?
    public bool awardItem;   
    
    // Timer until the power up vanishes
    float aliveTimer = 30f;

    // Rarity expresses how common this loot is (The bigger the number, the more rare)
    // 1 = common, 2 = uncommon, 3 = rare, 4 = legendary
    public int rarity = 1;
 
	void Start () {
        gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();
        photonView = GetComponent<PhotonView>();  
	}
	
	void Update ()
    {
        if(aliveTimer >= 0f)
        {
            aliveTimer -= Time.deltaTime;
        }        

        // Every client counts down, but only the master or offline game removes it, so the effect
        // RPC and destroy happen once.
        if (PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient)
        {
            if (aliveTimer <= 0f)
            {
                gameManager.photonView.RPC("InstantiatePrefabLocal", PhotonTargets.All, "Effect Powerup", this.transform.position, this.transform.rotation);
                PhotonNetwork.Destroy(gameObject);                
            }
        }       
	}

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Don't bother with the check any further if the object colliding with the power up isn't relevant
        // when the object is a player, but NOT the local player owned by this client
        if (collision.gameObject.tag != "Player" || (collision.gameObject.tag == "Player" && !collision.gameObject.GetPhotonView().isMine))
        {
            return;
        }

        if (PhotonNetwork.offlineMode || PhotonNetwork.isMasterClient)
        {
            Use();
        }
        else
        {
            photonView.RPC("Use", PhotonTargets.MasterClient);
        }       
    }

    [PunRPC]
    public void Use()
    {
        // Use can arrive by RPC from several clients at once; this check and alreadyActivated let
        // only the first call take effect.
        if (!PhotonNetwork.isMasterClient) return;
        if (alreadyActivated) return;

        alreadyActivated = true;

        // Damage enemies
        if (damageEnemies != 0)
        {
            DamageEnemies();
            // The sound is sent through the current player's view so every client hears it.
            gameManager.curPlayer.photonView.RPC("PlaySound", PhotonTargets.All, Sounds.POWERUPDAMAGE);
        }

        // Award credits
        if (awardCredits != 0)
        {
            // AwardCredits runs on every client and adds to that client's own player, so all
            // players get the credits, not just the one who picked it up.
            photonView.RPC("AwardCredits", PhotonTargets.All);
            gameManager.curPlayer.photonView.RPC("PlaySound", PhotonTargets.All, Sounds.POWERUPCREDITS);
        }        
     
        // Instantiate explosion effect object
        gameManager.photonView.RPC("InstantiatePrefabLocal", PhotonTargets.All, "Effect Powerup", this.transform.position, this.transform.rotation);

        // Destroy object
        PhotonNetwork.Destroy(gameObject);
    }

    public void DamageEnemies()
    {
        Zombie[] zombieObjects = FindObjectsOfType<Zombie>();

        if (zombieObjects == null)
        {
            return;
        }

        // Damage every zombie and spawn a blood strike on it
        foreach (Zombie zombie in zombieObjects)
        {
            zombie.TakeDamage(damageEnemies, true, null);
            zombie.photonView.RPC("SpawnBloodStrike", PhotonTargets.All, zombie.transform.position);
        }
    }

    [PunRPC]
    public void AwardCredits()
    {
        ScoreExtensions.AddScore(PhotonNetwork.player, awardCredits);                
    }
}
