/*
 * After MoveButtons is called, slides the top group up and the side groups outward at 400 units
 * per second. Once the top group passes y 600, it hides all three groups and disables itself.
 */
using UnityEngine;

public class InterfaceAnimation : MonoBehaviour {

	public GameObject topGroup;
	public GameObject rightGroup;
	public GameObject leftGroup;
	private bool moving = false;
	

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (moving)
		{
		topGroup.transform.position += Vector3.up * Time.deltaTime * 400f;
		rightGroup.transform.position += Vector3.right * Time.deltaTime * 400f;
		leftGroup.transform.position -= Vector3.right * Time.deltaTime * 400f;
		
		if (topGroup.transform.position.y > 600f)
		{
			topGroup.SetActive(false);
			rightGroup.SetActive(false);
			leftGroup.SetActive(false);
			moving = false;
			this.enabled = false;
		}
		}
	
	}

	void MoveButtons()
	{
		moving = true;
	}
}
