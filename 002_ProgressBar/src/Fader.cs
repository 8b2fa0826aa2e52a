/*
 * Drives a full-screen UI Image as a fade overlay. When a scene starts, it waits, hides the
 * loading widgets and fades the Image's alpha to zero. When asked, it fades to black and then
 * loads a named scene, activates an async load handed to it, or quits the application. LoadScene,
 * LoadAsync and ExitGame only set flags. LateUpdate polls those flags every frame, but only after
 * the navigation mesh and the game manager's first-time setup report ready. In gameplay scenes,
 * Awake also fills the loading text with the level and difficulty, read from player or room
 * properties depending on offline mode.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Fader : MonoBehaviour
{
	/// <summary>
	/// Stays null when there is no GameScripts object, and then Awake and the readiness check in
	/// LateUpdate skip their game-manager parts.
	/// </summary>
	private GameManager gameManager;
	/// <summary>
	/// The countdown StartScene uses before the fade-in. LateUpdate resets it to 1 on every frame
	/// that setup is still pending, so the wait is counted from when setup finishes.
	/// </summary>
	public float initialWait = 0.25f;
    public float fadeSpeed = 6f;
	/// <summary>
	/// -1 is a sentinel that makes FadeToBlack use fadeSpeed instead. With fadeSpeed 6 at 60 frames
	/// per second, alpha moves by 0.1 per frame, so a full fade takes about 10 frames.
	/// </summary>
	public float fadeOutSpeed = -1f;
	private bool sceneStarting;
	private string sceneToLoad = string.Empty;
	private bool exitGame = false;

	private Image guiTexture;

	private AsyncOperation asyncToLoad = null;

	/// <summary>
	/// Gates all fade work in LateUpdate. LoadScene sets it directly, so a load request never waits
	/// on the setup check.
	/// </summary>
	bool readyToStart = false;

	/// <summary>
	/// Fades keep this RGB and change only alpha. EndScene zeroes it so the fade-out goes to black.
	/// </summary>
	public Color origColor;
	/// <summary>
	/// EndScene runs again on every opaque frame, so this keeps the tile level from being erased
	/// more than once.
	/// </summary>
	bool deletedTileLevel = false;

	/// <summary>
	/// Set once a named load has started, and it keeps EndScene's first branch selected after
	/// sceneToLoad is cleared.
	/// </summary>
	bool allowThrough = false;

	void Awake() {

		var go = GameObject.Find("GameScripts");
		if (go != null) {
			gameManager = go.GetComponent<GameManager>();
		}
		

		// The loading text is filled only outside these menu, setup and story scenes, and only
		// when a GameManager was found.
		if(SceneManager.GetActiveScene().name != "MainMenu" &&
			SceneManager.GetActiveScene().name != "GameSetup" &&
			SceneManager.GetActiveScene().name != "Options" &&
			SceneManager.GetActiveScene().name != "SinglePlayer" &&
			SceneManager.GetActiveScene().name != "TitleScreen" &&

			SceneManager.GetActiveScene().name != "Stats" &&
			SceneManager.GetActiveScene().name != "Credits" &&
			SceneManager.GetActiveScene().name != "Splash" &&
			SceneManager.GetActiveScene().name != "ControllerRemap" &&
			!SceneManager.GetActiveScene().name.Contains("Story") &&


			gameManager != null)
		{
			Debug.Log("Why");
			var text = GameObject.Find("Load Text");

			string loadLevelName = null;

			// Offline, the level and difficulty come from the local player's properties; online,
			// they come from the shared room properties.
			if(PhotonNetwork.offlineMode) {
				loadLevelName = gameManager.GetPlayerProperty<string>("Level");
			}
			else {
				loadLevelName = gameManager.GetRoomProperty<string>("Level");
			}
			int loadDifficulty = 0;

			if(PhotonNetwork.offlineMode) {
				loadDifficulty = gameManager.GetPlayerProperty<int>("dif");
			}
			else {
				loadDifficulty = gameManager.GetRoomProperty<int>("dif");
			}

			// Rich-text colour tags wrap both values, and the newline puts the difficulty on a
			// second line.
			text.GetComponent<Text>().text = "Loading <color=yellow>" + loadLevelName + "</color>\non <color=yellow>" + gameManager.DifficultyName(loadDifficulty) + "</color>";
		}

		guiTexture = GetComponent<Image>();

		origColor = new Color(guiTexture.color.r, guiTexture.color.g, guiTexture.color.b, guiTexture.color.a);
		sceneStarting = true;

		Debug.Log("Fader - At end of Awake");
    }
	void LateUpdate() {
		// While setup is pending, nothing else runs. The first ready frame only sets the flag, so
		// fading begins on the following frame.
		if(!readyToStart) {
			if((PolyNav2D.current != null && !PolyNav2D.current.hasLoaded)
				|| (gameManager != null && !gameManager.firstTimeSetupDone)
				) {
				initialWait = 1f;
				return;
			}
			else {
				readyToStart = true;
				return;
			}
		}


		// Only one branch runs per frame, in the order fade-in, quit, then scene change.
		if (sceneStarting) {
			StartScene();
		}
		else if (exitGame) {
			EndGame();
		}
		else if(sceneToLoad != string.Empty || asyncToLoad != null) {
			// A new EndScene coroutine starts on each such frame, and each one advances the fade
			// by one frame's step.
			StartCoroutine(EndScene());
		}
	}
    
   	public void LoadScene(string scene)
	{
		// Clearing sceneStarting stops any fade-in still running, so the fade-out starts from the
		// current alpha.
		sceneStarting = false;
		readyToStart = true;
		sceneToLoad = scene;

		// Turns off navigation events and every graphic raycaster so the UI takes no input while
		// the screen fades out.
		EventSystem.current.sendNavigationEvents = false;
	
		GraphicRaycaster[] raycasters = GameObject.FindObjectsOfType<GraphicRaycaster>();

		if(raycasters != null) {
			foreach (var raycaster in raycasters) {
				raycaster.enabled = false;
	        }
		}
	}
	/// <summary>
	/// EndScene only sets allowSceneActivation on this operation once the screen is opaque.
	/// </summary>
	public void LoadAsync(AsyncOperation async){
		sceneStarting = false;

		asyncToLoad = async;
	}

	public void ExitGame () {

		EventSystem.current.sendNavigationEvents = false;
		
		GraphicRaycaster[] raycasters = GameObject.FindObjectsOfType<GraphicRaycaster>();
		if(raycasters != null) {
			foreach (var raycaster in raycasters) {
				raycaster.enabled = false;
	        }
		}

		sceneStarting = false;
		exitGame = true;
	}
    
    void FadeToClear()
    {
		// Alpha can drop below zero (for example 0.05 - 6 × 0.016 = -0.046). StartScene catches
		// that with its <= 0 test.
		guiTexture.color = new Color(origColor.r, origColor.g, origColor.b, guiTexture.color.a - (fadeSpeed * Time.deltaTime));
    }
    
    void FadeToBlack ()
    {
		// This local shadows the field, so the override applies only to fading out.
		float fadeSpeed =  (fadeOutSpeed != -1)?  fadeOutSpeed :this.fadeSpeed;

		guiTexture.color = new Color(origColor.r, origColor.g, origColor.b, guiTexture.color.a + (fadeSpeed * Time.deltaTime));
    }

    
   	void StartScene()
    {
		if(initialWait > 0) {
			initialWait -= Time.deltaTime;
			// Once the countdown crosses zero, the goal text, spinner and load text are hidden.
			// The return below delays the first fade step by one more frame.
			if(initialWait <= 0) {
				Transform t = transform.FindChild("Goal Text");

				GameObject spinner = GameObject.Find("Load Spinner");
				GameObject loadText = GameObject.Find("Load Text");
				if(spinner != null)
					spinner.SetActive(false);
				if(t != null)
					t.gameObject.SetActive(false);
				if (loadText != null) 
					loadText.SetActive(false);
			}
			
			return;
		}
    	FadeToClear();
       
       	if (guiTexture.color.a <= 0.0f)
       	{
       		guiTexture.color = Color.clear;
			// Disabling the Image stops it drawing once it is fully clear, and clearing
			// sceneStarting lets LateUpdate reach its other branches.
			guiTexture.enabled = false;
           	sceneStarting = false;
		}
    }
    
   	public IEnumerator EndScene ()
    {    	
   		guiTexture.enabled = true;
		origColor = new Color(0,0,0,0);
        FadeToBlack();
       
        // Earlier frames only step the fade. All loading work waits until alpha reaches 1.
        if (guiTexture.color.a >= 1.0f) 
        {
			// Erases the tile level only in the listed gameplay scenes, and only once.
			if(!deletedTileLevel && (SceneManager.GetActiveScene().name == "Tutorial"
				||	SceneManager.GetActiveScene().name == "Outbreak"
				||	SceneManager.GetActiveScene().name == "Miasma"
				||	SceneManager.GetActiveScene().name == "Enkindle"
				||	SceneManager.GetActiveScene().name == "Lab"
				||	SceneManager.GetActiveScene().name == "Sunken"
				||	SceneManager.GetActiveScene().name == "Lyceum"
				||	SceneManager.GetActiveScene().name == "Torrid"
				||	SceneManager.GetActiveScene().name == "Chasmal"
				)) {
				Debug.Log("<color=purple>About to delete tile level</color>");
				SpriteTile.Tile.EraseLevel();
				deletedTileLevel = true;
				Debug.Log("<color=purple>Deleted tile level.</color>");
			}
        	
			if(sceneToLoad != string.Empty || allowThrough) {
				// The bell audio survives only when heading to MainMenu or a Story scene.
				if(sceneToLoad != "MainMenu" && !sceneToLoad.Contains("Story")) {
					var audioFind = GameObject.Find("Bell Audio");
					if(audioFind != null) {
						Debug.Log("Fader : EndScene() - Destroying main menu bell audio.");
						Destroy(audioFind);
					}
				}
				AsyncOperation levelLoadAsync = SceneManager.LoadSceneAsync(sceneToLoad);
				sceneToLoad = string.Empty;
				allowThrough = true;
				// Suspends this coroutine until the scene load completes.
				yield return levelLoadAsync;
				Debug.Log("Fader : EndScene() - Loaded level " + sceneToLoad +" successfully!");
			}
			else if(asyncToLoad != null){
				// A load handed in through LoadAsync is released here after controller vibration
				// is stopped.
				gameManager.VibrateControllerStop();
				asyncToLoad.allowSceneActivation = true;
				Debug.Log("Fader : EndScene() - Async Scene Activation");
			}
				
			
			sceneToLoad = string.Empty;
        }
    }

	public void EndGame() {
		guiTexture.enabled = true;
		FadeToBlack();
       
        // Quits only once the overlay is opaque. Earlier frames just darken it.
        if (guiTexture.color.a >= 1.0f && exitGame) 
        {
			Application.Quit();
        }
	}
}
