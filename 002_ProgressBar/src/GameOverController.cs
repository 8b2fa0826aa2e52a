/*
 * Runs the game-over screen. On Awake it registers itself with the GameManager, wires the exit
 * button to play the click sound and return to the main menu, and hides the view until Enable
 * shows it and focuses the exit button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

public class GameOverController : MonoBehaviour {

	GameManager gameManager;

	GameObject gameOverView;
	GameObject exit;

	public bool inUse = false;

	private void Awake() {
		gameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
		gameManager.gameOverController = this;

		gameOverView = GameObject.Find("GameOverView");

		exit = GameObject.Find("Exit GameOver");

		exit.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		exit.GetComponent<Button>().onClick.AddListener(ExitButton);

		// The view is hidden only after the lookups, since GameObject.Find skips inactive objects.
		gameOverView.SetActive(false);
	}

	public void Enable() {
		inUse = true;
		gameOverView.SetActive(true);
		if(exit) {
			EventSystem.current.SetSelectedGameObject(exit);
		}
	}

	public void ExitButton() {
		gameManager.ReturnToMainMenu(true);
	}
}
