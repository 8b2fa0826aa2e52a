/*
 * Shows a random array entry in the label on Awake; an empty array changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITextSwitcher : MonoBehaviour {

    public string[] text;
    public Text textUI;

	void Awake () {
	    if (text == null || text.Length <= 0)
	    {
	        return;
	    }
	    // Integer Random.Range excludes its max, so the index stays in bounds.
	    textUI.text = text[Random.Range(0, text.Length)].Replace("<BR>", "\n");
	}
}
