// Stand-in for Photon PUN classic (PhotonPlayer) and Photon's ExitGames.Client.Photon.Hashtable: players in a
// room with their custom properties.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    // A missing key reads null.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                TryGetValue(key, out object value);
                return value;
            }
            set { base[key] = value; }
        }
    }
}

public class PhotonPlayer
{
    internal int m_Id;
    public readonly bool isLocal;
    public string name;
    public Hashtable customProperties { get; } = new Hashtable();

    internal PhotonPlayer(bool isLocal, int id, string name)
    {
        this.isLocal = isLocal;
        m_Id = id;
        this.name = name;
    }

    public int ID { get { return m_Id; } }
    public string NickName { get { return name; } set { name = value; } }
    public bool isMasterClient { get { return PhotonNetwork.room != null ? PhotonNetwork.room.m_Master == m_Id : isLocal && PhotonNetwork.offlineMode; } }

    public static PhotonPlayer Find(int ID) { return PhotonNetwork.playerList.FirstOrDefault(p => p.ID == ID); }

    // Merges at once (a null value deletes), then raises OnPhotonPlayerPropertiesChanged.
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (PhotonNetwork.Merge(customProperties, propertiesToSet, expectedValues)) PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", (object)new object[] { this, propertiesToSet });
    }
}
