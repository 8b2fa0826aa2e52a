/*
 * Shows a semi-transparent sprite at the screen edge while a tracked object is outside the main
 * camera's view. On the first frame with a target, it tints the sprite by the owner's room
 * property, keyed by the owner id plus "SP". After that, each frame hides the sprite if the target
 * is gone or on screen, and otherwise moves it to the nearest edge.
 */
using UnityEngine;

public class OffscreenIndicator : MonoBehaviour 
{
	public GameObject objectToTrack; // the object we want to track
	private SpriteRenderer spriteRenderer;
	private bool assignedColor = false;

	void Update ()
	{
		if(!assignedColor)
		{
			if(objectToTrack == null)
			{
				return;
			}

			PhotonView view = objectToTrack.GetComponent<PhotonView>();
			// Expects the room property to exist and hold an int.
			int profile = (int)PhotonNetwork.room.customProperties[view.ownerId + "SP"];

			spriteRenderer = this.GetComponent<SpriteRenderer>();
			if (profile == 0)
			{
				spriteRenderer.color = Color.red;
			}
			else if (profile == 1)
			{
				spriteRenderer.color = Color.blue;
			}
			else if (profile == 2)
			{
				spriteRenderer.color = Color.green;
			}
			else if (profile == 3)
			{
				spriteRenderer.color = Color.magenta;
			}
			else
			{
				spriteRenderer.color = Color.yellow;
			}

			Color tmp = spriteRenderer.color;
			tmp.a = 0.6f;
			spriteRenderer.color = tmp;
			assignedColor = true;
		}



		if(objectToTrack == null) // our target is dead!
		{
			spriteRenderer.enabled = false;
			return;
		}


		// determines where on screen the object is
		Vector3 screenpos = Camera.main.WorldToViewportPoint(objectToTrack.transform.position);
		
		// The 0.01 margin treats a target just past the edge as on screen, so viewport x = 1.005
		// still hides the arrow.
		if((screenpos.x > -0.01f && screenpos.x < 1.01f) && ( screenpos.y > -0.01f && screenpos.y < 1.01f)) // we're on screen
		{
			spriteRenderer.enabled = false;
		}
		else // off screen, displays arrow
		{
			spriteRenderer.enabled = true;

			// Clamping keeps the arrow just inside the view: a viewport x of 1.4 becomes 0.99, the
			// right edge, while z keeps the target's depth.
			screenpos.x = Mathf.Clamp(screenpos.x, 0.01f, .99f);
			screenpos.y = Mathf.Clamp(screenpos.y, 0.01f, .99f);
			transform.position = Camera.main.ViewportToWorldPoint(screenpos);
		}
	}
}
