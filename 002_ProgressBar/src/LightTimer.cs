using UnityEngine;


/// <summary>
/// Controls a single light in the scene via a timer.
/// </summary>
public class LightTimer : MonoBehaviour
{
	private Light light;
	private float timer = 0.0f;
	private Vector3 position = Vector3.zero;

	void Start()
	{
		this.light = GetComponentInChildren<Light>(true);
		this.light.enabled = false;
	}

	void Update ()
	{
		if (timer > 0.0f) {
			// While lit, the light is pinned to the play position every frame, even if its parent
			// moves.
			transform.position = position;
			timer -= Time.deltaTime;

			if (timer <= 0.0f) {
				light.enabled = false;
			}
		}
	}

	/// <summary>
	/// Calling again restarts the timer. The default lights it for 0.22 s.
	/// </summary>
	public void Play(Vector3 pos, float time = 0.22f) {
		position = pos;
		timer = time;
		light.enabled = true;
	}
}
