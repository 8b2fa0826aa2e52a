/*
 * Drives the keypad overlay. Enable opens it for a given Lock, and digit presses from buttons or
 * number keys build enteredCode. A match with the lock's keycode runs PerformUnlock, which
 * broadcasts the lock's RPCs, spawns rewards and closes the view through ExitButton. Awake
 * registers this controller on GameManager and wires the buttons, so the scene objects it looks up
 * by name must exist at that point. curPlayer's blockPlayerAction and the lock's contention are
 * set when the view opens and cleared on exit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;


public class LockController : MonoBehaviour {
	private GameManager gameManager;

	public Player curPlayerScript;
	public GamePlayer curPlayer;
	public AudioSource audioSource;

	private GameObject lockView;
	private GameObject backspace;
	private Text entryText;
	private GameObject exit;
	/// <summary>
	/// Digit buttons 1 to 9, stored at indexes 0 to 8.
	/// </summary>
	private GameObject[] digits = new GameObject[9];
	private string enteredCode = string.Empty;
	public int[] digitList = new int[]{ 1, 2, 3, 4, 5, 6, 7, 8, 9 };
	private Lock currentLock;

	public bool inUse = false;
	/// <summary>
	/// Counts down after Enable. The buttons stay non-interactable until it reaches zero.
	/// </summary>
	private float buttonTimer = 0.2f;
	public bool alreadyUnlocked = false;


	void Awake() {
		// GameManager refs
		gameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
		gameManager.lockController = this; // set ourselves as the lock controller
		audioSource = GetComponent<AudioSource>();
		
		// Initialize all game objects
		lockView = GameObject.Find("LockView");
		backspace = GameObject.Find("Backspace");
		exit = GameObject.Find ("Exit Lock");
		entryText = GameObject.Find ("Lock Header").GetComponent<Text> ();

		// Find and assign functionality to each UI button for delivering codes
		exit.GetComponent<Button> ().onClick.AddListener (gameManager.PlayClickSound);
		exit.GetComponent<Button> ().onClick.AddListener (ExitButton);
		backspace.GetComponent<Button> ().onClick.AddListener (gameManager.PlayClickSound);
		backspace.GetComponent<Button> ().onClick.AddListener (BackspaceButton);
		for (int i = 0; i < 9; i++) {
			digits[i] = GameObject.Find ((i + 1) + " Digit");
			digits[i].GetComponent<Button> ().onClick.AddListener (gameManager.PlayClickSound);
			// Copied into a per-iteration local so each listener keeps its own digit. A lambda
			// that captured i directly would read i after the loop ended, which is 9.
			int digitValue = digitList[i];
			digits[i].GetComponent<Button> ().onClick.AddListener (() => DigitButton(digitValue));
		}

		// Init components
		entryText.GetComponent<Text>().supportRichText = true;
		lockView.SetActive (false);
	}

	void Update() {
		if (!inUse) {
			return;
		}

		if (buttonTimer > 0.0f) {
			buttonTimer -= Time.deltaTime;
			if (buttonTimer <= 0.0f) {
				for (int i = 0; i < digits.Length; i++) {
					digits[i].GetComponent<Button>().interactable = true;
				}
				// Selecting digits[1] and then digits[0] leaves digits[0] as the current
				// selection.
				if (digits[1])	EventSystem.current.SetSelectedGameObject(digits[1]);
				if (digits[0])	EventSystem.current.SetSelectedGameObject(digits[0]);
			}
		}

		// Keyboard digits also go through DigitButton, so they obey the same length limit and
		// match check as the buttons.
		if (gameManager.rwPlayer.GetButtonDown("Combine") || Input.GetKeyDown (KeyCode.Delete) || Input.GetKeyDown (KeyCode.Backspace)) {
			BackspaceButton ();
		}
		if (Input.GetKeyDown (KeyCode.Alpha1)) {
			DigitButton (1);
		}
		if (Input.GetKeyDown (KeyCode.Alpha2)) {
			DigitButton (2);
		}
		if (Input.GetKeyDown (KeyCode.Alpha3)) {
			DigitButton (3);
		}
		if (Input.GetKeyDown (KeyCode.Alpha4)) {
			DigitButton (4);
		}
		if (Input.GetKeyDown (KeyCode.Alpha5)) {
			DigitButton (5);
		}
		if (Input.GetKeyDown (KeyCode.Alpha6)) {
			DigitButton (6);
		}
		if (Input.GetKeyDown (KeyCode.Alpha7)) {
			DigitButton (7);
		}
		if (Input.GetKeyDown (KeyCode.Alpha8)) {
			DigitButton (8);
		}
		if (Input.GetKeyDown (KeyCode.Alpha9)) {
			DigitButton (9);
		}
	}

	private void SyncLockView() {
		entryText.GetComponent<Text>().text = this.enteredCode;
	}

	public void Enable(Lock locked) {
		if (alreadyUnlocked) return;
		
		this.inUse = true;
		this.curPlayer.blockPlayerAction = true;
		this.currentLock = locked;
		this.enteredCode = string.Empty;
		this.lockView.SetActive (true);
		for (int i = 0; i < digits.Length; i++) {
			digits[i].GetComponent<Button>().interactable = false;
		}
		// Buttons stay disabled for about 0.1 seconds after opening. Update then re-enables them
		// and reselects the first digit.
		this.buttonTimer = 0.1f;

		SyncLockView ();
		if (digits[0]) {
			EventSystem.current.SetSelectedGameObject(digits[0]);
		}

		// Marks the lock as in use by this player on every client. ExitButton sends the matching
		// false.
		currentLock.photonView.RPC ("SetContention", PhotonTargets.All, new object[] { true, PhotonNetwork.player.ID });
	}

	public void ExitButton() {
		if (exit) {
			EventSystem.current.SetSelectedGameObject (exit);
		}

		this.curPlayer.blockPlayerAction = false;
		this.lockView.SetActive (false);
		currentLock.photonView.RPC ("SetContention", PhotonTargets.All, new object[] { false, PhotonNetwork.player.ID });

		this.inUse = false;
		this.gameManager.ResumeGame ();
	}
		
	private void DigitButton(int digit) {
		Debug.Log ("Attempted to enter " + digit);
		// Input stops at eight digits, and further presses are ignored until backspace.
		if (enteredCode.Length >= 8) {
			return;
		}

		enteredCode = enteredCode + digit.ToString ();
		// Checked after each digit, so with keycode "1234", pressing 1, 2, 3 and 4 unlocks on the
		// fourth press.
		if (enteredCode == currentLock.keycode) {
			PerformUnlock ();
		}
		SyncLockView ();
	}

	private void BackspaceButton() {
		Debug.Log ("Pressing backspace");
		if (enteredCode.Length > 0) {
			enteredCode = enteredCode.Remove (enteredCode.Length - 1);
			SyncLockView ();
		}
	}
		
	private void PerformUnlock() {
		Debug.Log ("Performing unlock");

		if (currentLock.unlockSFX != null) {
			audioSource.PlayOneShot (currentLock.unlockSFX);
		}

		// Sent to all clients so every copy of the lock is retagged and marked unlocked.
		currentLock.photonView.RPC ("DeactivateLock", PhotonTargets.All);

		// Objectives?
		if (currentLock.objectiveOnUnlock != null && currentLock.objectiveOnUnlock != string.Empty) {
			// Skipped when the objective already reads this text, which avoids a redundant
			// broadcast.
			if (gameManager.objectiveText.text != currentLock.objectiveOnUnlock) {
				gameManager.photonView.RPC ("UpdateObjectiveText", PhotonTargets.All, new object[]{ currentLock.objectiveOnUnlock });
			}
		}
			
		// Spawn and reward the player on unlock
		if (currentLock.itemsOnSuccess != null) {
			if (currentLock.itemsOnSuccess.Length > 0) {
				for (int i = 0; i < currentLock.itemsOnSuccess.Length; i++) {
					// Each reward spawns at the lock's position with its stored count, using the
					// prefab that the item name maps to.
					curPlayerScript.InstantiateScenePrefab (gameManager.ItemToPrefab (currentLock.itemsOnSuccess [i].name),
						currentLock.gameObject.transform.position,
						currentLock.itemsOnSuccess [i].count);
				}
			}
		}

		// Activate all gameObjects
		if (currentLock.activateOnSuccess != null) {
			if (currentLock.activateOnSuccess.Length > 0) {
				// A single RPC activates the whole list on every client.
				currentLock.photonView.RPC ("ActivateGO", PhotonTargets.All);
			}
		}

		// Destroy all gameObjects
		if (currentLock.destroyOnSuccess != null) {
			if (currentLock.destroyOnSuccess.Length > 0) {
				for (int i = 0; i < currentLock.destroyOnSuccess.Length; i++) {
					// Null entries and entries without a PhotonView are skipped. The rest are
					// destroyed by the master client.
					if (currentLock.destroyOnSuccess [i] == null) {
						continue;
					}

					PhotonView view = currentLock.destroyOnSuccess[i].GetComponent<PhotonView>();
					if (view != null) {
						currentLock.photonView.RPC ("DestroyGO", PhotonTargets.MasterClient, new object[]{ view.viewID} );
					}
				}
			}
		}

		// Send a message and leave.
		gameManager.inspectionController.Enable ("You released the lock.", 3.0f);
		// Closing through ExitButton clears contention, unblocks the player and resumes the game.
		ExitButton ();
	}
}
