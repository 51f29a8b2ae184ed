using UnityEngine;

public class ClickTest : MonoBehaviour {

	private Animation test;

	// Use this for initialization
	void Start () {
		this.test = GetComponent<Animation>();
	}
	
	// Update is called once per frame
	void Update () {
		// Stopping first makes the clip restart from the beginning on every press.
		if(Input.GetKeyDown(KeyCode.B)){
			this.test.Stop();
			this.test.Play("Click");
		}
	}
}
