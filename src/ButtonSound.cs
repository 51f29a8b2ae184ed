/*
 * Adds an AudioSource on start and plays the assigned clip once each time this object's Button is
 * clicked; playOnAwake is off so nothing plays at load.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour {
	public AudioClip buttonClick;
	private Button button;
	private AudioSource aSource;
	// Use this for initialization
	void Start () {
		gameObject.AddComponent<AudioSource> ();
		button = GetComponent<Button> ();
		aSource = GetComponent<AudioSource> ();
		aSource.clip = buttonClick;
		aSource.playOnAwake = false;
		button.onClick.AddListener (() =>
			{ButtonClick();});
	}

	void ButtonClick()
	{
		aSource.PlayOneShot(buttonClick);
	}
}
