/*
 * Plays background music and repeating thunder on this object. Start uses the existing AudioSource
 * for music and adds a second one for thunder. It then either stops every source, when the saved
 * ambient setting is off, or starts the SoundOut loop. Each frame, Update moves the music volume
 * toward zero or toward musicVolume, depending on the flag that FadeVolumeOut and FadeVolumeIn
 * set. StartPlaying and StopPlaying restart or halt all sources together with the thunder loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AmbientRain : MonoBehaviour {

    public AudioClip[] onslaughtMusic;                 // Music that plays during Onslaugh time
    public AudioClip thunder;
    public AudioClip thunder2;

    public AudioSource musicAudioSource;                    // The audio source for background music.
    public AudioSource audioSource;
    /// <summary>
    /// Volume units per second, so rising from 0 to the default musicVolume of 0.2 takes about two
    /// seconds.
    /// </summary>
    public const float VOLUME_FADE_SPEED = 0.1f;            // How quickly the background music fades when something like the credit start
    /// <summary>
    /// Seconds between thunder clips in SoundOut.
    /// </summary>
    public int thunderWait = 40;

    private bool fadeVolumeOut = false;                     // Is the background music fading out?
    private bool keepPlaying = true;

    public float volume = 1;
    public float musicVolume = 0.2f;


    void Start ()
    {
        musicAudioSource = GetComponent<AudioSource>();
        audioSource = gameObject.AddComponent<AudioSource>();

        // In onslaught scenes the music starts silent with fading set, so neither Update branch
        // raises it until FadeVolumeIn clears the flag.
        if (IsOnslaught())
        {
            musicAudioSource.volume = 0;
            fadeVolumeOut = true;
            SelectRandomOnslaughtSong();

            Debug.Log("<color=oranghe>Fading volume out at start</color>");
        }



        audioSource.volume = volume;



        // If the saved key exists and holds anything but 1, every AudioSource here is stopped and
        // the thunder loop never starts. With no saved key, sound plays.
        if (PlayerPrefs.HasKey("ambientAudio.txt"))
        {
            if (PlayerPrefs.GetInt("ambientAudio.txt") != 1)
            {
                AudioSource[] audio = gameObject.GetComponents<AudioSource>();
                if (audio != null)
                {
                    for (int i = 0; i < audio.Length; i++)
                    {
                        audio[i].Stop();
                    }
                }

                return;
            }
        }

        StartCoroutine(SoundOut());
    }

    // Update is called once per frame
    void Update () {
        // If fading out
        if (fadeVolumeOut && musicAudioSource.volume > 0)
        { 
            // Lower the volume & select a new audio clip
            musicAudioSource.volume -= Time.deltaTime * VOLUME_FADE_SPEED;

            // On reaching zero in an onslaught scene a new random track is chosen, and its volume
            // rises again only after FadeVolumeIn.
            if (musicAudioSource.volume <= 0)
            {
                if (IsOnslaught())
                {
                    SelectRandomOnslaughtSong();
                }
            }
        }

        else if (!fadeVolumeOut && musicAudioSource.volume < musicVolume)
        { 
            musicAudioSource.volume += Time.deltaTime * VOLUME_FADE_SPEED;
        }
    }

    public void StartPlaying()
    {
        AudioSource[] sources = gameObject.GetComponents<AudioSource>();
        if (sources != null)
        {
            for (int i = 0; i < sources.Length; i++)
            {
                sources[i].Play();
            }
        }

        Debug.Log("Stopping all coroutines");
        // Stopping first means repeated calls still leave a single SoundOut loop running.
        StopAllCoroutines();
        StartCoroutine(SoundOut());
    }

    public void StopPlaying()
    {
        AudioSource[] sources = gameObject.GetComponents<AudioSource>();
        if (sources != null)
        {
            for (int i = 0; i < sources.Length; i++)
            {
                sources[i].Stop();
            }
        }

        StopAllCoroutines();
    }

    IEnumerator SoundOut()
    {
        while (keepPlaying)
        {
            // The integer Range excludes its upper bound, so soundNum is 0 or 1, an even choice
            // between the two clips.
            int soundNum = Random.Range(0, 2);

            // If the random number is zero, ... 
            if (soundNum == 0)
            {
                // ... play the first thunder sound.
                audioSource.PlayOneShot(thunder);
            }
            // Otherwise...
            else
            {
                // ... play the second thunder sound.
                audioSource.PlayOneShot(thunder2);
            }

            yield return new WaitForSeconds(thunderWait);
        }
    }

    public void FadeVolumeOut()
    {
        fadeVolumeOut = true;
    }

    public void FadeVolumeIn()
    {
        fadeVolumeOut = false;
    }

    // Checks to see if we are in an onslaught level
    private bool IsOnslaught()
    {
        // True only when the active scene has one of these four names.
        if (SceneManager.GetActiveScene().name == "Lab" ||
            SceneManager.GetActiveScene().name == "Sunken" ||
            SceneManager.GetActiveScene().name == "Lyceum" || 
            SceneManager.GetActiveScene().name == "Torrid")
        {
            return true;
        }

        return false;
    }


    public void SelectRandomOnslaughtSong()
    {
        // If there is no music, return
        if (onslaughtMusic == null || onslaughtMusic.Length == 0)
        {
            return;
        }
        Debug.Log("Selecting a new onslaught audio track.");
        // The exclusive upper bound keeps the index inside the array, for example 0 to 2 for three
        // clips.
        musicAudioSource.clip = onslaughtMusic[Random.Range(0, onslaughtMusic.Length)];
        musicAudioSource.Play();
    }
}
