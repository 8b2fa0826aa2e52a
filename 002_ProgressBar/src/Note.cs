using UnityEngine;


public class Note : MonoBehaviour
{
	public string[] content;
	public bool viewed = false; // so we play sound effect on this objects first play
	public int difficulty = Difficulty.INVALID; // default to 99, if less than game defined difficulty will not destroy this object

    // Use this for initialization
    void Start()
    {
        // need to convert our <BR> codes in the string array to lines
        for (int i = 0; i < content.Length; i++)
        {
            content[i] = content[i].Replace("<BR>", "\n");
        }  
    }    
}
