using UnityEngine;

public class RiflemanCrawl : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {
        // The step is per frame, so speed depends on frame rate: 0.002 at 60 fps is 0.12 units/s.
        transform.position += transform.forward * 0.002f;
    }
}
