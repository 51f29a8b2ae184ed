/*
 * Pressing Space gathers every BlueTeam-tagged object and starts a volley. After that, each frame
 * whose cooldown has elapsed sends the next object a shootCinematic message, spaced 0.2 seconds
 * apart. The volley stops after five objects or at the end of the array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CannonControls : MonoBehaviour {

    private GameObject[] cannons;
    private int index = 0;

    private bool shooting = false;
    private bool cooldown = true;
    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {

        if(Input.GetKeyDown(KeyCode.Space))
        {
            cannons = GameObject.FindGameObjectsWithTag("BlueTeam");
            print(cannons.Length);
            shooting = true;
        }

        // index only grows, so at most five messages go out in total, even across repeated Space
        // presses.
        if(index < 5)
        {
            if(shooting && cooldown && index < cannons.Length)
            {
                cannons[index].SendMessage("shootCinematic", SendMessageOptions.DontRequireReceiver);
                index++;
                cooldown = false;
                StartCoroutine(shotCoolDown(0.2f));
            }
        }
	}

    IEnumerator shotCoolDown(float time)
    {

        yield return new WaitForSeconds(time);
        
        cooldown = true;
     }
}
