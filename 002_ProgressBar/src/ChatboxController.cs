using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Crosstales.BadWord;

public class ChatboxController : MonoBehaviour {
	GameManager gameManager;

	GameObject eventLog;
	public GameObject chatInput;
	GameObject eventListText;
	Scrollbar scrollbarVertical;
	public InputField chatField;

	public PhotonView photonView;

	public bool inUse = false;


	// Use this for initialization
	void Awake () {
		gameManager = FindObjectOfType(typeof(GameManager)) as GameManager;
		gameManager.chatBoxController = this;

		eventLog = GameObject.Find("Event Log");
		chatInput = GameObject.Find("Chat Input");
		eventListText = GameObject.Find("Event List Text");
		scrollbarVertical = GameObject.Find("Scrollbar Vertical").GetComponent<Scrollbar>();
		scrollbarVertical.value = 1; //Scroll to the BOTTOM by setting this to 1

		chatField = chatInput.GetComponent<InputField>();
		chatField.onEndEdit.AddListener(MessageEntered);


		SetVisibility(true);
		
	}

	void Update () {
		inUse = chatField.isFocused; // No need to set to false because it is set to false when the field is not focused.
	}

	public void SetVisibility(bool state) {
		if(state == true) {
			if(!PhotonNetwork.connected || PhotonNetwork.offlineMode) {
				eventLog.SetActive(false);
				chatInput.SetActive(false);
				return;
			}
		}
		eventLog.SetActive(state);
		chatInput.SetActive(state);
	}

	public void MessageEntered(string text) {

		//If we have no network connection, don't bother doing anything.
		if(PhotonNetwork.room == null) {
			return;
		}

		//Don't do anything if the string is null or empty.
		if(text == null || text == string.Empty || text == " ") {
			return;
		}

		//Get rid of any naughty things
		text = Crosstales.BadWord.BadWordManager.ReplaceAll(text, new string[0]);
		bool pass = true;

		//Don't exceed the 200 character maximum
		if(text.Length > 200) {
			PostEventLog("<color=red>Error:</color> Message entered is too long. Max is 200 characters!");
			pass = false;
		}
		//Unsupported tags!
		if(text.ToLower().IndexOf("<color")!=-1 || text.ToLower().IndexOf("</color")!=-1) {
			PostEventLog("<color=red>Error:</color> Rich text is unsupported in messages!");
		}else {
			//Otherwise, post it to the eventlog and over the network if we passed the checks.
			if(pass) {
				PostEventLog("<color=white>" + text  + "</color> <color=green>:(" + PhotonNetwork.player.name + ")</color>");
				photonView.RPC("PostEventLog", PhotonTargets.Others, "<color=white>" + text + "</color> <color=yellow>:(" + PhotonNetwork.player.name + ")</color>");
			}
		}
		

		//Reset the text area.
		chatField.text = string.Empty;

		//Unselect the chatfield
		EventSystem.current.GetComponent<EventSystem>().SetSelectedGameObject(null);
		gameManager.lastSelect = null;

	}

	[PunRPC]
	public void PostEventLog(string message) {
		Text eventLogText = eventListText.GetComponent<Text>();

		//Get rid of old text if there is too much
		if(eventLogText.text.Length > 2048) {
			int removeFrom = eventLogText.text.IndexOf("<color", 1024);
			if(removeFrom != -1 && removeFrom != 0) {
				eventLogText.text = eventLogText.text.Substring(0, removeFrom);
			}else {
				//Emergency reset
				eventLogText.text = eventLogText.text.Substring(0, 1024);
			}
			
		}

		eventLogText.text = message + "\n" + eventLogText.text;
		scrollbarVertical.value = 1;
	}

	public void PostEventLogNetwork(string message) {
		Text eventLogText = eventListText.GetComponent<Text>();

		//Get rid of old text if there is too much
		if(eventLogText.text.Length > 2048) {
			int removeFrom = eventLogText.text.IndexOf("<color",1024);
			if(removeFrom != -1 && removeFrom != 0) {
				eventLogText.text = eventLogText.text.Substring(0, removeFrom);
			} else {
				//Emergency reset
				eventLogText.text = eventLogText.text.Substring(0, 1024);
			}

		}

		eventLogText.text = message + "\n" + eventLogText.text;
		scrollbarVertical.value = 1;
	
		photonView.RPC("PostEventLog", PhotonTargets.Others, message);
	}
}
