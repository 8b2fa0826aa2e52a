/*
 * Animates a blood sprite effect by driving _2dxFX_Blood parameters each frame: TurnToBlood rises
 * and is capped at 0.43, while Blood distortion and alpha fall and are clamped at 0. The object is
 * destroyed after timeToLive seconds.
 */
using UnityEngine;

public class BloodFXSpriteAnimate : MonoBehaviour {

    public float bloodDistortionSpeed;
    public float turnToBloodSpeed = 0.2f;
    public float fadeSpeed = 0.4f;
    _2dxFX_Blood blood;
    public float timeToLive = 2f;

    void Start()
    {
        blood = GetComponent<_2dxFX_Blood>();
    }
    void Update()
    {
        timeToLive -= Time.deltaTime;
        if(timeToLive <= 0)
        {
            Destroy(gameObject);
            
            return;
        }
        
        if (blood.TurnToBlood < 1f)
        {
            blood.TurnToBlood += turnToBloodSpeed * Time.deltaTime;
            if (blood.TurnToBlood > 0.43f) blood.TurnToBlood = 0.43f;
        }
        if (blood.Blood > 0)
        {
            blood.Blood -= bloodDistortionSpeed * Time.deltaTime;
            if(blood.Blood < 0)
                blood.Blood = 0;
        }
        if (blood._Alpha > 0)
        {
            // At the default fadeSpeed of 0.4, an alpha that starts at 1 drops by 0.8 over the
            // default 2 s lifetime, so it is about 0.2 when the object is destroyed.
            blood._Alpha -= fadeSpeed * Time.deltaTime;
            if(blood._Alpha < 0)
                blood._Alpha = 0;
        }
    }

}
