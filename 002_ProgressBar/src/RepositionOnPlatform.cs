/*
 * Moves a UI element to a platform-specific local position when the object wakes. Fields for
 * Steam, Windows Store and Xbox each hold a position and navigation neighbours, but Awake acts
 * only on the Steam flag.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class RepositionOnPlatform : MonoBehaviour {

    // Steam
    public bool steam;
    public float steamX;
    public float steamY;
    public Selectable steamNavUp;
    public Selectable steamNavDown;
    public Selectable steamNavLeft;
    public Selectable steamNavRight;

    // Windows store
    public bool windowsStore;
    public float windowsStoreX;
    public float windowsStoreY;
    public Selectable windowsStoreNavUp;
    public Selectable windowsStoreNavDown;
    public Selectable windowsStoreNavLeft;
    public Selectable windowsStoreNavRight;


    // Xbox
    public bool xbox;
    public float xboxX;
    public float xboxY;
    public Selectable xboxNavUp;
    public Selectable xboxNavDown;
    public Selectable xboxNavLeft;
    public Selectable xboxNavRight;

    // Use this for initialization
    void Awake ()
    {
        Button button = GetComponent<Button>();
        Slider slider = GetComponent<Slider>();

        if (steam)
        {
            // Only x and y are replaced; z is kept as it was.
            transform.localPosition = new Vector3(steamX, steamY, transform.localPosition.z);            
        }
    }
}
