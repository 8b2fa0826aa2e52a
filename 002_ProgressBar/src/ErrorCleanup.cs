/*
 * At Start, deletes four fixed PlayerPrefs keys when present, leaving none of those stored values
 * for later reads in this or another scene.
 */
using UnityEngine;
using BadWordFilter;
using DordaLorCommon;

public class ErrorCleanup : MonoBehaviour {

	// Use this for initialization
	void Start () {
        if(PlayerPrefs.HasKey("welcomeMessage.txt"))
        {
            PlayerPrefs.DeleteKey("welcomeMessage.txt");
        }
        if(PlayerPrefs.HasKey("errorType.txt"))
        {
            PlayerPrefs.DeleteKey("errorType.txt");
        }
        if(PlayerPrefs.HasKey("errorTitle.txt"))
        {
            PlayerPrefs.DeleteKey("errorTitle.txt");
        }
        if(PlayerPrefs.HasKey("errorText.txt"))
        {
            PlayerPrefs.DeleteKey("errorText.txt");
        }
    }
}
