// Stand-in for Steamworks.NET's SteamManager script: one object kept across scenes whose Update runs the
// Steam callbacks. The stand-in's Steam client is running and signed in, so Initialized is true.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    internal static SteamManager s_Instance;

    public static bool Initialized
    {
        get
        {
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
