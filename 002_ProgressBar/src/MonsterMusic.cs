/*
 * Fades music in and out using fadeLevel, from 0 to 1, as the volume, at 0.4 per second, so a full
 * fade takes 2.5 seconds. StartRising picks a random clip when silent and starts playback;
 * StopRising lets Update fade down and stop at zero. Ambient audio turned off blocks rising, and
 * in Enkindle a warning siren disables the music for good.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MonsterMusic : MonoBehaviour {
	const float fadeChange = 0.4f;

	public AudioClip[] music;

	AudioSource audioSource;

	float fadeLevel;
	bool musicRising;

	bool neverAgain;

	// Use this for initialization
	void Start () {
		audioSource = GetComponent<AudioSource>();
		if (audioSource == null) {
			gameObject.SetActive(false); // Only needed in no music world.
			return;
		}
	}

	// Update is called once per frame
	void Update () {
		// Stays idle until StartRising has assigned a clip.
		if (audioSource.clip == null || music == null || music.Length == 0)
			return;

		// At zero while falling, playback is stopped and nothing more happens.
		if (musicRising == false && fadeLevel <= 0.0f) {
			if (audioSource.isPlaying) {
				audioSource.volume = 0.0f;
				audioSource.Stop ();
			}

			return;
		} else if (musicRising == true && fadeLevel >= 1.0f)
			return;

		if (musicRising == false) {
			fadeLevel -= fadeChange * Time.deltaTime;
		}
		else {
			fadeLevel += fadeChange * Time.deltaTime;
		}


		audioSource.volume = fadeLevel;
	}
		
	public void StartRising() {
		if (music == null || music.Length == 0)
			return; // Nothing to do. Maybe special case. Like Enkindle.

		if (musicRising)
			return;

		if (neverAgain)
			return;

		if (PlayerPrefs.HasKey ("ambientAudio.txt")) {
			if ((PlayerPrefs.GetInt ("ambientAudio.txt") == 1 ? true : false) == false) {
				return;
			}
		}

		// neverAgain makes every later StartRising call return at once.
		if (SceneManager.GetActiveScene().name == "Enkindle" && GameObject.Find("Warning Siren") != null) {
			neverAgain = true;
			StopRising ();
			return;
		}

		// A new clip is chosen only from silence, so an interrupted fade-out rises again on the
		// same track.
		if (fadeLevel <= 0.0f)
			audioSource.clip = music [Random.Range (0, music.Length)];

		if (!audioSource.isPlaying)
			audioSource.Play ();
	
		musicRising = true;
	}

	public void StopRising() {
		musicRising = false;
	}

}
