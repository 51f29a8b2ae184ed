using UnityEngine;

public class RifleManStatic : MonoBehaviour {

	Animator anim;

	// Use this for initialization
	void Start () {
        // Only the first Animator found under this object is driven; parameter 0 holds the
        // rifleman in its static pose.
        anim = gameObject.GetComponentInChildren<Animator>();
        anim.SetInteger("AnimParameter", 0);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
