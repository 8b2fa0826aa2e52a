/*
 * Destroys this object once its current animation finishes, plus delay seconds.
 */
using UnityEngine;

public class AnimationAutoDestroy : MonoBehaviour {

    public float delay;

    private void Start()
    {
        Destroy(gameObject, (GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length / GetComponent<Animator>().speed) + delay);
    }
 

}
