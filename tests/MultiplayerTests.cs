using ExitGames.Client.Photon;
using ExitGames.Demos.DemoPunVoice;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>Multiplayer — small networked and voice components (MP-*).</summary>
public class MultiplayerTests : HostTest
{
    static GameObject Owned(string name, int owner, params System.Type[] components)
    {
        var go = new GameObject(name, components);
        go.AddComponent<PhotonView>().ownerId = owner;
        return go;
    }

    [Fact]
    public void TalkingListShowsLocalTransmitterInTeamColourAndHidesOffline()
    {
        GameObject offline = null;
        Load("Game", () => offline = new GameObject("Speaking", typeof(Text), typeof(PlayersSpeaking)));
        Assert.False(offline.activeSelf);
        Scenes.JoinOnline("Ann");
        PhotonNetwork.player.name = "Me";
        PhotonNetwork.room.SetCustomProperties(new Hashtable { { "1SP", 0 }, { "2SP", 2 } });
        Owned("Ann Voice", 1, typeof(AudioSource), typeof(PhotonVoiceSpeaker));
        var mine = Owned("My Voice", 2, typeof(AudioSource), typeof(PhotonVoiceSpeaker), typeof(PhotonVoiceRecorder));
        var text = new GameObject("Speaking", typeof(Text), typeof(PlayersSpeaking)).GetComponent<Text>();
        Host.Run(0.1f);
        Assert.Equal("", text.text);
        mine.GetComponent<PhotonVoiceRecorder>().Transmit = true;
        Host.Step();
        Assert.Equal("<color=green>Me</color>\n", text.text);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void TeamMateArrowTakesTeamColourAndSitsAtScreenEdgeWhileTargetIsOffScreen()
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("Solo", new RoomOptions { customRoomProperties = new Hashtable { { "1SP", 1 } } }, null);
        GameObject target = null;
        SpriteRenderer arrow = null;
        Load("Game", () =>
        {
            var cam = new GameObject("Main Camera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0f, 0f, -10f);
            target = Owned("Player", 1);
            arrow = new GameObject("Indicator", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            arrow.gameObject.AddComponent<OffscreenIndicator>().objectToTrack = target;
        });
        Assert.Equal(new Color(0f, 0f, 1f, 0.6f), arrow.color);
        Assert.False(arrow.enabled);
        target.transform.position = new Vector3(20f, 0f, 0f);
        Host.Step();
        Assert.True(arrow.enabled);
        Assert.Equal(0.49f * 10f * 16f / 9f, arrow.transform.position.x, 3);
        Assert.Equal(0f, arrow.transform.position.y, 3);
        Object.Destroy(target);
        Host.Run(0.05f);
        Assert.False(arrow.enabled);
    }

    [Fact]
    public void NameTagShowsOtherPlayersNameAndFollowsThemUpright()
    {
        Scenes.JoinOnline("Ann");
        Transform tag = null;
        GameObject myTag = null;
        Load("Game", () =>
        {
            GameObject Tagged(string name, int owner)
            {
                var label = new GameObject("Name", typeof(MeshRenderer), typeof(TextMesh));
                label.transform.SetParent(Owned(name, owner).transform);
                label.AddComponent<SLE>().updateTextToPlayerName = true;
                return label;
            }
            tag = Tagged("Ann", 1).transform;
            tag.GetComponent<SLE>().xOffset = 0.5f;
            tag.rotation = Quaternion.Euler(0f, 0f, 45f);
            myTag = Tagged("Me", PhotonNetwork.player.ID);
        });
        Assert.Equal("Foreground", tag.GetComponent<MeshRenderer>().sortingLayerName);
        Assert.Equal(3, tag.GetComponent<MeshRenderer>().sortingOrder);
        Assert.Equal("<color=yellow>Ann</color>", tag.GetComponent<TextMesh>().text);
        Assert.False(myTag.activeSelf);
        tag.parent.position = new Vector3(2f, 1f, 0f);
        Host.Step();
        Assert.True(new Vector3(2.5f, 1.3f, 0f) == tag.position);
        Assert.True(Quaternion.identity == tag.rotation);
    }

    [Fact]
    public void DebugOnlyObjectsAreRemovedInReleaseBuild()
    {
        GameObject panel = null, networked = null;
        Load("Game", () =>
        {
            panel = new GameObject("Debug Panel", typeof(DebugOnlyObject));
            networked = Owned("Debug Spawner", 0, typeof(DebugOnlyObject));
        });
        Host.Step();
        Assert.True(panel == null);
        Assert.True(networked == null);
    }

    [Fact]
    public void RemoteDeleteDestroysTheObject()
    {
        PhotonNetwork.offlineMode = true;
        PhotonNetwork.CreateRoom("Solo");
        GameObject crate = null;
        Load("Game", () => crate = Owned("Crate", 1, typeof(WipeOutObject)));
        crate.GetComponent<PhotonView>().RPC("DeleteMe", PhotonTargets.All);
        Host.Step();
        Assert.Contains("Deleting me in WipeMeOut", Host.Log);
        Assert.True(crate == null);
    }

    [Fact]
    public void DemoAvatarIsPickedByPlayerIdAndSpawnedNearTheSpawnPoint()
    {
        var prefabs = new[] { "Red", "Blue", "Green", "Yellow" };
        var assets = System.Array.ConvertAll(prefabs, n => Host.Prefab(n, go => go.AddComponent<PhotonView>()));
        Transform cam = null;
        Load("DemoVoice", () =>
        {
            cam = new GameObject("Main Camera", typeof(Camera)).transform;
            cam.tag = "MainCamera";
            cam.position = new Vector3(0f, 5f, -10f);
            var spawner = new GameObject("Spawner").AddComponent<CharacterInstantiation>();
            spawner.PrefabsToInstantiate = assets;
            spawner.SpawnPosition = new GameObject("Spawn").transform;
            spawner.SpawnPosition.position = new Vector3(10f, 3f, 5f);
        });
        GameObject avatar = null;
        CharacterInstantiation.OnCharacterInstantiated seen = go => avatar = go;
        CharacterInstantiation.CharacterInstantiated += seen;
        Scenes.JoinOnline("Host");
        CharacterInstantiation.CharacterInstantiated -= seen;
        Assert.Equal("Blue(Clone)", avatar.name);
        Assert.True(avatar.GetComponent<PhotonView>().isMine);
        Vector3 at = avatar.transform.position;
        Assert.Equal(0f, at.y);
        Assert.InRange((at - new Vector3(10f, 0f, 5f)).magnitude, 0f, 2.001f);
        Assert.True(new Vector3(0f, 5f, -10f) + at == cam.position);
    }

    [Fact]
    public void DemoToggleBroadcastsEachChange()
    {
        Toggle toggle = null;
        Load("DemoVoice", () => toggle = new GameObject("Mute", typeof(Toggle), typeof(BetterToggle)).GetComponent<Toggle>());
        int calls = 0;
        BetterToggle.OnToggle seen = t =>
        {
            Assert.Same(toggle, t);
            calls++;
        };
        BetterToggle.ToggleValueChanged += seen;
        toggle.isOn = true;
        toggle.isOn = false;
        BetterToggle.ToggleValueChanged -= seen;
        Assert.Equal(2, calls);
    }
}
