/*
 * Shows a sequence of splash screens behind a full-screen black Image. It fades the overlay out,
 * holds each screen for its timer, and fades back to black; it then swaps in the next screen's
 * elements, or loads sceneToLoad after the last one. Update runs a three-state machine in
 * fadeState once an initial delay has passed, and player input can cut a screen short. On Story
 * scenes, a press first completes unfinished typewriter text and a later press starts the fade to
 * black. Elsewhere, a press counts only once the overlay is nearly clear.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;

public class SplashFader : MonoBehaviour {

    public SplashScreen[] splashScreens;

    int currentScreen = 0;
    int fadeState = 0; // 0 = fading to clear, 1 = waiting, 2 = fading to black
    float waitTimer = 0f;
    public float initialWait = 0.25f;
    float initialWaitTimer = 0f;
    /// <summary>
    /// Alpha change per second, since it is multiplied by deltaTime: at 0.01 a full fade from 1 to
    /// 0 takes 100 seconds.
    /// </summary>
    public float fadeSpeed = 0.01f;
    public string sceneToLoad = "MainMenu";

    bool sceneStarting = false;
    Image guiTexture;

    public Rewired.Player rwPlayer;

    /// <summary>
    /// Input cooldown in seconds, set after a press completes typewriter text, so the next press
    /// needs a fresh input at least 0.5 s later.
    /// </summary>
    float shortTimer = 0f;

    AudioSource audioSource;

    void Awake()
    {
        // Get a reference to the Player for Player 1. This is a typical assignment that would make sense for a sole player
        // in a single-player game. It is also common to assign Players for more players, such as when making split-screen multiplayer
        // games or games with AI or network Players.
        if (ReInput.players != null)
        {
            rwPlayer = ReInput.players.GetPlayer(0);
        }

        guiTexture = GetComponent<Image>();
        // Starts opaque so the first screen fades in from black.
        guiTexture.color = Color.black;

        audioSource = GetComponent<AudioSource>();

        // This is the story only splash screen
        if (SceneManager.GetActiveScene().name == "Story" && !PlayerPrefs.HasKey("story.txt"))
        {
            // Marks the story as seen, so this branch runs only while the key is absent.
            PlayerPrefs.SetInt("story.txt", 1);

            sceneToLoad = "MainMenu";
        }
    }

    // Use this for initialization
    void Start () {
		
        guiTexture.color = Color.black;

        if (splashScreens.Length > 0)
        {
            if (SceneManager.GetActiveScene().name.Contains("Story"))
            {
                // On Story scenes each screen holds for 100 seconds unless input advances it.
                splashScreens[0].timer = 100f;
            }
        }

        // Starts at 1, which leaves the first screen's elements as they are while every later
        // screen's elements are deactivated until FadeToBlack reaches them.
        for (int i = 1; i < splashScreens.Length; i++)
        {
            if (SceneManager.GetActiveScene().name.Contains("Story"))
            {
                splashScreens[i].timer = 100f;
            }
            
            for (int j = 0; j < splashScreens[i].elements.Length; j++)
            {
                splashScreens[i].elements[j].SetActive(false);
            }
        }

    }

    // Update is called once per frame
    void Update () {
		
        // Nothing fades and no input is read until initialWait seconds have passed.
        if (initialWaitTimer < initialWait)
        {
            initialWaitTimer += Time.deltaTime;

            return;
        }

        if (shortTimer > 0f)
        {
            shortTimer -= Time.deltaTime;
        }

        if (fadeState == 0)
        {
            FadeToClear();
        }
        else if (fadeState == 1)
        {
            WaitOnScreen();
        }
        else if (fadeState == 2)
        {
            FadeToBlack();
        }

        // The index guard keeps input handling from reading past the array once the last screen
        // has been left.
        if (shortTimer <= 0f && currentScreen < splashScreens.Length)
        {
            if (rwPlayer.GetButtonDown("Cancel") || rwPlayer.GetButtonDown("Attack") || rwPlayer.GetButtonDown("Escape") || rwPlayer.GetButtonDown("Interact") || Input.anyKeyDown)
            {
                if (SceneManager.GetActiveScene().name.Contains("Story"))
                {
                    // Every typewriter element is checked on the same press. A fully transparent
                    // Text counts as finished and starts the fade; otherwise unfinished text is
                    // completed, and already complete text starts the fade.
                    for (int i = 0; i < splashScreens[currentScreen].elements.Length; i++)
                    {
                        if (splashScreens[currentScreen].elements[i].GetComponent<TypeWriter.Typewriter>() != null)
                        {
                            if (splashScreens[currentScreen].elements[i].GetComponent<Text>() != null)
                            {
                                if (splashScreens[currentScreen].elements[i].GetComponent<Text>().color.a == 0f)
                                {
                                    // Only fading-in or waiting states switch to fading out.
                                    if (fadeState == 0 || fadeState == 1)
                                    {
                                        fadeState = 2;
                                    }

                                    continue;
                                }
                            }

                            if (splashScreens[currentScreen].elements[i].GetComponent<TypeWriter.Typewriter>().IsComplete() == false)
                            {
                                splashScreens[currentScreen].elements[i].GetComponent<TypeWriter.Typewriter>().CompleteOnScreen();
                                shortTimer = 0.5f;
                            }
                            else
                            {
                                if (fadeState == 0 || fadeState == 1)
                                {
                                    fadeState = 2;
                                }
                            }

                        }
                    }
                }
                else
                {
                    if (fadeState == 0 || fadeState == 1)
                    {
                        // Until the overlay is within 0.01 alpha of clear, a press is ignored, so
                        // a screen cannot be skipped during its fade-in.
                        if (guiTexture.color.a <= 0.01f)
                        {
                            fadeState = 2;
                        }
                    }
                }
            }
        }

	}

    void FadeToClear()
    {
        // Alpha is not clamped, so it can end slightly below 0 on the frame that switches to
        // waiting.
        guiTexture.color = new Color(0, 0, 0, guiTexture.color.a - (fadeSpeed * Time.deltaTime));

        if (guiTexture.color.a <= 0)
        {
            fadeState = 1;
        }
    }

    void FadeToBlack()
    {
        guiTexture.color = new Color(0, 0, 0, guiTexture.color.a + (fadeSpeed * Time.deltaTime));

        // The swap happens only once the overlay is opaque, so the change of elements is hidden
        // behind black.
        if (guiTexture.color.a >= 1)
        {
            for (int i = 0; i < splashScreens[currentScreen].elements.Length; i++)
            {
                splashScreens[currentScreen].elements[i].SetActive(false);
            }

            currentScreen++;

            if (currentScreen >= splashScreens.Length)
            {
                SceneManager.LoadScene(sceneToLoad);
            }
            else
            {
                for (int i = 0; i < splashScreens[currentScreen].elements.Length; i++)
                {
                    splashScreens[currentScreen].elements[i].SetActive(true);

                    if (splashScreens[currentScreen].elements[i].GetComponent<TypeWriter.Typewriter>() != null)
                    {
                        // Starts the typewriter text on each newly shown element that has one.
                        splashScreens[currentScreen].elements[i].GetComponent<TypeWriter.Typewriter>().StartMesage();
                    }
                }

                if (audioSource != null && audioSource.clip != null)
                {
                    audioSource.Play();
                }

                // Returns to fading in, with the hold timer restarted for the new screen.
                fadeState = 0;
                waitTimer = 0f;
            }
        }
    }

    void WaitOnScreen()
    {
        waitTimer += Time.deltaTime;

        // Counts hold time from the moment the fade-in finished, in seconds.
        if (waitTimer >= splashScreens[currentScreen].timer)
        {
            fadeState = 2;
        }
    }

    [System.Serializable]
    public class SplashScreen
    {
        public GameObject[] elements;
        public float timer = 10f;
    } 

}
