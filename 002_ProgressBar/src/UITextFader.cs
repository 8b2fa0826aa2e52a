/*
 * Fades a Text in, holds it, then fades it out. FadeIn sets the message and hold time. Update
 * raises alpha by 1 per second up to 1, waits the hold time, lowers alpha again and disables the
 * text at zero; FadeOut starts the fade-out early.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextFader : MonoBehaviour {

	public Text text;

	private float fadeHoldTimer = 0.0f;

    private float fadeHoldTime = FADE_HOLD_TIME_DEFAULT;
    private const float FADE_HOLD_TIME_DEFAULT = 3.0f;

    private float fadeAmount = 0.0f;
	private bool fadeIn = false;

	private const float FADE_SPEED = 1.0f;

	// Use this for initialization
	void Start () {
		text = GetComponent<Text> ();
		if (text == null) {
			gameObject.SetActive (false);
			return;
		}
		// Starts fully transparent but still enabled.
		text.color = new Color (text.color.r, text.color.g, text.color.b, 0.0f);
	}
	
	// Update is called once per frame
	void Update () {
		// The hold counts down only once alpha is full; with defaults: about 1 s in, 3 s held, 1 s
		// out.
		if (fadeIn && fadeAmount >= 1.0f && fadeHoldTimer > 0.0f) {
			fadeHoldTimer -= Time.deltaTime;

			if (fadeHoldTimer <= 0.0f)
				fadeIn = false;	
		}

		if (fadeIn && fadeAmount < 1.0f) {
			fadeAmount += FADE_SPEED * Time.deltaTime;
			text.color = new Color (text.color.r, text.color.g, text.color.b, fadeAmount);

			if (fadeAmount >= 1.0f) {
				fadeHoldTimer = fadeHoldTime;
			}
		} else if (!fadeIn && fadeAmount > 0.0f) {
			fadeAmount -= FADE_SPEED * Time.deltaTime;
			text.color = new Color (text.color.r, text.color.g, text.color.b, fadeAmount);

			if (fadeAmount <= 0.0f) {
				text.enabled = false;
			}
		}
	}

	public void FadeIn(string message, float time = FADE_HOLD_TIME_DEFAULT) {
		text.enabled = true;
        // A new hold time takes effect only the next time alpha reaches full; a call during a hold
        // leaves the running countdown as it is.
        fadeHoldTime = time;
		text.text = message;
		fadeIn = true;
	}

	public void FadeOut() {
		fadeIn = false;
	}

}
