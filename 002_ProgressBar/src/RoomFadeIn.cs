/*
 * Fades the room's sprite out and destroys it once the local player first enters its trigger. In
 * offline mode, any Player-tagged collider counts.
 */
using UnityEngine;

public class RoomFadeIn : MonoBehaviour
{
    public const float FADE_IN_SPEED = 0.8f;

    private SpriteRenderer sprite;
    private bool fadeIn;

    private void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        if (!fadeIn) return;

        //Den ville ikke fade, så jeg skaber den selv.
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, sprite.color.a - FADE_IN_SPEED * Time.deltaTime);
        // At 0.8 alpha per second, an opaque sprite (alpha 1) reaches zero after 1.25 seconds, and
        // the object is then removed.
        if (sprite.color.a <= 0)
            Destroy(gameObject);
    }


    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (fadeIn) return;

        if (collision.gameObject.tag == "Player")
        {
            if (PhotonNetwork.offlineMode || collision.gameObject.GetComponent<PhotonView>().isMine)
                fadeIn = true;
        }
    }
}
