/*
 * A hazard sprite fades in, lives 2.5 seconds, then fades out and destroys itself. The first time
 * a Player-tagged object with a network view touches it, the local player takes 15 damage once.
 */
using UnityEngine;

public class ToxicAttack : MonoBehaviour {

	float timeToLive = 2.5f;

	private GameManager gameManager;

	private SpriteRenderer toxicImage;
	private int percent;

	private float actualTimer = 0.0f;
	public float timeTilIncrease = 0.05f;
	public bool poison = false;

	private bool fadeOut = false;
	private bool hitMe;

	private bool active = true;

	void Start () {
		gameManager = GameObject.Find ("GameScripts").GetComponent<GameManager>();

		toxicImage = GetComponent<SpriteRenderer> ();
	}
	
	// Update is called once per frame
	void Update () {

		if (!active) {
			return;
		}

		if (fadeOut) {
			float a = toxicImage.color.a;
			// Fades from the current alpha at 1 per second, so from 0.5 it takes about half a
			// second.
			a -= 1f * Time.deltaTime;
			toxicImage.color = new Color (toxicImage.color.r, toxicImage.color.g, toxicImage.color.b, a);
			if (a <= 0.0f) {
				Destroy (gameObject);
			}
			return;
		}
		timeToLive -= Time.deltaTime;
		if (timeToLive <= 0.0f) {
			fadeOut = true;
			return;
		}
		actualTimer -= Time.deltaTime;

		// Alpha rises one percent per timeTilIncrease and at most once per frame. At 0.05 s a step
		// it reaches about 50% before the 2.5 s life ends.
		if(actualTimer <= 0.0f && percent < 100)
		{
			percent++;
			toxicImage.color = new Color(toxicImage.color.r, toxicImage.color.g, toxicImage.color.b, (float)percent / 100f);
			actualTimer = timeTilIncrease;
		}
	}

	void OnTriggerEnter2D (Collider2D collision) {
		if (collision.gameObject.tag != "Player") {
			return;
		}
		if (hitMe) {
			return;
		}
		PhotonView view = collision.gameObject.GetComponent<PhotonView> ();
		if (view == null) {
			return;
		}

		active = true;

		// Only the owning client, or offline play, applies the hit, and damage goes to
		// gameManager.curPlayer rather than to the collided object.
		if (PhotonNetwork.offlineMode || view.isMine) {
			bool applyPoison = false;
			if (poison) {
				// With poison set, the hit poisons 20% of the time.
				if (Random.Range(0f, 1f) <= 0.2f) {
					applyPoison = true;
				}
			}
			gameManager.curPlayer.TakeDamage (15, applyPoison);
			gameManager.curPlayer.photonView.photonView.RPC ("SpawnBloodStrike", PhotonTargets.All, gameManager.curPlayer.transform.position);
			gameManager.VibrateController (1.0f, 0.5f, 0.5f);
			hitMe = true;
		}
	}

}
