/*
 * Moves the object around the world origin by rotating an upward offset through Euler angles that
 * grow with time along a random unit direction, varies its distance between 15 and 50 over a
 * 30-second cycle, and keeps it facing the origin.
 */
using UnityEngine;

public class SENBDLCameraAnimation : MonoBehaviour {
	private Vector3 randomRotation;
	private Vector3 randomModRotation;

	// Use this for initialization
	void Start () {
		randomRotation = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		randomRotation = Vector3.Normalize(randomRotation);
		randomModRotation = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		randomModRotation = Vector3.Normalize(randomModRotation);
	}
	
	// Update is called once per frame
	void Update () {

		// At t=0 the cosine term is 1, giving 15+35=50; at t=15 it is 0, giving 15.
		float dist = 15 + Mathf.Pow(Mathf.Cos(Time.time * Mathf.PI / 15) * 0.5f + 0.5f, 3) * 35;

		Vector3 pos = Quaternion.Euler(randomRotation * Time.time * 25) * (Vector3.up * dist);
		transform.position = pos;

		transform.LookAt(Vector3.zero);
	}
}
