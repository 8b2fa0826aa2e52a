/*
 * On start, this hides the scene objects named "Back to Main", "B Button" and
 * "ControllerDiagramXB1" if they exist, then opens the Rewired ControlMapper window. Each object
 * is looked up by its global name, and any that is absent is skipped.
 */
using UnityEngine;
using Rewired;
using Rewired.UI.ControlMapper;

public class ControllerRemapMenu : MonoBehaviour {
    GameManager gameManager;

    void Start() {
        gameManager = GameObject.FindObjectOfType<GameManager>();

        //Hide the old back button
        GameObject oldBackBut = GameObject.Find("Back to Main");
        ControlMapper controlMapper = GameObject.Find("ControlMapper").GetComponent<ControlMapper>();

        //Find the XB1 buttons and hide them..
        GameObject controller = GameObject.Find("ControllerDiagramXB1");
        GameObject xb1BButton = GameObject.Find("B Button");

        if(xb1BButton != null) {
            xb1BButton.SetActive(false);
        }

        if(oldBackBut != null) {
            oldBackBut.SetActive(false);
        }

        if(controller != null) {
            controller.SetActive(false);
        }

        //Open the control mapper window
        if(controlMapper != null) {
            controlMapper.Open();
        }


    }

    /// <summary>
    /// Left empty, since all the work happens once in Start.
    /// </summary>
    void Update() {

    }

}
