/*
 * Grows a sprite toward newScale and, after a countdown, fades it out and destroys it. Update
 * counts timeTilFadeout down in seconds, then lowers alpha by fadeSpeed per second until it
 * reaches zero.
 */
using UnityEngine;

public class SpriteExpander : MonoBehaviour {

    public Vector3 newScale;
    public float fadeSpeed = 0.01f;
    public float timeTilFadeout = 60f;

    bool fadingOut;

    SpriteRenderer spriteRenderer;
    
	void Start () {

        spriteRenderer = GetComponent<SpriteRenderer>();

    }
	
	void Update () {

        // A countdown that starts at zero or below never sets fadingOut.
        if (timeTilFadeout > 0)
        {
            timeTilFadeout -= Time.deltaTime;

            if (timeTilFadeout <= 0)
            {
                fadingOut = true;
            }
        }
        
        if (fadingOut == true)
        {
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, spriteRenderer.color.a - (fadeSpeed * Time.deltaTime));

            if (spriteRenderer.color.a <= 0f)
            {
                Destroy(gameObject);
            }
        }

        // Scaling runs only while x or y is more than 0.05 below the target; a larger starting
        // scale is never shrunk.
        if (transform.localScale.x < newScale.x - 0.05 || transform.localScale.y < newScale.y - 0.05)
        {
            // Lerp with deltaTime covers a fraction of the remaining gap each frame, so growth
            // slows as it nears the target.
            transform.localScale = Vector3.Lerp(transform.localScale, newScale, Time.deltaTime);
        }

	}
}
