using UnityEngine;

public class DontDestroyMeOnLoad : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Keeps this object when later scenes load.
        DontDestroyOnLoad(this.gameObject);
    }
}
