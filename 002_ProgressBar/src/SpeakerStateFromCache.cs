/*
 * Sets this networked voice source's volume once, on the first LateUpdate after Start. It reads a
 * per-owner player property keyed by the owning PhotonView's player ID: a value of zero applies
 * the saved voice volume from PlayerPrefs (default 1.0), and any other value mutes the source.
 */
using UnityEngine;

public class SpeakerStateFromCache : MonoBehaviour {

    bool initialSet = false;
    GameManager gameManager;

	// Use this for initialization
	void Start () {
		
		gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();

	}
	
	void LateUpdate ()
    {
		if (initialSet == true)
        {
            return;
        }

        initialSet = true;

        // Keeps the volume set below from being scaled by the global AudioListener volume.
        GetComponent<AudioSource>().ignoreListenerVolume = true;

        int owner_id = GetComponent<PhotonView>().owner.ID;

        // The key is "spk" plus the owner ID, so owner 3 reads "spk3".
        int speaker_status = gameManager.GetPlayerProperty<int>("spk" + owner_id.ToString());
        float voice_audio_level = 1.0f;

        if (PlayerPrefs.HasKey("voiceAudio.txt"))
        {
            voice_audio_level = PlayerPrefs.GetFloat("voiceAudio.txt");
        }

        if (speaker_status == 0)
        {
            Debug.Log("Setting volume for " + owner_id + " speaker to " + voice_audio_level);

            GetComponent<AudioSource>().volume = voice_audio_level;
        }
        else
        {
            Debug.Log("Setting volume for " + owner_id + " speaker to 0.0f");

            GetComponent<AudioSource>().volume = 0.0f;
        }

    }

}
