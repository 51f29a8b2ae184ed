/*
 * Unity AI for a rifleman that picks a target, turns to face it, walks into range and fires
 * hitscan shots. The team comes from the tag and sets the enemy layers and enemy base. Every 0.5
 * seconds Update scans a sphere for enemy units and takes the nearest one; if none is found it
 * falls back to the enemy base. While walking, it also sphere-casts ahead for enemy blocks.
 * targetSet records the target kind: 0 none, 1 unit, 2 block, 3 base. Targets learn who is
 * attacking them through addToAttackerList and removeFromAttackerList, and they answer with
 * targetDied. On death the unit becomes a ragdoll.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI; 

public class RiflemanOld : MonoBehaviour {

	public int cost = 100;
	public float detectionRadius = 30f;
	public float attackRange = 20f;
	private float rotationSpeed = 100f;
	private float movementSpeed = 3f;
	/// <summary>
	/// Holds a squared distance inside FindTarget but the real distance after aimAtTarget.
	/// </summary>
	private float distance = Mathf.Infinity;
	public GameObject gunTip;
	public ParticleSystem gunSmoke;
	public ParticleSystem blueBlood;
	public ParticleSystem redBlood;
	public GameObject enemyBase;
	private Collider[] enemies;
	private Vector3 position, targetDirection, targetDirectionFromGun;
	private Quaternion targetRotation;
	public GameObject targetEnemy;
	private Rigidbody rigB;
	private int targetSet = 0;
	private string friendlyTeam, enemyTeam, enemyTeamBlocks;

	private bool scanForEnemy = true;
	private bool scanForBlock = true;

	/// <summary>
	/// isAlive starts false, so Update and FixedUpdate do nothing until activate runs.
	/// </summary>
	private bool isMoving, isAlive, isTargetAlive;
	/// <summary>
	/// Only weaponReloaded is initialised to true; aiming starts false.
	/// </summary>
	private bool aiming, weaponReloaded = true;
	/// <summary>
	/// 0 when idle; after a shot it counts 1 to 5 frames to drive the shooting animation.
	/// </summary>
	private int shooting = 0;
	private int enemyLayer, enemyBlockLayer;


	public bool defenceStance = false;

	private Animator anim;

	private bool killNextFrame = false;
	/// <summary>
	/// Units currently targeting this one, which are told when it dies.
	/// </summary>
	private List<GameObject> attackingEnemies = new List<GameObject>(); 

	private GameObject gameManager;

	public AudioClip gunShotSound;
	private AudioSource aSource;

	private LineRenderer gunTraceLine;
	private Vector3[] gunTracePositions = new Vector3[3];
	private Color[] gunTraceColors = new Color[2];
	private float distanceToHit;

	private bool displayTracer = false;
	private int gunFrameCounter = 0;

 

	void Start () {
		if (tag == "RedTeam") {
			friendlyTeam = "RedTeam";
			enemyTeam = "BlueTeam";
			enemyTeamBlocks = "BlueTeamBlocks";
			enemyBase = GameObject.Find ("BlueTeamBase");
		} else if (tag == "BlueTeam") {
			friendlyTeam = "BlueTeam";
			enemyTeam = "RedTeam";
			enemyTeamBlocks = "RedTeamBlocks";
			enemyBase = GameObject.Find ("RedTeamBase");
		}
		// Turns a layer index into a bit mask; for example, layer 12 gives 4096.
		enemyLayer = 1 << LayerMask.NameToLayer (enemyTeam);
		enemyBlockLayer = 1 << LayerMask.NameToLayer (enemyTeamBlocks);
		anim = gameObject.GetComponentInChildren<Animator> ();
		rigB = gameObject.GetComponent<Rigidbody> ();

		RaycastHit hit;
		// Standing within 8 units above an object named "Block" puts the unit in defence stance,
		// which stretches attack range to detection radius.
		if (Physics.Raycast (transform.position, Vector3.down, out hit, 8f) && hit.transform.name == "Block") {
			defenceStance = true;
		}

		if (defenceStance) {
			attackRange = detectionRadius;
		}

		gameManager = GameObject.Find ("GameManager");

		aSource = GetComponent<AudioSource> ();
		aSource.clip = gunShotSound;

		gunTraceLine = GetComponent<LineRenderer> ();
		gunTraceColors [1] = Color.white;
		// The tracer fades from an opaque start to a transparent end.
		gunTraceColors [1].a = 0;
		gunTraceColors [0] = Color.white;
		gunTraceColors [0].a = 1;
			

	}
	
	void Update () {
		if (isAlive) {
			if (killNextFrame) {
				killNext ();
			}

			// A unit target (1) is held until it dies; block and base targets can still be
			// replaced by a scan.
			if (targetSet != 1 && scanForEnemy) {
				enemies = null;

				// A block target (2) survives the reset, so it is kept when the scan finds no
				// units.
				if (targetSet != 2) {
					isTargetAlive = false;
					targetEnemy = null;
					distance = Mathf.Infinity;
				}

				if (scanForEnemy) {
					enemies = Physics.OverlapSphere (transform.position, detectionRadius, enemyLayer); 
					if (enemies.Length != 0) {
						position = transform.position;
						if (targetSet == 2) {
							// Switching from a block to a unit, the unit first deregisters from
							// the block.
							targetEnemy.SendMessage ("removeFromAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
						}
						FindTarget ();
					} else if (targetSet != 2 && !defenceStance) {
						targetEnemy = enemyBase;
						targetSet = 3;
						isTargetAlive = true;
					}	
					scanForEnemy = false;
					StartCoroutine (scanCoolDown (0.5f));
				}

				RaycastHit hit;
				// scanForBlock is cleared after a hit, so the block stays locked until FindTarget
				// or targetDied sets the flag again.
				if (isMoving && targetSet != 1 && scanForBlock && !defenceStance) {
					if (Physics.SphereCast (transform.position, 0.5f, transform.forward, out hit, 200f, enemyBlockLayer)) {
						targetEnemy = hit.transform.gameObject;
						targetEnemy.SendMessage ("addToAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
						targetSet = 2;
						isTargetAlive = true;
						scanForBlock = false;
					}
				}
			}

			if (targetSet != 0) {
				if (isTargetAlive) {
					aimAtTarget ();
				} else {
					targetEnemy = null;
					isTargetAlive = false;
					distance = Mathf.Infinity;
					enemies = null;
					aiming = false;
				}
			} 

			// Parameter values: 1 walking, 3 while the shot counter runs, 2 aiming, 0 otherwise.
			if (isMoving && !defenceStance) {
				anim.SetInteger ("AnimParameter", 1);
			} else if (aiming) {
				if (shooting != 0) {
					anim.SetInteger ("AnimParameter", 3);
				} else {
					anim.SetInteger ("AnimParameter", 2);
				}	
			} else {
				anim.SetInteger ("AnimParameter", 0);
			}
				

			if (shooting != 0) {
				shootingTick ();
			}
	
		}
		// This sits outside the isAlive check, so a tracer fired just before death still finishes
		// fading.
		if (displayTracer) {
			displayGunTrace ();
		}
	}

	void FixedUpdate() {
		if (isAlive && isMoving && !defenceStance) {
			move ();
		}
	}

	void FindTarget() {
		distance = Mathf.Infinity;
		Collider bestTarget = null;
		foreach (Collider col in enemies) {
			Vector3 difference = col.transform.position - position;
			// Squared distances keep the same ordering without a square root; targets 3 and 4
			// units away compare as 9 and 16.
			float curDistance = difference.sqrMagnitude;
			if(curDistance < distance) {
				bestTarget = col;
				distance = curDistance;
			}
		}
		if (bestTarget != null) {
			targetEnemy = bestTarget.gameObject;
			targetSet = 1;
			isTargetAlive = true;
			// Lets block scanning resume once this unit target is gone.
			scanForBlock = true;
			targetEnemy.SendMessage ("addToAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	void aimAtTarget() {
		targetDirection = targetEnemy.transform.position - transform.position;
		// Dropping the vertical component limits the turn to yaw.
		targetDirection.y = 0f;
		targetDirection.Normalize();
		targetRotation = Quaternion.LookRotation(targetDirection);
		// Turns at 100 degrees per second, about 1.7 degrees per frame at 60 fps.
		transform.rotation = Quaternion.RotateTowards (transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);

		isMoving = false;
		// Until the unit faces within 5 degrees, isMoving stays false, so it turns on the spot
		// before walking or shooting.
		if (Mathf.Abs (Mathf.DeltaAngle (transform.rotation.eulerAngles.y, targetRotation.eulerAngles.y)) < 5f) {

			distance = (targetEnemy.transform.position - transform.position).magnitude;
			if (targetSet == 1 || targetSet == 2) { //if infantry target or block target
				
				if (distance > attackRange) {
					isMoving = true;
					aiming = false;
		
				} else {
					aiming = true;
				}

				if (weaponReloaded && distance < attackRange && !isMoving) {
					// A shot only fires once the animator has reached the "Aim" state.
					if (anim.GetCurrentAnimatorStateInfo (0).IsName ("Aim") && isTargetAlive) { // prevents stutter bug
						shoot ();
					}
				}
			} else if (targetSet == 3) {
				if (distance > 2f) {
					isMoving = true;
					aiming = false;
				} else {
					// Inside 2 units of the base, endGame is sent with this team's tag on every
					// frame the unit stays there.
					gameManager.SendMessage ("endGame", transform.tag, SendMessageOptions.DontRequireReceiver);
				}
			}
		} 
	}

	void move() {
		// In FixedUpdate, deltaTime is the fixed step; at 0.02 s the speed is 3 × 45 × 0.02 = 2.7
		// units per second. Keeping the old y velocity lets gravity still apply.
		Vector3 calculatedVelocity = transform.forward * movementSpeed * 45f * Time.deltaTime;
		calculatedVelocity.y = rigB.velocity.y;
		rigB.velocity = calculatedVelocity;
	}

	void shoot() {

		targetDirectionFromGun = targetEnemy.transform.position - gunTip.transform.position;
		// A dot product above 0.95 means the target lies within about 18 degrees of the barrel.
		if (Vector3.Dot (targetDirectionFromGun.normalized, gunTip.transform.forward.normalized) > 0.95f) { //prevents shooting at enemy when shooting animation is slightly off
			if (targetSet == 1) {
				// Unit targets are aimed 0.2 units higher before normalising.
				targetDirectionFromGun.y += 0.2f;
			}

			targetDirectionFromGun.Normalize ();
			// The jitter is added after normalising, so the spread is up to ±0.02 per axis of a
			// unit vector.
			targetDirectionFromGun.x += Random.Range (-0.02f, 0.02f);
			targetDirectionFromGun.y += Random.Range (-0.02f, 0.02f);

			gunSmoke.Play ();
			aSource.PlayOneShot (gunShotSound, 2f);

			shooting = 1;

			displayTracer = true;
			gunTracePositions [0] = gunTip.transform.position;
			// The tracer ends at full range unless the ray hits something.
			gunTracePositions [1] = targetDirectionFromGun.normalized * attackRange + gunTracePositions [0];
			distanceToHit = attackRange;
			// Slot 2 holds the shot direction, not a position; displayGunTrace uses it to grow the
			// line.
			gunTracePositions [2] = targetDirectionFromGun;

			RaycastHit hit;
			if (Physics.Raycast (gunTip.transform.position, targetDirectionFromGun, out hit, attackRange)) {
				gunTracePositions [1] = hit.point;
				Quaternion hitRotation = Quaternion.LookRotation (-targetDirectionFromGun);

				if (hit.transform.name == "RifleManRed(Clone)") {
					redBlood.transform.position = hit.point;
					redBlood.transform.rotation = hitRotation;
					redBlood.Play ();

				} else if (hit.transform.name == "RifleManBlue(Clone)") {
					blueBlood.transform.position = hit.point;
					blueBlood.transform.rotation = hitRotation;
					blueBlood.Play ();
				}

				// Damage goes to whatever the ray hit first, which need not be targetEnemy.
				hit.transform.SendMessage ("dealDamage", 40, SendMessageOptions.DontRequireReceiver);
				distanceToHit = (hit.point - gunTracePositions[0]).magnitude;

				// SendMessage runs synchronously, so if dealDamage killed the target and it
				// answered with targetDied, isTargetAlive is already false here.
				if (!isTargetAlive) {
					killNextFrame = true;
				}


			}
			// Reload starts whether or not the ray hit.
			StartCoroutine (reload (3f));
		}
	}


	IEnumerator reload (float reloadTime) {
		weaponReloaded = false;
		yield return new WaitForSeconds (reloadTime);
		weaponReloaded = true;
	}

	IEnumerator scanCoolDown(float reloadTime ) {
		yield return new WaitForSeconds (reloadTime);
		scanForEnemy = true;
	}

	void killNext() { // on the frame after the target died, pushes the hit body along the shot direction
		RaycastHit hit;
		// Recasts along the last shot direction, because the body is only free to be pushed after
		// the kill has turned it into a ragdoll.
		Physics.Raycast (gunTip.transform.position, targetDirectionFromGun, out hit, attackRange);
		if (hit.rigidbody != null) {
			if (hit.transform.gameObject.layer == 12 || hit.transform.gameObject.layer == 13) { //check if its blue(12) or red(13) others shouldn't do anything
				hit.rigidbody.AddForceAtPosition (targetDirectionFromGun * 30000, hit.point);
			} 
		}
		killNextFrame = false;
	}

	void kill() {
		gameManager.SendMessage ("unitDied", gameObject, SendMessageOptions.DontRequireReceiver);
		isAlive = false;
		foreach (GameObject enemy in attackingEnemies) {	
			if (enemy != null) {
				enemy.SendMessage ("targetDied", gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		attackingEnemies.Clear (); 
		// Removing the root body and collider, disabling the animator, and unparenting the child
		// rigidbodies turns the unit into a ragdoll.
		Destroy (rigB);
		Destroy (GetComponent<Collider> ());
		anim.enabled = false;
		Rigidbody[] rigidbodies = gameObject.GetComponentsInChildren<Rigidbody> ();
		foreach (Rigidbody rigidBody in rigidbodies) {
			rigidBody.isKinematic = false;
			rigidBody.GetComponent<Collider> ().enabled = true;
			rigidBody.transform.parent = null;
		}

		gameObject.layer = 12;
			
	}

	void shootingTick() { //This acts as a timer for shooting animation. 
		// Counts from 1 up to 5 and then resets, so the shooting animation runs for about five
		// frames after a shot.
		if (shooting < 5) {
			shooting += 1;
		} else {
			shooting = 0;
		}
	}

	void addToAttackerList(GameObject gO) {
		attackingEnemies.Add (gO);
	}
		
	void removeFromAttackerList(GameObject gO) {
		attackingEnemies.Remove (gO);
	}

	void targetDied(GameObject gO) {
		// Ignores death notices from anything other than the current target; the 0.5 s scan
		// cooldown stops it retargeting at once.
		if (gO == targetEnemy) {
			isTargetAlive = false;
			targetSet = 0;
			targetEnemy = null;
			isTargetAlive = false;
			distance = Mathf.Infinity;
			enemies = null;
			aiming = false;
			shooting = 0;
			scanForEnemy = false;
			scanForBlock = true;
			StartCoroutine (scanCoolDown (0.5f));
		}
	}

	void activate() {
		isAlive = true;
		GetComponent<Rigidbody> ().isKinematic = false;
	}

	void setStance(bool defenceStance) {
		this.defenceStance = defenceStance;
		if(defenceStance) {
			attackRange = detectionRadius;
		} else {
			// Leaving defence stance resets the range to 20, not to the value it had before.
			attackRange = 20f;
		}
	}

	void displayGunTrace() {
		// On calls 2, 3 and 4 the line grows to 33%, 67% and 100% of distanceToHit; with a 20-unit
		// hit, the end moves to 6.6, 13.4 and 20 units.
		if (gunFrameCounter == 2) {
			gunTraceLine.enabled = true;
			gunTraceColors [0].a = 1f;
			Vector3 pos = gunTracePositions[2].normalized * distanceToHit * 0.33f + gunTracePositions[0];
			gunTraceLine.SetPosition (0, gunTracePositions [0]); 
			gunTraceLine.SetPosition (1, pos); 
		} else if (gunFrameCounter == 3) {
			Vector3 pos = gunTracePositions[2].normalized * distanceToHit * 0.67f + gunTracePositions[0];
			gunTraceLine.SetPosition (0, gunTracePositions [0]); 
			gunTraceLine.SetPosition (1, pos); 
		} else if (gunFrameCounter == 4) {
			Vector3 pos = gunTracePositions[2].normalized * distanceToHit + gunTracePositions[0];
			gunTraceLine.SetPosition (0, gunTracePositions [0]); 
			gunTraceLine.SetPosition (1, pos); 
		} 

		// Alpha falls by 0.033 on each call, leaving about 0.01 after the 30 calls before the line
		// is hidden.
		gunTraceColors [0].a -= 0.033f;
		gunTraceLine.SetColors (gunTraceColors [0], gunTraceColors [1]);

		gunFrameCounter += 1;
		if (gunFrameCounter >= 30) {
			gunFrameCounter = 0;
			displayTracer = false;
			gunTraceLine.enabled = false;
		}
	}
}
