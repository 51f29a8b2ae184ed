/*
 * A Unity rifleman unit that stays idle until an activate message arrives, then scans for targets,
 * turns toward them and either walks, aims or fires. The team and enemy layers come from its own
 * tag in Start. Update throttles enemy scans, falls back to the enemy base when no unit is near,
 * and locks onto enemy blocks spotted ahead while walking. It shares targetSet, isTargetAlive,
 * isMoving, aiming and shooting with the methods in the other part, which set them while aiming
 * and firing. FixedUpdate applies the walking velocity.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class RiflemanBak : MonoBehaviour {

	public float detectionRadius = 30f;
	private float rotationSpeed = 100f;
	private float movementSpeed = 3f;
	public  float attackRange   = 20f;
	private float distance      = Mathf.Infinity;
	private bool scanForEnemy   = true;
	private bool scanForBlock   = true;

	private List<GameObject> attackingEnemies = new List<GameObject>();

	public GameObject enemyBase, gunTip;				 //set values in inspector
	public ParticleSystem gunSmoke;
	private Collider[] enemies;
	private Vector3 position, targetDirection, targetDirectionFromGun;
	private Quaternion targetRotation;
	public GameObject targetEnemy;
	/// <summary>
	/// Target kind: 0 none, 1 nearest enemy unit from FindTarget, 2 enemy block from the sphere
	/// cast, 3 the enemy base; enemy scans are skipped while it is 1.
	/// </summary>
	private int targetSet;
	private string friendlyTeam, enemyTeam, enemyTeamBlocks;
	private bool isMoving, isAlive, isTargetAlive, aiming, killNextFrame, weaponReloaded = true;
	private int shooting, enemyLayer, enemyBlockLayer;
	public bool defenceStance;

	private Animator anim;
		
	void Start () {
		// Any other tag leaves the team names unset.
		if (tag == "RedTeam") {
			friendlyTeam = "RedTeam";
			enemyTeam = "BlueTeam";
			enemyTeamBlocks = "BlueTeamBlocks";
		}
		else if (tag == "BlueTeam") {
			friendlyTeam = "BlueTeam";
			enemyTeam = "RedTeam";
			enemyTeamBlocks = "RedTeamBlocks";
		}

		// Turns layer indices into bit masks, e.g. layer 9 gives 1 << 9 = 512.
		enemyLayer = 1 << LayerMask.NameToLayer(enemyTeam);
		enemyBlockLayer = 1 << LayerMask.NameToLayer(enemyTeamBlocks);

		anim = gameObject.GetComponentInChildren<Animator>();

		RaycastHit hit;			//check if spawned on block
		// Standing on an object named "Block" within 8 units below puts the unit in defence
		// stance.
		if (Physics.Raycast(transform.position, Vector3.down, out hit, 8f)) {
			if (hit.transform.name == "Block") {
				defenceStance = true;
			}
		}
		
		if (defenceStance) {
			// In defence stance anything detected is in range, and the unit never walks.
			attackRange = detectionRadius;
		}
	}
		
	void Update() {
		if (isAlive) {
			if (killNextFrame) {
				killNext ();
			}

			if (targetSet != 1 && scanForEnemy) {
					
				enemies = null;
				// A block target (2) survives the rescan; other targets are cleared first.
				if (targetSet != 2) {
					isTargetAlive = false;
					targetEnemy = null;
					distance = Mathf.Infinity;
				}
					
					
				if (scanForEnemy) {	
					enemies = Physics.OverlapSphere (transform.position, detectionRadius, enemyLayer);
					if (enemies.Length != 0) {
						position = transform.position;
						if (targetSet == 2) {						//if loosing blockAttack-target
							// Leaves the block's attacker list before switching to an enemy unit.
							targetEnemy.SendMessage ("removeFromAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
						}
						FindTarget ();
					} 
					else if (targetSet != 2 && !defenceStance) {
						targetEnemy = enemyBase;
						targetSet = 3;
						isTargetAlive = true;
					}
					scanForEnemy = false;
					// Enemy scans run at most every 0.5 seconds.
					StartCoroutine (scanCoolDown (0.5f));
				}
					
				RaycastHit hit;			//scan for enemy block
				// Blocks are only searched while walking; after a lock, scanForBlock stays off
				// until FindTarget or targetDied sets it again.
				if (isMoving && targetSet != 1  && scanForBlock && !defenceStance) {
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
				}
				else {
					targetEnemy = null;
					isTargetAlive = false;
					distance = Mathf.Infinity;
					enemies = null;
					aiming = false;
				}
			}

			// Animator value by priority: walking gives 1, aiming gives 3 while the shot counter
			// runs and 2 otherwise, else 0.
			if (isMoving && !defenceStance) {
				anim.SetInteger ("AnimParameter", 1);
			} 
			else if (aiming) {
				if (shooting != 0) {
					anim.SetInteger ("AnimParameter", 3);
				} 
				else {
				anim.SetInteger ("AnimParameter", 2);
				}
			} 
			else {
				anim.SetInteger ("AnimParameter", 0);
			}


			if (shooting != 0) {
				// After a shot the counter advances once per frame until it wraps to 0.
				shootingTick ();
			}
		}
	}

	void FixedUpdate() {
		if (isAlive && isMoving && !defenceStance) {
			move ();
		}
	}
}
