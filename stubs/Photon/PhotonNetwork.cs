// Stand-in for Photon PUN classic (PhotonNetwork, NetworkingPeer and their enums): the client of an in-process
// server. Offline mode makes a local room at once; online calls go to the server held here (see PhotonServer)
// and their callbacks come on later frames, sent by name to every script as Unity's SendMessage does.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Object = UnityEngine.Object;

public enum CloudRegionCode { asia, au, cae, eu, jp, sa, us, usw, none }

public enum DisconnectCause { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, AllViaServer }

public class NetworkingPeer
{
    public CloudRegionCode CloudRegion { get; internal set; } = CloudRegionCode.none;

    // Closes the connection on the client side at once: no callback follows.
    public void StopThread() { PhotonNetwork.Abort(); }
}

public static class PhotonNetwork
{
    enum Net { Off, Connecting, Busy, Master, Lobby, Room }

    static Net s_Net;
    static bool s_Offline;
    static Room s_Room;
    static PhotonPlayer s_Player = new PhotonPlayer(true, -1, "");
    static CloudRegionCode s_BestRegion = CloudRegionCode.none;
    static float s_NextSerialize;
    static readonly List<KeyValuePair<int, Action>> s_Queue = new List<KeyValuePair<int, Action>>();
    static readonly Dictionary<int, int> s_LastViewId = new Dictionary<int, int>();
    internal static readonly List<Room> s_Rooms = new List<Room>();
    internal static PhotonVoiceSettings s_Voice;

    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();
    public static bool isMessageQueueRunning = true;
    public static bool automaticallySyncScene;

    static PhotonNetwork() { Host.Resetting += Reset; }

    static void Reset()
    {
        s_Net = Net.Off;
        s_Offline = false;
        s_Room = null;
        s_Player = new PhotonPlayer(true, -1, "");
        s_BestRegion = CloudRegionCode.none;
        s_NextSerialize = 0f;
        s_Queue.Clear();
        s_LastViewId.Clear();
        s_Rooms.Clear();
        s_Voice = null;
        networkingPeer.CloudRegion = CloudRegionCode.none;
        isMessageQueueRunning = true;
        automaticallySyncScene = false;
    }

    public static bool offlineMode
    {
        get { return s_Offline; }
        set
        {
            if (value == s_Offline) return;
            if (value && s_Net != Net.Off)
            {
                Debug.LogError("Offline mode can't start while connected to the server.");
                return;
            }
            s_Offline = value;
            s_Room = null;
            s_Player.m_Id = value ? 1 : -1;
            if (value) Send("OnConnectedToMaster");
        }
    }

    public static bool connected { get { return s_Offline || s_Net >= Net.Busy; } }
    public static bool connecting { get { return s_Net == Net.Connecting; } }
    public static bool insideLobby { get { return !s_Offline && s_Net == Net.Lobby; } }
    public static bool inRoom { get { return s_Room != null; } }
    public static Room room { get { return s_Room; } }
    public static PhotonPlayer player { get { return s_Player; } }
    public static bool isMasterClient { get { return s_Offline || s_Room != null && s_Room.m_Master == s_Player.ID; } }
    public static PhotonPlayer[] playerList { get { return s_Room != null ? s_Room.m_Players.ToArray() : new[] { s_Player }; } }
    public static PhotonPlayer[] otherPlayers { get { return playerList.Where(p => !p.isLocal).ToArray(); } }
    static bool online { get { return !s_Offline && s_Net >= Net.Busy; } }
    public static int countOfRooms { get { return online ? s_Rooms.Count : 0; } }
    public static int countOfPlayersInRooms { get { return online ? s_Rooms.Sum(r => r.playerCount) : 0; } }
    public static int countOfPlayers { get { return countOfPlayersInRooms + (online && s_Room == null ? 1 : 0); } }

    // ---- connection ----

    public static bool OverrideBestCloudServer(CloudRegionCode region)
    {
        s_BestRegion = region;
        return true;
    }

    public static bool ConnectToBestCloudServer(string gameVersion)
    {
        if (s_Offline || s_Net != Net.Off)
        {
            Debug.LogWarning("ConnectToBestCloudServer: only allowed when disconnected and not in offline mode.");
            return false;
        }
        s_Net = Net.Connecting;
        networkingPeer.CloudRegion = s_BestRegion != CloudRegionCode.none ? s_BestRegion : CloudRegionCode.eu;
        Later(() =>
        {
            Send("OnConnectedToPhoton");
            Later(ToMaster);
        });
        return true;
    }

    static void ToMaster()
    {
        s_Net = Net.Master;
        Send("OnConnectedToMaster");
        Later(() =>
        {
            s_Net = Net.Lobby;
            Send("OnJoinedLobby");
            Send("OnReceivedRoomListUpdate");
        });
    }

    public static void Disconnect()
    {
        if (s_Offline)
        {
            s_Offline = false;
            s_Room = null;
            s_Player.m_Id = -1;
            Send("OnDisconnectedFromPhoton");
            return;
        }
        if (s_Net == Net.Off) return;
        Abort();
        Later(() => Send("OnDisconnectedFromPhoton"));
    }

    internal static void Abort()
    {
        Depart();
        s_Net = Net.Off;
        s_Queue.Clear();
    }

    // The local player leaves the server's room.
    static void Depart()
    {
        if (s_Room != null && !s_Offline) s_Room.Leave(s_Player);
        s_Room = null;
        s_Player.m_Id = -1;
    }

    // ---- rooms ----

    public static RoomInfo[] GetRoomList()
    {
        return insideLobby ? s_Rooms.Where(r => r.visible).Select(r => r.Listing()).ToArray() : new RoomInfo[0];
    }

    public static bool CreateRoom(string roomName) { return CreateRoom(roomName, null, null); }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (s_Offline) return EnterOffline(roomName, roomOptions);
        if (!Ready("CreateRoom")) return false;
        Net back = s_Net;
        s_Net = Net.Busy;
        Later(() =>
        {
            string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
            if (s_Rooms.Any(r => r.name == name))
            {
                s_Net = back;
                Send("OnPhotonCreateRoomFailed", (object)Fail(32766, "A game with the specified id already exists."));
                return;
            }
            var created = new Room(name, roomOptions);
            s_Rooms.Add(created);
            Enter(created, true);
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (s_Offline) return EnterOffline(roomName, null);
        if (string.IsNullOrEmpty(roomName))
        {
            Debug.LogError("JoinRoom: a room name is needed.");
            return false;
        }
        if (!Ready("JoinRoom")) return false;
        Net back = s_Net;
        s_Net = Net.Busy;
        Later(() =>
        {
            Room r = s_Rooms.FirstOrDefault(x => x.name == roomName);
            object[] fail = r == null ? Fail(32758, "Game does not exist") : !r.open ? Fail(32764, "Game closed") : r.full ? Fail(32765, "Game full") : null;
            if (fail == null)
            {
                Enter(r, false);
                return;
            }
            s_Net = back;
            Send("OnPhotonJoinRoomFailed", (object)fail);
        });
        return true;
    }

    public static bool JoinRandomRoom()
    {
        if (s_Offline) return EnterOffline(null, null);
        if (!Ready("JoinRandomRoom")) return false;
        Net back = s_Net;
        s_Net = Net.Busy;
        Later(() =>
        {
            Room r = s_Rooms.FirstOrDefault(x => x.visible && x.open && !x.full);
            if (r != null)
            {
                Enter(r, false);
                return;
            }
            s_Net = back;
            Send("OnPhotonRandomJoinFailed", (object)Fail(32760, "No match found"));
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (s_Room == null)
        {
            Debug.LogWarning("LeaveRoom: not in a room.");
            return false;
        }
        if (s_Offline)
        {
            s_Room = null;
            Send("OnLeftRoom");
            return true;
        }
        Depart();
        s_Net = Net.Busy;
        Later(() =>
        {
            Send("OnLeftRoom");
            Later(ToMaster);
        });
        return true;
    }

    static bool Ready(string operation)
    {
        if (s_Net == Net.Master || s_Net == Net.Lobby) return true;
        Debug.LogError(operation + ": the client is not connected to the server, or is busy joining or leaving a room.");
        return false;
    }

    static bool EnterOffline(string roomName, RoomOptions options)
    {
        if (s_Room != null)
        {
            Debug.LogError("Offline mode: already in a room.");
            return false;
        }
        Enter(new Room(roomName ?? "Offline", options), true);
        return true;
    }

    static void Enter(Room r, bool created)
    {
        s_Player.m_Id = s_Offline ? 1 : r.m_NextId++;
        r.m_Players.Add(s_Player);
        if (created) r.m_Master = s_Player.ID;
        s_Room = r;
        if (!s_Offline) s_Net = Net.Room;
        if (created) Send("OnCreatedRoom");
        Send("OnJoinedRoom");
    }

    static object[] Fail(short code, string message) { return new object[] { code, message }; }

    public static void LoadLevel(string levelName) { SceneManager.LoadScene(levelName); }

    // ---- networked objects ----

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return Spawn(prefabName, position, rotation, null, s_Player.ID);
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        return Spawn(prefabName, position, rotation, data, s_Player.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (isMasterClient) return Spawn(prefabName, position, rotation, data, 0);
        Debug.LogError("InstantiateSceneObject: only the master client may instantiate scene objects (" + prefabName + ").");
        return null;
    }

    // Clones the prefab with its views set up before any Awake runs.
    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, int owner)
    {
        var prefab = Resources.Load<GameObject>(prefabName);
        string fault = s_Room == null ? "the client is in no room" : prefab == null ? "no such prefab in Resources" : prefab.GetComponentsInChildren<PhotonView>(true).Length == 0 ? "the prefab has no PhotonView" : null;
        if (fault != null)
        {
            Debug.LogError("Failed to instantiate " + prefabName + ": " + fault + ".");
            return null;
        }
        Lifecycle.BeginBatch();
        try
        {
            var go = (GameObject)Object.Instantiate(prefab, position, rotation);
            foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
            {
                view.viewID = NewViewId(owner);
                view.ownerId = owner;
                view.instantiationData = data;
                view.m_Instantiated = true;
            }
            return go;
        }
        finally
        {
            Lifecycle.EndBatch();
        }
    }

    internal static int NewViewId(int owner)
    {
        s_LastViewId.TryGetValue(owner, out int n);
        s_LastViewId[owner] = ++n;
        return owner * 1000 + n;
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView) Destroy(targetView.gameObject);
        else Debug.LogError("Destroy: the PhotonView is null or destroyed.");
    }

    public static void Destroy(GameObject targetGo)
    {
        if (!targetGo) return;
        PhotonView view = targetGo.GetComponentsInChildren<PhotonView>(true).FirstOrDefault();
        if (view == null) Debug.LogError("Destroy: " + targetGo.name + " has no PhotonView.");
        else if (s_Room != null && !view.isMine) Debug.LogError("Destroy: " + targetGo.name + " is neither this client's nor the master client's to remove.");
        else Object.Destroy(targetGo);
    }

    public static void DestroyAll()
    {
        if (!isMasterClient)
        {
            Debug.LogError("DestroyAll: only the master client may call it.");
            return;
        }
        foreach (PhotonView view in PhotonView.All()) if (view.m_Instantiated) Object.Destroy(view.gameObject);
    }

    // ---- messages ----

    internal static void Later(Action action) { s_Queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action)); }

    // Sends a callback to every script of every active object, as PUN does with SendMessage.
    internal static void Send(string message, params object[] args)
    {
        foreach (GameObject go in GameObject.Live(true))
        {
            foreach (Component c in go.m_Components.ToList()) if (c is UnityEngine.MonoBehaviour && c) Messages.Call(c, message, args);
        }
    }

    // Merges properties (string keys; a null value deletes); expected values must match first.
    internal static bool Merge(Hashtable into, Hashtable set, Hashtable expected)
    {
        if (set == null || expected != null && expected.Any(e => !Equals(into[e.Key], e.Value))) return false;
        foreach (var e in set.Where(e => e.Key is string).ToList())
        {
            if (e.Value == null) into.Remove(e.Key);
            else into[e.Key] = e.Value;
        }
        return true;
    }

    // Once a frame: delivers what arrived in earlier frames, then 10 times a second serializes the local
    // views for the other players in the room.
    internal static void Service()
    {
        while (isMessageQueueRunning && s_Queue.Count > 0 && s_Queue[0].Key < Time.frameCount)
        {
            Action action = s_Queue[0].Value;
            s_Queue.RemoveAt(0);
            action();
        }
        if (!isMessageQueueRunning || s_Room == null || s_Offline || s_Room.playerCount < 2 || Time.realtimeSinceStartup < s_NextSerialize) return;
        s_NextSerialize = Time.realtimeSinceStartup + 0.1f;
        foreach (PhotonView view in PhotonView.All())
        {
            if (!view || !view.gameObject.activeInHierarchy || !view.isMine) continue;
            var stream = new PhotonStream(true, null);
            foreach (Component c in view.ObservedComponents.ToList())
            {
                if (c is UnityEngine.MonoBehaviour mb && mb && mb.enabled) Messages.Call(c, "OnPhotonSerializeView", stream, new PhotonMessageInfo(s_Player));
            }
        }
    }
}
