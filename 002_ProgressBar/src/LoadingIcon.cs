/*
 * Pulses an Image's alpha in and out for a set time, then fades it away. Enable starts it from
 * transparent, and Update raises alpha by fadeSpeed per second up to 1, then flips to fading out
 * and back again.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Loading icon.
/// </summary>
public class LoadingIcon : MonoBehaviour
{
	private Image image;
	private float timer = 0.0f;
	private bool fadeOut = false;
	private float fadeSpeed = 1.0f;
	private Color opaque = new Color (1.0f, 1.0f, 1.0f, 1.0f);
	private Color clear = new Color (1.0f, 1.0f, 1.0f, 0.0f);


	void Awake()
	{
		this.image = GetComponent<Image> ();
		this.image.color = new Color (1.0f, 1.0f, 1.0f, 0.0f);
	}

	void Update ()
	{
		if (timer > 0.0f || fadeOut) {
			timer -= Time.deltaTime;

			// Once time runs out, fading out is forced, and the loop stops when alpha reaches 0.
			if (timer <= 0.0f) {
				fadeOut = true;
			}

			if (fadeOut) {
				image.color = new Color (1.0f, 1.0f, 1.0f, image.color.a - (fadeSpeed * Time.deltaTime));
				if (image.color.a <= 0.0f) {
					fadeOut = false;
				}
			} else {
				image.color = new Color (1.0f, 1.0f, 1.0f, image.color.a + (fadeSpeed * Time.deltaTime));
				if (image.color.a >= 1.0f) {
					fadeOut = true;
				}
			}
		}
	}

	public void Enable(float time) 
	{
		image.color = clear;
		fadeOut = false;
		timer = time;
	}
}
