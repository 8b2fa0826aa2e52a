/*
 * Scales the object to 1.5, then each frame sets its emission and light color to the inverse of
 * SENBDLGlobal.mainCube's glow color, nudged toward white and pulsed at a random speed and phase.
 */
using UnityEngine;

public class SENBDLGlowingOrbitingCube : MonoBehaviour {
	private float pulseSpeed;
	private float phase;

	private Vector3 Vec3 (float x) {
		return new Vector3(x, x, x);
	}

	void Start () {
		transform.localScale = Vec3(1.5f);
		pulseSpeed = Random.Range(4f, 8f);
		phase = Random.Range(0f, 2 * Mathf.PI);
	}
	
	// Update is called once per frame
	void Update () {
		Color col = SENBDLGlobal.mainCube.glowColor;
		col.r = 1 - col.r;
		col.g = 1 - col.g;
		col.b = 1 - col.b;

		col = Color.Lerp(col, Color.white, 0.1f);

		// The base swings from 0.02 to 1.0, so the squared brightness factor ranges from 0.0004 to
		// 1.
		col = col * Mathf.Pow(Mathf.Sin(Time.time * pulseSpeed + phase) * 0.49f + 0.51f, 2);
		GetComponent<Renderer>().material.SetColor("_EmissionColor", col);
		GetComponent<Light>().color = col;
	}
}
