/*
 * Drives keyboard and gamepad navigation of the Table component on the same object, and passes
 * menu selection to linked objects at the table's edges. Update polls the game manager's player
 * input every frame. Held up or down repeats after 0.4 seconds, then every 0.1 seconds. Left,
 * right and OK hand selection to linked objects. Each move runs as a coroutine that waits four
 * end-of-frame yields before acting, and any newer move stops the pending ones. Event-system
 * select and deselect calls switch hasFocus through Focus, and Update ignores navigation while the
 * table is unfocused.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Rewired;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using LORMETRO.Widgets;
using LORMETRO.Widgets.Table;

public partial class TableNavigate : MonoBehaviour, ISelectHandler, IDeselectHandler {

	public Color deFocusColor = Color.white;
	public Color focusColor = Color.white;
	public bool changeSelectionColorOnUnFocus = false;

	public bool selectOnInitial = true;

	/// <summary>
	/// Delay before a held up/down key first repeats; afterwards it repeats every secondPressTimer
	/// seconds.
	/// </summary>
	public const float firstPressTimer = 0.4f;
	public const float secondPressTimer = 0.1f;

	//script references
	private GameManager gameManager;

    //cached references
    private Table table;

    /// <summary>
    /// Each listed Table must also carry a TableNavigate, because OnSelect calls Focus on it
    /// without a null check.
    /// </summary>
    public Table[] defocusOnSelect;

	//public vars
	public GameObject onUp;
	public GameObject onDown;
	public GameObject onLeft;
	public GameObject onRight;
	public GameObject onOK;

	//functional
	private bool ignoreNextSelectionFrame = false;
	private bool inputReleased = true;

	public bool hasFocus = false;

	private float inputTimer = 0.0f;

	// Use this for initialization
	void Start () {
		// Without a Table the object is deactivated, so Update never runs with a null table.
		table = GetComponent<Table>();
		if (table == null)
        {
            Debug.Log("No table associated with table navigate script. Badness.");
			gameObject.SetActive(false);
			return;
		}

		table.rowAnimationDuration = 0.0f;

		// Looked up once here; Update uses gameManager every frame without a null check.
		gameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
	}
	
	// Update is called once per frame
	void Update () {

        //Quick hacky fix, don't have time to properly track this down
        if(EventSystem.current.currentSelectedGameObject != null)
        {
            // If the event system has selected an object with this name, selection is taken back
            // to this table and recorded as the game manager's last selection.
            if(EventSystem.current.currentSelectedGameObject.name == "HorizontalScollbar")
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
                gameManager.lastSelect = gameObject;
            }
        }

		// Releasing up/down, or both axes reading zero, clears the repeat timer so the next press
		// acts at once and counts as a first press.
		if (gameManager.rwPlayer.GetButtonUp ("NavUp") || gameManager.rwPlayer.GetButtonUp ("NavDown") ||
			(gameManager.rwPlayer.GetAxis ("NavUp") == 0.0f && gameManager.rwPlayer.GetAxis ("NavDown") == 0.0f)) {
			inputTimer = 0.0f;
			inputReleased = true;
		}

		// While the repeat timer runs, every input is ignored, including left, right and OK, even
		// before the focus check.
		if (inputTimer > 0.0f) {
			inputTimer -= Time.deltaTime;

			return;
		}

		if (!hasFocus)
			return;

		if (ignoreNextSelectionFrame) {
			ignoreNextSelectionFrame = false;
			return;
		}
		

        if(table.GetSelectedElement() == null)
            return;

		// Left, right and OK react only on the press frame, and at most one of them per frame; an
		// up/down hold in the same frame stops that coroutine again, since both branches call
		// StopAllCoroutines.
		if (gameManager.rwPlayer.GetButtonDown ("NavLeft")) {
			StopAllCoroutines ();
			StartCoroutine(NavigateLeft ());

		} else if (gameManager.rwPlayer.GetButtonDown ("NavRight")) {
			StopAllCoroutines ();
			StartCoroutine(NavigateRight ());

		} else if (gameManager.rwPlayer.GetButtonDown ("NavOK")) {
			StopAllCoroutines ();
			StartCoroutine(NavigateOK ());

		}

		// First frame of a hold waits 0.4 s; each later move waits 0.1 s. Holding for 0.6 s moves
		// at roughly 0, 0.4 and 0.5 s.
		if (gameManager.rwPlayer.GetButton ("NavUp")) {

			if (!inputReleased) {
				inputTimer = secondPressTimer;
			} else {
				inputReleased = false;
				inputTimer = firstPressTimer;
			}

			StopAllCoroutines ();
			StartCoroutine(NavigateUp ());
		} else if (gameManager.rwPlayer.GetButton ("NavDown")) {
			if (!inputReleased) {
				inputTimer = secondPressTimer;
			} else {
				inputTimer = firstPressTimer;
				inputReleased = false;
			}
			StopAllCoroutines ();
			StartCoroutine(NavigateDown ());
		}

	}

	/// <summary>
	/// Four end-of-frame yields delay the move by about four frames; a StopAllCoroutines in that
	/// window cancels it, along with any pending SelectNextFrame.
	/// </summary>
	IEnumerator NavigateUp() {
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		// Row uids are compared with row indexes as strings, so uid "0" counts as the top row and
		// moving up leaves the table for onUp.
		if(table.selectedDatum.uid == "0")
		{
			CenterView (0);
			StartCoroutine (SelectNextFrame (onUp));
		} else {
			table.MoveSelectionUp(false);
		}
	}

	IEnumerator NavigateDown() {
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		// The last row is the uid equal to Count-1; with 5 rows that is "4".
		if(table.selectedDatum.uid == (table.data.Count-1).ToString())
		{
			CenterView (1);
			StartCoroutine (SelectNextFrame (onDown));
		} else {
			table.MoveSelectionDown(false);
		}
	}

	IEnumerator NavigateLeft() {
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		CenterView (2);
		StartCoroutine (SelectNextFrame (onLeft));
	}

	IEnumerator NavigateRight() {
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		CenterView (2);
		StartCoroutine (SelectNextFrame (onRight));
	}

	IEnumerator NavigateOK() {
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();


		// Confirms the current cell before selection leaves for onOK.
		table.SetSelected (table.selectedDatum, table.selectedColumn, true);
		CenterView (2);
		StartCoroutine (SelectNextFrame (onOK));
	}

    public void OnSelect (BaseEventData eventData) {

        Debug.Log("Table select");
		// An empty table passes selection straight on to onOK and stays unfocused.
		if (table.data.Count <= 0) {
			StopAllCoroutines ();
			StartCoroutine (SelectNextFrame (onOK));
			Focus (false);
			return;
		}

		// An up/down key still held from the control that handed selection here waits the full
		// first-press delay before it moves the table.
		inputReleased = false;
		inputTimer = firstPressTimer;

		if (defocusOnSelect != null) {
			for (int i = 0; i < defocusOnSelect.Length; i++) {
				defocusOnSelect [i].GetComponent<TableNavigate> ().Focus (false);
			}
		}

		// Re-selection while already focused only re-centres, keeping the current row and focus
		// state.
		if (hasFocus) {
			CenterView (2);
			return;
        }

        // With nothing selected, row 0, column 0 is chosen; selectOnInitial is passed as the third
        // argument.
        if (table.GetSelectedElement() == null)
        {
            table.SetSelected(0, 0, selectOnInitial);
        }
        CenterView (2);

		// Skips one input pass, so the press that brought selection here is not handled as
		// navigation too.
		ignoreNextSelectionFrame = true;
		Focus (true);

	}

	public void OnDeselect(BaseEventData data) {
		inputReleased = true;
		inputTimer = 0.0f;
		Focus (false);
	}




	/// <summary>
	/// Waits the same four frames as the navigation coroutines before moving event-system
	/// selection.
	/// </summary>
	IEnumerator SelectNextFrame(GameObject go) {
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		// Unity treats a null or destroyed target as false, so selection and focus then stay
		// unchanged.
		if(go)
		{
			EventSystem.current.SetSelectedGameObject (go);
			Focus (false);
		}
	}

	public void Focus(bool state) {

		// Colours are swapped only when the flag is set, but hasFocus is always updated.
		if (changeSelectionColorOnUnFocus) {
			if (!state) {
				table.cellSelectColor = deFocusColor;
				table.rowSelectColor = deFocusColor;
                    
				// The Count check keeps an empty table from being indexed; the element written
				// back is the last row when the vertical scrollbar is at 0.5 or more, else the
				// first.
				if (table.data.Count > 0) {
					if (table.bodyScroller.verticalScrollbar.value >= 0.5f) {
							table.data[table.data.Count-1] = table.data[table.data.Count-1];
					} else {
							table.data[0] = table.data[0];
					}
				}
			} else {
				table.cellSelectColor = focusColor;
				table.rowSelectColor = focusColor;
					
				if (table.data.Count > 0) {
					if (table.bodyScroller.verticalScrollbar.value >= 0.5f) 
					{
							table.data[table.data.Count-1] = table.data[table.data.Count-1];
					} else {
							table.data[0] = table.data[0];
					}
				}
			}
		}

		hasFocus = state;
	}



}
