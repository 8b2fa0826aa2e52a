/*
 * Polls the Rewired player held by GameManager every frame; on Escape or Cancel it plays a click
 * and loads a scene: inside scenes whose name contains "Story" it goes to the SplashFader's
 * sceneToLoad if one exists, else StoryMenu, and from any other scene to MainMenu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class EscapePressed : MonoBehaviour {
    private GameManager gameManager;

	// Use this for initialization
	void Start () {
        gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();
	}
	
	// Update is called once per frame
	void Update () {
        if(gameManager.rwPlayer.GetButtonDown("Escape") || gameManager.rwPlayer.GetButtonDown("Cancel")) {
            gameManager.PlayClickSound();
            // A case-sensitive substring test, so a scene named StoryIntro matches but storyintro
            // does not.
            if (SceneManager.GetActiveScene().name.Contains("Story")) {
                SplashFader sf = FindObjectOfType<SplashFader>();
                if (sf != null) {
                    SceneManager.LoadScene(sf.sceneToLoad);
                } else {
                    SceneManager.LoadScene("StoryMenu");
                }
            } else {
                SceneManager.LoadScene("MainMenu");
            }
        }
	}
}
