/*
 * Target choice, aiming, firing, death and the messages that tie units together for RiflemanBak.
 * FindTarget picks the nearest detected collider, aimAtTarget turns toward the target and decides
 * between walking, aiming and shooting, and shoot fires a jittered ray and starts a reload. Units
 * keep lists of their attackers through addToAttackerList and removeFromAttackerList so that kill
 * can send targetDied to each of them. activate and setStance are message receivers that switch
 * the unit on and set its stance.
 */
using UnityEngine;
using System.Collections;

public partial class RiflemanBak : MonoBehaviour {
	
	/// <summary>
	/// Compares squared distances, e.g. enemies 3 and 4 units away give 9 and 16, so the first
	/// wins; distance holds this squared value until aimAtTarget replaces it with a real length.
	/// </summary>
	private void FindTarget() {

		distance = Mathf.Infinity;
		Collider closest = null;
		
		foreach (Collider target in enemies) {
			Vector3 directionToTarget = target.transform.position - position;
			float currentDistance = directionToTarget.sqrMagnitude;
			if (currentDistance < distance) {
				closest = target;
				distance = currentDistance;
			}
		}
				
		// closest stays null only for an empty array.
		if (closest != null) {
			targetEnemy = closest.gameObject;
			targetSet = 1;
			isTargetAlive = true;
			scanForBlock = true;

			targetEnemy.SendMessage ("addToAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	} 
		
	private void aimAtTarget () {

		targetDirection = targetEnemy.transform.position - transform.position;
		// Dropping the height component keeps the turn to yaw only.
		targetDirection.y = 0f;
		targetDirection.Normalize ();
		targetRotation = Quaternion.LookRotation (targetDirection);

		// At 100 degrees per second and 60 frames per second the unit turns about 1.67 degrees
		// each frame.
		transform.rotation = Quaternion.RotateTowards (transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);

		// The unit stops while turning; walking resumes only once it faces the target within 5
		// degrees and is out of range.
		isMoving = false;
		
		// Range and firing are only checked once facing is within 5 degrees, wrapping at 0/360.
		if (Mathf.Abs (Mathf.DeltaAngle (transform.rotation.eulerAngles.y, targetRotation.eulerAngles.y)) < 5f) {
			distance = (targetEnemy.transform.position - transform.position).magnitude;
			if (targetSet == 1 || targetSet == 2) {
				if (distance > attackRange) {
					isMoving = true;
					aiming = false;
				}
				else {
					aiming = true;
				}
				// A shot also needs the base animator layer to be in the "Aim" state.
				if (weaponReloaded && distance < attackRange && !isMoving) {
					if (anim.GetCurrentAnimatorStateInfo (0).IsName ("Aim")) {
						if (isTargetAlive) {
							shoot ();
						}
					}
				}
			}
			else if (targetSet == 3 && distance > 2f) {
				isMoving = true;
				aiming = false;
			}
		}
	}
		
	private void move () {
		// With Unity's default 0.02 s fixed step this gives 3 × 45 × 0.02 = 2.7, and the existing
		// vertical velocity is kept so gravity still acts.
		Vector3 movement = transform.forward * movementSpeed * 45f * Time.deltaTime;
		movement.y = GetComponent<Rigidbody>().velocity.y;
		GetComponent<Rigidbody>().velocity = movement;
	}
		
	private void shoot () {

		targetDirectionFromGun = targetEnemy.transform.position - gunTip.transform.position;		//direction
		if (targetSet == 1) {
			// Only unit targets are aimed 0.2 higher.
			targetDirectionFromGun.y = targetDirectionFromGun.y + 0.2f;
		}
		targetDirectionFromGun.Normalize ();

		// Jitter is added after normalising, so each axis can be off by up to 0.02.
		targetDirectionFromGun.x = targetDirectionFromGun.x + Random.Range (-0.02f, 0.02f);					//random deviation from intended target
		targetDirectionFromGun.y = targetDirectionFromGun.y + Random.Range (-0.02f, 0.02f);

		gunSmoke.Play ();					 																//play gun smoke effect
		shooting = 1;

		RaycastHit hit;
		if (Physics.Raycast (gunTip.transform.position, targetDirectionFromGun, out hit, attackRange)) {
					// Damage goes to whatever the ray hits first, which need not be the target.
					hit.transform.SendMessage ("dealDamage", 40 , SendMessageOptions.DontRequireReceiver);
					// SendMessage runs at once, so a fatal hit can already have cleared
					// isTargetAlive through targetDied; the body is then pushed on the next frame.
					if (!isTargetAlive) {
						killNextFrame = true;
					}
		}
		StartCoroutine(reload (3f));
	}

	IEnumerator reload (float reloadTime) {
		weaponReloaded = false;
		yield return new WaitForSeconds(reloadTime);
		weaponReloaded = true;
	}

	IEnumerator scanCoolDown (float reloadTime) {
		yield return new WaitForSeconds(reloadTime);
		scanForEnemy = true;
	}

	/// <summary>
	/// Recasts along the last shot direction and pushes a rigidbody on layer 12 (the layer kill
	/// sets) or 13 with force 30000.
	/// </summary>
	private void killNext () {
		RaycastHit hit;
		Physics.Raycast(gunTip.transform.position, targetDirectionFromGun, out hit, attackRange);
		if (hit.rigidbody != null) {
			if (hit.transform.gameObject.layer == 12 || hit.transform.gameObject.layer == 13) {
				hit.rigidbody.AddForceAtPosition(targetDirectionFromGun * 30000, hit.point);
			}
		}
		killNextFrame = false;
	}
	
	private void kill () {

		isAlive = false;

		// Every attacker is told of the death, then the list is emptied.
		foreach (GameObject attackingEnemy in attackingEnemies) {
			attackingEnemy.SendMessage ("targetDied", gameObject, SendMessageOptions.DontRequireReceiver);
		}
		attackingEnemies.Clear ();

		Destroy (GetComponent<Rigidbody> ());
		Destroy (GetComponent<Collider> ());

		anim.enabled = false;

		Rigidbody[] bodyParts = gameObject.GetComponentsInChildren<Rigidbody> ();

		// Child rigidbodies become loose, colliding and unparented, so the body falls as a
		// ragdoll.
		foreach (Rigidbody bodyPart in bodyParts) {				//ragdoll
			bodyPart.isKinematic = false;
			bodyPart.GetComponent<Collider> ().enabled = true;
			bodyPart.transform.parent = null;
		}
				
		gameObject.layer = 12;			//change layer to 'dead'
	}
		
	private void shootingTick () {
		// The counter runs from 1 up to 5 and then resets to 0, so the firing animation value
		// lasts about five frames.
		if (shooting < 5) {
			shooting = shooting + 1;
		} 
		else {
			shooting = 0;
		}
	}
				
	void addToAttackerList (GameObject gO) {
		// List.Add keeps duplicates, and Remove drops only one occurrence.
		attackingEnemies.Add (gO);
	}
		
	void removeFromAttackerList (GameObject gO) {
		attackingEnemies.Remove (gO);
	}
			
	void targetDied (GameObject gO) {
		// Only the current target's death resets the state; the next scan waits 0.5 seconds.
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
		
	void activate () {
		// Until this arrives, Update and FixedUpdate do nothing.
		isAlive = true;
	}
	
	void setStance (bool defenceStance) {
		// attackRange follows defenceStance only in Start, so this changes the flag alone.
		this.defenceStance = defenceStance;
	}
}
