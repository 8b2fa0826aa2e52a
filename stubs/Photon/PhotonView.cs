// Stand-in for Photon PUN classic (PhotonView, PunRPC, PhotonMessageInfo, PhotonStream, Photon.MonoBehaviour,
// Photon.PunBehaviour): networked objects. An RPC runs the [PunRPC] methods of the view's object on this
// client when it is one of the targets; no other client runs in this process.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }

    public class PunBehaviour : MonoBehaviour
    {
    }
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;

    internal PhotonMessageInfo(PhotonPlayer sender) { this.sender = sender; }
}

public class PhotonStream
{
    readonly bool m_Write;
    readonly List<object> m_Data;
    int m_Read;

    public PhotonStream(bool write, object[] incomingData)
    {
        m_Write = write;
        m_Data = incomingData == null ? new List<object>() : incomingData.ToList();
    }

    public bool isWriting { get { return m_Write; } }
    public bool isReading { get { return !m_Write; } }

    public void SendNext(object obj)
    {
        if (m_Write) m_Data.Add(obj);
        else Debug.LogError("PhotonStream: SendNext on a reading stream.");
    }

    public object ReceiveNext()
    {
        if (!m_Write && m_Read < m_Data.Count) return m_Data[m_Read++];
        Debug.LogError("PhotonStream: nothing to receive.");
        return null;
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    [NonSerialized] int m_ViewId;
    [NonSerialized] int m_OwnerId;
    [NonSerialized] object[] m_Data;
    [NonSerialized] internal bool m_Instantiated;
    public List<Component> ObservedComponents = new List<Component>();

    // A view placed in a scene gets its scene view id when first asked.
    public int viewID
    {
        get
        {
            if (m_ViewId == 0 && gameObject != null && !gameObject.m_IsAsset) m_ViewId = PhotonNetwork.NewViewId(0);
            return m_ViewId;
        }
        set { m_ViewId = value; }
    }

    public int ownerId { get { return m_OwnerId; } set { m_OwnerId = value; } }
    public PhotonPlayer owner { get { return PhotonPlayer.Find(m_OwnerId); } }
    public bool isMine { get { return m_OwnerId == PhotonNetwork.player.ID || owner == null && PhotonNetwork.isMasterClient; } }
    public object[] instantiationData { get { return m_Data; } set { m_Data = value; } }

    public static PhotonView Find(int viewID) { return All().FirstOrDefault(v => v.viewID == viewID); }

    internal static List<PhotonView> All()
    {
        var list = new List<PhotonView>();
        foreach (GameObject go in GameObject.s_All.ToList())
        {
            if (go && !go.m_IsAsset) list.AddRange(go.m_Components.OfType<PhotonView>().Where(v => v));
        }
        return list;
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        Room room = PhotonNetwork.room;
        if (target == PhotonTargets.MasterClient && PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient) PhotonServer.Sent.Add((room.m_Players.First(p => p.ID == room.m_Master), this, methodName, parameters));
        Send(methodName, target != PhotonTargets.Others && (target != PhotonTargets.MasterClient || PhotonNetwork.isMasterClient), parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (PhotonNetwork.inRoom && targetPlayer != null && !targetPlayer.isLocal) PhotonServer.Sent.Add((targetPlayer, this, methodName, parameters));
        Send(methodName, targetPlayer != null && targetPlayer.isLocal, parameters);
    }

    void Send(string methodName, bool here, object[] args)
    {
        if (!PhotonNetwork.inRoom)
        {
            Debug.LogWarning("RPCs can only be sent in rooms: \"" + methodName + "\" was not sent.");
            return;
        }
        if (here) Receive(methodName, args, PhotonNetwork.player);
    }

    // Runs the [PunRPC] methods of this view's object, as sent by sender.
    internal void Receive(string methodName, object[] args, PhotonPlayer sender)
    {
        args = args ?? new object[0];
        object[] withInfo = args.Concat(new object[] { new PhotonMessageInfo(sender) }).ToArray();
        bool found = false;
        foreach (UnityEngine.MonoBehaviour c in GetComponents<UnityEngine.MonoBehaviour>())
        {
            MethodInfo m = Messages.Find(c.GetType(), methodName).FirstOrDefault(x => x.IsDefined(typeof(PunRPC), true) && (Messages.Fits(x, args) || Messages.Fits(x, withInfo)));
            if (m == null) continue;
            found = true;
            Messages.Invoke(c, m, Messages.Fits(m, args) ? args : withInfo);
        }
        if (!found) Debug.LogError("PhotonView " + viewID + " (" + name + ") has no [PunRPC] method \"" + methodName + "\" taking these arguments.");
    }
}
