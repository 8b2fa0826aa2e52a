/*
 * Runs the in-game options panel for video, audio and player settings. Awake finds each control by
 * its scene object name, hooks its listener, loads saved values from PlayerPrefs into fields,
 * fills the controls and hides the panel. Control listeners (the Initiate methods) only stage
 * values in fields; the three Apply buttons push the staged values into engine settings, the
 * player script and PlayerPrefs. Enable and ExitButton open and close the panel, block or unblock
 * the player and set inUse, which LateUpdate checks before handling Escape or Cancel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OptionsController : MonoBehaviour
{
    /// <summary>
    /// Looked up in Awake and told about this controller; it supplies input, the click sound,
    /// dropdown state, music and resuming.
    /// </summary>
    private GameManager gameManager;
    public Player curPlayerScript;
    public GamePlayer curPlayer;

    private GameObject optionsView;
	private AmbientRain ambientRain;
	private Button backToMain;
	private Button backToDefaults;
	private Button controls;
	private Button applyVideo;
	private Button applyAudio;
	private Button applyPlayer;
	private Slider brightnessSlider;
	private Slider voiceSlider;
	private GameObject volumeSliderObj;
	private Slider volumeSlider;
	private GameObject turnSliderObj;
	private Slider turnSlider;
	private GameObject resolutionDropdownObj;
	private Dropdown resolutionDropdown;
	private GameObject qualityDropdownObj;
	private Dropdown qualityDropdown;
	private GameObject fullscreenToggleObj;
	private Toggle fullscreenToggle;
	private GameObject vsyncToggleObj;
	private Toggle vsyncToggle;
	private GameObject ambientAudioToggleObj;
	private Toggle ambientAudioToggle;
	/// <summary>
	/// Filled by RefreshView; currentResolutionIndex indexes this array, so ApplyVideo relies on
	/// RefreshView having run, which Awake ensures.
	/// </summary>
	private Resolution[] resolutions;
	private string[] qualitys;

	/// <summary>
	/// These field defaults are used when no saved key exists; ResetToDefaults writes the same
	/// values.
	/// </summary>
	private float brightness = 0.03f;
	private float turnSensitivity = 0.35f;
	private float voiceAudio = 1.0f;
	private float globalAudio = 0.5f;
	private bool ambientAudio = true;

	/// <summary>
	/// Indices staged by the dropdowns and read by ApplyVideo.
	/// </summary>
	private int currentResolutionIndex = 0;
	private int currentQualityIndex = 0;
	private bool fullscreen;
	private bool vsync;

    /// <summary>
    /// True only while the panel is open; gates LateUpdate.
    /// </summary>
    public bool inUse = false;

	void Awake() {
        // Each lookup by name requires that object to exist in the scene, except the dropdowns and
        // toggles tested for null below.
        gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();
        gameManager.optionsController = this;
        optionsView = GameObject.Find("OptionsView");
        ambientRain = FindObjectOfType<AmbientRain>();

        backToMain = GameObject.Find("Back to Main").GetComponent<Button>();
        backToMain.onClick.AddListener(ExitButton);
        backToDefaults = GameObject.Find("Back to Defaults").GetComponent<Button>();
        backToDefaults.onClick.AddListener(ResetToDefaults);

        applyVideo = GameObject.Find("ApplyVideoButton").GetComponent<Button>();
		applyVideo.onClick.AddListener(ApplyVideo);
		applyAudio = GameObject.Find("ApplyAudioButton").GetComponent<Button>();
		applyAudio.onClick.AddListener(ApplyAudio);
	    applyPlayer = GameObject.Find("ApplyUserButton").GetComponent<Button>();
	    applyPlayer.onClick.AddListener(ApplyPlayer);

        controls = GameObject.Find("Controls").GetComponent<Button>();
        controls.onClick.AddListener(EnableControlView);

        brightnessSlider = GameObject.Find("BrightnessSlider").GetComponent<Slider>();
        brightnessSlider.onValueChanged.AddListener(InitiateBrightnessChange);
		voiceSlider = GameObject.Find("VoiceSlider").GetComponent<Slider>();
		voiceSlider.onValueChanged.AddListener(InitiateVoiceAudioChange);
		volumeSliderObj = GameObject.Find("VolumeSlider");
		volumeSlider = volumeSliderObj.GetComponent<Slider>();
		volumeSlider.onValueChanged.AddListener(InitiateGlobalAudioChange);
		turnSliderObj = GameObject.Find("TurnSlider");
		turnSlider = turnSliderObj.GetComponent<Slider>();
		turnSlider.onValueChanged.AddListener(InitiateTurnSensitivityChange);

		resolutionDropdownObj = GameObject.Find("ResolutionDropdown");
		if (resolutionDropdownObj != null) // because most platforms don't support resolution
		{
			resolutionDropdown = resolutionDropdownObj.GetComponent<Dropdown>();
			resolutionDropdown.onValueChanged.AddListener(InitiateResolutionChange);
		}

		qualityDropdownObj = GameObject.Find("QualityDropdown");
		// Optional like the resolution dropdown; a null control is skipped everywhere it is used.
		if (qualityDropdownObj != null)
		{
			qualityDropdown = qualityDropdownObj.GetComponent<Dropdown>();
			qualityDropdown.onValueChanged.AddListener(InitiateQualityChange);
		}

		fullscreenToggleObj = GameObject.Find("FullscreenToggle");
		if (fullscreenToggleObj != null) // because most platforms don't support fullscreen
		{
			fullscreenToggle = fullscreenToggleObj.GetComponent<Toggle>();
			fullscreenToggle.onValueChanged.AddListener(InitiateFullscreenChange);
		}

		vsyncToggleObj = GameObject.Find("VSyncToggle");
		if (vsyncToggleObj != null)
		{
			vsyncToggle = vsyncToggleObj.GetComponent<Toggle>();
			vsyncToggle.onValueChanged.AddListener(InitiateVSyncChange);
		}

		ambientAudioToggleObj = GameObject.Find("AmbientAudioToggle");
		// Not tested for null: RefreshView and ResetToDefaults use this toggle directly, so the
		// object must exist.
		ambientAudioToggle = ambientAudioToggleObj.GetComponent<Toggle>();
		ambientAudioToggle.onValueChanged.AddListener(InitiateAmbientAudioChange);

        // Fullscreen is taken from the live screen state, never from PlayerPrefs.
        fullscreen = Screen.fullScreen;
        // A saved vsync choice is applied at once; without one the flag mirrors the current
        // setting, where any nonzero count, e.g. 2, reads as on.
        if (PlayerPrefs.HasKey("vsync.txt"))
        {
            vsync = PlayerPrefs.GetInt("vsync.txt") == 1 ? true : false;

            if (vsync)
            {
                QualitySettings.vSyncCount = 1;
            }
            else
            {
                QualitySettings.vSyncCount = 0;
            }
        }
        else if (QualitySettings.vSyncCount == 0)
        {
            vsync = false;
        }
        else
        {
            vsync = true;
        }

        // load brightness level
        if (PlayerPrefs.HasKey("brightness.txt"))
        {
            // Each saved value replaces its field default only when its key exists; brightness is
            // not applied to the lighting until ApplyVideo.
            brightness = PlayerPrefs.GetFloat("brightness.txt");
            Debug.Log("Found saved brightness setting. Setting to: " + brightness);
        }

        if (PlayerPrefs.HasKey("voiceAudio.txt"))
        {
            voiceAudio = PlayerPrefs.GetFloat("voiceAudio.txt");
            Debug.Log("Found saved voice audio setting. Setting to: " + voiceAudio);
        }
        if (PlayerPrefs.HasKey("globalAudio.txt"))
        {
            globalAudio = PlayerPrefs.GetFloat("globalAudio.txt");
            Debug.Log("Found saved global audio setting. Setting to: " + globalAudio);
        }
        if (PlayerPrefs.HasKey("ambientAudio.txt"))
        {
            ambientAudio = PlayerPrefs.GetInt("ambientAudio.txt") == 1 ? true : false;
            Debug.Log("Found saved ambient audio setting. Setting to: " + ambientAudio);
        }

        if (PlayerPrefs.HasKey("turnSensitivity.txt"))
        {
            turnSensitivity = PlayerPrefs.GetFloat("turnSensitivity.txt");
            Debug.Log("Found turn sensitivity setting. Setting to: " + turnSensitivity);
        }

        // Listeners are already hooked, so any control whose value changes in RefreshView fires
        // its listener and restages the same value; the controls are filled before the panel is
        // hidden.
        RefreshView();
        optionsView.SetActive(false);
    }

    void LateUpdate()
    {
        if (!inUse) return;

        // Either input action closes the panel like the Back to Main button, with a click sound.
        if (gameManager.rwPlayer.GetButtonDown("Escape") || gameManager.rwPlayer.GetButtonDown("Cancel")) {
            // While a dropdown list is open, the key press does not close the panel.
            if (gameManager.AreDropdownsOpen()) return;

            gameManager.PlayClickSound();
            ExitButton();
        }
    }
    /// <summary>
    /// Requires curPlayer to be set. Refills the controls from the staged fields, so a value moved
    /// but not applied last time shows again; Back to Main becomes the selected object for keyboard
    /// or pad navigation.
    /// </summary>
    public void Enable() {
        curPlayer.blockPlayerAction = true;
        inUse = true;
        optionsView.SetActive(true);
        fullscreen = Screen.fullScreen;
        RefreshView();
        if (backToMain) EventSystem.current.SetSelectedGameObject(backToMain.gameObject);
    }
    public void ExitButton()
    {
        // Requires curPlayer to be set; unblocks the player and hands control back through
        // ResumeGame.
        curPlayer.blockPlayerAction = false;
        inUse = false;
        if (applyPlayer) EventSystem.current.SetSelectedGameObject(applyPlayer.gameObject);
        optionsView.SetActive(false);
        gameManager.ResumeGame();
    }
    public void EnableControlView() {
        // Closes the options first, which also resumes the game, then opens the controls view.
        ExitButton();
        gameManager.EnterControlsView();
    }

    public void RefreshView() {
        // set resolution list
        resolutions = Screen.resolutions;
        if (resolutionDropdown != null)
        {
            resolutionDropdown.options.Clear();
            resolutionDropdown.ClearOptions();
        }

        List<Dropdown.OptionData> resolutionOptions = new List<Dropdown.OptionData>();

        if (resolutions != null)
        {
            for (int i = 0; i < resolutions.Length; i++)
            {
                string option = resolutions[i].width + "x" + resolutions[i].height;
                resolutionOptions.Add(new Dropdown.OptionData(option));

                if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height)
                {
                    Debug.Log("Current res detected at (in refresh): " + resolutions[i].width + "x" + resolutions[i].height);
                    currentResolutionIndex = i;
                }
            }
        }

        if (resolutionDropdown != null)
        {
            resolutionDropdown.AddOptions(resolutionOptions);
            // Setting value fires InitiateResolutionChange, which stores the same index.
            resolutionDropdown.value = currentResolutionIndex;
            resolutionDropdown.RefreshShownValue();
        }

        // set quality list
        qualitys = QualitySettings.names;
        if (qualityDropdown != null)
        {
            qualityDropdown.options.Clear();
            qualityDropdown.ClearOptions();
        }

        List<Dropdown.OptionData> qualityOptions = new List<Dropdown.OptionData>();
        if (qualitys != null)
        {
            for (int i = 0; i < qualitys.Length; i++)
            {
                qualityOptions.Add(new Dropdown.OptionData(qualitys[i]));

                // Selects the active quality level, so the list order matches QualitySettings
                // level indices.
                if (i == QualitySettings.GetQualityLevel())
                {
                    currentQualityIndex = i;
                }
            }
        }

        if (qualityDropdown != null)
        {
            qualityDropdown.AddOptions(qualityOptions);
            qualityDropdown.value = currentQualityIndex;
            qualityDropdown.RefreshShownValue();
        }
        // set toggles
        if (fullscreenToggle != null) fullscreenToggle.isOn = fullscreen;
        if (vsyncToggle != null) vsyncToggle.isOn = vsync;
        // set sliders
        brightnessSlider.value = brightness;
        voiceSlider.value = voiceAudio;
        volumeSlider.value = globalAudio;
        ambientAudioToggle.isOn = ambientAudio;
        turnSlider.value = turnSensitivity;
    }

	/// <summary>
	/// Sets the controls so their listeners stage the defaults; brightness and turn sensitivity are
	/// also written to their fields directly. Resolution keeps its current choice. Then all three
	/// groups are applied and saved.
	/// </summary>
	public void ResetToDefaults() {
		// Quality level index 2, as listed in QualitySettings.names.
		if (qualityDropdown != null) qualityDropdown.value = 2;
		if (fullscreenToggle != null) fullscreenToggle.isOn = true;
		if (vsyncToggle != null) vsyncToggle.isOn = true;
        brightness = 0.03f;
        brightnessSlider.value = 0.03f;
        turnSensitivity = 0.35f;
        turnSlider.value = 0.35f;
        volumeSlider.value = 0.5f;
        voiceSlider.value = 1.0f;
        ambientAudioToggle.isOn = true;
        ApplyAudio();
        ApplyPlayer();
        ApplyVideo();
        Debug.Log("Reset all settings to defaults.");
	}

	/// <summary>
	/// The Initiate handlers only stage a value and log it; nothing changes until the matching
	/// Apply method runs.
	/// </summary>
	public void InitiateResolutionChange(int change) {
		Debug.Log("Changed resolution to: " + change);
		currentResolutionIndex = change;
	}
	public void InitiateQualityChange(int change) {
		Debug.Log("Changed quality to: " + change);
		currentQualityIndex = change;
	}
	public void InitiateFullscreenChange(bool change) {
		Debug.Log("Changed fullscreen to: " + change);
		fullscreen = change;
	}
	public void InitiateVSyncChange(bool change) {
		Debug.Log("Changed v-sync to: " + change);
		vsync = change;
	}
	public void InitiateBrightnessChange(float change) {
		Debug.Log("Changed brightness to: " + change);
		brightness = change;
	}

	public void ApplyVideo() {
        // Requires a LoadingIcon in the scene; it is shown with the fixed value 1.0 passed to
        // Enable.
        FindObjectOfType<LoadingIcon>().Enable(1.0f);

        bool resolutionOrFullScreenChanged = false;
        bool qualityChanged = false;

		int storedQuality = QualitySettings.GetQualityLevel();
        bool currentFullscreen = Screen.fullScreen;

		// Resolution or fullscreen changes are deferred to a coroutine that ends with RefreshView,
		// so the immediate refresh below is skipped in that case.
		if (Screen.width != resolutions[currentResolutionIndex].width ||
		    Screen.height != resolutions[currentResolutionIndex].height ||
			currentFullscreen != fullscreen) {

			StartCoroutine(WaitForScreenChange(
			                   resolutions[currentResolutionIndex].width,
			                   resolutions[currentResolutionIndex].height,
                               Screen.fullScreen
			               ));
            resolutionOrFullScreenChanged = true;
		}

		if (storedQuality != currentQualityIndex) {
			Debug.Log("Applying Quality Setting of " + currentQualityIndex);
			// The true argument lets the switch apply expensive changes as well; the chosen index
			// is saved.
			QualitySettings.SetQualityLevel(currentQualityIndex, true);

            qualityChanged = true;
            PlayerPrefs.SetInt("quality.txt", currentQualityIndex);
		}

		// Vsync is rewritten when it disagrees with the flag (any nonzero count counts as on), or
		// when a quality change may have brought its own vsync count.
		if ((QualitySettings.vSyncCount == 0 && vsync) || 
            (QualitySettings.vSyncCount != 0 && !vsync) || qualityChanged) {
			Debug.Log("Applying VSYnc Setting of " + vsync);
			if (vsync) {
                QualitySettings.vSyncCount = 1;
                PlayerPrefs.SetInt("vsync.txt", 1);
			}
			else {
                QualitySettings.vSyncCount = 0;
                PlayerPrefs.SetInt("vsync.txt", 0);
			}
		}

        // Brightness is always saved and used as a grey ambient light: 0.03 gives Color(0.03,
        // 0.03, 0.03).
        PlayerPrefs.SetFloat("brightness.txt", brightness);

        RenderSettings.ambientLight = new Color(brightness, brightness, brightness);
        if (!resolutionOrFullScreenChanged) RefreshView();

		Debug.Log("Video Options Saved.");
	}

	public void InitiateVoiceAudioChange(float change) {
        Debug.Log("Changed voice audio to: " + change);
        voiceAudio = change;
    }
	public void InitiateGlobalAudioChange(float change) {
		Debug.Log("Changed global audio to: " + change);
		globalAudio = change;
	}
	public void InitiateAmbientAudioChange(bool change) {
		Debug.Log("Changed ambient audio to: " + change);
		ambientAudio = change;
	}

	public void ApplyAudio() {
        FindObjectOfType<LoadingIcon>().Enable(1.0f);

        // The slider value divided by GameInfo.GLOBAL_AUDIO_SCALE gives the listener volume.
        AudioListener.volume = globalAudio / GameInfo.GLOBAL_AUDIO_SCALE;
        // Turning ambient off stops the rain and the rising monster music; turning it on restarts
        // only the rain.
        if (!ambientAudio)
        {
            ambientRain.StopPlaying();
            gameManager.monsterMusic.StopRising();
        }
        else ambientRain.StartPlaying();

        PlayerPrefs.SetFloat("voiceAudio.txt", voiceAudio);

        // Voice volume is pushed to every speaker's AudioSource only when online and in a room,
        // but it is saved either way.
        if (!PhotonNetwork.offlineMode && PhotonNetwork.inRoom)
        {
            PhotonVoiceSpeaker[] voices = FindObjectsOfType<PhotonVoiceSpeaker>();

            if (voices != null && voices.Length > 0)
            {
                foreach (PhotonVoiceSpeaker pvs in voices)
                {
                    pvs.GetComponent<AudioSource>().volume = voiceAudio;
                }
            }
        }

        PlayerPrefs.SetFloat("globalAudio.txt", globalAudio);

        // Stored as 1 or 0, matching how Awake reads it back.
        if (ambientAudio) PlayerPrefs.SetInt("ambientAudio.txt", 1);
        else PlayerPrefs.SetInt("ambientAudio.txt", 0);

        Debug.Log("Audio Options Saved.");
    }

    public void InitiateTurnSensitivityChange(float change) {
        Debug.Log("Changed turn sensitivity to: " + change);
        turnSensitivity = change;
    }

    public void ApplyPlayer() {
        FindObjectOfType<LoadingIcon>().Enable(1.0f);

        // Requires curPlayerScript to be set; the value takes effect on the player at once and is
        // saved.
        PlayerPrefs.SetFloat("turnSensitivity.txt", turnSensitivity);
        curPlayerScript.turnSensitivity = turnSensitivity;
        
        Debug.Log("Player Options Saved.");
    }

    /// <summary>
    /// Waits two end-of-frame steps between each action: the fullscreen switch first, then the
    /// resolution using whatever fullscreen state the screen reports, then RefreshView to rebuild
    /// the lists for the new size. The fullscreen argument only appears in the log; the staged
    /// field is what gets applied.
    /// </summary>
    IEnumerator WaitForScreenChange(int width, int height, bool fullscreen)
    {
        Debug.Log("Applying Resolution/FS Setting of " + width + "x" + height + " " + fullscreen);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Screen.fullScreen = this.fullscreen;

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Screen.SetResolution(
            width,
            height,
            Screen.fullScreen
        );

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        RefreshView();
    }
}
