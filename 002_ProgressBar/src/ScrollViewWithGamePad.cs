/*
 * Scrolls the Scrollbar on this object by gamepad: holding PrevPlayer raises its value by 0.12 per
 * second and holding NextPlayer lowers it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewWithGamePad : MonoBehaviour
{
    GameManager gameManager;
    Scrollbar scrollBar;

    private void Start()
    {
        gameManager = GameObject.Find("GameScripts").GetComponent<GameManager>();
        scrollBar = GetComponent<Scrollbar>();
    }
    
    void Update()
    {
        // PrevPlayer is checked first, so holding both buttons only scrolls up.
        if (gameManager.rwPlayer.GetButton("PrevPlayer"))
        {
            if(scrollBar.value <1)
            scrollBar.value += 0.12f * Time.deltaTime;
        }
        else if(gameManager.rwPlayer.GetButton("NextPlayer"))
        {
           if(scrollBar.value > 0)
            scrollBar.value -= 0.12f * Time.deltaTime;
        }
    }
}
