using UnityEngine;
using UnityEngine.UI;
				
public class IngameTimeElapsed : MonoBehaviour
				{
    private GameManager gameManager;
    public Text displayText; // this shows the elapsed playtime when they're ingame
					
					// Use this for initialization
    void Awake()
				    {
        gameManager = FindObjectOfType (typeof(GameManager)) as GameManager;
				    } // end Awake
					
    // good for time.scale stuff
    void FixedUpdate()
				    {
        
        if (gameManager == null) // if this happens then we are on the main menu or something
				        {
            return;
				        }
        
        if (gameManager.ingameOptionsController.inUse == false && gameManager.victoryController.inUse == false)
				        {
            return;
				        }
        
        // let's convert our timer to hours/mins/secs in string form
        string hourString = Mathf.Floor (Time.timeSinceLevelLoad / 60 / 60).ToString ("00");
        string minuteString = Mathf.Floor (Time.timeSinceLevelLoad / 60 % 60).ToString ("00");
        string secondString = Mathf.Floor (Time.timeSinceLevelLoad % 60).ToString ("00");
        displayText.text = "<color=yellow>Playtime:</color> " + hourString + ":" + minuteString + ":" + secondString;
				    }
				}
