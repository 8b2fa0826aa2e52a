/*
 * Deactivates this object at Awake when the steam flag is set.
 */
using UnityEngine;

public class HideOnPlatform : MonoBehaviour {

	public bool steam;
	public bool windowsStore;
	public bool xbox;

	// Use this for initialization
	private void Awake () {
		if(steam) {
			gameObject.SetActive(false);
		}
	}
}
