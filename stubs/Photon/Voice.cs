// Stand-in for Photon Voice (PhotonVoiceNetwork, PhotonVoiceRecorder, PhotonVoiceSpeaker, PhotonVoiceSettings).
// Microphone and speaker are devices: a recorder transmits while Transmit is on and it is enabled; no voice
// arrives in one process, so a speaker plays nothing. A speaker of another player's voice object is linked to
// that remote voice until unlinked.
using System;

public static class PhotonVoiceNetwork
{
    public static void Disconnect()
    {
        foreach (PhotonVoiceSpeaker speaker in UnityEngine.Object.FindObjectsOfType<PhotonVoiceSpeaker>()) speaker.m_Unlinked = true;
    }

    public static void UnlinkSpeakerFromRemoteVoice(PhotonVoiceSpeaker speaker) { speaker.m_Unlinked = true; }
}

public class PhotonVoiceRecorder : Photon.MonoBehaviour
{
    public bool Transmit;
    public bool toTransmit;

    public bool IsTransmitting { get { return Transmit && isActiveAndEnabled; } }
}

public class PhotonVoiceSpeaker : Photon.MonoBehaviour
{
    [NonSerialized] internal bool m_Unlinked;

    public bool IsVoiceLinked
    {
        get
        {
            PhotonPlayer owner = photonView != null ? photonView.owner : null;
            return !m_Unlinked && owner != null && !owner.isLocal;
        }
    }

    public bool IsPlaying { get { return false; } }
}

public class PhotonVoiceSettings
{
    public bool AutoConnect = true;
    public bool AutoDisconnect;
    public bool AutoTransmit = true;
    public bool VoiceDetection;

    public static PhotonVoiceSettings Instance { get { return PhotonNetwork.s_Voice ?? (PhotonNetwork.s_Voice = new PhotonVoiceSettings()); } }
}
