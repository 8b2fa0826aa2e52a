/*
 * Holds the inventory item that a networked pickup represents, plus lock-style fields for player
 * minimum, difficulty and contention owner. Awake builds the item from the inspector values.
 * Photon RPCs then keep its count and contention in step across clients, and when online, removal
 * goes through the master client.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Item : MonoBehaviour {
	public PhotonView photonView;
	public bool cullExempt = false;

	// Item state
	public InventoryItem item;
	public int startupItemType = Items.DefaultItem;
	public int startupItemAmount;

	// Lock state
	public int minPlayers = 1;
	public int difficulty = Difficulty.INVALID;
	public bool underContention = false;
	public int underContentionOwner = -1;
	public string objectiveOnPickup = string.Empty;


	void Awake() {
		UpdateInternalState(new InventoryItem(this.startupItemType, this.startupItemAmount));

		if (photonView != null) {
			if (photonView.instantiationData != null && photonView.instantiationData.Length > 0) {
				// Spawn data, when given, overrides the inspector amount. Its first element must
				// be a boxed int, or the cast throws.
				item.count = (int)photonView.instantiationData [0];
			}
		}

		// Clamped to the range 1 to 4, so 0 becomes 1 and 6 becomes 4.
		if (minPlayers <= 0) {
			minPlayers = 1;
		} else if (minPlayers > 4) {
			minPlayers = 4;
		}
	}

	public void UpdateInternalState(InventoryItem state) {
		this.item = state;
	}

	public void NotifyDestroyMe() {
		if (PhotonNetwork.offlineMode) {
			Destroy (gameObject);
		} else {
			// Emptied locally at once so the item reads as nothing while the master client's
			// destroy is still on its way.
			item.name = Items.DefaultItem;
			item.count = 0;
			photonView.RPC ("DestroyMe", PhotonTargets.MasterClient);
		}
	}

	#region PHOTON RPCs
	[PunRPC]
	public void SetContention(bool state, int ownerId, bool sendNetwork = false) {
		this.underContention = state;
		this.underContentionOwner = ownerId;

		if (!PhotonNetwork.offlineMode && sendNetwork) {
			// Relayed with sendNetwork false so receivers don't rebroadcast.
			photonView.RPC ("SetContention", PhotonTargets.Others, new object[]{ state, ownerId, false});
		}
	}

	[PunRPC]
	public void SetCount(int count, bool sendNetwork = false) {
		Debug.Log ("Updating count on " + item.name + " to " + count);
		this.item.count = count;

		if (!PhotonNetwork.offlineMode && sendNetwork) {
			photonView.RPC ("SetCount", PhotonTargets.Others, new object[]{count, false});
		}
	}

	[PunRPC]
	void DestroyMe() {
		if (photonView.isMine) {
			PhotonNetwork.Destroy (gameObject);
		}
	}
	#endregion
}
