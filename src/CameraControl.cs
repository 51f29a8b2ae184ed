/*
 * Moves and turns a camera rig from keyboard and mouse each frame, then holds it inside a fixed
 * box. OnEnable asks the Camera for depth-normals textures. Update applies the turn, movement and
 * scroll zoom first, then clamps the position to x ±45, z ±70 and y 3 to 20.
 */
using UnityEngine;



[ExecuteInEditMode()]
public class CameraControl : MonoBehaviour
{

    Vector3 cameraMove = new Vector3(0.0F, 0.0F, 0.0F);
    public GameObject cameraObject;

    void OnEnable()
    {
        // GetComponentInChildren also searches this object, so the Camera may sit on the rig
        // itself or on a child.
        GetComponentInChildren<Camera>().depthTextureMode = DepthTextureMode.DepthNormals;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
       
        float DeltaTime = Time.deltaTime;


        if (Input.GetKey(KeyCode.Mouse2))
        {
            transform.Rotate(new Vector3(0f, Input.GetAxis("Mouse X") * 150.0f * DeltaTime, 0f));
        }


        // Left Shift lowers speed from 40 to 7 units per second: at full Vertical input and 0.02 s
        // frames, the rig moves 0.14 instead of 0.8 units.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            transform.position += Input.GetAxis("Vertical") * 7.0f * DeltaTime * transform.forward;
            transform.position += Input.GetAxis("Horizontal") * 7.0f * DeltaTime * transform.right;
        }
        else
        {
            transform.position += Input.GetAxis("Vertical") * 40.0f * DeltaTime * transform.forward;
            transform.position += Input.GetAxis("Horizontal") * 40.0f * DeltaTime * transform.right;
        }

        if (Input.GetAxis("Mouse ScrollWheel") != 0.0f)
        {
            // Zoom follows the camera object's forward, not the rig's, so a tilted camera also
            // changes height. A 0.1 scroll at 0.02 s moves 1 unit.
            transform.position += cameraObject.transform.forward * Input.GetAxis("Mouse ScrollWheel") * DeltaTime * 500.0f;
        }

        // Each clamp edits this copy and writes it back, so earlier clamps carry into later
        // writes.
        Vector3 position = transform.position;

        if (position.x < -45.0f)
        {
            position.x = -45.0f;
            transform.position = position;
        }
        else if (position.x > 45.0f)
        {
            position.x = 45.0f;
            transform.position = position;
        }

        if (position.z < -70.0f)
        {
            position.z = -70.0f;
            transform.position = position;
        }
        else if (position.z > 70.0f)
        {
            position.z = 70.0f;
            transform.position = position;
        }

        if (position.y < 3.0f)
        {
            position.y = 3.0f;
            transform.position = position;
        }
        else if (position.y > 20.0f)
        {
            position.y = 20.0f;
            transform.position = position;
        }
       
    }
}
