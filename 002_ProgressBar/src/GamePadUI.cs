/*
 * Keeps this object active only while Rewired reports at least one joystick: it checks at Awake,
 * shows itself on any connection and rechecks the count on disconnection.
 */
using UnityEngine;
using Rewired;

public class GamePadUI : MonoBehaviour {

	private void Awake() {
		ReInput.ControllerConnectedEvent += OnControllerConnected;
		ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;

		if(ReInput.controllers.GetJoysticks() != null && ReInput.controllers.GetJoysticks().Length > 0) {
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}

	private void OnControllerConnected(ControllerStatusChangedEventArgs args) {
		gameObject.SetActive(true);
	}

	private void OnControllerDisconnected(ControllerStatusChangedEventArgs args) {
		gameObject.SetActive(ReInput.controllers.GetJoysticks().Length > 0);
	}

	/// <summary>
	/// Unsubscribing here stops the static events from calling into the destroyed object.
	/// </summary>
	private void OnDestroy() {
		ReInput.ControllerConnectedEvent -= OnControllerConnected;
		ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
	}
}
