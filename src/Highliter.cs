/*
 * Each frame finds friendly-layer colliders within 0.2 units and swaps in the highlight material
 * at 1.1 scale when one is within 0.1 units horizontally. Otherwise it restores the default look.
 * ChangeSides swaps which layer counts as friendly.
 */
using UnityEngine;

public class Highliter : MonoBehaviour {

	public Material defaultMat;
	public Material highlightMat;

    bool playerSideRed = true;

    int friendlyLayer;
    Collider[] blocks;
    Renderer rend;

	// Use this for initialization
	void Start () {
        if (playerSideRed)
        {
            // These are layer masks: 1 << 10 (1024) selects only layer 10, and 1 << 11 selects
            // only layer 11.
            friendlyLayer = 1 << 10;
        }
        else
        {
            friendlyLayer = 1 << 11;
        }
		rend = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
        blocks = Physics.OverlapSphere(transform.position, 0.2f, friendlyLayer);
        foreach (Collider c in blocks)
        {
            Vector3 dif = c.transform.position - transform.position;
            // Height is dropped, so a collider directly above or below still counts as close.
            dif.y = 0;
            float magnitude = dif.magnitude;

            // Each collider in turn overwrites the look, so the one listed last in the array
            // decides the result.
            if (magnitude < 0.1f)
            {
                rend.material = highlightMat;
                transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
            }
            else
            {
                rend.material = defaultMat;
                transform.localScale = new Vector3(1, 1, 1);
            }
        }
        if (blocks.Length == 0)
        {
            rend.material = defaultMat;
            transform.localScale = new Vector3(1, 1, 1);
        }
	}

    void ChangeSides()
    {
        if (playerSideRed)
        {
            playerSideRed = false;
            friendlyLayer = 1 << 11;
        }
        else
        {
            playerSideRed = true;
            friendlyLayer = 1 << 10;
        }
    }
}
