/*
 * Runs the menu and title scenes: on start it removes leftover voice speakers, drops any network
 * connection and keeps the single menu music object alive across scene loads. In the MainMenu
 * scene it shows a pending error, passed through three PlayerPrefs keys and deleted once shown, or
 * else a one-time welcome message. On the TitleScreen scene it applies saved quality, vsync and
 * volume, saving defaults when they are missing, then calls GameManager.SetBestCloudRegion. Update
 * maps Escape or Cancel to closing the dialog, returning to the title screen or exiting the game,
 * and depends on the objects Start looked up.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenu : MonoBehaviour
{

	/// <summary>
	/// Found through the object named "GameScripts"; Update does nothing while this or its rwPlayer
	/// is still null.
	/// </summary>
	GameManager gameManager;

	/// <summary>
	/// Root of the dialog overlay, looked up only in the MainMenu scene; whether it is active
	/// decides if Escape closes the dialog or leaves the menu.
	/// </summary>
	GameObject errorFadeout;
	Text errorTitle;
	Text errorText;

	GameObject errorLog;
	Text errorLogText;

	Button errorButton;

	/// <summary>
	/// Set in the inspector; Start reads their Image and Text components and hides them for short,
	/// type 0 errors.
	/// </summary>
	public GameObject scrollButtonObj;
	public GameObject scrollButton2Obj;
	public GameObject scrollButtonTextObj;

	Image scrollButton;
	Image scrollButton2;
	Text scrollButtonText;

	GameObject beginGame;
	GameObject singlePlayer;



	void Start()
	{
		gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();

		singlePlayer = GameObject.Find("Start Game");
		beginGame = GameObject.Find("Begin Game");

        // Each voice speaker still in the scene is unlinked from its remote voice, its recorder
        // stops transmitting, and its object is destroyed, so no voice carries into the menus.
        PhotonVoiceSpeaker[] voiceSpeakers = FindObjectsOfType<PhotonVoiceSpeaker>();
        if (voiceSpeakers != null)
        {
            for (int i = 0; i < voiceSpeakers.Length; i++)
            {
                Debug.Log("Found speakers. Killing " + i);
                if (voiceSpeakers[i].IsVoiceLinked) PhotonVoiceNetwork.UnlinkSpeakerFromRemoteVoice(voiceSpeakers[i]);
                voiceSpeakers[i].enabled = false;
                voiceSpeakers[i].GetComponent<PhotonVoiceRecorder>().Transmit = false;
                voiceSpeakers[i].GetComponent<PhotonVoiceRecorder>().enabled = false;
                Destroy(voiceSpeakers[i].gameObject);
            }
        }
		
		// The dialog objects exist only in this scene, so these Find calls are limited to it.
		if (SceneManager.GetActiveScene().name == "MainMenu") {
			errorFadeout = GameObject.Find("Error Fadeout");
			errorText = GameObject.Find("Error Text").GetComponent<Text>();
			errorTitle = GameObject.Find("Error Title").GetComponent<Text>();

			errorLog = GameObject.Find("Error Log");
			errorLogText  = GameObject.Find("Error Log Actual Text").GetComponent<Text>();

			errorButton = GameObject.Find("Error OK").GetComponent<Button>();

			scrollButton = scrollButtonObj.GetComponent<Image>();
			scrollButton2 = scrollButton2Obj.GetComponent<Image>();

			scrollButtonText = scrollButtonTextObj.GetComponent<Text>();

			
			// A pending error needs all three keys; if any is missing, control falls through to
			// the welcome check.
			if (PlayerPrefs.HasKey("errorType.txt") && PlayerPrefs.HasKey("errorTitle.txt") 
				&& PlayerPrefs.HasKey("errorText.txt")) {

				errorFadeout.SetActive(true);
				if (errorButton.gameObject)
					EventSystem.current.SetSelectedGameObject(errorButton.gameObject);

				int errorType = PlayerPrefs.GetInt("errorType.txt");
				errorTitle.text = PlayerPrefs.GetString("errorTitle.txt");
				// Type 0 shows the message in the short text field and hides the log and scroll
				// controls; any other type puts it in the scrollable log and hides the short text.
				if (errorType == 0) {
					errorText.text = PlayerPrefs.GetString("errorText.txt");
					errorLog.SetActive(false);
					scrollButton.enabled = false;
					scrollButton2.enabled = false;
					scrollButtonText.enabled = false;
				} else {
					errorLogText.text = PlayerPrefs.GetString("errorText.txt");
					errorText.gameObject.SetActive(false);
				  
				}

                // Deleting the keys after display keeps the same error from showing on the next
                // load.
                PlayerPrefs.DeleteKey("errorType.txt");
				PlayerPrefs.DeleteKey("errorTitle.txt");
				PlayerPrefs.DeleteKey("errorText.txt");
			} else if (!PlayerPrefs.HasKey("welcomeMessage.txt")) {
				// Welcome message
				PlayerPrefs.SetInt("welcomeMessage.txt", 1);

				// The flag is saved before display, so the welcome shows only on the first
				// MainMenu load that has no pending error.
				errorFadeout.SetActive(true);
				if (errorButton.gameObject)
					EventSystem.current.SetSelectedGameObject(errorButton.gameObject);
				errorTitle.text = "Welcome to Outbreak";
				errorLogText.text = "<color=orange>From the Developer</color>\nThank you for purchasing and playing Outbreak! This game is a passion project made by an indie studio with a single developer. Your support will help bring new survival horror experiences in the future. Please post any comments or feedback on our Steam forums. Thanks again and enjoy the game!" +
					"\n\n<color=yellow>Outbreak plays best with an Xbox One gamepad.</color>" +
					"\n\n<color=orange>Helpful Links</color>\nOutbreak Website: <color=yellow>http://www.game-site.example</color>" +
					"\nSteam: <color=yellow>http://store.steampowered.com/app/514990/</color>" +
					"\nSupport: <color=yellow>Steam Forums</color> or <color=yellow>support@studio.example</color>" +
					"\n\n<color=orange>Game: v1.0 - Multiplayer: v1.0PC - 1/17/2017</color>\n* Initial release of Outbreak.";
				errorText.gameObject.SetActive(false);
				
			} else {
				// With no dialog, the overlay is hidden and gamepad focus goes to the Start Game
				// button.
				errorFadeout.SetActive(false);
				if (singlePlayer)
					EventSystem.current.SetSelectedGameObject(singlePlayer);
			}
		}

		if(SceneManager.GetActiveScene().name == "TitleScreen")
		{
			GameObject bellAudio;
			if((bellAudio = GameObject.Find("Bell Audio")) != null)
			{
				// Keeps the bell sound playing into the next scene.
				DontDestroyOnLoad(bellAudio);
			}
		}

		if ((SceneManager.GetActiveScene().name == "TitleScreen") && beginGame)
			EventSystem.current.SetSelectedGameObject(beginGame);

		// Any network connection is dropped whenever either menu scene starts.
		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect();
		}

		GameObject[] audioTag;
		// Only when exactly one object is tagged Audio is it kept across loads and played or
		// stopped; with zero or several, this branch just logs the count.
		if ((audioTag = GameObject.FindGameObjectsWithTag("Audio")) != null && audioTag.Length == 1) {
			Debug.Log ("Starting up main menu audio since only one was found.");
			DontDestroyOnLoad (audioTag[0]);
			// A missing key counts as on; a saved 0 stops the music.
			if (!PlayerPrefs.HasKey ("ambientAudio.txt") || (PlayerPrefs.HasKey ("ambientAudio.txt") &&
			(PlayerPrefs.GetInt ("ambientAudio.txt") == 1 ? true : false))) {
				audioTag [0].GetComponent<AudioSource> ().Play ();
			} else {
				audioTag [0].GetComponent<AudioSource> ().Stop ();
			}
		} else {
			Debug.Log ("More than one main menu audio source found. Total # is " + audioTag.Length);
		}

		Debug.Log("Before title screen");
		Debug.Log("Scene name: " + SceneManager.GetActiveScene().name);

		//Check if we are on the title screen.
		if(SceneManager.GetActiveScene().name != "TitleScreen")
			return;

		// Everything from here runs only on the title screen and saves defaults so later reads
		// find a value.
		Debug.Log("After title screen");

		//Check if we have a quality level and load it on the title screen.
		if (PlayerPrefs.HasKey ("quality.txt") && PlayerPrefs.GetInt("quality.txt") >= 0 &&
			PlayerPrefs.GetInt("quality.txt") <= 2) {
			// Only levels 0 to 2 are accepted; for example, a saved 5 or a missing key falls back
			// to level 2 and overwrites the saved value.
			QualitySettings.SetQualityLevel (PlayerPrefs.GetInt ("quality.txt"));
			Debug.Log ("<color=yellow>Found and loading quality.txt</color>");
		} else {
			QualitySettings.SetQualityLevel (2); // High
			PlayerPrefs.SetInt ("quality.txt", 2);
			Debug.Log ("<color=yellow>No quality.txt found. Defaulting to high quality.</color>");
		}

		Debug.Log ("After quality");

		// A saved 1 syncs each frame to one vertical blank, any other value turns vsync off, and a
		// missing key turns it on and saves 1.
		if (PlayerPrefs.HasKey ("vsync.txt")) {
			bool vsync = (PlayerPrefs.GetInt ("vsync.txt") == 1 ? true : false);

			Debug.Log ("MainMenu : Start() - Vsync setting found.");

			if (vsync) {
				QualitySettings.vSyncCount = 1;
				Debug.Log ("MainMenu : Start() - VSync On");
			} else {
				QualitySettings.vSyncCount = 0;
				Debug.Log ("MainMenu : Start() - VSync Off");
			}
		} else { // Default to on.
			Debug.Log ("MainMenu : Start() - No saved vsync. Defaulting to on.");

			QualitySettings.vSyncCount = 1;
			PlayerPrefs.SetInt ("vsync.txt", 1);
		}

		Debug.Log ("Before global aduio");

		if (PlayerPrefs.HasKey ("globalAudio.txt")) {
			Debug.Log ("MainMenu : Start() - Setting volume");
			// The saved value is divided by GameInfo.GLOBAL_AUDIO_SCALE to give the listener
			// volume; the default branch sets the listener and the saved value separately.
			AudioListener.volume = (PlayerPrefs.GetFloat ("globalAudio.txt") / GameInfo.GLOBAL_AUDIO_SCALE);
		} else {
			Debug.Log ("MainMenu : Start() - No audio saved. Using default.");
			AudioListener.volume = (0.167f);
			PlayerPrefs.SetFloat ("globalAudio.txt", 0.5f);
		}

		Debug.Log("After global aduio");

		Debug.Log ("Before Network Region Setting");

		// Runs on every title screen start, after the audio settings.
		gameManager.SetBestCloudRegion (-1);

		Debug.Log ("After Network Region Setting.");

	
	}

	/// <summary>
	/// Escape or Cancel only; each branch returns until GameManager and its rwPlayer exist.
	/// </summary>
	void Update() {
		// Handle menu's back button.
		if (SceneManager.GetActiveScene().name == "MainMenu") {
			if (gameManager == null || gameManager.rwPlayer == null)
				return;
			
			// With the dialog hidden, the key plays a click and loads TitleScreen; with it shown,
			// the key only closes it.
			if (!errorFadeout.GetActive ()) {
				if (gameManager.rwPlayer.GetButtonDown ("Escape") || gameManager.rwPlayer.GetButtonDown ("Cancel")) {
					gameManager.PlayClickSound ();
					gameManager.LoadLevel ("TitleScreen");
				}
			}
			else if (errorFadeout.GetActive ()) {
				if (gameManager.rwPlayer.GetButtonDown ("Escape") || gameManager.rwPlayer.GetButtonDown ("Cancel")) {
					CloseErrorDialog ();
				}
			}
		} else if(SceneManager.GetActiveScene().name == "TitleScreen") {
			if (gameManager == null || gameManager.rwPlayer == null)
				return;

			if (gameManager.rwPlayer.GetButtonDown ("Escape") || gameManager.rwPlayer.GetButtonDown ("Cancel")) {
				// Expects a Fader in the title scene, whose fadeOutSpeed is set to -1 before
				// ExitGame.
				FindObjectOfType<Fader>().fadeOutSpeed = -1;
				gameManager.ExitGame();
			}
		}
	}

	/// <summary>
	/// Hides the overlay and gives focus back to Start Game; the null checks let it run even when
	/// Start found neither object.
	/// </summary>
	public void CloseErrorDialog() {
		if (errorFadeout != null)
			errorFadeout.SetActive(false);

		if (singlePlayer)
			EventSystem.current.SetSelectedGameObject(singlePlayer);
	}

	/// <summary>
	/// Has no effect outside TitleScreen; it triggers a WhiteOut if one exists, then loads Story
	/// until the story.txt key exists, and MainMenu after that.
	/// </summary>
	public void ExitTitleScreen() {
		if (SceneManager.GetActiveScene().name != "TitleScreen")
			return;

		WhiteOut wo = FindObjectOfType<WhiteOut>();
		if (wo != null)
			wo.Enable();

		if (!PlayerPrefs.HasKey ("story.txt"))
			gameManager.LoadLevel ("Story");
		else
			gameManager.LoadLevel ("MainMenu");
	}

}
