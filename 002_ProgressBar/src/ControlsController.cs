/*
 * Toggles the controls remapping view. Awake registers this with GameManager and hides the view.
 * Enable blocks player actions and opens the ControlMapper. ExitButton undoes both and returns to
 * the options view. curPlayer must be set before either is called.
 */
using UnityEngine;
using Rewired.UI.ControlMapper;

public class ControlsController : MonoBehaviour {
	GameManager gameManager;

	public Player curPlayerScript;
	public GamePlayer curPlayer;

	GameObject controlsView;
	GameObject leaveControls;

	public ControlMapper mapper;

	public bool inUse = false;

	void Awake () {
		gameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
		gameManager.controlsController = this;

		controlsView = GameObject.Find("ControlsView");
		mapper = GameObject.Find("ControlMapper").GetComponent<ControlMapper>();

		// The view is hidden only after the Find calls, because GameObject.Find cannot locate
		// inactive objects.
		controlsView.SetActive(false);
	}
	
	void Update () {
		if(!inUse) {
			return;
		}
	}

	public void Enable() {
		inUse = true;
		curPlayer.blockPlayerAction = true;

		controlsView.SetActive(true);
		mapper.Open();
	}

	public void ExitButton() {
		curPlayer.blockPlayerAction = false;
		
		controlsView.SetActive(false);
		inUse = false;
		gameManager.ResumeGame();

		gameManager.EnterOptionsView();
	}
}
