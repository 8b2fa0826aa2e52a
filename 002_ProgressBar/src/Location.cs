/*
 * Sets the on-screen location name when the local player's collider enters this trigger zone, and
 * shows a fade-in banner when the name changes.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Player location zones
/// </summary>
public class Location : MonoBehaviour
{
	public bool applyAtStart = false;
	public string locationText = string.Empty;

	private GameManager gameManager;
	private Text locationTextRef;
	private UITextFader locationEnterTextFader;
	private bool visited;

	void Start ()
	{
		gameManager = FindObjectOfType<GameManager>();
		locationTextRef = GameObject.Find("PlayerLocationText").GetComponent<Text>();
		locationEnterTextFader = GameObject.Find("PlayerLocationEnterText").GetComponent<UITextFader>();

		if (applyAtStart) {
			locationTextRef.text = locationText;
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (collision.gameObject.tag != "Player") {
			return;
		}

		PhotonView view = collision.gameObject.GetComponent<PhotonView>();
		if (view == null) {
			return;
		}

		// Remote players' avatars also hit the trigger. Only the local one, or any player when
		// offline, updates the HUD.
		if (PhotonNetwork.offlineMode || view.isMine) {
			bool fade = (locationTextRef.text != locationText) ? true : false;
			locationTextRef.text = locationText;

			// A zone applied at start has already shown its name, so its banner waits for a later
			// entry. The sound plays only if the middle alert is fully transparent.
			if ((!applyAtStart) || (applyAtStart && visited)) {
				if (fade) {
					locationEnterTextFader.FadeIn (locationText, 3.0f);
					if (gameManager.middleAlert.text.color.a <= 0.0f) {
						gameManager.PlayWaveStartSound ();
					}
				}
			}

			visited = true;
		}
	}
}
