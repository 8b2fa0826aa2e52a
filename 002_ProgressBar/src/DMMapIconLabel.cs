using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(TORVATRA.DMMapIcon))]
public class DMMapIconLabel : MonoBehaviour {
    public Vector3 offset;
    public Color color;
    public string text;
    public Font font;
    Text ui;

    void Awake() {
        //Initialize the map label
        GameObject labelObject = new GameObject("Icon_Label");
        ui = labelObject.AddComponent<Text>();
        ui.text = text;
        ui.color = color;
        ui.font = font;
        ui.fontSize = 10;
    }

	// Use this for initialization
	void Start () {
       
    }
	
	// Update is called once per frame
	void Update () {
        //Return if no map
        if(TORVATRA.DMMap.instance == null) {
            return;
        }

        //Hide the label if NOT fullscreen
        if(TORVATRA.DMMap.instance.configs[TORVATRA.DMMap.instance.loadedConfig].name == "Fullscreen") {
            ui.enabled = true;
        } else {
            ui.enabled = false;
        }

        ui.rectTransform.SetParent(TORVATRA.DMMap.instance.iconContainer.transform, false);
        ui.transform.localPosition = this.gameObject.GetComponent<TORVATRA.DMMapIcon>().iconGO.transform.localPosition + offset;

    }
}
