// Stand-in for the Photon cloud's other clients, for tests: rooms of other clients on the in-process server, and
// other players joining, leaving, taking over as master client in the local client's room and sending it RPCs, and
// the RPCs it sends them. What they do reaches the local client on a later frame, as over the network.
using System;
using System.Collections.Generic;
using System.Linq;

public static class PhotonServer
{
    // RPCs this client sent to one other player: that player, the view, the method and its arguments.
    public static readonly List<(PhotonPlayer to, PhotonView view, string method, object[] args)> Sent = new List<(PhotonPlayer, PhotonView, string, object[])>();

    static PhotonServer() { UnityStandIn.Host.Resetting += Sent.Clear; }

    // Another player's client calls an RPC on this client's copy of a view; it arrives on a later frame.
    public static void RPC(PhotonPlayer sender, PhotonView view, string method, params object[] args)
    {
        PhotonNetwork.Later(() =>
        {
            if (view) view.Receive(method, args, sender);
        });
    }

    // Another client's room; its first player (default "Host") is the master client.
    public static Room AddRoom(string name, RoomOptions options, params string[] playerNames)
    {
        if (PhotonNetwork.s_Rooms.Any(r => r.name == name)) throw new InvalidOperationException("A room named " + name + " exists already.");
        var room = new Room(name, options);
        foreach (string playerName in playerNames.Length > 0 ? playerNames : new[] { "Host" }) room.m_Players.Add(new PhotonPlayer(false, room.m_NextId++, playerName));
        room.m_Master = 1;
        PhotonNetwork.s_Rooms.Add(room);
        PhotonNetwork.Later(() =>
        {
            if (PhotonNetwork.insideLobby) PhotonNetwork.Send("OnReceivedRoomListUpdate");
        });
        return room;
    }

    public static PhotonPlayer AddPlayer(string name)
    {
        Room room = Current();
        var player = new PhotonPlayer(false, room.m_NextId++, name);
        PhotonNetwork.Later(() =>
        {
            if (PhotonNetwork.room != room) return;
            room.m_Players.Add(player);
            PhotonNetwork.Send("OnPhotonPlayerConnected", player);
        });
        return player;
    }

    // The player's client leaves: a new master client is chosen if needed, and its networked objects go.
    public static void RemovePlayer(PhotonPlayer player)
    {
        if (player.isLocal) throw new InvalidOperationException("The local player leaves with PhotonNetwork.LeaveRoom.");
        Room room = Current();
        PhotonNetwork.Later(() =>
        {
            if (PhotonNetwork.room != room || !room.m_Players.Contains(player)) return;
            PhotonPlayer master = room.Leave(player);
            if (master != null) PhotonNetwork.Send("OnMasterClientSwitched", master);
            PhotonNetwork.Send("OnPhotonPlayerDisconnected", player);
            foreach (PhotonView view in PhotonView.All()) if (view.m_Instantiated && view.ownerId == player.ID) UnityEngine.Object.Destroy(view.gameObject);
        });
    }

    public static void SetMasterClient(PhotonPlayer player)
    {
        Room room = Current();
        PhotonNetwork.Later(() =>
        {
            if (PhotonNetwork.room != room || !room.m_Players.Contains(player)) return;
            room.m_Master = player.ID;
            PhotonNetwork.Send("OnMasterClientSwitched", player);
        });
    }

    static Room Current()
    {
        if (PhotonNetwork.room == null || PhotonNetwork.offlineMode) throw new InvalidOperationException("The local client is in no online room.");
        return PhotonNetwork.room;
    }
}
