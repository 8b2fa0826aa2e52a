// Stand-in for Steamworks.NET's SteamManager script: one object kept across scenes whose Update runs the
// Steam callbacks. The stand-in's Steam client is running and signed in, so Initialized is true.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    internal static SteamManager s_Instance;
    // The tests may stop the Steam client, as when the user has not started it.
    internal static bool s_ClientDown;

    public static bool Initialized
    {
        get
        {
            if (s_ClientDown) return false;
            if (s_Instance == null) s_Instance = new GameObject("SteamManager").AddComponent<SteamManager>();
            return true;
        }
    }

    void Awake()
    {
        if (s_Instance != null && s_Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        s_Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update() { Steamworks.SteamAPI.RunCallbacks(); }
}
