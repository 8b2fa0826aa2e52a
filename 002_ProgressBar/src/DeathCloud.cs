/*
 * Runs a 2D trigger zone that starts a toxin count once any networked player enters, then raises a
 * percentage by one every timeTilIncrease seconds up to 100 and fades its sprite in to match.
 * While a player controlled on this machine is inside, it writes a colored readout to a shared
 * text element and, at 100 percent, poisons that player through GameManager. Start must run first,
 * since Update relies on the manager, text and renderer it looks up by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathCloud : MonoBehaviour {

    private GameManager gameManager;
    private Text toxicText;
    private SpriteRenderer toxicImage;
    /// <summary>
    /// Set on the first player entry; leaving the trigger does not clear it, so the count keeps
    /// rising afterwards.
    /// </summary>
    private bool active;
    private float actualTimer;
    private bool localPlayerInside;
    private int percent;

    public float timeTilIncrease = 0.5f;

	// Use this for initialization
	void Start () {
        gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();
        toxicText = GameObject.Find("PlayerToxicText").GetComponent<Text>();
        toxicImage = GetComponent<SpriteRenderer>();
    }
	
	// Update is called once per frame
	void Update () {
        if (!active) {
            return;
        }

        // Increase toxin
        actualTimer -= Time.deltaTime;
        // actualTimer starts at 0, so the first step happens on the first active frame; with
        // timeTilIncrease 0.5, reaching 100 takes about 50 seconds.
        if (actualTimer <= 0 && percent < 100) {
            percent++;
            // Alpha follows the percentage through float division, so 50 percent gives alpha 0.5
            // rather than an integer result of 0.
            toxicImage.color = new Color(toxicImage.color.r, toxicImage.color.g, toxicImage.color.b, percent / 100.0f);
            actualTimer = timeTilIncrease;
        }

        // Do Local Player Stuff
        if (localPlayerInside) {
            UpdateToxinReadout();

            // Check to see if local player started being poisoned
            if (percent >= 100 && !gameManager.curPlayer.player.poisoned) {
                Debug.Log("Toxin cloud poisoning player!");
                // Zero damage with the poison flag set, so the cloud only poisons.
                gameManager.curPlayer.TakeDamage(0, true);
            }
        }

    }

    void OnTriggerEnter2D(Collider2D collision) {
        if(collision.gameObject.tag != "Player") {
            return;
        }

        PhotonView collider = collision.gameObject.GetComponent<PhotonView>();
        if (collider == null) {
            return;
        }

        // Any tagged player with a PhotonView starts the cloud, including remote ones.
        active = true;

        // The player inside of the poison cloud is someone on the local machine, treat them differently
        if(PhotonNetwork.offlineMode || collider.isMine) {
            localPlayerInside = true;
        }
    }

    void OnTriggerExit2D(Collider2D collision) {
        if (collision.gameObject.tag != "Player") {
            return;
        }

        PhotonView collider = collision.gameObject.GetComponent<PhotonView>();
        if (collider == null) {
            return;
        }

        // OnTriggerExit2D is alwasy called, even when the target is destroyed
        if (PhotonNetwork.offlineMode || collider.isMine) { 
            localPlayerInside = false;
            toxicText.text = string.Empty;
        }
    }

    public void UpdateToxinReadout() {
        string color = "<color=white>";

        // Thresholds by percent: 0–29 green, 30–59 yellow, 60–79 orange, 80 and above red; for
        // example 45 shows yellow.
        if(percent < 30) {
            color = "<color=green>";
        } else if(percent < 60) {
            color = "<color=yellow>";
        } else if(percent < 80) {
            color = "<color=orange>";
        } else {
            color = "<color=red>";
        }

        toxicText.text = "<color=white>CO2 Level:</color> " + color + percent + "%</color>";
    }
}
