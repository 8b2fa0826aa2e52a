/*
 * Cycles an Image through frames, showing each for speed seconds and wrapping to the first after
 * the last.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimateUI : MonoBehaviour {

    public Sprite[] frames;
    public float speed = 0.2f;
    private Image image;
    private float timer;
    private int currentFrame;
    // Use this for initialization
    void Start () {
        image = GetComponent<Image>();

	}
	
	// Update is called once per frame
	void Update () {
		
        if(frames==null||frames.Length<=0) 
        {
            return;
        }

        timer -= Time.deltaTime;

        // The timer starts at 0, so the first Update shows frames[1] and reaches frames[0] only
        // after wrapping.
        if(timer<=0)
        {
            currentFrame++;
            if(currentFrame>=frames.Length)
            {
                currentFrame = 0;
            }

            image.sprite = frames[currentFrame];
            timer = speed;

        }
	}
}
