/*
 * Keeps a text label upright and offset above its parent each frame, and puts its mesh on a set
 * sorting layer at Awake. With updateTextToPlayerName set in an online room, it shows the owner's
 * name in yellow for remote players and hides itself otherwise.
 */
using UnityEngine;
#pragma warning disable 618

public class SLE : MonoBehaviour
{
    public float xOffset;
    public bool updateTextToPlayerName;
    public string SortingLayerName = "Foreground";
    public int SortingOrder = 3;
    public float yOffset = 0.3f;

    private void Awake()
    {
        if (gameObject.GetComponent<MeshRenderer>() != null)
        {
            gameObject.GetComponent<MeshRenderer>().sortingLayerName = SortingLayerName;
            gameObject.GetComponent<MeshRenderer>().sortingOrder = SortingOrder;
        }
    }

    private void Start()
    {
        // Offline or outside a room, the label keeps its text and stays active.
        if (updateTextToPlayerName && PhotonNetwork.connected && PhotonNetwork.inRoom && !PhotonNetwork.offlineMode)
        {
            var view = transform.parent.GetComponent<PhotonView>();
            if (view != null && !view.isMine)
                gameObject.GetComponent<TextMesh>().text = "<color=yellow>" + view.owner.name + "</color>";
            else
                gameObject.SetActive(false);
        }
    }

    private void LateUpdate()
    {
        transform.rotation = Quaternion.identity;

        transform.position = new Vector3(transform.parent.transform.position.x + xOffset,
            transform.parent.transform.position.y + yOffset, transform.parent.transform.position.z);
    }
}
