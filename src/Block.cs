/*
 * Unity component for a placeable block that plays impact sounds, tints itself red while
 * overlapping something, and reports its own destruction. Start adds a 3D audio source, caches the
 * renderer and picks out the trigger collider. Other objects drive it through SendMessage: kill
 * tells the game manager and every registered attacker that it died, and activate removes the
 * trigger collider and hands the body to physics. The trigger callbacks message the other
 * overlapping object, so each block's tint is set by its neighbour's trigger.
 */
using System.Collections.Generic;
using UnityEngine;

public class Block : MonoBehaviour {
	private bool isAlive = true;
	private List<GameObject> attackingEnemies = new List<GameObject>(); 
	private bool triggerOn = true;
	private GameObject gameManager;

	public AudioClip block1;
	public AudioClip block2;
	public AudioClip block3;
	public AudioClip block4;
	private AudioSource aSource;

	public string blockRotation;

	private Collider[] cols;
	private Collider triggerCol;

	public Material blockDefault;
	public Material blockRed;
	private Renderer rend;

	public bool blockTouching = false;
	private bool matSetToRed = false;


	// Use this for initialization
	void Start () {
		gameManager = GameObject.Find ("GameManager");

		aSource = gameObject.AddComponent<AudioSource>();
		aSource.playOnAwake = false;
		aSource.spatialBlend = 1f;
		aSource.rolloffMode = AudioRolloffMode.Logarithmic;
		aSource.maxDistance = 4f;
		aSource.minDistance = 1f;

		rend = GetComponent<Renderer> ();

		cols = GetComponents<Collider> (); 
		// If several colliders are triggers, the last one found is kept.
		foreach (Collider col in cols) { 
			if (col.isTrigger) {
				triggerCol = col;	
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnCollisionEnter(Collision col) {
		if (col.relativeVelocity.magnitude >= 6f) {
			// The integer overload excludes the upper bound, so the result is 0 to 3, one value
			// per clip.
			int randomSound = Random.Range(0,4);
			if (randomSound == 0) {
				aSource.PlayOneShot(block1, 2f);
			} else if (randomSound == 1) {
				aSource.PlayOneShot(block2, 2f); 
			} else if (randomSound == 2) {
				aSource.PlayOneShot(block3, 2f); 
			} else if (randomSound == 3) {
				aSource.PlayOneShot(block4, 2f); 
			}
		}
	}
		

	void kill() {
		gameManager.SendMessage ("unitDied", gameObject, SendMessageOptions.DontRequireReceiver);
		isAlive = false;
		// Attackers destroyed since they registered compare equal to null and are skipped.
		foreach (GameObject enemy in attackingEnemies) {	
			if (enemy != null) {
				enemy.SendMessage ("targetDied", gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		attackingEnemies.Clear (); 
		// The object stays in the scene for 3 seconds before removal.
		Destroy(gameObject, 3f);	
	}

	void addToAttackerList(GameObject gO) {
		attackingEnemies.Add (gO);
	}

	void removeFromAttackerList(GameObject gO) {
		attackingEnemies.Remove (gO);
	}

	void enable() {
		GetComponent<Rigidbody> ().mass = 100;
	}

	void activate() {
		isAlive = true;
		Destroy(triggerCol);
		GetComponent<Rigidbody>().isKinematic = false;
	}

	void setBlockRotation(string orient) {
		blockRotation = orient;

	}

	void OnTriggerExit(Collider col) {
		// Sent to the other object, not to this block, so it is the neighbour whose TriggerLeft
		// runs.
		col.gameObject.SendMessage ("TriggerLeft", SendMessageOptions.DontRequireReceiver);
	}

	void TriggerLeft() {
		rend.material = blockDefault;
		blockTouching = false;
	}

	void OnTriggerStay(Collider col) {
		col.gameObject.SendMessage ("InTrigger", SendMessageOptions.DontRequireReceiver);
	}

	void InTrigger() {
		// blockTouching makes the red material be assigned once per contact, and triggerOn false
		// suppresses the tint entirely.
		if (triggerOn && !blockTouching) {
			rend.material = blockRed;
			blockTouching = true;
		}
	}

	public void ToggleTrigger(bool triggerOn) {
		this.triggerOn = triggerOn;
		// Disabling the trigger collider also stops the OnTriggerStay and OnTriggerExit events it
		// produces.
		triggerCol.enabled = triggerOn;
	}
}
