/*
 * Shows in a UI Text the names of room players who are currently talking over Photon Voice, each
 * wrapped in a rich-text colour tag picked from that player's team number in the room's custom
 * properties. FetchSpeakerInformation builds a speaker array parallel to PhotonNetwork.playerList
 * by matching each player ID to a speaker's PhotonView owner, and keeps the local recorder. Update
 * refetches this every frame before rebuilding the text. Disconnect and master-switch callbacks
 * also refetch.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayersSpeaking : Photon.PunBehaviour
{
	private Text text;

	private PhotonVoiceRecorder myRec;
	private PhotonVoiceSpeaker[] speakers;

	private void Start()
	{
		if (!PhotonNetwork.connected || PhotonNetwork.offlineMode)
		{
			this.gameObject.SetActive(false);
			return;
		}

		text = GetComponent<Text>();
		text.text = string.Empty;

		FetchSpeakerInformation();
	}

	public void FetchSpeakerInformation()
	{
		// Slot i belongs to playerList[i]; a player with no matching speaker keeps a null slot,
		// which Update skips.
		speakers = new PhotonVoiceSpeaker[PhotonNetwork.playerList.Length];
		PhotonVoiceSpeaker[] allSpeakers = FindObjectsOfType<PhotonVoiceSpeaker>();
		for(int i = 0; i < PhotonNetwork.playerList.Length; ++i)
		{
			int id = PhotonNetwork.playerList[i].ID;
			foreach(PhotonVoiceSpeaker pvs in allSpeakers)
			{
				if(pvs != null && pvs.photonView != null  && pvs.photonView.owner != null && pvs.photonView.owner.ID == id)
				{
					// myRec is only set from the local player's own view; until then Update keeps
					// refetching and draws nothing.
					if(PhotonNetwork.playerList[i].isLocal == true && pvs.GetComponent<PhotonView>().isMine == true)
					{
						myRec = pvs.GetComponent<PhotonVoiceRecorder>();
						speakers[i] = pvs;
					}
					else
					{
						speakers[i] = pvs;
					}
				}
			}
		}
	}

	private void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		Debug.Log("PlayerSpeaking :: OnPhotonPlayerDisconnected" );
		FetchSpeakerInformation();
	}

	private void Update()
	{
        if (!PhotonNetwork.connected || PhotonNetwork.offlineMode)
		{
			return;
		}

		if (myRec == null)
		{
			Debug.Log("Myrec isn't set. Trying to fetch.");
			FetchSpeakerInformation();
			return;
		}

		if (speakers == null || speakers.Length <= 0)
		{
			Debug.Log ("Speakers not set. Trying to fetch.");
			FetchSpeakerInformation();
			return;
		}

		FetchSpeakerInformation();

		text.text = string.Empty;

		string colour = "yellow";

		for(int i = 0; i < PhotonNetwork.playerList.Length; ++i)
		{
			// The key is the player ID plus "SP", so ID 3 reads "3SP"; a missing key unboxes null
			// and throws.
			int teamNr = (int)PhotonNetwork.room.customProperties[PhotonNetwork.playerList[i].ID + "SP"];

			if(teamNr == 0)
			{
				colour = "red";
			}
			else if(teamNr == 1)
			{
				colour = "blue";
			}
			else if(teamNr == 2)
			{
				colour = "green";
			}
			else if(teamNr == 3)
			{
				colour = "magenta";
			}
			else
			{
				colour = "yellow";
			}

			if(PhotonNetwork.playerList[i].isLocal)
			{
				if(myRec.IsTransmitting)
				{
					text.text += "<color=" + colour + ">";
					text.text += PhotonNetwork.playerList[i].name;
					text.text += "</color>\n";
				}
			}
			else
			{
				if(speakers[i] == null)
				{
					continue;
				}

				// A speaker with volume 0 counts as muted and is left out even while playing.
				if(speakers[i].GetComponent<AudioSource>().volume != 0 && speakers[i].IsPlaying == true)
				{
					text.text += "<color=" + colour + ">";
					text.text += PhotonNetwork.playerList[i].name;
					text.text += "</color>\n";
				}
			}
		}
	}

	private void OnMasterClientSwitched(PhotonPlayer newMaster)
	{
		Debug.Log ("Inside OnMasterClientSwitched in PlayerSpeaking");
		FetchSpeakerInformation();
	}
}
