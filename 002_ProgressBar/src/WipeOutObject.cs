/*
 * Destroys its own GameObject when the DeleteMe RPC reaches it.
 */
using UnityEngine;

public class WipeOutObject: MonoBehaviour
{
	public PhotonView photonView;

	[PunRPC]
	public void DeleteMe()
	{
		Debug.Log("Deleting me in WipeMeOut");
		Destroy(gameObject);
	}
}
