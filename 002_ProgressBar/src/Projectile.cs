using UnityEngine;

/// <summary>
/// Every client moves its copy, but only the owner checks for hits and explodes, so the explosion
/// is created once.
/// </summary>
public class Projectile : MonoBehaviour
{
    // Reference to the game manager
    GameManager gameManager;

    // Our very own PhotonView component
    PhotonView photonView;

    // Get the direction in which this object is pointing towards
    public Vector3 vector = Vector3.zero;

    // The speed in which this object moves towards the direction
    public float speed = 1.25f;

    // Time until the projectile explodes
    public float timeToLive = 3f;

    // Amount of damage done to zombies in the explosion radius
    int damage = 250;

    // Use this for initialization
    void Start ()
    {
        gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();
        photonView = GetComponent<PhotonView>();        

        // Setup data given when constructing the object
        if (photonView != null && photonView.instantiationData != null && photonView.instantiationData.Length > 0)
        {
            vector = (Vector3)photonView.instantiationData[0];

            if(photonView.instantiationData.Length > 1)
            {
                damage = (int)photonView.instantiationData[1];
            }

            if (photonView.instantiationData.Length > 2)
            {
                timeToLive = (float)photonView.instantiationData[2];
            }
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Move in the set direction with the speed specified
        transform.position += vector * speed * Time.deltaTime;
        
        // Only for the object owner!
        if (photonView.isMine == false)
        {
            return; 
        }

        // Count down the time until timeToLive is reached, then explode
        timeToLive -= Time.deltaTime;

        if (timeToLive <= 0f)
        {
            Explode(transform.position);
            return;
        }

        // Explode when we collide with a wall - but only when our player's Photon photonView
        // Using the wall set up we use rayLength to check for wall collision. Other layers are ignored
        int wallMask = 1 << LayerMask.NameToLayer("Wall");
        int blockerMask = 1 << LayerMask.NameToLayer("Blocker");
        LayerMask layerMask = wallMask | blockerMask;

        Collider2D overlapping = Physics2D.OverlapCircle(new Vector2(this.transform.position.x, this.transform.position.y), 0.01f, layerMask);

        if (overlapping)
        {
            // We hit the wall
            if (overlapping.gameObject.tag == "Wall" || overlapping.gameObject.tag == "Blocker")
            {
                Explode(transform.position);
            }
        }
    }  

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Is this the proejctile of the local client?
        if (photonView.isMine == false)
        {
            return;        
        }

        // Explode when we collide with a wall
        if (collision.gameObject.tag == "Wall" || collision.gameObject.tag == "Blocker")
        {

            Explode(transform.position);            
        }      
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Is this the proejctile of the local client?
        if (photonView.isMine == false)
        {
            return;
        }

        // Don't explode we collide against items, notes & locks        
        if (collision.collider.tag == "Item" || collision.collider.tag == "Note" || collision.collider.tag == "Lock")
        {
            return;
        }

        // Don't explode when we collide against ourselves
        // We mainly check this here as powered up projectiles are a little faster than a regular
        // projectile, making them fly away immediately if they're fired in melee distance!
        if (collision.collider.tag == "Player")
        {
            if (collision.collider.gameObject.GetComponent<PhotonView>().isMine)
            {
                return;
            }
        }

        // The explosion is placed at the first contact point, keeping the projectile's own z.
        Explode(new Vector3(collision.contacts[0].point.x, collision.contacts[0].point.y, transform.position.z));
    }

    public void Explode(Vector3 pos)
    {
        // Only for the object owner!
        if (photonView.isMine == false)
        {
            return;
        }

        // Instantiate explosion & destroy projectile
        object[] objData = new object[1];
        // Only the damage is handed to the explosion.
        objData[0] = damage;

        PhotonNetwork.Instantiate("Grenade Explosion", pos, transform.rotation, 0, objData);        
        PhotonNetwork.Destroy(gameObject);        
    }  
}
