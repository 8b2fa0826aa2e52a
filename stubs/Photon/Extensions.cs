// Stand-in for Photon PUN classic's utilities (ScoreExtensions, GameObjectExtensions, Extensions,
// OnJoinedInstantiate): the score as a player property, GameObject helpers, and prefabs made on joining a room.
using ExitGames.Client.Photon;
using UnityEngine;

public static class ScoreExtensions
{
    public static void SetScore(this PhotonPlayer player, int newScore) { player.SetCustomProperties(new Hashtable { { "score", newScore } }); }

    public static void AddScore(this PhotonPlayer player, int scoreToAddToCurrent) { player.SetScore(player.GetScore() + scoreToAddToCurrent); }

    public static int GetScore(this PhotonPlayer player) { return player.customProperties["score"] is int score ? score : 0; }
}

public static class GameObjectExtensions
{
    public static bool GetActive(this GameObject target) { return target.activeInHierarchy; }
}

public static class Extensions
{
    public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); }
}

public class OnJoinedInstantiate : MonoBehaviour
{
    public Transform SpawnPosition;
    public float PositionOffset = 2.0f;
    public GameObject[] PrefabsToInstantiate;

    // Each prefab is instantiated for the local player, PositionOffset away from the spawn point on the ground.
    public void OnJoinedRoom()
    {
        if (PrefabsToInstantiate == null) return;
        foreach (GameObject prefab in PrefabsToInstantiate)
        {
            Vector3 offset = Random.insideUnitSphere;
            offset.y = 0f;
            Vector3 position = (SpawnPosition != null ? SpawnPosition.position : Vector3.zero) + offset.normalized * PositionOffset;
            PhotonNetwork.Instantiate(prefab.name, position, Quaternion.identity, 0);
        }
    }
}
