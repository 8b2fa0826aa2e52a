/*
 * Hides map toggles behind the "Map Fader" image: a request fades it to opaque, switches the DMMap
 * instance on or off at full cover, then fades back to clear. Requests are ignored while a fade is
 * running, and IsMapEnabled also reports true during any fade.
 */
using Rewired;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;
using TORVATRA;

public class MapController : MonoBehaviour {
	/// <summary>
	/// Alpha change per second, so each direction takes 1 / 2.5 = 0.4 seconds.
	/// </summary>
	const float FADE_SPEED = 2.5f;
	Image image;
	bool fadeOut = false;

	bool enableMapOnFadeOut = true;

	// Use this for initialization
	void Awake () {
		image = GameObject.Find ("Map Fader").GetComponent<Image>();
	}

	// Update is called once per frame
	void Update () {
		// Idle once the alpha rests at the limit for the current direction.
		if ((fadeOut == true && image.color.a >= 1.0f) || (fadeOut == false && image.color.a <= 0.0f) ) {
			return;
		}

		if (fadeOut == true) {
			image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a + FADE_SPEED * Time.deltaTime);

			if (image.color.a >= 1.0f) {
				if (enableMapOnFadeOut == true) {
					if (DMMap.instance != null)
						DMMap.instance.gameObject.SetActive (true);
				} else {
					if (DMMap.instance != null)
						DMMap.instance.gameObject.SetActive (false);
				}
				// Flipping direction at full cover makes the next frames fade back and reveal the
				// change.
				fadeOut = false;
			}
		} else {
			image.color = new Color (image.color.r, image.color.g, image.color.b, image.color.a - FADE_SPEED * Time.deltaTime);
		}
	}

	public void EnableMap() {
		// Only starts from a fully clear fader, so overlapping toggles are dropped.
		if (image.color.a > 0.0f)
			return;

		enableMapOnFadeOut = true;
		fadeOut = true;
	}

	public void DisableMap() {
		if (image.color.a > 0.0f)
			return;

		enableMapOnFadeOut = false;
		fadeOut = true;

		Debug.Log ("Inside DisableMap End");
	}

	public bool IsMapEnabled() {
		return ((DMMap.instance != null && DMMap.instance.gameObject.GetActive()) || image.color.a > 0.0f);
	}

}
