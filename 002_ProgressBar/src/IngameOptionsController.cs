/*
 * Runs the in-game options panel for a Photon room. The panel has a four-row roster with each
 * player's character, name, host marker, health status and item slots, per-row kick and voice-mute
 * buttons, and exit, leave and return-to-lobby buttons. Awake finds the UI by object name, wires
 * the buttons and hides the panel. Enable shows the panel, and SyncLobbyView redraws it from the
 * players' custom properties; it also runs every three seconds and on player disconnects. Row
 * index i always means PhotonNetwork.playerList[i], and FetchSpeakerInformation keeps speakers
 * aligned with that list. Mute state is published through the "mtr" and per-speaker "spk" player
 * properties.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using ExitGames.Client.Photon;
using Photon;
using Rewired;

public class IngameOptionsController : Photon.PunBehaviour {
	public AudioSource audioSource;
	public AudioClip selectItem;

	/// <summary>
	/// One entry per PhotonNetwork.playerList index, rebuilt by FetchSpeakerInformation; an entry
	/// stays null when no speaker owned by that player was found.
	/// </summary>
	private PhotonVoiceSpeaker[] speakers;  // Photon voice speaker

	// Our Photon voice instance. For more information see PhotonVoiceRecorder comments
	private PhotonVoiceRecorder myRec;

	GameManager gameManager;

	public Player curPlayerScript;
	/// <summary>
	/// The local player's data. Enable and ExitButton dereference it and SyncLobbyView reads its
	/// health, so it must be assigned before the panel opens.
	/// </summary>
	public GamePlayer curPlayer;

	public Player[] playerScripts;
	/// <summary>
	/// Awake fills this with four placeholder GamePlayer objects; FindPlayers overwrites entries in
	/// the order FindObjectsOfType returns Player components.
	/// </summary>
	public GamePlayer[] players;

	public GameObject lobbyView;

	GameObject exit;
	GameObject leaveGame;
	GameObject returnToMultiplayerLobby;

	GameObject player1Background;
	GameObject player2Background;
	GameObject player3Background;
	GameObject player4Background;

	GameObject player1Kick;
	GameObject player2Kick;
	GameObject player3Kick;
	GameObject player4Kick;

	GameObject player1Mute;
	GameObject player2Mute;
	GameObject player3Mute;
	GameObject player4Mute;

	Text gameInformationText;

	/// <summary>
	/// True while the panel is open; SyncLobbyView does nothing while it is false.
	/// </summary>
	public bool inUse = false;

	/// <summary>
	/// The scene lookups use GameObject.Find, which ignores inactive objects, so the backgrounds,
	/// buttons and lobby view must be found before anything is hidden. Kick and mute buttons are
	/// reached through FindChild on their row background, so they can be hidden at once.
	/// </summary>
	private void Awake() {
		gameManager = FindObjectOfType(typeof(GameManager)) as GameManager;

		players = new GamePlayer[4];

		for(int i = 0; i < players.Length; i++) {
			players[i] = new GamePlayer();
		}

		leaveGame = GameObject.Find("Exit Lobby");
		exit = GameObject.Find("Cancel Lobby");

		lobbyView = GameObject.Find("LobbyView");

		player1Background = GameObject.Find("Player1Background");
		// Each row's buttons have the same child names, PKick and PMute, so they are found
		// relative to that row's background.
		player1Kick = player1Background.transform.FindChild("PKick").gameObject;
		player1Kick.SetActive(false);
		player1Mute = player1Background.transform.FindChild("PMute").gameObject;
		player1Mute.SetActive(false);

		player2Background = GameObject.Find("Player2Background");
		player2Kick = player2Background.transform.FindChild("PKick").gameObject;
		player2Kick.SetActive(false);
		player2Mute = player2Background.transform.FindChild("PMute").gameObject;
		player2Mute.SetActive(false);

		player3Background = GameObject.Find("Player3Background");
		player3Kick = player3Background.transform.FindChild("PKick").gameObject;
		player3Kick.SetActive(false);
		player3Mute = player3Background.transform.FindChild("PMute").gameObject;
		player3Mute.SetActive(false);

		player4Background = GameObject.Find("Player4Background");
		player4Kick = player4Background.transform.FindChild("PKick").gameObject;
		player4Kick.SetActive(false);
		player4Mute = player4Background.transform.FindChild("PMute").gameObject;
		player4Mute.SetActive(false);

		returnToMultiplayerLobby = GameObject.Find("ReturnToMultiplayerLobby");
		returnToMultiplayerLobby.SetActive(false);

		gameInformationText = GameObject.Find("Game Information Text").GetComponent<Text>();

		// The click sound is added before each action, so it plays first; runtime UnityEvent
		// listeners are called in the order they were added.
		exit.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		exit.GetComponent<Button>().onClick.AddListener(ExitButton);

		leaveGame.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		leaveGame.GetComponent<Button>().onClick.AddListener(LeaveGame);

		player1Kick.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		// Each lambda captures a fixed row index from 0 to 3, which KickPlayer and MutePlayer use
		// as an index into PhotonNetwork.playerList.
		player1Kick.GetComponent<Button>().onClick.AddListener( () => KickPlayer(0) );

		player1Mute.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		player1Mute.GetComponent<Button>().onClick.AddListener( () => MutePlayer(0) );

		player2Kick.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		player2Kick.GetComponent<Button>().onClick.AddListener( () => KickPlayer(1) );

		player2Mute.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		player2Mute.GetComponent<Button>().onClick.AddListener( () => MutePlayer(1) );

		player3Kick.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		player3Kick.GetComponent<Button>().onClick.AddListener( () => KickPlayer(2) );

		player3Mute.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		player3Mute.GetComponent<Button>().onClick.AddListener( () => MutePlayer(2) );

		player4Kick.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		player4Kick.GetComponent<Button>().onClick.AddListener( () => KickPlayer(3) );

		player4Mute.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		player4Mute.GetComponent<Button>().onClick.AddListener( () => MutePlayer(3) );

		returnToMultiplayerLobby.GetComponent<Button>().onClick.AddListener(gameManager.PlayClickSound);
		returnToMultiplayerLobby.GetComponent<Button>().onClick.AddListener(gameManager.ReturnToMultiplayerLobby);

		// Runs once now so speakers, myRec and the mute labels reflect any voice objects already
		// in the scene.
		FetchSpeakerInformation();

		lobbyView = GameObject.Find("LobbyView");

		gameManager.ingameOptionsController = this;

		lobbyView.SetActive(false);

		// The first call comes after 2 seconds, then every 3 seconds while this component lives;
		// SyncLobbyView returns at once unless the panel is open and the client is in a room.
		InvokeRepeating("SyncLobbyView", 2.0f, 3.0f);
	}

	/// <summary>
	/// Rebuilds speakers so speakers[i] is the PhotonVoiceSpeaker whose PhotonView owner has
	/// playerList[i]'s ID, takes the local one's recorder as myRec, and relabels the mute buttons.
	/// The player list must hold at most four players, because muteButtons is indexed by the same
	/// i.
	/// </summary>
	public void FetchSpeakerInformation() {
		GameObject[] muteButtons = new GameObject[]{player1Mute, player2Mute, player3Mute, player4Mute};

		speakers = new PhotonVoiceSpeaker[PhotonNetwork.playerList.Length];
		PhotonVoiceSpeaker[] allSpk = FindObjectsOfType<PhotonVoiceSpeaker>();
		for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
		{
			int playerID = PhotonNetwork.playerList[i].ID;
			for (int j = 0; j < allSpk.Length; j++)
			{
				// The null checks pass over speakers whose view or owner is not yet set; if
				// several speakers match one player, the last match in allSpk is kept.
				if (allSpk[j] != null && allSpk[j].photonView != null && allSpk[j].photonView.owner != null && allSpk[j].photonView.owner.ID == playerID)
				{
				    // The local player's own speaker is used only to reach its
				    // PhotonVoiceRecorder, and the label shows whether the microphone is
				    // transmitting.
				    if (PhotonNetwork.playerList[i].isLocal && allSpk[j].GetComponent<PhotonView>().isMine)
				    {
				        myRec = allSpk[j].GetComponent<PhotonVoiceRecorder>();
				        speakers[i] = allSpk[j];

				        if (myRec.Transmit) {
				            muteButtons[i].GetComponentInChildren<Text>(true).text = "Mute";
				        } else {
				            muteButtons[i].GetComponentInChildren<Text>(true).text = "Unmute";
				        }
				    }
				    else
				    {
				        speakers[i] = allSpk[j];

				        // A remote speaker with nonzero volume counts as unmuted: its volume is
				        // reset to the saved voiceAudio.txt preference, or 1.0 without it, and spk
				        // plus the owner ID is published as 0. A speaker at 0.4 with a saved 0.8
				        // ends at 0.8. At volume 0 it stays muted and 1 is published.
				        if(speakers[i].GetComponent<AudioSource>().volume != 0) {
				        	float audioVolume = 1.0f;

				        	if(PlayerPrefs.HasKey("voiceAudio.txt")) {
								audioVolume = PlayerPrefs.GetFloat("voiceAudio.txt");
							}

				        	gameManager.SetPlayerProperty("spk" + speakers[i].GetComponent<PhotonView>().owner.ID.ToString(), 0);
				        	speakers[i].GetComponent<AudioSource>().volume = audioVolume;
				        	muteButtons[i].GetComponentInChildren<Text>(true).text = "Mute";
				        } else {
				        	gameManager.SetPlayerProperty("spk" + speakers[i].GetComponent<PhotonView>().owner.ID.ToString(), 1);
				        	speakers[i].GetComponent<AudioSource>().volume = 0;
				        	muteButtons[i].GetComponentInChildren<Text>(true).text = "Unmute";
				        }
				    }
				}
			}
		}
	}

	/// <summary>
	/// This Photon callback redraws the roster at once instead of waiting up to three seconds for
	/// the next scheduled sync.
	/// </summary>
	void OnPhotonPlayerDisconnected(PhotonPlayer player) {
		Debug.Log("IngameOptionsController:: OnPhotonPlayerDisconnected");
		SyncLobbyView();	// Rerender player list
	}

	private void SyncLobbyView() {
		// inUse, an active view and room membership are all required; otherwise nothing is
		// redrawn.
		if(!inUse || !lobbyView.activeSelf || !PhotonNetwork.inRoom) { return; }

		gameInformationText.text = "<color=yellow>Scenario:</color> " + gameManager.ScenarioName(gameManager.gameScenario)+"     <color=yellow>Difficulty:</color> "+gameManager.DifficultyName(gameManager.gameDifficulty);

		GameObject[] playerBackgrounds = new GameObject[]{player1Background, player2Background, player3Background, player4Background};
		GameObject[] kickButtons = new GameObject[]{player1Kick, player2Kick, player3Kick, player4Kick};
		GameObject[] muteButtons = new GameObject[]{player1Mute, player2Mute, player3Mute, player4Mute};

		// Offline play hides the return-to-lobby button. Online, every client sees it, but only
		// the master client can click it.
		if(PhotonNetwork.offlineMode) {
			returnToMultiplayerLobby.SetActive(false);
		} else if(PhotonNetwork.isMasterClient) {
			returnToMultiplayerLobby.SetActive(true);
			returnToMultiplayerLobby.GetComponent<Button>().interactable = true;
		} else {
			returnToMultiplayerLobby.SetActive(true);
			returnToMultiplayerLobby.GetComponent<Button>().interactable = false;
		}

		// This runs on every sync so rows pick up voice objects that appeared since the last call.
		FetchSpeakerInformation();

		for(int i = 0; i < 4; i++) {
			// Rows past the room's player count are hidden; with three players, only row index 3
			// is hidden and the loop moves on.
			if(PhotonNetwork.room.playerCount < (i+1)) {
				playerBackgrounds[i].SetActive(false);
				kickButtons[i].SetActive(false);
				muteButtons[i].SetActive(false);
				continue;
			}

			if(PhotonNetwork.offlineMode) {
				kickButtons[i].SetActive(false);
				muteButtons[i].SetActive(false);
			} else {
				kickButtons[i].SetActive(true);

				// Only the master client can kick, and never itself; other clients see the button
				// disabled.
				if(PhotonNetwork.isMasterClient && !PhotonNetwork.playerList[i].isLocal) {
					kickButtons[i].GetComponent<Button>().interactable = true;
				} else {
					kickButtons[i].GetComponent<Button>().interactable = false;
				}

				muteButtons[i].SetActive(true);
				muteButtons[i].GetComponent<Button>().interactable = true;

				// This repeats FetchSpeakerInformation's label and volume rule for rows whose
				// speaker was found, and is skipped until myRec is known.
				if(myRec != null && speakers != null && speakers[i] != null) {
				    if (PhotonNetwork.playerList[i].isLocal) {
				        if (myRec.Transmit) {
				            muteButtons[i].GetComponentInChildren<Text>().text = "Mute";
				        } else {
				            muteButtons[i].GetComponentInChildren<Text>().text = "Unmute";
				        }
				    }
				    else {
				        if(speakers[i].GetComponent<AudioSource>().volume != 0) {
				        	float audioVolume = 1.0f;

				        	if(PlayerPrefs.HasKey("voiceAudio.txt")) {
								audioVolume = PlayerPrefs.GetFloat("voiceAudio.txt");
							}

				        	gameManager.SetPlayerProperty("spk" + speakers[i].GetComponent<PhotonView>().owner.ID.ToString(), 0);
				        	speakers[i].GetComponent<AudioSource>().volume = audioVolume;
				        	muteButtons[i].GetComponentInChildren<Text>().text = "Mute";
				        } else {
				        	gameManager.SetPlayerProperty("spk" + speakers[i].GetComponent<PhotonView>().owner.ID.ToString(), 1);
				        	speakers[i].GetComponent<AudioSource>().volume = 0;
				        	muteButtons[i].GetComponentInChildren<Text>().text = "Unmute";
				        }
				    }
				}
			}

			GameObject playerHealthBackground = playerBackgrounds[i].transform.FindChild("Player Health Background").gameObject;
			GameObject pVitalSigns 				= playerHealthBackground.transform.FindChild("PVitalSigns").gameObject;
			GameObject pVitalSignsDead 			= playerHealthBackground.transform.FindChild("PVitalSignsDead").gameObject;
			GameObject pHealthText				= playerHealthBackground.transform.FindChild("PHealthText").gameObject;

			// This overload returns -1 for a missing key, and the health check below uses that to
			// skip rows with no published health.
			int chrProperty = GetPlayerProperty(i, "chr");

			int health 	 = GetPlayerProperty(i, "Health");
			int maxHealth = GetPlayerProperty(i, "MaxHealth");
			int poison 	 = GetPlayerProperty(i, "Poison");

			// The local row takes curPlayer's values in place of the published properties.
			if(PhotonNetwork.playerList[i].isLocal) {
				health = curPlayer.health;
				maxHealth = curPlayer.maxHealth;
				poison = curPlayer.poisoned ? 1 : 0;
			} 

			// Status order: a ratio at or below 0 is Dead; otherwise poison shows Poison; then
			// below 0.30 Danger, below 0.50 Caution, below 0.75 Warning, else Fine. For example,
			// 25 of 100 gives 0.25, Danger in red, and 60 of 100 gives 0.60, Warning in yellow. A
			// poisoned player at 10 of 100 still shows Poison.
			if(health != -1 && maxHealth != -1) {
				float healthFloat = (float)health/(float)maxHealth;

				if(healthFloat <= 0f) {
					pVitalSigns.SetActive(false);
					pVitalSignsDead.SetActive(true);
					pVitalSignsDead.GetComponent<Image>().color = new Color32(255, 0, 0, 190);
					pHealthText.GetComponent<Text>().text       = "Dead";
				} else if(poison != 0) {
					pVitalSigns.SetActive(true);
					pVitalSignsDead.SetActive(false);
					pVitalSigns.GetComponent<Image>().color 	= new Color32(255, 32, 240, 190);
					pHealthText.GetComponent<Text>().text 		= "Poison";
				} else if(healthFloat < 0.30f) {
					pVitalSigns.SetActive(true);
					pVitalSignsDead.SetActive(false);
					pVitalSigns.GetComponent<Image>().color 	= new Color32(255, 0, 0, 190);
					pHealthText.GetComponent<Text>().text		= "Danger";
				} else if(healthFloat < 0.50f) {
					pVitalSigns.SetActive(true);
					pVitalSignsDead.SetActive(false);
					pVitalSigns.GetComponent<Image>().color 	= new Color32(255, 162, 0, 190);
					pHealthText.GetComponent<Text>().text		= "Caution";
				} else if(healthFloat < 0.75f) {
					pVitalSigns.SetActive(true);
					pVitalSignsDead.SetActive(false);
					pVitalSigns.GetComponent<Image>().color 	= new Color32(255, 255, 0, 190);
					pHealthText.GetComponent<Text>().text		= "Warning";
				} else {
					pVitalSigns.SetActive(true);
					pVitalSignsDead.SetActive(false);
					pVitalSigns.GetComponent<Image>().color 	= new Color32(0, 255, 0, 190);
					pHealthText.GetComponent<Text>().text		= "Fine";
				}
			}

			// Characters equal to Character.QUIES get six visible slots and all others get four;
			// all eight slots are read, and slots beyond the visible count get a transparent
			// background.
			int numSlots = chrProperty == Character.QUIES ? 6 : 4;

			for(int j = 1; j <= 8; j++) {
				// Property keys are zero-based while UI names are one-based, so j = 1 reads
				// Slot0Name and Slot0Count and fills PSlot1. These generic reads return 0 for a
				// missing key.
				int slotName 	=  GetPlayerProperty<int>(i, "Slot"+(j-1).ToString()+"Name");
				int slotCount	=  GetPlayerProperty<int>(i, "Slot" + (j-1).ToString() +"Count");

				if(slotName == -1 || slotCount == -1) { continue; }

				GameObject pSlot = playerBackgrounds[i].transform.FindChild("PSlot" + j.ToString()).gameObject;

				if(j > numSlots) {
					pSlot.GetComponent<Image>().sprite = gameManager.transparentSprite;
				} else {
					pSlot.GetComponent<Image>().sprite = gameManager.inputFieldBackground;
					pSlot.GetComponent<Image>().color  = new Color32(50, 50, 150, 225);
				}

				// Items.DefaultItem marks an empty slot, so its text is cleared and its icon made
				// transparent. Otherwise the name text is also cleared, the count appears only
				// when ShouldDisplayItemCount allows it, and NameToSprite supplies the icon.
				if(slotName == Items.DefaultItem) {
					pSlot.transform.Find("PSlot" + j.ToString()+"Name").gameObject.GetComponent<Text>().text   = string.Empty;
					pSlot.transform.Find("PSlot" + j.ToString()+"Count").gameObject.GetComponent<Text>().text  = string.Empty;
					pSlot.transform.Find("PSlot" + j.ToString()+"Image").gameObject.GetComponent<Image>().sprite = gameManager.transparentSprite;
				} else {
					pSlot.transform.Find("PSlot" + j.ToString()+"Name").GetComponent<Text>().text   = string.Empty;

					if(gameManager.ShouldDisplayItemCount(slotName)) {
						pSlot.transform.Find("PSlot" + j.ToString()+"Count").GetComponent<Text>().text  = slotCount.ToString();
					} else {
						pSlot.transform.Find("PSlot" + j.ToString()+"Count").gameObject.GetComponent<Text>().text  = string.Empty;
					}

					pSlot.transform.Find("PSlot" + j.ToString()+"Image").GetComponent<Image>().sprite = gameManager.NameToSprite(slotName);
				}
			}

			// Host icon next to player who is master client
			string hostIcon = string.Empty;

			if(PhotonNetwork.playerList[i].isMasterClient) {
				hostIcon = "<color=green>*</color>";
			}

			// Online, the colour comes from the room property keyed by the player's ID plus "SP":
			// 0 red, 1 blue, 2 green, 3 magenta, anything else yellow. The value is unboxed
			// straight to int, so the key must exist for every listed player. Offline keeps
			// magenta.
			string playerColor = "magenta";

			if(!PhotonNetwork.offlineMode) {
				int pSkin = (int)PhotonNetwork.room.customProperties[PhotonNetwork.playerList[i].ID + "SP"];

				if(pSkin == 0) {
					playerColor = "red";
				} else if(pSkin == 1) {
					playerColor = "blue";
				} else if(pSkin == 2) {
					playerColor = "green";
				} else if(pSkin == 3) {
					playerColor = "magenta";
				} else {
					playerColor = "yellow";
				}
			}

			// The local row reads chr from PhotonNetwork.player. Offline it shows only the
			// character name; online it adds colour, the host marker and the player's name in
			// yellow. Remote rows read chr from playerList[i].
			if(PhotonNetwork.playerList[i].isLocal) {
				if(PhotonNetwork.offlineMode) {
					playerBackgrounds[i].transform.Find("PlayerNameText").gameObject.GetComponent<Text>().text = gameManager.CharacterName(GetPlayerProperty<int>("chr"));
				} else {
					playerBackgrounds[i].transform.Find("PlayerNameText").gameObject.GetComponent<Text>().text = "<color="+playerColor+">"+gameManager.CharacterName(GetPlayerProperty<int>("chr")) + "</color>\n" + hostIcon + "<Color=yellow>" + PhotonNetwork.playerList[i].name+"</color>";
				}
			} else {
				playerBackgrounds[i].transform.Find("PlayerNameText").gameObject.GetComponent<Text>().text = "<color="+playerColor+">"+gameManager.CharacterName(GetPlayerProperty<int>(i, "chr")) + "</color>\n"+ hostIcon +PhotonNetwork.playerList[i].name;
			}
		}
	}

	/// <summary>
	/// Copies each Player's data into players in search order and stops at the first one marked
	/// mainPlayer, which becomes curPlayer; later entries keep their previous values.
	/// </summary>
	private void FindPlayers() {
		playerScripts = FindObjectsOfType(typeof(Player)) as Player[];

		for(int i = 0; i < playerScripts.Length; i++) {
			players[i] = playerScripts[i].player;
			if(playerScripts[i].player.mainPlayer) {
				curPlayer = playerScripts[i].player;
				break;
			}
		}
	}

	/// <summary>
	/// inUse is set before SyncLobbyView, which would otherwise return early. Afterwards the exit
	/// button gets the EventSystem selection for keyboard or gamepad navigation.
	/// </summary>
	public void Enable() {
		curPlayer.blockPlayerAction = true;
		lobbyView.SetActive(true);
		inUse = true;
		SyncLobbyView();

		if(exit) {
			EventSystem.current.SetSelectedGameObject(exit);
		}
	}

	/// <summary>
	/// Moves selection to the leave button and hides the panel. Clearing inUse stops the scheduled
	/// syncs from drawing; player actions are then released and GameManager resumes the game.
	/// </summary>
	public void ExitButton() {
		if(leaveGame) {
			EventSystem.current.SetSelectedGameObject(leaveGame);
		}

		lobbyView.SetActive(false);
		inUse = false;
		curPlayer.blockPlayerAction = false;
		gameManager.ResumeGame();
	}

	public void LeaveGame() {
		// The flag is set on GameManager before the return to the main menu starts.
		gameManager.reconnectOnDisconnect = true;
		gameManager.ReturnToMainMenu(true);
	}

	private void OnMasterClientSwitched(PhotonPlayer newMaster) {
		Debug.Log("Inside OnMasterClientSwitched in IngameOptionsController");
		// When the host changes, the local voice recorder is recreated.
		RestartRecorder();
	}

	/// <summary>
	/// Locates the current recorder through FetchSpeakerInformation, stops it and network-destroys
	/// its object, then network-instantiates PhotonVoicePrefab. The microphone state is restored
	/// from mtr: a value of 1 means muted, so Transmit becomes false, and 0 or a missing key gives
	/// true.
	/// </summary>
	public void RestartRecorder()
	{
		Debug.Log("Restarting recorders!");
		FetchSpeakerInformation();                

	    // If we had already an instance, destory that first, so there is no conflict.
	    bool curTransmit = true;    

	    if (myRec != null)
	    {
	    	Debug.Log("<color=green>Deleting my photon voice instance</color>");
	        myRec.Transmit = false;                
	        PhotonNetwork.Destroy(myRec.gameObject);                
	    }
	    
	    curTransmit = !(gameManager.GetPlayerProperty<int>("mtr") == 1);

	    Debug.Log("Instantiating Photon Voice");

	    myRec = PhotonNetwork.Instantiate("PhotonVoicePrefab", Vector3.zero, Quaternion.identity, 0).GetComponent<PhotonVoiceRecorder>();        
	    
	    Debug.Log("Made my new voice object. Setting Trasmit to the previous value of: "+curTransmit);

	    myRec.Transmit = curTransmit;
	    myRec.toTransmit = curTransmit;
	}

	/// <summary>
	/// Refreshes speakers, then toggles voice for one row. For the local row it flips
	/// myRec.Transmit and publishes mtr (0 transmitting, 1 muted), which RestartRecorder later
	/// reads back. For a remote row it switches the AudioSource between 0 and the saved voice
	/// volume and publishes spk plus the owner ID as 1 or 0. Rows out of range or with no speaker
	/// do nothing.
	/// </summary>
	public void MutePlayer(int player) {
		GameObject[] muteButtons = new GameObject[]{player1Mute, player2Mute, player3Mute, player4Mute};

		FetchSpeakerInformation();

		if(player >= 0 && player < PhotonNetwork.playerList.Length) {
			if(speakers[player] == null) { return; }

			if(PhotonNetwork.playerList[player].isLocal) {
				myRec.Transmit = !myRec.Transmit;

				if(myRec.Transmit) {
					gameManager.SetPlayerProperty("mtr", 0);
					muteButtons[player].GetComponentInChildren<Text>().text = "Mute";
				} else {
					gameManager.SetPlayerProperty("mtr", 1);
					muteButtons[player].GetComponentInChildren<Text>().text = "Unmute";
				}

				Debug.Log("My own muted microphone state changed to: " + myRec.Transmit);
				return;
			}

			if(speakers[player].GetComponent<AudioSource>().volume != 0) {
				gameManager.SetPlayerProperty("spk" + speakers[player].GetComponent<PhotonView>().owner.ID.ToString(), 1);
				speakers[player].GetComponent<AudioSource>().volume = 0;
				muteButtons[player].GetComponentInChildren<Text>().text = "Unmute";
				Debug.Log("Player " + player + " is muted");
			} else {
				gameManager.SetPlayerProperty("spk" + speakers[player].GetComponent<PhotonView>().owner.ID.ToString(), 0);

				float audioVolume = 1.0f;

				if(PlayerPrefs.HasKey("voiceAudio.txt")) {
					audioVolume = PlayerPrefs.GetFloat("voiceAudio.txt");
				}

				speakers[player].GetComponent<AudioSource>().volume = audioVolume;
				muteButtons[player].GetComponentInChildren<Text>().text = "Mute";
				Debug.Log("Player " + player + " is unmuted");
			}
		}
	}

	/// <summary>
	/// Only the master client acts, and never on its own row. The KickPlayer RPC goes through
	/// GameManager's PhotonView to that single player, then focus returns to the exit button.
	/// </summary>
	public void KickPlayer(int player) {
		if(!PhotonNetwork.isMasterClient) { return; }

		if(player >= 0 && player < PhotonNetwork.playerList.Length && !PhotonNetwork.playerList[player].isLocal) {
			gameManager.photonView.RPC("KickPlayer", PhotonNetwork.playerList[player]);

			if(exit) {
				EventSystem.current.SetSelectedGameObject(exit);
			}
		}
	}


	/// <summary>
	/// Reads an int property of playerList[pNum] and returns -1 when the key is absent; a present
	/// key holding a non-int throws on the cast.
	/// </summary>
	public int GetPlayerProperty(int pNum, string key) {
		if(!PhotonNetwork.playerList[pNum].customProperties.ContainsKey(key)) { return -1; }

		return (int)PhotonNetwork.playerList[pNum].customProperties[key];
	}

	/// <summary>
	/// Reads from the local player and returns default(T), which is 0 for int, when the key is
	/// absent.
	/// </summary>
	public T GetPlayerProperty<T>(string key) {
		if(!PhotonNetwork.player.customProperties.ContainsKey(key)) { return default(T); }

		return (T)PhotonNetwork.player.customProperties[key];
	}

	/// <summary>
	/// Works like the non-generic overload, but a missing key gives default(T) instead of -1, so an
	/// int reads as 0.
	/// </summary>
	public T GetPlayerProperty<T>(int pNum, string key) {
		if(!PhotonNetwork.playerList[pNum].customProperties.ContainsKey(key)) { return default(T); }

		return (T)PhotonNetwork.playerList[pNum].customProperties[key];
	}
}
