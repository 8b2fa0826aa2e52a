using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class Options : MonoBehaviour 
{
	private GameManager		gameManager;							// our GameManager object
	private Slider			brightnessSlider;						// slider for brightness
	private Slider			voiceSlider;							// slider for voiceaudio
	private Slider			volumeSlider;							// slider for global audio
	private Slider			turnSlider;								// slider for turn sensitivity
	private Dropdown		resolutionDropdown;						// dropdown for resolution
	private Dropdown		qualityDropdown;						// dropdown for video quality
	private Dropdown		characterDropdown;						// dropdown for default character
	private Dropdown		regionDropdown;							// dropdown for default network region
	private Toggle			fullscreenToggle;						// toggle for fullscreen
	private Toggle			vsyncToggle;							// toggle for vsync
	private Toggle			ambientAudioToggle;						// toggle for ambient audio
	public 	GameObject		loadScreen;								// panel for loading screen
	public 	GameObject		loadTextObj;							// text object for our loading screen
	public 	Text			loadText;								// the loading screen text object
	private Resolution[] 	resolutions;							// all available resolutions
	private string[] 		qualitys;								// all available quality settings
	private int				currentResolutionIndex = 0;				// current resolution setting
	private int				currentQualityIndex = 0;				// current quality setting
	private float			brightness = 0.03f;						// default brightness value
	private float			turnSensitivity = 0.35f;				// default rotational input value
	private float			globalAudio = 0.5f;						// default master audio value because unity cut us off at half volume wytf
	private float			voiceAudio = 1.0f;						// default other audio (voice/cutscene)
	private bool			ambientAudio = true;					// default music audio
	private bool			fullscreen = false;						// applies fullscreen
	private bool			vsync = false;							// applies vsync
	private int				defaultCharacter = 0;					// the default character to use
	private int				defaultRegion = 0;						// the default network setting to use


	// Use this for initialization
	void Start () 
	{
		gameManager = GameObject.Find ("GameScripts").GetComponent <GameManager>();
		loadScreen = GameObject.Find("Load Screen");
		loadTextObj = GameObject.Find ("Load Text");
		loadText = GameObject.Find ("Load Text").GetComponent<Text>();
		loadScreen.SetActive(false);
		loadTextObj.SetActive(false);

		brightnessSlider = GameObject.Find ("BrightnessSlider").GetComponent <Slider>();
		voiceSlider = GameObject.Find ("VoiceSlider").GetComponent <Slider>();
		volumeSlider = GameObject.Find ("VolumeSlider").GetComponent <Slider>();
		turnSlider = GameObject.Find ("TurnSlider").GetComponent <Slider>();

		GameObject resolutionDropdownObj = GameObject.Find ("ResolutionDropdown");
		if (resolutionDropdownObj != null) 
		{
			resolutionDropdown = resolutionDropdownObj.GetComponent <Dropdown>();
		}
		
		GameObject qualityDropdownObj = GameObject.Find ("QualityDropdown");
		if (qualityDropdownObj != null) 
		{
			qualityDropdown = qualityDropdownObj.GetComponent <Dropdown>();
		}
		
		characterDropdown = GameObject.Find ("CharacterDropdown").GetComponent <Dropdown>();
		
		GameObject fullscreenToggleObj = GameObject.Find ("FullscreenToggle");
		if (fullscreenToggleObj != null) 
		{
			fullscreenToggle = fullscreenToggleObj.GetComponent <Toggle>();
		}
		
		GameObject vsyncToggleObj = GameObject.Find ("VSyncToggle");
		if (vsyncToggleObj != null) 
		{
			vsyncToggle = vsyncToggleObj.GetComponent <Toggle>();
		}
		
		ambientAudioToggle = GameObject.Find ("AmbientAudioToggle").GetComponent <Toggle>();
		regionDropdown = GameObject.Find ("RegionDropdown").GetComponent <Dropdown>();



		// allows us to determine initial conditions for these

		fullscreen = Screen.fullScreen;

		if (PlayerPrefs.HasKey ("vsync.txt"))
		{
			vsync = PlayerPrefs.GetInt ("vsync.txt") == 1 ? true : false;

			if (vsync) 
			{
				QualitySettings.vSyncCount = 1;
			}
			else
			{
				QualitySettings.vSyncCount = 0;
			}
		}
		else
		{
			if (QualitySettings.vSyncCount == 0)
			{
				vsync = false;
			}
			else
			{
				vsync = true;
			}
		}


		if (PlayerPrefs.HasKey ("brightness.txt"))
		{
			brightness = PlayerPrefs.GetFloat ("brightness.txt");
			Debug.Log ("Found saved brightness setting. Setting to: " + brightness);
		}

		if (PlayerPrefs.HasKey ("voiceAudio.txt"))
		{
			voiceAudio = PlayerPrefs.GetFloat ("voiceAudio.txt");
			Debug.Log ("Found saved voice audio setting. Setting to: " + voiceAudio);
		}

		if (PlayerPrefs.HasKey ("globalAudio.txt"))
		{
			globalAudio = PlayerPrefs.GetFloat ("globalAudio.txt");
			Debug.Log ("Found saved global audio setting. Setting to: " + globalAudio);
		}

		if (PlayerPrefs.HasKey ("ambientAudio.txt"))
		{
			ambientAudio = PlayerPrefs.GetInt ("ambientAudio.txt") == 1 ? true : false;
			Debug.Log ("Found saved ambient audio setting. Setting to: " + ambientAudio);
		}

		if (PlayerPrefs.HasKey ("defaultCharacter.txt"))
		{
			defaultCharacter = PlayerPrefs.GetInt ("defaultCharacter.txt");
			Debug.Log ("Found saved default character setting. Setting to: " + defaultCharacter);
		}

		if (PlayerPrefs.HasKey ("turnSensitivity.txt"))
		{
			turnSensitivity = PlayerPrefs.GetFloat ("turnSensitivity.txt");
			Debug.Log ("Found turn sensitivity setting. Setting to: " + turnSensitivity);
		}

		if (PlayerPrefs.HasKey ("defaultRegion.txt"))
		{
			defaultRegion = PlayerPrefs.GetInt ("defaultRegion.txt");
			Debug.Log ("Found saved default region setting. Setting to: " + defaultRegion);
		}

		RefreshView();
	}
	
	void Update()
	{
		if(gameManager.rwPlayer.GetButtonDown("Escape") || gameManager.rwPlayer.GetButtonDown("Cancel"))
		{
			// if the dropdown is open, we press escape/cancel it first
			if (gameManager.AreDropdownsOpen())
			{
				return;
			}
			
			gameManager.PlayClickSound();
			gameManager.LoadLevel("MainMenu");
		}
	}

	// refreshes our view with current render settings
	public void RefreshView()
	{
		// RESOLUTION POPULATION
		resolutions = Screen.resolutions;

		// clear the current dropdown
		if (resolutionDropdown != null)
		{
			resolutionDropdown.options.Clear();	
			resolutionDropdown.ClearOptions();
		}
		
		// add our options if we retrieved them
		List<Dropdown.OptionData> resolutionOptions = new List<Dropdown.OptionData>();
		if (resolutions != null)
		{
			for (int i = 0; i < resolutions.Length; i++) 
			{
				string option = resolutions[i].width + "x" + resolutions[i].height;
				resolutionOptions.Add(new Dropdown.OptionData(option));

				// find the current resolution
				if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height) 
				{
					Debug.Log("Current res detected at (in refresh): " + resolutions[i].width + "x" + resolutions[i].height);
					currentResolutionIndex = i;
				}
			}
		}
		
		// reset the dropdown and set to the current setting
		if (resolutionDropdown != null)
		{
			resolutionDropdown.AddOptions(resolutionOptions);
			resolutionDropdown.value = currentResolutionIndex;
			resolutionDropdown.RefreshShownValue();
		}
		
		
		// VIDEO QUALITY POPULATION
		qualitys = QualitySettings.names;

		// clear the current dropdown
		if (qualityDropdown != null)
		{
			qualityDropdown.options.Clear();	
			qualityDropdown.ClearOptions();
		}
		
		// add our options if we retrieved them
		List<Dropdown.OptionData> qualityOptions = new List<Dropdown.OptionData>();
		if (qualitys != null)
		{
			for (int i = 0; i < qualitys.Length; i++) 
			{
				qualityOptions.Add(new Dropdown.OptionData(qualitys[i]));
	
				// find the current quality
				if (i == QualitySettings.GetQualityLevel()) 
				{
					currentQualityIndex = i;
				}
			}
		}
		
		// reset the dropdown and set to the current setting
		if (qualityDropdown != null)
		{
			qualityDropdown.AddOptions(qualityOptions);
			qualityDropdown.value = currentQualityIndex;
			qualityDropdown.RefreshShownValue();
		}
		
		
		// TOGGLE POPULATION
		if (fullscreenToggle != null)
		{
			fullscreenToggle.isOn = fullscreen;
		}

		if (vsyncToggle != null)
		{
			vsyncToggle.isOn = vsync;
		}

		
		// SLIDER POPULATION
		brightnessSlider.value = brightness;
		voiceSlider.value = voiceAudio;
		volumeSlider.value = globalAudio;


		// TOGGLE POPULATION
		ambientAudioToggle.isOn = ambientAudio;


		// DROPDOWN POPULATION
		characterDropdown.value = defaultCharacter;
		turnSlider.value = turnSensitivity;
		regionDropdown.value = defaultRegion;
	}

	// resets our current settings to their default values
	public void ResetToDefaults()
	{
		// video
		if (qualityDropdown != null)
		{
			qualityDropdown.value = 2;
		}
		if (fullscreenToggle != null)
		{
			fullscreenToggle.isOn = true;
		}
		if (vsyncToggle != null)
		{
			vsyncToggle.isOn = true;
		}
		brightness = 0.03f;
		brightnessSlider.value = 0.03f;

		// player
		characterDropdown.value = 0;
		turnSensitivity = 0.35f;
		turnSlider.value = 0.35f;
		defaultRegion = 0;
		characterDropdown.value = 0;

		// audio
		volumeSlider.value = 0.5f;
		voiceSlider.value = 1.0f;
		ambientAudioToggle.isOn = true;

		ApplyAudio();
		ApplyPlayer();
		ApplyVideo();
		Debug.Log ("Reset all settings to defaults.");
	}





	#region VIDEO
	// initiates a change to our resolution
	public void InitiateResolutionChange(int change)
	{
		Debug.Log ("Changed resolution to: " + change);
		currentResolutionIndex = change;
	}
	
	// initiates a change to our quality
	public void InitiateQualityChange(int change)
	{
		Debug.Log ("Changed quality to: " + change);
		currentQualityIndex = change;
	}

	// initiates a change to our fullscreen
	public void InitiateFullscreenChange(bool change)
	{
		Debug.Log ("Changed fullscreen to: " + change);
		fullscreen = change;
	}

	// initiates a change to our vsync
	public void InitiateVSyncChange(bool change)
	{
		Debug.Log ("Changed v-sync to: " + change);
		vsync = change;
	}

	// initiates a change to our brightness
	public void InitiateBrightnessChange(float change)
	{
		Debug.Log ("Changed brightness to: " + change);
		brightness = change;
	}

	// applies the new video set, saving it along the way
	public void ApplyVideo()
	{
		LoadingIcon anim = FindObjectOfType<LoadingIcon>();
		anim.Enable(1f);

		bool change = false;


		int oldQualityLevel = QualitySettings.GetQualityLevel();
		bool oldFullscreen = Screen.fullScreen;


		// checks our resolution
		if (Screen.width != resolutions[currentResolutionIndex].width || Screen.height != resolutions[currentResolutionIndex].height || oldFullscreen != fullscreen)
		{
			StartCoroutine(WaitForScreenChange(resolutions[currentResolutionIndex].width, resolutions[currentResolutionIndex].height, Screen.fullScreen));
			change = true;
		}
		
		// checks the quality level
		bool foundChange = false;
		if (oldQualityLevel != currentQualityIndex)
		{
			Debug.Log ("Applying Quality Setting of " + currentQualityIndex);
			QualitySettings.SetQualityLevel(currentQualityIndex, true);
			foundChange = true;
			
			PlayerPrefs.SetInt ("quality.txt", currentQualityIndex);
		}


		// checks our vsync state
		if ((QualitySettings.vSyncCount == 0 && vsync) || (QualitySettings.vSyncCount != 0 && !vsync) || foundChange)
		{
			Debug.Log ("Applying VSYnc Setting of " + vsync);

			if (vsync)
			{
				QualitySettings.vSyncCount = 1;
				PlayerPrefs.SetInt ("vsync.txt", 1);
				
			}
			else
			{
				QualitySettings.vSyncCount = 0;
				PlayerPrefs.SetInt ("vsync.txt", 0);
				
			}
		}


		PlayerPrefs.SetFloat ("brightness.txt", brightness);

		// so our window changes can happen before we refresh
		if (!change)
		{
			RefreshView();
		}

		Debug.Log ("Video Options Saved.");
	}
	#endregion

	#region AUDIO
	// initiates a change to our voice volume
	public void InitiateVoiceAudioChange(float change)
	{
		voiceAudio = change;
	}
	
	// initiates a change to our global
	public void InitiateGlobalAudioChange(float change)
	{
		globalAudio = change;
	}
	
	// initiates a change to our ambient audio setting
	public void InitiateAmbientAudioChange(bool change)
	{
		Debug.Log ("Changed ambient audio to: " + change);
		ambientAudio = change;
	}
	
	// applies the new audio set, saving it along the way
	public void ApplyAudio()
	{
		LoadingIcon anim = FindObjectOfType<LoadingIcon>();
		anim.Enable(1f);

		// global audio
		AudioListener.volume = globalAudio/GameInfo.GLOBAL_AUDIO_SCALE; // since unity caps on half sound wytf

		// ambience audio
		GameObject[] objs = GameObject.FindGameObjectsWithTag("Audio");
		if (objs != null || objs.Length > 0)
		{
			for(int i = 0; i < objs.Length; i++)
			{
				if (!ambientAudio)
				{
					objs[i].GetComponent<AudioSource>().Stop();
				}
				else
				{
					objs[i].GetComponent<AudioSource>().Play();
				}
			}
		}

		PlayerPrefs.SetFloat ("voiceAudio.txt", voiceAudio);
		PlayerPrefs.SetFloat ("globalAudio.txt", globalAudio);

		if (ambientAudio)
		{
			PlayerPrefs.SetInt ("ambientAudio.txt", 1);
		}
		else
		{
			PlayerPrefs.SetInt ("ambientAudio.txt", 0);
		}
		Debug.Log ("Audio Options Saved.");
	}
	#endregion


	#region PLAYER

	// initiates a change to our default region
	public void InitiateDefaultRegion(int change)
	{
		Debug.Log ("Changed default network setting to: " + change);
		defaultRegion = change;
	}
	
	// initiates a change to our default character
	public void InitiateDefaultCharacterChange(int change)
	{
		Debug.Log ("Changed default character setting to: " + change);
		defaultCharacter = change;
	}
	
	// initiates a change to our turn sensitivity
	public void InitiateTurnSensitivityChange(float change)
	{
		Debug.Log ("Changed turn sensitivity to: " + change);
		turnSensitivity = change;
	}
	
	// applies the new player set, saving it along the way
	public void ApplyPlayer()
	{
		LoadingIcon anim = FindObjectOfType<LoadingIcon>();
		anim.Enable(1f);

		PlayerPrefs.SetInt ("defaultCharacter.txt", defaultCharacter);
		PlayerPrefs.SetFloat ("turnSensitivity.txt", turnSensitivity);
		PlayerPrefs.SetInt ("defaultRegion.txt", defaultRegion);
		gameManager.SetBestCloudRegion(defaultRegion);

		Debug.Log ("Player Options Saved.");
	}
	#endregion


	// we wait for the screen change to save
	private IEnumerator WaitForScreenChange(int width, int height, bool fullscreen)
	{
		Debug.Log ("Applying Resolution/FS Setting of " + width + "x" + height + " " + fullscreen);
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Screen.fullScreen = this.fullscreen;

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		Screen.SetResolution(width, height, Screen.fullScreen);
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		RefreshView();
	}
}
