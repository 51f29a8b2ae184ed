using UnityEngine;

public class WheelTest : MonoBehaviour {

	public GameObject LeftWheel;
	public GameObject RightWheel;
	float movementSpeed = 80f;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void FixedUpdate()
	{
		//MOVING THE Canon AROUND 

		Vector3 forward = transform.forward * movementSpeed * Time.deltaTime;
		forward.y = GetComponent<Rigidbody>().velocity.y;
		GetComponent<Rigidbody>().velocity = forward;
		// Wheel spin is only proportional to forward speed through the 0.8 factor, not matched to
		// the wheel radius.
		LeftWheel.transform.Rotate (new Vector3(forward.magnitude*0.8f,0,0));
		RightWheel.transform.Rotate (new Vector3 (forward.magnitude*0.8f,0,0));
		
	}
}
