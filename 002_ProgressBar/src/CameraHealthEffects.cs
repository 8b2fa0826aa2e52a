using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraHealthEffects : MonoBehaviour {
	GameManager gameManager;
	NoiseAndScratches noise;
	const float defaultScratchMin = 0.01f; //Unity default
	const float defaultScratchMax = 0.02f; //Unity default
	const float SCRATCH_MIN = 0.02f; //Our target effect
	const float SCRATCH_MAX = 0.28f; //Our target effect
	const float defaultGrainMin = 0.04f; //Unity default
	const float defaultGrainMax = 0.08f; //Unity default
	const float GRAIN_MIN = 0.04f; //Our target effect
	const float GRAIN_MAX = 0.4f; //Our target effect

	CameraFilterPack_Color_GrayScale grayscale;
	const float GRAYSCALE_MIN = 0; //Unity default
	const float GRAYSCALE_MAX = 0.6f; //Our target effect

	// Use this for initialization
	void Start () {
		gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();
		noise = GetComponent<NoiseAndScratches>();
		grayscale = GetComponent<CameraFilterPack_Color_GrayScale>();

		//If anything in the previous three things are null, disable this object.
		if (gameManager == null || noise == null || grayscale == null) {
			gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update () {
		if(gameManager.curPlayer == null || gameManager.curPlayer.gameObject == null) {
			//Fadeout our effects
			if(grayscale._Fade > 0) { grayscale._Fade -= 0.5f * Time.deltaTime; }
			noise.scratchIntensityMin = defaultScratchMin;
			noise.scratchIntensityMax = defaultScratchMax*1;
			noise.grainIntensityMin = defaultGrainMin;
			noise.grainIntensityMax = defaultGrainMax;
			return;
		}

		//Full health = 0 , no health = 1
		float lerper = 1 - ((float)gameManager.curPlayer.player.health / (float)gameManager.curPlayer.player.maxHealth);

		//Grayscale scaling
		float calcGrayscale = GRAYSCALE_MAX * lerper;
		grayscale._Fade = Mathf.Lerp(grayscale._Fade, calcGrayscale, Time.deltaTime);

		//Scratch scaling
		float calcScratch = SCRATCH_MIN + ((SCRATCH_MAX - SCRATCH_MIN) * lerper);
		noise.scratchIntensityMax = Mathf.Lerp(noise.scratchIntensityMax, calcScratch, Time.deltaTime);

		//Grain scaling
		float calcGrain = GRAIN_MIN + ((GRAIN_MAX - GRAIN_MIN) * lerper);
		noise.grainIntensityMax = Mathf.Lerp(noise.grainIntensityMax, calcGrain, Time.deltaTime);
	}

	
}
