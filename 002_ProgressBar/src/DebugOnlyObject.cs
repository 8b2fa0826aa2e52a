/*
 * In non-debug builds, removes its own GameObject at Start, through PhotonNetwork.Destroy when it
 * has a PhotonView, otherwise with a local Destroy.
 */
using UnityEngine;

public class DebugOnlyObject : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    if(!Debug.isDebugBuild)
        {
            PhotonView photonView = GetComponent<PhotonView>();
            if(photonView)
            {
                PhotonNetwork.Destroy(this.gameObject);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
	}
}
