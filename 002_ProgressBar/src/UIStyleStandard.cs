/*
 * Restyles the scene's UI with one colour theme and one loaded font. Awake gathers every active
 * object of each widget type, or only TextMesh objects when ingameOnly is set, and passes the
 * arrays to ApplyStyles. ApplyStyles handles each non-null array in turn. Its colour changes go
 * through ThemeColorBlock, which returns a changed copy of a ColorBlock struct that callers must
 * assign back. The font is loaded at most once per ApplyStyles call and shared by dropdown text,
 * Text and TextMesh.
 */
using UnityEngine;
using UnityEngine.UI;
using LORMETRO.Widgets;
using LORMETRO.Widgets.Table;


public class UIStyleStandard : MonoBehaviour {

    /// <summary>
    /// When true, Awake restyles only TextMesh objects.
    /// </summary>
    public bool ingameOnly = false;

	// Use this for initialization
	void Awake () {

        Button[] buttons = null;
        Dropdown[] dropdowns = null;
        Toggle[] toggles = null;
        Slider[] sliders = null;
        Scrollbar[] scrollbars = null;
        InputField[] inputFields = null;
        Text[] text = null;
        TextMesh[] textMesh = null;
        Table[] table = null;

        //if ingamemenu, don't make text, any buttons, any widgets or images alter (Already done)
        if (!ingameOnly)
        {
            // FindObjectsOfType returns only active objects present at this Awake; objects created
            // or enabled later need another ApplyStyles call.
            buttons = FindObjectsOfType<Button>();
            dropdowns = FindObjectsOfType<Dropdown>();
            toggles = FindObjectsOfType<Toggle>();
            sliders = FindObjectsOfType<Slider>();
            scrollbars = FindObjectsOfType<Scrollbar>();
            inputFields = FindObjectsOfType<InputField>();
            text = FindObjectsOfType<Text>();
            table = FindObjectsOfType<Table>();
        }

        //this one is always done since its sfhtitle
        textMesh = FindObjectsOfType<TextMesh> ();

        ApplyStyles(buttons, dropdowns, toggles, sliders, scrollbars, inputFields, text, textMesh, table);
	}

    /// <summary>
    /// Every parameter is optional and null arrays are skipped, so callers can restyle just the
    /// widget kinds they pass.
    /// </summary>
    public void ApplyStyles(Button[] buttons = null, Dropdown[] dropdowns = null, Toggle[] toggles = null, Slider[] sliders = null, Scrollbar[] scrollbars = null,
        InputField[] inputFields = null, Text[] text = null, TextMesh[] textMesh = null, Table[] table = null)
    {

		Font font = null;

        //buttons
		if (buttons != null)
        {
			foreach (Button b in buttons) {

				bool ignoreDisabled = false;
				if (b.transform.parent != null) {
					// Buttons directly under the four player background objects keep their
					// disabled colour, except the one whose text reads "Kick".
					ignoreDisabled = (b.transform.parent.gameObject.name == "Player1Background" ||
						b.transform.parent.gameObject.name == "Player2Background" ||
						b.transform.parent.gameObject.name == "Player3Background" ||
						b.transform.parent.gameObject.name == "Player4Background") && b.GetComponentInChildren<UnityEngine.UI.Text> ().text != "Kick";
				}

				b.colors = ThemeColorBlock (b.colors, ignoreDisabled);
			}
		}

        //dropdowns
		if (dropdowns != null)
        {
            // Loaded once per call and given to every dropdown's Checkmark images.
            Sprite spr = Resources.Load<Sprite> ("UI/rb1");

            foreach (Dropdown d in dropdowns)
            {
				d.template.GetComponent<Image> ().color = new Color32 (50, 0, 20, 255);
				d.colors = ThemeColorBlock (d.colors);

				// Passing true reaches inactive children, so the hidden dropdown template is
				// styled as well.
				Toggle[] t = d.template.GetComponentsInChildren<Toggle> (true);
				if (t != null) {
					foreach (Toggle tog in t) {
						tog.colors = ThemeColorBlock (tog.colors);
					}
				}
				Text[] txt = d.template.GetComponentsInChildren<UnityEngine.UI.Text> (true);

                if (txt != null)
                {

                    if (font == null)
                        font = Resources.Load<Font>("UI/Mom");

                    foreach (UnityEngine.UI.Text j in txt)
                    {
                        j.font = font;
                        j.fontStyle = FontStyle.Normal;
                        // Sizes above 18 shrink by 4 and others by 2, so 24 becomes 20 and 14
                        // becomes 12; restyling the same Text again shrinks it again.
                        if (j.fontSize > 18)
                            j.fontSize -= 4;
                        else
                            j.fontSize -= 2;
                    }
                }

				Scrollbar[] s = d.template.GetComponentsInChildren<Scrollbar> (true);
				if (s != null) {
					foreach (Scrollbar scr in s) {
						scr.colors = ThemeColorBlock (scr.colors);
					}
				}

				Image[] i = d.template.GetComponentsInChildren<Image> (true);
				if (i != null) {
					foreach (Image ii in i) {
						// Matched by substring of the object name, so any image whose name
						// contains "Checkmark" gets the sprite.
						if (ii.gameObject.name.Contains ("Checkmark")) {
							ii.sprite = spr;
							ii.material = null;
						}
					}
				}
			}
		}

        //toggles
        if (toggles != null)
        {
			foreach (Toggle t in toggles)
            {
                t.colors = ThemeColorBlock(t.colors);
            }
		}

        //sliders
        if (sliders != null)
        {
			foreach(Slider s in sliders)
            {
                s.colors = ThemeColorBlock(s.colors);
                // Needs a child named "Fill Area" holding a child named "Fill"; the null check
                // covers only a missing Image component.
                UnityEngine.UI.Image img = s.transform.FindChild("Fill Area").transform.FindChild("Fill").GetComponent<UnityEngine.UI.Image>();
                if (img != null)
                    img.color = ThemeBaseColor();
            }
        }

        //scrollbars
        if (scrollbars != null)
        {
			foreach(Scrollbar s in scrollbars)
            {
                s.colors = ThemeColorBlock(s.colors);

            }
        }

        //input Fields
        if (inputFields != null)
        {
			foreach(InputField f in inputFields)
            {
                f.colors = ThemeColorBlock(f.colors);
            }
        }

        //text
        if (text != null)
        {
            if(font == null)
                font = Resources.Load<Font>("UI/Mom");

			foreach(UnityEngine.UI.Text t in text)
            {
                t.font = font;
                t.fontStyle = FontStyle.Normal;
                if (t.fontSize > 18)
                    t.fontSize -= 4;
                else
                    t.fontSize -= 2;
            }
        }

        if (textMesh != null)
        {
            if(font == null)
                font = Resources.Load<Font>("UI/Mom");

            foreach (TextMesh t in textMesh)
            {
                t.font = font;
                t.text = t.text; //grr stupid font offset
                MeshRenderer r = t.gameObject.GetComponentInChildren<MeshRenderer>();
                // Gives the renderer the new font's material so glyphs draw from that font's
                // texture.
                r.material = t.font.material;
                t.fontStyle = FontStyle.Normal;
            }
        }

        if (table != null)
        {
            foreach (Table t in table)
            {
                // Hover matches the highlighted colour of the other widgets.
                t.rowHoverColor = new Color32(96, 36, 0, 255);
                t.rowSelectColor = new Color32(160, 60, 0, 200);
            }
        }

    }


    public ColorBlock ThemeColorBlock(ColorBlock b, bool ignoreDisabled = false)
    {
        b.normalColor = new Color32(50, 0, 20, 255);
        b.highlightedColor = new Color32(96, 36, 0, 255);
        b.pressedColor = new Color32(192, 72, 0, 255);

        // With ignoreDisabled set, the block keeps its existing disabled colour.
        if (!ignoreDisabled)
            b.disabledColor = new Color32(60, 60, 60, 255);

        return b;
    }

    public Color ThemeBaseColor()
    {
        // Same value as normalColor in ThemeColorBlock.
        return new Color32(50, 0, 20, 255);
    }
}
