/*
 * Runs a networked obstacle that pulses its sprite's opacity on every client, while only the
 * owning client tracks its health, lifetime and hit cooldown. Start must run first, because it
 * caches the GameManager, PhotonView and SpriteRenderer that every other method uses. Zombie
 * contacts and outside InflictDamage calls both take 25 health, at most once per difficulty-based
 * cooldown. At zero health or when the lifetime runs out, DestroyMe broadcasts an explosion effect
 * and removes the object over the network.
 */
using UnityEngine;


public class Blocker : MonoBehaviour
{
	public int health = 100;
	public float timeToLive = 20f;
	public const float HIT_TIMEOUT_NORMAL = 3f;
	public const float HIT_TIMEOUT_HARD = 2.5f;
	public const float HIT_TIMEOUT_BIOHAZARD = 2.25f;
	
	private PhotonView photonView;
	
	private GameManager gameManager;
	
	private SpriteRenderer sprite;
	
	private float damageTimeout;
	
	private bool increaseSpriteOpacity;
	
	
	// Use this for initialization
	void Start ()
	{
		gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();
		
		photonView = GetComponent<PhotonView>();
		
		sprite = GetComponent<SpriteRenderer>();
		
		// On any difficulty other than NORMAL the blocker starts at 75 health, so three hits of 25
		// destroy it instead of four.
		if(gameManager.gameDifficulty != Difficulty.NORMAL)
			health = 75;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!increaseSpriteOpacity)
		{
			// Alpha falls by 0.7 per second. Going from 1 to 0.65 takes about 0.5 s, then it
			// climbs back, so one full pulse lasts about 1 s.
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, (sprite.color.a - 0.7f * Time.deltaTime));
			
			if(sprite.color.a <= 0.65f)
				increaseSpriteOpacity = true;
		}
		else
		{
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, (sprite.color.a + 0.7f * Time.deltaTime));
			
			if(sprite.color.a >= 1)
				increaseSpriteOpacity = false;
		}
		
		// The opacity pulse runs on every client, but cooldown, health and lifetime are handled
		// only by the owner.
		if(!photonView.isMine)
			return;
		
		if(damageTimeout > 0)
			damageTimeout -= Time.deltaTime;
		
		if(health <= 0)
			DestroyMe();
			
		if(timeToLive > 0)
		{
			timeToLive -= Time.deltaTime;
			
			if(photonView.isMine == true && timeToLive <= 0)
			{
				DestroyMe();
				
				return;
			}
		}
	}
	
	
	void OnCollisionEnter2D(Collision2D collision)
	{
		if(!photonView.isMine)
			return;
		
		if(collision.gameObject.tag != "Zombie")
			return;
		
		if(damageTimeout > 0)
			return;
		
		InflictDamage();
	}
	
	
	/// <summary>
	/// Stay repeats the hit each time the cooldown expires while a zombie keeps touching. On NORMAL
	/// that means hits at 0, 3, 6 and 9 s take health from 100 to 0.
	/// </summary>
	void OnCollisionStay2D(Collision2D collision)
	{
		if(!photonView.isMine)
			return;
		
		if(collision.gameObject.tag != "Zombie")
			return;
		
		if(damageTimeout > 0)
			return;
		
		InflictDamage();
	}
	
	public void InflictDamage()
	{
		if(!photonView.isMine)
			return;
		
		if(damageTimeout > 0)
			return;

		health -= 25; 

		if(gameManager.gameDifficulty == Difficulty.NORMAL)
			damageTimeout = HIT_TIMEOUT_NORMAL;
		else if(gameManager.gameDifficulty == Difficulty.HARD)
			damageTimeout = HIT_TIMEOUT_HARD;
		else if(gameManager.gameDifficulty == Difficulty.BIOHAZARD)
			damageTimeout = HIT_TIMEOUT_BIOHAZARD;
		else
			damageTimeout = HIT_TIMEOUT_NORMAL;
		
		// The smoke effect is created on all clients through the GameManager's RPC, which is given
		// the prefab name, position and rotation.
		gameManager.photonView.RPC("InstantiatePrefabLocal", PhotonTargets.All, "Effect Smoke", transform.position, transform.rotation);
	}
	
	public void DestroyMe()
	{
		if(!photonView.isMine)
			return;
		
		gameManager.photonView.RPC("InstantiatePrefabLocal", PhotonTargets.All, "Effect Explosion", transform.position, transform.rotation);
		
		PhotonNetwork.Destroy(gameObject);
	}
}
