/*
 * Drives one AI rifleman. Start picks the enemy layers from the unit's team tag. Update scans
 * every half second for the nearest enemy unit; failing that, it targets an enemy block in its
 * path or the enemy base, then turns, walks and fires at the target. Units and targets coordinate
 * through SendMessage calls (addToAttackerList, removeFromAttackerList, targetDied), so each side
 * can drop the other. Nothing runs until activate sets isAlive. SetWeapon assigns gameManager by
 * name and loads damage, reload and spread from its WeaponManager. kill turns the body into loose
 * ragdoll bones after a hard collision, and each shot's tracer fades over thirty frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Rifleman : MonoBehaviour
{
    public GameObject gunTip; // same as hit position
    public GameObject gameManager;
    public ParticleSystem gunSmoke;
    public GameObject enemyBase;
    private Collider[] enemies;
    private Vector3 position;
    private AudioSource aSource;
    private Rigidbody rigB;
    private Vector3 targetDirection;
    private Vector3 targetDirectionFromGun;
    private Quaternion targetRotation;
    public AudioClip gunShotSound;
    public ParticleSystem blueBlood;
    public ParticleSystem redBlood;
    public ParticleSystem spark;

    public int cost = 100;

    public GameObject targetEnemy;
    /// <summary>
    /// The code also uses 3 for the enemy base. Only value 1 stops Update from rescanning, so a
    /// unit coming into range overrides the base or a block.
    /// </summary>
    private int targetSet;// 0 = no target, 1 = target is enemy unit, 2 = target is enemy block
    public float detectionRadius = 30f;
    public float attackRange = 20f;

    private string friendlyTeam;
    private string enemyTeam;
    private string enemyTeamBlocks;

    private bool isMoving;
    private bool isAlive;
    private bool isTargetAlive;
    private bool aiming;

    /// <summary>
    /// Counter for the shoot animation. shoot sets it to 1, and shootingTick advances it to 5 and
    /// then back to 0, so the shoot pose is chosen on five consecutive Updates.
    /// </summary>
    private int shooting;

    private int enemyLayer;
    private int enemyBlockLayer;

    public bool defenceStance = false;

    private Animator anim;

    private int baseDamage = 40;
    private float weaponReload = 3.0f;
    /// <summary>
    /// Cleared by reload when a shot is fired and set again after the wait; aimAtTarget only calls
    /// shoot while this is true.
    /// </summary>
    private bool weaponReloaded = true;
    /// <summary>
    /// Set when a shot leaves the target flagged dead, and consumed by killNext on the next Update.
    /// </summary>
    private bool killNextFrame = false;

    //FX variables
    private LineRenderer gunTraceLine;
    /// <summary>
    /// Index 0 is the muzzle point and index 1 the shot's end point. Index 2 holds the shot
    /// direction rather than a position; displayGunTrace grows the line along it from index 0.
    /// </summary>
    private Vector3[] gunTracePositions = new Vector3[3];
    /// <summary>
    /// Length from the muzzle to the hit point, or the full attack range on a miss.
    /// </summary>
    private float distanceToHit;
    /// <summary>
    /// Index 0 is the tracer's start color, whose alpha fades every frame; index 1 is the end
    /// color, kept fully transparent.
    /// </summary>
    private Color[] gunTraceColors = new Color[2];
    private bool displayTracer;
    private int gunFrameCounter;
    private bool resetArmaturePosition;

    /// <summary>
    /// Bitmask of layers 12 and 13, used only by the raycast in killNext.
    /// </summary>
    private int unitsLayers = (1 << 12) | (1 << 13);

    //weapon variables
    public GameObject armature;
    public int weaponIndex; // 0 Rifle, 1 Musketoon, 2 Sniper, 3 Medic's Musketoon, 4 Cannon 
    /// <summary>
    /// Maximum random offset added to each component of the normalized shot direction; SetWeapon
    /// overwrites it.
    /// </summary>
    private float bulletSpread = 0.02f;
    public GameObject weaponLocation;

    //move variables
    private float rotationSpeed = 100f;
    private float movementSpeed = 3f;

    // variables for fixing bug with multiple targets
    private float distance = Mathf.Infinity;
    /// <summary>
    /// Other units fill and empty this list through addToAttackerList and removeFromAttackerList,
    /// and kill messages every entry with targetDied. Duplicates are kept, and Remove drops only
    /// one of them.
    /// </summary>
    private List<GameObject> attackingEnemies = new List<GameObject>(); // array of enemy units attacking THIS unit
    // Use this for initialization
    void Start()
    {
        //initialize String values
        if (tag == "RedTeam")
        {
            // These strings must match both the tags and the physics layer names, because
            // enemyTeam and enemyTeamBlocks feed LayerMask.NameToLayer below.
            friendlyTeam = "RedTeam";
            enemyTeam = "BlueTeam";
            enemyTeamBlocks = "BlueTeamBlocks";
            enemyBase = GameObject.Find("BlueTeamBase");

        }
        else if (tag == "BlueTeam")
        {
            friendlyTeam = "BlueTeam";
            enemyTeam = "RedTeam";
            enemyTeamBlocks = "RedTeamBlocks";
            enemyBase = GameObject.Find("RedTeamBase");
        }

        // NameToLayer returns a layer index; shifting 1 by that index gives the single-bit mask
        // that OverlapSphere and SphereCast expect.
        enemyLayer = 1 << LayerMask.NameToLayer(enemyTeam);
        enemyBlockLayer = 1 << LayerMask.NameToLayer(enemyTeamBlocks);

        anim = gameObject.GetComponentInChildren<Animator>();
        rigB = gameObject.GetComponent<Rigidbody>();

        //Check if unit is behind block
        RaycastHit blockHit;
        // A collider named exactly Block within 8 units straight below makes the unit start in
        // defence stance. In that stance it does not walk, ignores blocks and the enemy base, and
        // fires as far as it can detect.
        if (Physics.Raycast(transform.position, Vector3.down, out blockHit, 8f))
        {
            if (blockHit.transform.name == "Block")
            {
                defenceStance = true;
            }
        }



        if (defenceStance)
        {
            // With the default values this gives a range of 30 instead of 20.
            attackRange = detectionRadius;
        }

        aSource = GetComponent<AudioSource>();
        aSource.clip = gunShotSound;

        gunTraceLine = GetComponentInChildren<LineRenderer>();
        // The end color is transparent and the start color opaque, so the tracer also fades along
        // its length toward the hit point.
        gunTraceColors[1] = Color.white;
        gunTraceColors[1].a = 0.0f;

        gunTraceColors[0] = Color.white;
        gunTraceColors[0].a = 1.0f;



    }

    // Update is called once per frame
    void Update()
    {
        // Units are inert until activate is called; after kill, only the tracer and armature code
        // below still runs.
        if (isAlive)
        {
            // Pushes the target's body along the last shot's line one frame after the killing
            // shot.
            if (killNextFrame)
            {
                killNext();
            }

            if (targetSet != 1 && scanForEnemy == true) // scan for enemy if it has no unit attacking it, and if it's not currently attacking a unit
            {
                enemies = null;
                if(targetSet != 2) // reset target if not attacking Block
                {
                    isTargetAlive = false;
                    targetEnemy = null;
                    distance = Mathf.Infinity;
                }

                if(scanForEnemy == true) // start scanning for enemy units
                {

                    enemies = Physics.OverlapSphere(transform.position, detectionRadius, enemyLayer);
                    if (enemies.Length != 0)
                    {
                        // FindTarget measures from this stored position, so it must be set before
                        // the call.
                        position = transform.position;
                        if (targetSet == 2) // if unit was attacking a block, tell the block it is no longer being attacked
                        {
                            targetEnemy.SendMessage("removeFromAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
                        }
                        FindTarget(); // attack enemy closer to self
                    }
                    else if(targetSet != 2 && defenceStance == false) // else if no unit in radius && not attacking a block && is on attacker stance ; target becomes enemy base
                    {
                        // With nothing to fight and the unit attacking, it heads for the enemy
                        // base; aimAtTarget walks it there.
                        targetEnemy = enemyBase;
                        targetSet = 3;
                        isTargetAlive = true;
                        
                    }
                    // make scanForEnemy wait for 0.5 seconds before being able to scan again
                    scanForEnemy = false;
                    // The coroutine sets scanForEnemy back to true after half a second, which
                    // limits overlap tests to about two per second.
                    StartCoroutine(scanCoolDown(0.5f));
                }
                
                
                RaycastHit blockHit;
                // This runs right after the scan. A moving attacker with no unit target can swap
                // the base for an enemy block found by a sphere cast of radius 0.5, up to 200
                // units ahead. scanForBlock then stays false until FindTarget, SetTarget or
                // targetDied sets it again.
                if (isMoving == true && targetSet != 1 && scanForBlock == true && defenceStance == false && Physics.SphereCast(transform.position, 0.5f, transform.forward, out blockHit, 200, enemyBlockLayer))
                {
                    targetEnemy = blockHit.transform.gameObject;
                    // The block is sent addToAttackerList, matched by the removeFromAttackerList
                    // it gets when an enemy unit takes priority.
                    targetEnemy.SendMessage("addToAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
                    targetSet = 2;
                    isTargetAlive = true;

                    scanForBlock = false;
                }
            }


            if (targetSet != 0)
            {

                if (isTargetAlive == true)
                {
                    aimAtTarget();
                }
                else
                {
                    // Reached when a scan by a defending unit found nothing, or when targetDied
                    // cleared the flag. It keeps aimAtTarget from reading a null target.
                    targetEnemy = null;
                    isTargetAlive = false;
                    distance = Mathf.Infinity;
                    enemies = null;
                    aiming = false;
                }
            }

            //update animations
            if (isMoving == true && defenceStance == false)
            {
                //move animation
                anim.SetInteger("AnimParameter", 1);
            }
            else if (aiming == true)
            {
                if (shooting != 0)
                {
                    // shoot animation
                    anim.SetInteger("AnimParameter", 3);
                }
                else
                {
                    // aiming aninmation
                    anim.SetInteger("AnimParameter", 2);
                }
            }
            else
            {
                //idle animation
                anim.SetInteger("AnimParameter", 0);
            }

            // The counter advances after the animation choice, so the frame that fired still shows
            // the shoot pose.
            if (shooting != 0)
            {
                shootingTick();
            }
        }

        // Runs even after death, so a tracer started by the last shot still finishes.
        if (displayTracer)
        {
            displayGunTrace();
        }
        // These two checks form a latch: once the unit has walked, the first frame it stands still
        // restores the armature's local position once.
        if (!resetArmaturePosition && isMoving)
        {
            resetArmaturePosition = true;
        }
        if (!isMoving && resetArmaturePosition)
        {
            resetArmaturePos();
        }

    }

    void FixedUpdate()
    {
        // Velocity is written in the physics step. isMoving itself is decided every frame in
        // aimAtTarget, which clears it unless the unit faces its target and is out of range.
        if (isAlive && isMoving && defenceStance == false)
        {
            move();
        }
    }

    void FindTarget()
    {
        // Compares squared distances, which keep the same order as real ones without a square
        // root. For example, enemies 3 and 4 units away compare as 9 and 16, so the first wins.
        // The field keeps the winner's squared value until aimAtTarget overwrites it with a real
        // distance.
        distance = Mathf.Infinity;
        Collider nearestTarget = null;

        foreach (Collider tC in enemies)
        {

            Vector3 diff = tC.transform.position - position;// diff to enemy iterator
            float curDistance = diff.sqrMagnitude;          // distance to enemy iterator
            if (curDistance < distance)
            {
                nearestTarget = tC;
                distance = curDistance;
            }
        }

        // This stays null only if enemies is empty, which Update rules out before calling.
        if (nearestTarget != null)
        {
            targetEnemy = nearestTarget.gameObject;
            targetSet = 1;
            isTargetAlive = true;

            // A new unit target turns the block sweep back on for later. addToAttackerList lets
            // that unit report its death back through targetDied.
            scanForBlock = true;
            targetEnemy.SendMessage("addToAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    void aimAtTarget()
    {
        // The height difference is dropped so that the unit only turns around the vertical axis.
        targetDirection = targetEnemy.transform.position - transform.position;
        targetDirection.y = 0;
        targetDirection.Normalize();

        targetRotation = Quaternion.LookRotation(targetDirection);
        // Turns by at most rotationSpeed degrees per second (100 by default), so a half turn takes
        // about 1.8 seconds.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);

        // This is cleared on every call and only set again below, so the unit halts while turning
        // and walks only once it is within 5 degrees of facing the target.
        isMoving = false;
        // if unit is looking towards target
        if (Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.y, targetRotation.eulerAngles.y)) < 5)
        {
            // Example with attackRange 20: a target 25 units away makes the unit walk. At 15 units
            // it aims, and it fires once reloaded and once the animator has reached the Aim state.
            distance = (targetEnemy.transform.position - transform.position).magnitude;
            if (targetSet == 1 || targetSet == 2)
            {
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
                    // The Animator must already be in its Aim state, so no shot is fired while the
                    // state is still changing into the aiming pose.
                    if (anim.GetCurrentAnimatorStateInfo(0).IsName("Aim") && isTargetAlive == true)
                    {
                        
                        shoot();
                    }
                }
            }
            else if (targetSet == 3)
            {
                // The base counts as reached at 2 units; endGame then receives this unit's tag on
                // each frame it stays there facing the base.
                if (distance > 2f)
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


    void move()
    {
        // In FixedUpdate, Time.deltaTime is the fixed step, so with 0.02 s this gives 3 × 45 ×
        // 0.02 = 2.7 units per second forward. Vertical velocity is kept so gravity still acts.
        Vector3 movement = transform.forward * movementSpeed * 45 * Time.deltaTime;
        movement.y = rigB.velocity.y;
        rigB.velocity = movement;
    }

    void shoot()
    {
        targetDirectionFromGun = targetEnemy.transform.position - gunTip.transform.position;

        // Fires only if the gun tip points within about 18 degrees of the target (cosine 0.95).
        // Otherwise nothing happens and no reload starts, so the next frame tries again.
        if (Vector3.Dot(targetDirectionFromGun.normalized, gunTip.transform.forward.normalized) > 0.95f)
        {
            if (targetSet == 1) //aim towards middle of enemy unit
            {
                targetDirectionFromGun.y += 0.2f;
            }

            // Spread is added after normalizing, so each axis varies by at most bulletSpread, for
            // example ±0.02, around a unit-length direction.
            targetDirectionFromGun.Normalize();

            targetDirectionFromGun.x += Random.Range(-bulletSpread, bulletSpread);
            targetDirectionFromGun.y += Random.Range(-bulletSpread, bulletSpread);
            targetDirectionFromGun.z += Random.Range(-bulletSpread, bulletSpread);

            gunSmoke.Play();
            aSource.PlayOneShot(gunShotSound, 2.0f);
            shooting = 1;
            displayTracer = true;

            gunTracePositions[0] = gunTip.transform.position;
            gunTracePositions[1] = ((targetDirectionFromGun.normalized) * attackRange) + gunTracePositions[0];
            gunTracePositions[2] = targetDirectionFromGun;

            RaycastHit hit;

            // The ray stops at the first collider on any layer within attackRange, so whatever is
            // first on that line takes the hit, not necessarily the target.
            if (Physics.Raycast(gunTip.transform.position, targetDirectionFromGun, out hit, attackRange))
            {

                gunTracePositions[1] = hit.point;

                // Effects and damage multipliers are picked by the exact name of the hit object;
                // any other name keeps multiplier 1.0 and plays no particles.
                string hitName = hit.transform.name;

                float damageMultiplier = 1.0f;
                // Particles are turned back along the shot, toward the shooter.
                Quaternion bloodRotation = Quaternion.LookRotation(-(targetDirectionFromGun));


                if (hitName == "RifleManRed(Clone)")
                {
                    redBlood.transform.position = hit.point;
                    redBlood.transform.rotation = bloodRotation;
                    redBlood.Play();


                }
                else if (hitName == "RifleManBlue(Clone)")
                {

                    blueBlood.transform.position = hit.point;
                    blueBlood.transform.rotation = bloodRotation;
                    blueBlood.Play();

                }
                else if(hitName == "CannonRed(Clone)" || hitName == "CannonBlue(Clone)")
                {
                    spark.transform.position = hit.point;
                    spark.transform.rotation = bloodRotation;
                    spark.Play();
                    damageMultiplier = 0.8f; //0.8
                }
                else if(hitName == "SniperRed(Clone)")
                {
                    redBlood.transform.position = hit.point;
                    redBlood.transform.rotation = bloodRotation;
                    redBlood.Play();
                    damageMultiplier = 0.9f; //0.9
                }
                else if(hitName == "SniperBlue(Clone)")
                {
                    blueBlood.transform.position = hit.point;
                    blueBlood.transform.rotation = bloodRotation;
                    blueBlood.Play();
                    damageMultiplier = 0.9f; //0.9
                }
                else if(hitName == "MusketoonRed(Clone)" || hitName == "MusketoonBlue(Clone)")
                {
                    spark.transform.position = hit.point;
                    spark.transform.rotation = bloodRotation;
                    spark.Play();
                    damageMultiplier = 0.2f; //0.2
                }
                else if(hitName == "MedicRed(Clone)")
                {
                    redBlood.transform.position = hit.point;
                    redBlood.transform.rotation = bloodRotation;
                    redBlood.Play();
                    damageMultiplier = 0.9f; //0.9
                }
                else if(hitName == "MedicBlue(Clone)")
                {
                    blueBlood.transform.position = hit.point;
                    blueBlood.transform.rotation = bloodRotation;
                    blueBlood.Play();
                    damageMultiplier = 0.9f; //0.9
                }

                // Example with baseDamage 40: a cannon takes 40 × 0.8 = 32 and a musketoon 40 ×
                // 0.2 = 8. SendMessage runs the receiver at once, so any targetDied it triggers
                // back here lands before the check below.
                hit.transform.SendMessage("dealDamage", baseDamage * damageMultiplier, SendMessageOptions.DontRequireReceiver);

                distanceToHit = (hit.point - gunTracePositions[0]).magnitude;
                if (isTargetAlive == false)
                {
                    killNextFrame = true;
                }
            }
            else
            {

                gunTracePositions[1] = targetDirectionFromGun * attackRange + gunTracePositions[0];
                distanceToHit = (gunTracePositions[1] - gunTracePositions[0]).magnitude;

            }
            // The reload wait starts only for a shot that was actually fired.
            StartCoroutine(reload(weaponReload));
        }
    }

    int shotCounter = 0; // this variables is only needed for musket weapons which is a single shot and needs to reload after firing

    /// <summary>
    /// Example with reloadTime 3: the first five musketoon shots wait 3 s each, the sixth waits 12
    /// s, and then the count restarts.
    /// </summary>
    IEnumerator reload(float reloadTime)
    {

        if (weaponIndex == 1) // if unit is a musketman 
        {
            shotCounter++;
            if (shotCounter > 5) // increase reload time by 4x when fired 6 times
            {
                reloadTime = reloadTime * 4;
                shotCounter = 0;
            }

        }

        weaponReloaded = false;
        yield return new WaitForSeconds(reloadTime);
        weaponReloaded = true;
    }

    /// <summary>
    /// Cleared by each scan in Update and restored only by scanCoolDown.
    /// </summary>
    private bool scanForEnemy = true;
    /// <summary>
    /// Cleared when a block is picked, and set again by FindTarget, SetTarget and targetDied.
    /// </summary>
    private bool scanForBlock = true;

    IEnumerator scanCoolDown(float reloadTime)
    {
        yield return new WaitForSeconds(reloadTime);
        scanForEnemy = true;

    }

    void killNext()
    {
        RaycastHit hit;
        // Recasts along the last shot's direction, limited to layers 12 and 13. If the ray misses,
        // hit keeps its default value and its rigidbody is null, so nothing is pushed.
        Physics.Raycast(gunTip.transform.position, targetDirectionFromGun, out hit, attackRange, unitsLayers);

        if (hit.rigidbody != null)
        {
            hit.rigidbody.AddForceAtPosition(targetDirectionFromGun * 30000, hit.point);
        }
        killNextFrame = false;
    }

    void kill()
    {

        // Tells the game manager first, then clears isAlive so that Update, FixedUpdate and
        // OnCollisionEnter stop running this unit's logic.
        gameManager.SendMessage("unitDied", gameObject, SendMessageOptions.DontRequireReceiver);
        isAlive = false;

        foreach (var enemy in attackingEnemies) // for each unit that is attacking this unit, set it's Targetset to 0
        {
            // Null entries are skipped because attackers may already have been destroyed.
            if (enemy != null)
            {
                enemy.SendMessage("targetDied", gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }

        attackingEnemies.Clear(); // clear attackingEnemies array

        // With the main rigidbody and collider removed and the animator off, each child rigidbody
        // becomes a free physics bone detached from the hierarchy. Every child rigidbody is
        // expected to carry its own collider.
        Destroy(rigB);
        Destroy(GetComponent<Collider>());
        anim.enabled = false;
        Rigidbody[] childrenBones = gameObject.GetComponentsInChildren<Rigidbody>();
        foreach (var rb in childrenBones)
        {
            rb.isKinematic = false;
            rb.GetComponent<Collider>().enabled = true;
            rb.transform.parent = null;
        }

        gameObject.layer = 12; // ignore rifleman-rifleman collisions  12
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

    void addToAttackerList(GameObject gO)
    {
        attackingEnemies.Add(gO);
    }

    void removeFromAttackerList(GameObject gO)
    {
        attackingEnemies.Remove(gO);
    }

    void targetDied(GameObject gO) // target died, resume fighting
    {
        // Acts only when the reporter is the current target; a report from any other unit changes
        // nothing.
        if (gO == targetEnemy)
        {
            isTargetAlive = false;
            targetSet = 0;
            targetEnemy = null;
            distance = Mathf.Infinity;
            enemies = null;
            aiming = false;
            shooting = 0;

            // make allies to scan for enemy units, make all nearby to still attack a block
            scanForEnemy = false;
            scanForBlock = true;
            // The next enemy scan happens half a second later.
            StartCoroutine(scanCoolDown(0.5f));
        }
    }

    void activate() // activates the unit; after being instantiated at spawn location 
    {
        // used to make collisions/physics after
        isAlive = true;
        GetComponent<Rigidbody>().isKinematic = false;
    }


    // region for functions that will be used by GameManager under here

    void setStance(bool defenceStance) // function to change stance after being spawned; if setStance(true), then unit will not scan for blocks infront of him and/or not attack the enemy base
    {
        this.defenceStance = defenceStance;
        if (defenceStance)
        {
            // Defending sets the range to detectionRadius (30 by default); attacking always sets
            // it back to a fixed 20 rather than to any inspector value.
            attackRange = detectionRadius;
        }
        else
        {
            attackRange = 20f;
        }
    }

    // FX Functions
    void displayGunTrace()
    {
        // Calls 0 and 1 draw nothing; calls 2, 3 and 4 extend the line to a third, two thirds and
        // the full distance to the hit.
        if (gunFrameCounter == 2)
        {
            gunTraceLine.enabled = true;

            gunTraceColors[0].a = 1.0f;
            Vector3 hitPosition = (gunTracePositions[2].normalized) * distanceToHit * 0.33f + gunTracePositions[0];

            gunTraceLine.SetPosition(0, gunTracePositions[0]);
            gunTraceLine.SetPosition(1, hitPosition);
        }
        else if (gunFrameCounter == 3)
        {
            Vector3 hitPosition = (gunTracePositions[2].normalized) * distanceToHit * 0.67f + gunTracePositions[0];

            gunTraceLine.SetPosition(0, gunTracePositions[0]);
            gunTraceLine.SetPosition(1, hitPosition);
        }
        else if (gunFrameCounter == 4)
        {
            Vector3 hitPosition = (gunTracePositions[2].normalized) * distanceToHit + gunTracePositions[0];

            gunTraceLine.SetPosition(0, gunTracePositions[0]);
            gunTraceLine.SetPosition(1, hitPosition);
        }

        // The start alpha is reset to 1 at call 2 and drops by 0.033 per call, ending near 0.08 at
        // call 29 before the line is hidden.
        gunTraceColors[0].a -= 0.033f; // trace line fade-out speed
        gunTraceLine.SetColors(gunTraceColors[0], gunTraceColors[1]);
        gunFrameCounter++;

        // Thirty calls after the shot, the tracer is hidden and the counter is reset for the next
        // one.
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

        Vector3 armaturePos = new Vector3(0.0f, -1.2f, 0.0f);
        armature.transform.localPosition = armaturePos;
    }

    void SetTarget(GameObject target) // function that sets target to selected enemy unit instead of attacking enemy base
    {
        // example use: In Game Manager, if mouse clicks on enemy unit, we set target

        setStance(false); // weird workaround :(

        // The setStance(false) call above resets the range to 20 and enables walking, so a chosen
        // target is pursued even by a unit that was defending.
        targetEnemy = target;

        // Only these six block names count as blocks; any other target is treated as a unit.
        if (target.name == "LongBlockRed(Clone)" || target.name == "LongBlockBlue(Clone)" || target.name == "HalfBlockRed(Clone)" || target.name == "HalfBlockBlue(Clone)" || target.name == "QuarterBlockRed(Clone)" || target.name == "QuarterBlockBlue(Clone)")
        {
            targetSet = 2;
        }
        else
        {
            targetSet = 1;
        }
        isTargetAlive = true;

        scanForBlock = true; // not sure why but this might be needed
        // A unit target reports back through targetDied when it is killed.
        targetEnemy.SendMessage("addToAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
    }

    void SetWeapon(int weaponIndex) // Function that sets the unit's weapon to choice weaponIndex
    {
        // Weapon Index
        /*
         
         0 Rifle
         1 Musketoon
         2 Sniper 
         3 Medic's Musketoon
         4 Cannon

         */

        this.weaponIndex = weaponIndex;
        gameManager = GameObject.Find("GameManager"); // needed to find GameManager's WeaponManager
        // Requires a GameManager object carrying a WeaponManager, and weaponIndex must be a valid
        // index into all four of its arrays.
        WeaponManager wM = gameManager.GetComponent<WeaponManager>();

        GameObject weapon = Instantiate(wM.rifleManRifle[weaponIndex]);
        weapon.transform.SetParent(weaponLocation.transform);


        weapon.transform.localPosition = new Vector3(0, 0, 0);
        weapon.transform.localRotation = Quaternion.Euler(0, -180, 220);

        baseDamage = wM.rifleManDamage[weaponIndex]; //damage per bullet
        weaponReload = wM.rifleManReload[weaponIndex]; // reload in seconds
        bulletSpread = wM.rifleManSpread[weaponIndex]; // how accurate it is; the higher the wider the spread should be
    }

    void OnCollisionEnter(Collision col)
    {
        if (isAlive)
        {

            // Example: a collision at a relative speed of 6 or more kills the unit, while 5.9 does
            // not; only live units make this check.
            if (col.relativeVelocity.magnitude >= 6) // kill unit if speed >= some number
            {
                kill();
            }

        }
    }
}
