/*
 * Copies the inspector speed onto the Animator once, in Awake.
 */
using UnityEngine;

public class AnimationConfig : MonoBehaviour {


    Animator anim;

    public float speed = 1;
    // Use this for initialization
    void Awake () {

        anim = GetComponent<Animator>();
        anim.speed = speed;

	}
	

}
