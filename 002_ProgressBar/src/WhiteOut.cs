/*
 * Fades the image's alpha from 0 to 1 at fadeSpeed per second after Enable, then stops and leaves
 * it opaque.
 */
using UnityEngine;
using UnityEngine.UI;

public class WhiteOut : MonoBehaviour {
    
    public Image image;

    public bool fadeIn;

    public float fadeSpeed = 1f;

    void Update() {

        if(!fadeIn)
        {
            if(image.color.a <= 0)
            {
                return;
            }
        }

        if(fadeIn)
        {
            if(image.color.a < 1)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a + (fadeSpeed * Time.deltaTime));
                if(image.color.a >= 1)
                {
                    fadeIn = false;
                }
            }
        }
    }

    /// <summary>
    /// Ignored while a fade is running; otherwise it restarts from fully transparent, so with
    /// fadeSpeed 1 the fade takes about a second.
    /// </summary>
    public void Enable()
    {
        if(fadeIn)
        {
            return;
        }

        image.color = new Color(image.color.r, image.color.g, image.color.b, 0);

        fadeIn = true;
    }
}
