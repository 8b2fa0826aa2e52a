/*
 * Models a lockable door whose unlockReqs hold item ids, each paired by index with a flag in
 * unlockReqsMet. TryItem marks a matching unmet slot through UUR, which also relays the change to
 * other clients, and TryUnlock opens the door when every flag is set, when lock picking is
 * allowed, or when the list is null or empty. Unlock then sends RPCs for victory, objective text
 * and activation, and has the listed objects and the door itself destroyed, through the master
 * client when online. Start must build unlockReqsMet before items are tried.
 */
using UnityEngine;
using DordaLorCommon;

public class Door : MonoBehaviour {
    public PhotonView photonView;
    private GameManager gameManager;
    public int[] unlockReqs;
    public bool lockPickable;
    public GameObject[] activateOnSuccess;
    public GameObject[] destroyOnUnlock;
    public bool[] unlockReqsMet;
    public bool victory;
    public int difficulty = Difficulty.INVALID;
    public string interactText = string.Empty;
    public string unlockText = string.Empty;
    public bool consumeItem = true;

    public bool shouldDestroySelf = true;

    public string objectiveOnUnlock = string.Empty;

	// Use this for initialization
	void Start () {
        gameManager = FindObjectOfType(typeof(GameManager)) as GameManager;

        // If we didn't make a set of keys to unlock this door, add them here!
        if(unlockReqs != null)
        {
            // Replaces any inspector value so its length always matches unlockReqs and index i
            // pairs the two arrays.
            unlockReqsMet = new bool[unlockReqs.Length];
            for (int i = 0; i < unlockReqsMet.Length; i++)
            {
                unlockReqsMet[i] = false;
            }
        }
    }

    /// <summary>
    /// UUR calls this without arguments, so lock picking never counts when a flag changes.
    /// </summary>
    public bool TryUnlock(bool playerCanPickLocks = false) {
        
        // Unlock the door!
        if (unlockReqs == null || unlockReqsMet == null)
        {
            Debug.Log("The door requirements were null. Unlocking just to be safe");
            Unlock();
            return true;
        }

        // Are we intentionally leaving the door unlocked? Do nothing!
        if(unlockReqs.Length == 0)
        {
            Debug.Log("This door was intentionally left unlocked");
            Unlock();
            return true;
        }

        // Unlock the door
        if (playerCanPickLocks && lockPickable)
        {
            // Success
            Unlock();
            return true;
        }
        else
        {
            // Every flag must be true; for example reqs [3, 7] with flags [true, false] returns
            // false and leaves the door shut.
            for (int i = 0; i < unlockReqsMet.Length; i++)
            {
                if (unlockReqsMet[i] == false)
                {
                    return false;
                }
            }
            // Success
            Unlock();
            return true;
        }
    }

    private void Unlock()
    {
        // Do we win the game?
        if (victory)
        {
            gameManager.photonView.RPC("Victory", PhotonTargets.All);
        }

        // Update objective text
        if(objectiveOnUnlock != null && objectiveOnUnlock != string.Empty && gameManager.objectiveText.text != objectiveOnUnlock)
        {
            gameManager.photonView.RPC("UpdateObjectiveText", PhotonTargets.All, objectiveOnUnlock);
        }

        // Activate Objects
        if(activateOnSuccess != null && activateOnSuccess.Length > 0)
        {
            // Send RPC to all players from here
            photonView.RPC("ActivateGO", PhotonTargets.All);
        }

        if (destroyOnUnlock != null && destroyOnUnlock.Length > 0)
        {
            for (int i = 0; i < destroyOnUnlock.Length; i++)
            {
                if (destroyOnUnlock[i] == null)
                    continue; // Already destroyed

                // This local shadows the door's own photonView field, which is why the call below
                // uses this.photonView.
                PhotonView photonView = destroyOnUnlock[i].GetComponent<PhotonView>();
                if (photonView != null)
                {
                    // Entries without a PhotonView are skipped; offline the destroy runs directly,
                    // online the master client is asked to do it.
                    if (PhotonNetwork.offlineMode)
                    {
                        DestroyGO(photonView.viewID);
                    }
                    else
                    {
                        this.photonView.RPC("DestroyGO", PhotonTargets.MasterClient, photonView.viewID);
                    }
                }
            }
        }

        // Destroy the Door!
        if (shouldDestroySelf)
        {
            if (PhotonNetwork.offlineMode)
            {
                Destroy(this.gameObject);
            }
            else
            {
                // DestroyMe only acts where the door's view is owned, so a non-owning master
                // client does nothing.
                photonView.RPC("DestroyMe", PhotonTargets.MasterClient);
            }
        }
    }

    /// <summary>
    /// Marks only the first unmet slot with this id, so an id listed twice needs the item used
    /// twice; returns true when a slot was filled.
    /// </summary>
    public bool TryItem(int item) {
        if (unlockReqs == null || unlockReqsMet == null)
            return false;

        for(int i = 0; i < unlockReqs.Length; i++) {
            if(unlockReqs[i] == item && unlockReqsMet[i] == false){
                UUR(i, true, true);
                return true;
            }
        }

        return false;
    }

    [PunRPC]
    private void UUR(int id, bool state, bool sendNetwork = false){
        if (unlockReqs == null || unlockReqsMet == null)
            return;

        // Guards indexes that arrive from other clients before writing.
        if (id < 0 || id >= unlockReqsMet.Length)
            return;

        unlockReqsMet[id] = state;

        // Relays to others only when the door stayed locked; remote copies get sendNetwork false
        // so they do not echo the change back.
        if (!TryUnlock() && sendNetwork)
        {
            photonView.RPC("UUR", PhotonTargets.Others, id, state, false);
        }
    }

    [PunRPC]
    private void DestroyMe()
    {
        if (photonView.isMine)
        {
            // Destroy the Door!
            PhotonNetwork.Destroy(this.gameObject);
        }
    }

    [PunRPC]
    public void DestroyGO(int photonViewID)
    {
        // A view that is already gone gives null, so nothing happens.
        PhotonView objectView = PhotonView.Find(photonViewID);
        if (objectView != null)
        {
            PhotonNetwork.Destroy(objectView);
        }
    }

    [PunRPC]
    public void ActivateGO()
    {
        for (int i = 0; i < activateOnSuccess.Length; i++)
        {
            activateOnSuccess[i].SetActive(true);
        }
    }
}
