/*
 * Holds two inspector settings: a follow flag and a distance that defaults to 1.
 */
using UnityEngine;

public class CameraView : MonoBehaviour {
	public bool followPlayer;
	public float distance = 1;
}
