/*
 * Sends ChangeSides to every object in rulers; objects without that method are skipped silently.
 */
using UnityEngine;

public class RulerControl : MonoBehaviour {

    public GameObject[] rulers = new GameObject[16];

    void ChangeSides()
    {
        foreach (GameObject g in rulers)
        {
            g.SendMessage("ChangeSides", SendMessageOptions.DontRequireReceiver);
        }
    }
}
