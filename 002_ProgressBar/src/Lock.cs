/*
 * Holds one keypad lock's code and unlock rewards, and exposes RPCs that LockController calls on
 * its PhotonView. These cover contention while a player has the keypad open, deactivation,
 * activation of listed objects and master-side destruction of listed networked objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Lock : MonoBehaviour {
	public PhotonView photonView;
	public int difficulty = Difficulty.INVALID;
	public string keycode = "00000";
	public GameObject[] activateOnSuccess;
	public GameObject[] destroyOnSuccess;
	public InventoryItem[] itemsOnSuccess;
	public bool underContention = false;
	public int underContentionOwner = -1;
	public string objectiveOnUnlock = string.Empty;
	public bool alreadyUnlocked = false;
	public AudioClip unlockSFX;


	void Start() {
	}

	void Update() {
	}
		
	#region PHOTON RPCs
	[PunRPC]
	public void SetContention(bool state, int ownerId) {
		underContention = state;
		underContentionOwner = ownerId;
	}

	[PunRPC]
	void SetUnlocked() {
		alreadyUnlocked = true;
	}

	[PunRPC]
	public void DeactivateLock() {
		this.gameObject.tag = "Unlock";
		// Retagged and moved to the Wall layer. Turning off looping lets the particle system
		// finish its current cycle and then stop.
		this.gameObject.layer = LayerMask.NameToLayer("Wall");
		SetUnlocked ();

		// Stop particle emission
		if (this.GetComponent<ParticleSystem> ()) {
			this.GetComponent<ParticleSystem> ().loop = false;
		}
	}

	[PunRPC]
	public void DestroyGO(int photonViewID) {
		PhotonView objectView = PhotonView.Find (photonViewID);
		// Only views that belong to destroyOnSuccess are destroyed, so an RPC carrying any other
		// view ID does nothing.
		if (objectView != null && IsDestroyOnSuccessTarget (objectView)) {
			PhotonNetwork.Destroy (objectView);
		}
	}

	private bool IsDestroyOnSuccessTarget(PhotonView view) {
		if (destroyOnSuccess == null) {
			return false;
		}
		for (int i = 0; i < destroyOnSuccess.Length; i++) {
			if (destroyOnSuccess [i] != null && destroyOnSuccess [i] == view.gameObject) {
				return true;
			}
		}
		return false;
	}

	[PunRPC]
	public void ActivateGO() {
		for (int i = 0; i < activateOnSuccess.Length; i++) {
			activateOnSuccess [i].SetActive (true);
		}
	}
	#endregion
}
