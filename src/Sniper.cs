/*
 * Drives one sniper unit of either team: each frame it picks a target, turns toward it, walks into
 * range using physics velocity, and fires hitscan shots with effects, damage and a fading tracer.
 * Targets come from four sources: a periodic OverlapSphere scan for the nearest enemy, a forward
 * SphereCast for enemy blocks, a fall-back to the enemy base, or an outside SetTarget call. Units
 * talk only through SendMessage; attackers register with their target through addToAttackerList,
 * and targetDied tells them to drop it. Nothing runs in Update or FixedUpdate until activate sets
 * isAlive, and a hard collision calls kill, which turns the body into a ragdoll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Sniper : MonoBehaviour {
	
	public GameObject gunTip;
	public ParticleSystem gunSmoke;
	public GameObject enemyBase;
	public int cost = 50;
	private Collider[] enemies;
	private Vector3 position;
	private Vector3 targetDirection;
	private Vector3 targetDirectionFromGun;
	private Quaternion targetRotation;
	public GameObject targetEnemy;
	private Rigidbody rigB;
	/// <summary>
	/// Target kind: 0 none, 1 an enemy unit, 2 an enemy block, 3 the enemy base. Scanning runs only
	/// while this is not 1, so a chosen unit is kept until targetDied resets it.
	/// </summary>
	private int targetSet;
	private string friendlyTeam;
	private string enemyTeam;
	private string enemyTeamBlocks;
	private bool isMoving;
	private bool isAlive;
	private bool isTargetAlive;
	private bool aiming;
	/// <summary>
	/// Frame counter after a shot: shoot sets it to 1, shootingTick counts up to 5 and then back to
	/// 0, and while it is nonzero the animator shows the firing state.
	/// </summary>
	private int shooting;
	public float detectionRadius = 40f;
	public float attackRange = 40f;
	/// <summary>
	/// Holds a squared distance after FindTarget, and the real distance once aimAtTarget has the
	/// unit facing its target.
	/// </summary>
	private float distance = Mathf.Infinity;
	private int enemyLayer;
	private int enemyBlockLayer;
	public bool defenceStance;
	private Animator anim;
	/// <summary>
	/// Set when a shot's damage message left the target dead; killNext then pushes the ragdoll one
	/// frame later.
	/// </summary>
	private bool killNextFrame;
	private GameObject gameManager;
	private int baseDamage = 100;
	private float weaponReload = 6f;
	private float bulletSpread = 0.01f;
	private bool scanForEnemy = true;
	private float rotationSpeed = 100f;
	private float movementSpeed = 3f;
	private bool scanForBlock = true;
	private bool weaponReloaded = true;
	public AudioClip gunShotSound;
	private AudioSource aSource;
	private LineRenderer gunTraceLine;
	/// <summary>
	/// Units that registered this one as their target; kill sends each of them targetDied.
	/// </summary>
	private List<GameObject> attackingEnemies = new List<GameObject>();
	/// <summary>
	/// Index 0 is the gun tip, 1 the shot's end point, and 2 the shot direction used to grow the
	/// tracer.
	/// </summary>
	private Vector3[] gunTracePositions = new Vector3[3];
	private Color[] gunTraceColors = new Color[2];
	private float distanceToHit;
	private bool displayTracer;
	private int gunFrameCounter;
	public ParticleSystem blueBlood;
	public ParticleSystem redBlood;
	public ParticleSystem spark;
	/// <summary>
	/// Layer mask with bits 12 and 13 set (4096 + 8192); kill moves a dead unit's root object to
	/// layer 12.
	/// </summary>
	private int unitsLayers = 12288;
	private bool resetArmaturePosition;
	public GameObject armature;
	public int weaponIndex;
	public GameObject weaponLocation;

	// Use this for initialization
	void Start () {

		// The tag sets the friendly team, the enemy team and the enemy base; enemy layers are
		// looked up by the same names as the tags.
		if (this.tag == "RedTeam") 
		{
			friendlyTeam = "RedTeam";
			enemyTeam = "BlueTeam";
			enemyTeamBlocks = "BlueTeamBlocks";
			enemyBase = GameObject.Find ("BlueTeamBase");
		} else if (this.tag == "BlueTeam") 
		{
			friendlyTeam = "BlueTeam";
			enemyTeam = "RedTeam";
			enemyTeamBlocks = "RedTeamBlocks";
			enemyBase = GameObject.Find ("RedTeamBase");
		}

		enemyLayer = 1 << LayerMask.NameToLayer(enemyTeam);
		enemyBlockLayer = 1 << LayerMask.NameToLayer(enemyTeamBlocks);
		anim = GetComponentInChildren<Animator> ();
		rigB = gameObject.GetComponent<Rigidbody>();

		RaycastHit hit;
		// A ground object named Block within 8 units below puts the unit in defence stance, which
		// stops it from walking and from targeting the base.
		if (Physics.Raycast (transform.position, Vector3.down, out hit, 8f)) 
		{
			if (hit.transform.name == "Block")
			{
				defenceStance = true;
			}
		}

		gameManager = GameObject.Find ("GameManager");

		aSource = GetComponent<AudioSource> ();
		aSource.clip = gunShotSound;

		gunTraceLine = GetComponentInChildren<LineRenderer> ();
		// The tracer fades along its length, from opaque white at the gun to fully transparent at
		// the far end.
		gunTraceColors[1] = Color.white;
		gunTraceColors[1].a = 0f;
		gunTraceColors[0] = Color.white;
		gunTraceColors[0].a = 1f;
	}
	
	// Update is called once per frame
	void Update () {
		
		if (isAlive)
		{
			if (killNextFrame)
			{
				killNext();
			}
			
			// Rescans at most every 0.5 s (scanCoolDown) and never while locked on a unit. A block
			// target survives this reset, so a nearby enemy can replace it but an empty scan does
			// not.
			if (targetSet != 1 && scanForEnemy)
			{
				enemies = null;
				if (targetSet != 2)
				{
					isTargetAlive = false;
					targetEnemy = null;
					distance = Mathf.Infinity;
				}
				if (scanForEnemy)
				{
					enemies = Physics.OverlapSphere(transform.position, detectionRadius, enemyLayer);
					if (enemies.Length != 0)
					{
						position = transform.position;
						// When leaving a block for a unit, the block is told to drop this attacker
						// first.
						if (targetSet == 2)
						{
							targetEnemy.SendMessage("removeFromAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
						}
						FindTarget();
					}
					else if (targetSet != 2 && !defenceStance)
					{
						// With no enemies in range the unit heads for the enemy base, unless it is
						// defending or already attacking a block.
						targetEnemy = enemyBase;
						targetSet = 3;
						isTargetAlive = true;
					}
					scanForEnemy = false;
					StartCoroutine(scanCoolDown(0.5f));
				}
				
				RaycastHit hit;
				// While walking, the first enemy block within 200 units straight ahead becomes the
				// target; scanForBlock then stays off until a new unit target or targetDied turns
				// it back on.
				if (isMoving && targetSet != 1 && scanForBlock && !defenceStance && Physics.SphereCast(transform.position, 0.5f, transform.forward, out hit, 200f, enemyBlockLayer))
				{
					targetEnemy = hit.transform.gameObject;
					targetEnemy.SendMessage("addToAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
					targetSet = 2;
					isTargetAlive = true;
					scanForBlock = false;
				}
			}
			
			if (targetSet != 0)
			{
				if (isTargetAlive)
				{
					aimAtTarget();
				}
				else
				{
					targetEnemy = null;
					isTargetAlive = false;
					distance = Mathf.Infinity;
					enemies = null;
					aiming = false;
				}
			}
			
			// Animator parameter: 1 walking, 3 firing, 2 aiming, 0 idle; a unit in defence stance
			// never shows walking.
			if (isMoving && !defenceStance)
			{
				anim.SetInteger("AnimParameter",1);
			}
			else if (aiming)
			{
				if (shooting != 0)
				{
					anim.SetInteger("AnimParameter", 3);
				}
				else
				{
					anim.SetInteger("AnimParameter", 2);
				}
			}
			else
			{
				anim.SetInteger("AnimParameter",0);
			}
			
			if (shooting != 0)
			{
				shootingTick();
			}
		}
		
		if (displayTracer)
		{
			displayGunTrace();
		}

		// Once the unit has walked, the armature is put back to its rest offset on the first frame
		// it stands still.
		if (!resetArmaturePosition)
		{
			if (isMoving) 
			{
				resetArmaturePosition = true;	
			}
		}
		
		if (!isMoving)
		{
			if (resetArmaturePosition)
			{
				resetArmaturePos();
			}
		}
	}
	
	void FixedUpdate()
	{
		if (isAlive)
		{
			if (isMoving && !defenceStance)
			{
				move();
			}
		}
	}
		
	// Finds closest enemy to the unit
	void FindTarget () 
	{
		// Compares squared distances to avoid square roots: enemies 3 and 4 units away give 9 and
		// 16, so the first is chosen.
		distance = Mathf.Infinity;
		Collider target = null;
		foreach (Collider detectedEnemy in enemies)
		{
			Vector3 difference = detectedEnemy.transform.position - position;
			float currentDistance = difference.sqrMagnitude;
			if (currentDistance < distance)
			{
				target = detectedEnemy;
				distance = currentDistance;
			}
		}
		if (target != null)
		{
			targetEnemy = target.gameObject;
			targetSet=1;
			isTargetAlive = true;
			scanForBlock = true;
			targetEnemy.SendMessage("addToAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
		
	// Aims rifle at target and determines if unit needs to move or not
	void aimAtTarget()
	{
		// Only yaw is used. The unit turns at up to 100 degrees per second, and because isMoving
		// is cleared first, it turns in place until it is within 5 degrees of facing the target.
		targetDirection = targetEnemy.transform.position - transform.position;
		targetDirection.y = 0;
		targetDirection.Normalize();
		targetRotation = Quaternion.LookRotation(targetDirection);
		transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
		isMoving = false;
		if (Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.y, targetRotation.eulerAngles.y)) < 5f)
		{
			distance = (targetEnemy.transform.position - transform.position).magnitude;
			if (targetSet == 1 || targetSet == 2)
			{
				// With attackRange 40, a target 45 away makes the unit walk and one 30 away makes
				// it aim; walking stops as soon as the target is back inside range.
				if (distance > attackRange)
				{
					isMoving = true;
					aiming = false;
				}
				else
				{
					aiming = true;
				}
				if (weaponReloaded && distance < attackRange && !isMoving)
				{
					// Firing also waits for the animator's base layer to reach the Aim state, so a
					// shot comes only once the aiming animation is playing.
					if (anim.GetCurrentAnimatorStateInfo(0).IsName("Aim") && isTargetAlive)
					{
						shoot();
					}
				}		
			}
			else if (targetSet == 3)
			{
				// Coming within 2 units of the enemy base sends endGame to the game manager with
				// this unit's tag.
				if (distance > 2)
				{
					isMoving = true;
					aiming = false;
				}
				else
				{
					gameManager.SendMessage("endGame", transform.tag, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}
		
	// Moves unit towards target
	void move()
	{
		// In FixedUpdate, Time.deltaTime equals the fixed step, so with the default 0.02 s the
		// speed is 3 × 45 × 0.02 = 2.7 units/s. Vertical velocity is kept so that gravity still
		// acts.
		Vector3 velo = transform.forward * movementSpeed * 45f * Time.deltaTime;
		velo.y = rigB.velocity.y;
		rigB.velocity = velo;
	}
	
	// Makes a shot towards target
	void shoot()
	{
		targetDirectionFromGun = targetEnemy.transform.position - gunTip.transform.position;
		// Fires only when the gun tip points within about 18 degrees of the target (cosine 0.95);
		// otherwise this call does nothing and no reload starts.
		if (Vector3.Dot (targetDirectionFromGun.normalized, gunTip.transform.forward.normalized) > 0.95f)
		{
			if (targetSet == 1)
			{
				// Against units, the aim point is raised by 0.2 before normalizing, so the raise
				// gives a steeper angle at short range.
				targetDirectionFromGun.y += 0.2f;
			}
			targetDirectionFromGun.Normalize ();
			// Spread is added after normalizing, so each component moves by up to bulletSpread
			// (0.01 by default, or the weapon's value).
			targetDirectionFromGun.x += Random.Range (-bulletSpread, bulletSpread);
			targetDirectionFromGun.y += Random.Range (-bulletSpread, bulletSpread);
			targetDirectionFromGun.z += Random.Range (-bulletSpread, bulletSpread);

			gunSmoke.Play ();
			aSource.PlayOneShot (gunShotSound, 2f);

			shooting = 1;

			displayTracer = true;

			gunTracePositions [0] = gunTip.transform.position;
			gunTracePositions [1] = targetDirectionFromGun.normalized * attackRange + gunTracePositions [0];
			gunTracePositions [2] = targetDirectionFromGun;

			RaycastHit hit;
			if (Physics.Raycast (gunTip.transform.position, targetDirectionFromGun, out hit, attackRange)) 
			{
				gunTracePositions [1] = hit.point;

				string hitName = hit.transform.name;
				float damageMult;
				Quaternion hitRotation = Quaternion.LookRotation (-targetDirectionFromGun);
				damageMult = 1f;
				// The effect and damage are chosen by the hit object's name: rifle men and snipers
				// bleed, while cannons take 0.2 and musketoons 0.1 of base damage, which is 20 and
				// 10 with the default 100. Anything else takes full damage with no effect.
				if (hitName == "RifleManRed(Clone)")
				{
					redBlood.transform.position = hit.point;
					redBlood.transform.rotation = hitRotation;
					redBlood.Play ();
				} 
				else if (hitName == "RifleManBlue(Clone)")
				{
					blueBlood.transform.position = hit.point;
					blueBlood.transform.rotation = hitRotation;
					blueBlood.Play ();
				}
				else if (hitName == "CannonRed(Clone)" || hitName == "CannonBlue(Clone)")
				{
					spark.transform.position = hit.point;
					spark.transform.rotation = hitRotation;
					spark.Play ();
					damageMult = 0.2f;
				}
				else if (hitName == "SniperRed(Clone)")
				{
					redBlood.transform.position = hit.point;
					redBlood.transform.rotation = hitRotation;
					redBlood.Play ();
				} 
				else if (hitName == "SniperBlue(Clone)")
				{
					blueBlood.transform.position = hit.point;
					blueBlood.transform.rotation = hitRotation;
					blueBlood.Play ();
				}
				else if (hitName == "MusketoonRed(Clone)" || hitName == "MusketoonBlue(Clone)")
				{
					spark.transform.position = hit.point;
					spark.transform.rotation = hitRotation;
					spark.Play ();
					damageMult = 0.1f;
				}
				hit.transform.SendMessage ("dealDamage", baseDamage * damageMult, SendMessageOptions.DontRequireReceiver);
				distanceToHit = (hit.point - gunTracePositions [0]).magnitude;
				// SendMessage runs receivers at once, so if dealDamage led to a targetDied call
				// back to this unit, isTargetAlive is already false here and the ragdoll push
				// moves to the next frame.
				if (!isTargetAlive)
				{
					killNextFrame = true;
				}
			}
			else
			{
				gunTracePositions [1] = targetDirectionFromGun * attackRange + gunTracePositions [0];
				distanceToHit = (gunTracePositions [1] - gunTracePositions [0]).magnitude;
			}
			// The reload starts only for a shot that was actually fired; weaponReloaded then
			// blocks further shots for weaponReload seconds (6 by default).
			StartCoroutine (reload (weaponReload));
		}
	}
		
	IEnumerator reload(float reloadTime)
	{
		weaponReloaded = false;
		yield return new WaitForSeconds(reloadTime);
		weaponReloaded = true;
	}

	IEnumerator scanCoolDown(float reloadTime)
	{
		yield return new WaitForSeconds(reloadTime);
		scanForEnemy = true;
	}

	void killNext()
	{
		RaycastHit ragdoll;
		// Casts the last shot again against the layer mask to find the ragdoll part now in the
		// line of fire, and throws it with a force of 30000 along the shot direction.
		Physics.Raycast (gunTip.transform.position, targetDirectionFromGun, out ragdoll, attackRange, unitsLayers);
		if (ragdoll.rigidbody != null)
		{
			ragdoll.rigidbody.AddForceAtPosition(targetDirectionFromGun * 30000f, ragdoll.point);
		}
		killNextFrame = false;
	}
	
	void kill()
	{
		// The game manager is told first. Clearing isAlive stops all Update and FixedUpdate logic,
		// and each attacker is sent targetDied so that it drops this unit.
		gameManager.SendMessage ("unitDied", gameObject, SendMessageOptions.DontRequireReceiver);

		isAlive = false;

		foreach (GameObject enemy in attackingEnemies)
		{
			if (enemy != null)
			{
				enemy.SendMessage("targetDied", gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		attackingEnemies.Clear ();

		Destroy (rigB);
		Destroy (gameObject.GetComponent<Collider>());
		
		// With the animator off and the root body removed, each child rigidbody becomes a free
		// ragdoll part: it is made non-kinematic, its collider is enabled and it is detached from
		// the hierarchy. The hood has several colliders, so all of them are enabled.
		anim.enabled = false;
		
		Rigidbody[] rigidBodies = gameObject.GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rig in rigidBodies)
		{
			rig.isKinematic = false;
			rig.GetComponent<Collider>().enabled = true;
			if (rig.name == "SniperHood")
			{
				Collider[] colliders = rig.GetComponents<Collider>();
				for (int i = 0; i < colliders.Length; i++)
				{
					colliders[i].enabled = true;
				}
			}
			rig.transform.parent = null;
		}

		gameObject.layer = 12;
	}
	
	void shootingTick()
	{
		if (shooting < 5)
		{
			shooting++;
		}
		else
		{
			shooting = 0;
		}
	}

	/// <summary>
	/// Called by attackers through SendMessage; duplicate entries are kept, and each removal takes
	/// out only one entry.
	/// </summary>
	void addToAttackerList(GameObject gO)
	{
		attackingEnemies.Add (gO);
	}

	void removeFromAttackerList(GameObject gO)
	{
		attackingEnemies.Remove (gO);
	}

	void targetDied(GameObject gO)
	{
		// Only the current target matters. Besides clearing it, this pauses scanning for 0.5 s and
		// turns block search back on, so the next target comes from a fresh scan.
		if (gO == targetEnemy)
		{
			isTargetAlive = false;
			targetSet = 0;
			targetEnemy = null;
			distance = Mathf.Infinity;
			enemies = null;
			aiming = false;
			shooting = 0;

			scanForEnemy = false;
			scanForBlock = true;
			StartCoroutine(scanCoolDown(0.5f));
		}
	}

	void activate()
	{
		// The unit stays inert and kinematic until this message arrives.
		isAlive = true;
		GetComponent<Rigidbody> ().isKinematic = false;
	}

	void setStance(bool defenceStance)
	{
		this.defenceStance = defenceStance;
		// Defending units shoot as far as they can detect (detectionRadius); both values are 40 by
		// default, so only a changed radius makes a difference.
		if (defenceStance) 
		{
			attackRange = detectionRadius;
		}
		else
		{
			attackRange = 40f;
		}
	}

	void displayGunTrace()
	{
		// The line stays hidden for the first two frames, then grows to a third, two thirds and
		// the full hit distance on frames 2, 3 and 4. Alpha is reset to 1 on frame 2 and drops by
		// 0.033 each frame, reaching about 0.08 at frame 29; the line is hidden at 30.
		if (gunFrameCounter == 2)
		{
			gunTraceLine.enabled = true;
			gunTraceColors[0].a = 1f;
			Vector3 lineEnd = (gunTracePositions [2].normalized * distanceToHit * 0.33f) + gunTracePositions [0];
			gunTraceLine.SetPosition(0, gunTracePositions[0]);
			gunTraceLine.SetPosition(1, lineEnd);
		}

		if (gunFrameCounter == 3)
		{
			Vector3 lineEnd = (gunTracePositions [2].normalized * distanceToHit * 0.67f) + gunTracePositions [0];
			gunTraceLine.SetPosition(0, gunTracePositions[0]);
			gunTraceLine.SetPosition(1, lineEnd);
		}

		if (gunFrameCounter == 4)
		{
			Vector3 lineEnd = (gunTracePositions [2].normalized * distanceToHit) + gunTracePositions [0];
			gunTraceLine.SetPosition(0, gunTracePositions[0]);
			gunTraceLine.SetPosition(1, lineEnd);
		}

		gunTraceColors [0].a -= 0.033f;
		gunTraceLine.SetColors (gunTraceColors [0], gunTraceColors [1]);

		gunFrameCounter++;
		if (gunFrameCounter >= 30)
		{
			gunFrameCounter = 0;
			displayTracer = false;
			gunTraceLine.enabled = false;
		}
	}

	void resetArmaturePos()
	{
		resetArmaturePosition = false;

		Vector3 startingPos = new Vector3(0f, -1.2f, 0f);
		armature.transform.localPosition = startingPos;
	}

	void SetTarget(GameObject target)
	{
		// An ordered target switches the unit to offensive stance. Only the six block prefab names
		// count as blocks; anything else is treated as a unit.
		setStance(false);
		targetEnemy = target;
		if (target.name == "LongBlockRed(Clone)" || target.name == "LongBlockBlue(Clone)" || target.name == "HalfBlockRed(Clone)" || target.name == "HalfBlockBlue(Clone)" || target.name == "QuarterBlockRed(Clone)" || target.name == "QuarterBlockBlue(Clone)")
		{
			targetSet = 2;
		}
		else
		{
			targetSet = 1;
		}
		isTargetAlive = true;
		scanForBlock = true;
		targetEnemy.SendMessage("addToAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
	}

	void SetWeapon(int weaponIndex)
	{
		// GameManager is looked up again so this works whether or not Start has run. The index
		// picks matching entries from the weapon manager's rifle prefab, damage, reload and spread
		// arrays.
		this.weaponIndex = weaponIndex;
		gameManager = GameObject.Find ("GameManager");
		GameObject thisWeapon;
		WeaponManager weaponComponent = gameManager.GetComponent<WeaponManager>();

		thisWeapon = Instantiate (weaponComponent.sniperRifle[weaponIndex]);
		thisWeapon.transform.SetParent (weaponLocation.transform);
		thisWeapon.transform.localPosition = new Vector3 (0f, 0f, 0f);
		thisWeapon.transform.localRotation = Quaternion.Euler (0f, -180f, 220f);

		baseDamage = weaponComponent.sniperDamage [weaponIndex];
		weaponReload = weaponComponent.sniperReload [weaponIndex];
		bulletSpread = weaponComponent.sniperSpread [weaponIndex];
	}

	void OnCollisionEnter (Collision col)
	{
		if (isAlive) 
		{
			// Any collision at a relative speed of 6 or more kills the unit; nothing happens
			// before activate or after death.
			if (col.relativeVelocity.magnitude >= 6f) 
			{
				kill ();
			}
		}
	}
}
