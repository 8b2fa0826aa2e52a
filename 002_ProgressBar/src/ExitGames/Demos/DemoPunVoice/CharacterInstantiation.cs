/*
 * When the local player joins a room, spawns a networked character chosen by player ID near the
 * spawn point, shifts the main camera by the same offset, and announces the new instance through a
 * static event.
 */
namespace ExitGames.Demos.DemoPunVoice
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CharacterInstantiation : OnJoinedInstantiate
    {
        public static event OnCharacterInstantiated CharacterInstantiated;

        public delegate void OnCharacterInstantiated(GameObject character);

        public new void OnJoinedRoom()
        {
            if (this.PrefabsToInstantiate != null)
            {
                // Player IDs cycle over four prefab slots: ID 1 gets slot 0, and ID 6 gets slot 1.
                GameObject prefabInstance = PrefabsToInstantiate[(PhotonNetwork.player.ID-1) % 4];

                Vector3 instantiatePosition = Vector3.zero;
                if (this.SpawnPosition != null)
                {
                    instantiatePosition = this.SpawnPosition.position;
                }

                Vector3 randomOffset = Random.insideUnitSphere;
                // This is a random direction scaled to PositionOffset; flattening y afterwards can
                // shorten the horizontal distance to below that length.
                randomOffset = this.PositionOffset * randomOffset.normalized;
                instantiatePosition = instantiatePosition + randomOffset;
                instantiatePosition.y = 0f;
                Camera.main.transform.position += instantiatePosition;
                
                prefabInstance = PhotonNetwork.Instantiate(prefabInstance.name, instantiatePosition, Quaternion.identity, 0);
                
                if (CharacterInstantiated != null)
                {
                    CharacterInstantiated(prefabInstance);
                }
                
            }
        }
    }
}
