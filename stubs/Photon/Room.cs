// Stand-in for Photon PUN classic (RoomInfo, Room, RoomOptions, TypedLobby): the rooms the in-process server
// holds, and what the lobby lists of them.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public class RoomOptions
{
    public byte maxPlayers;
    public bool isOpen = true;
    public bool isVisible = true;
    public Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomInfo
{
    internal string m_Name;
    internal int m_Count;
    internal byte m_Max;
    internal readonly Hashtable m_Props = new Hashtable();

    internal RoomInfo()
    {
    }

    public string name { get { return m_Name; } }
    public virtual int playerCount { get { return m_Count; } }
    public int maxPlayers { get { return m_Max; } }
    public Hashtable customProperties { get { return m_Props; } }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> m_Players = new List<PhotonPlayer>();
    internal readonly string[] m_LobbyKeys;
    internal int m_Master;
    internal int m_NextId = 1;
    public bool open { get; set; }
    public bool visible { get; set; }

    internal Room(string name, RoomOptions options)
    {
        options = options ?? new RoomOptions();
        m_Name = name;
        m_Max = options.maxPlayers;
        open = options.isOpen;
        visible = options.isVisible;
        m_LobbyKeys = options.customRoomPropertiesForLobby ?? new string[0];
        PhotonNetwork.Merge(m_Props, options.customRoomProperties, null);
    }

    public override int playerCount { get { return m_Players.Count; } }
    internal bool full { get { return m_Max > 0 && m_Players.Count >= m_Max; } }

    // Merges at once (a null value deletes), then raises OnPhotonCustomRoomPropertiesChanged in the room.
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (PhotonNetwork.Merge(m_Props, propertiesToSet, expectedValues) && this == PhotonNetwork.room) PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
    }

    // The lobby's entry: the player count and the properties listed for the lobby.
    internal RoomInfo Listing()
    {
        var info = new RoomInfo { m_Name = m_Name, m_Count = m_Players.Count, m_Max = m_Max };
        foreach (string key in m_LobbyKeys.Where(k => m_Props.ContainsKey(k))) info.m_Props[key] = m_Props[key];
        return info;
    }

    // Removes a player; an empty room closes; returns the new master client if the master left.
    internal PhotonPlayer Leave(PhotonPlayer player)
    {
        m_Players.Remove(player);
        if (m_Players.Count == 0) PhotonNetwork.s_Rooms.Remove(this);
        if (m_Players.Count == 0 || m_Master != player.ID) return null;
        m_Master = m_Players.Min(p => p.ID);
        return m_Players.First(p => p.ID == m_Master);
    }
}
