/*
 * Drives one team's cannon unit. Start works out the team, the layer masks and whether the cannon
 * sits on a block (defence stance), and activate switches it on. While alive, Update rescans every
 * half second for the nearest enemy unit, locks onto an enemy block seen straight ahead while
 * driving, or else heads for the enemy base. aimAtTarget then turns the body and barrel and
 * decides whether to drive, which FixedUpdate does through move, or to fire. Targets are told of
 * this cannon through addToAttackerList and removeFromAttackerList messages, so kill can send
 * targetDied to every attacker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cannon : MonoBehaviour
{
    public GameObject gunTip;
    public ParticleSystem gunSmoke;
    public GameObject barrel;
    public GameObject cannonBall;
    public GameObject LeftWheel;
    public GameObject RightWheel;
    private GameObject enemyBase;
    private Collider[] enemies;
    private Vector3 position;
    private Vector3 targetDirection;
    private Vector3 targetDirectionFromGun;
    private Quaternion targetRotation;
    private Quaternion targetBarrel;
    public GameObject targetEnemy;
    private Rigidbody rigB;
    /// <summary>
    /// 0 means no target, 1 an enemy unit, 2 an enemy block and 3 the enemy base; while a unit (1)
    /// is targeted, all rescanning stops until it dies.
    /// </summary>
    private int targetSet;
    private string friendlyTeam;
    private string enemyTeam;
    private string enemyTeamBlocks;
    private bool isMoving;
    private bool isAlive;
    public int cost = 500;
    private bool isTargetAlive;
    public float detectionRadius = 30;
    public float attackRange = 20;
    private float weaponReload = 5;
    private float rotationSpeed = 100;
    private float movementSpeed = 3;
    /// <summary>
    /// Holds a squared distance while FindTarget compares candidates, and the plain distance once
    /// aimAtTarget has run.
    /// </summary>
    private float distance = Mathf.Infinity;
    private bool scanForEnemy = true;
    private bool scanForBlock = true;
    private int enemyLayer, enemyBlockLayer;
    /// <summary>
    /// Units that announced they are aiming at this cannon; kill tells each of them targetDied.
    /// List.Add keeps duplicates and Remove drops only the first match, so each add needs its own
    /// remove.
    /// </summary>
    private List<GameObject> attackingEnemies = new List<GameObject>();
    private GameObject gameManager;
    public bool defenceStance = false;
    private HingeJoint leftHinge, rightHinge;
    private bool weaponReloaded = true;
    public AudioClip cannonShotSound;
    private AudioSource aSource;
    // Use this for initialization
    void Start()
    {
        if (this.tag == "RedTeam")
        {
            friendlyTeam = "RedTeam";
            enemyTeam = "BlueTeam";
            enemyTeamBlocks = "BlueTeamBlocks";
            enemyBase = GameObject.Find("BlueTeamBase");
        }
        else if (this.tag == "BlueTeam")
        {
            friendlyTeam = "BlueTeam";
            enemyTeam = "RedTeam";
            enemyTeamBlocks = "RedTeamBlocks";
            enemyBase = GameObject.Find("RedTeamBase");
        }
        // Layer masks are single bits built from layer indices, as the Physics queries expect.
        enemyLayer = 1 << LayerMask.NameToLayer(enemyTeam);
        enemyBlockLayer = 1 << LayerMask.NameToLayer(enemyTeamBlocks);
        rigB = this.gameObject.GetComponent<Rigidbody>();
        leftHinge = LeftWheel.GetComponentInChildren<HingeJoint>();
        rightHinge = RightWheel.GetComponentInChildren<HingeJoint>();

        RaycastHit hit;
        // Casts a ray up to 8 units straight down; landing on an object named Block puts the
        // cannon in defence stance, where it never drives and fires at anything within
        // detectionRadius.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 8))
        {
            if (hit.transform.name == "Block")
            {
                defenceStance = true;
            }
        }
        if(defenceStance)
        {
            attackRange = detectionRadius;
        }
        gameManager = GameObject.Find("GameManager");
        aSource = GetComponent<AudioSource>();
        aSource.clip = cannonShotSound;
    }

    // Update is called once per frame
    void Update()
    {
        if (isAlive)
        {
            // Scanning is skipped while a unit is targeted and during the 0.5 s cooldown that
            // scanCoolDown ends.
            if (targetSet != 1 && scanForEnemy)
            {

                enemies = null;
                // A block target survives the scan, so it is kept if no enemy units are found; any
                // other target is dropped and chosen again.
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
                        // When switching from a block to a unit, the block is told to forget this
                        // attacker before FindTarget registers with the unit.
                        if (targetSet == 2)
                        {
                            targetEnemy.SendMessage("removeFromAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
                        }
                        FindTarget();
                    }
                    else if (targetSet != 2 && !defenceStance)
                    {
                        // With no enemy units near and no block target, the cannon falls back to
                        // the enemy base; a cannon in defence stance stays put with no target.
                        targetEnemy = enemyBase;
                        targetSet = 3;
                        isTargetAlive = true;
                    }
                    scanForEnemy = false;
                    StartCoroutine(scanCoolDown(0.5f));
                }
                RaycastHit hit;
                // Only while driving toward something that is not a unit does a sphere of radius
                // 1, swept 200 units ahead, look for enemy blocks in the way. scanForBlock then
                // stays false until FindTarget or SetTarget re-arms it, so only one block is
                // locked at a time.
                if (isMoving && targetSet != 1 && scanForBlock && !defenceStance)
                {
                    if (Physics.SphereCast(transform.position, 1, transform.forward, out hit, 200, enemyBlockLayer))
                    {
                        targetEnemy = hit.transform.gameObject;
                        targetEnemy.SendMessage("addToAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
                        targetSet = 2;
                        isTargetAlive = true;
                        scanForBlock = false;
                    }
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
                }
            }
        }
    }
    void FixedUpdate()
    {
        if (isMoving && !defenceStance)
        {
            move();
        }
    }
    /// <summary>
    /// Picks the collider closest to the position saved in Update, comparing squared lengths to
    /// avoid square roots. On success it marks a unit target, re-arms block scanning and registers
    /// with the target.
    /// </summary>
    void FindTarget()
    {
        distance = Mathf.Infinity;
        Collider nearestEnemy = null;
        foreach (Collider nearEnemy in enemies)
        {
            Vector3 temp = nearEnemy.transform.position - position;
            float currentDistance = temp.sqrMagnitude;
            if (currentDistance < distance)
            {
                nearestEnemy = nearEnemy;
                distance = currentDistance;
            }
        }
        if (nearestEnemy != null)
        {
            targetEnemy = nearestEnemy.gameObject;
            targetSet = 1;
            isTargetAlive = true;
            scanForBlock = true;
            targetEnemy.SendMessage("addToAttackerList", gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    void aimAtTarget()
    {
        // The heading ignores height, so the body only yaws, turning at most rotationSpeed (100)
        // degrees per second.
        targetDirection = targetEnemy.transform.position - transform.position;
        targetDirection.y = 0;
        targetDirection.Normalize();
        targetRotation = Quaternion.LookRotation(targetDirection);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        distance = (targetEnemy.transform.position - transform.position).magnitude;
        // Launch angle for a shot at 60 units/s to land at this range on flat ground: half of
        // asin(g·d/v²). Example: g = 9.81 and d = 20 give asin(0.0545) ≈ 0.0545 rad, halved to
        // about 1.56°.
        float p = 0.5f * Mathf.Asin(Physics.gravity.magnitude * distance / (60 * 60));
        p = p * Mathf.Rad2Deg;
        Vector3 barrelToTarget = targetEnemy.transform.position - barrel.transform.position;
        float asin;
        // The distance is measured from the body but the height from the barrel, so the ratio can
        // fall outside [-1, 1]; it is then held at ±90° instead of being passed to Asin.
        if (barrelToTarget.y / distance < -1)
        {
            asin = Mathf.PI / -2;
        }
        else if (barrelToTarget.y / distance > 1)
        {
            asin = Mathf.PI / 2;
        }
        else
        {
            asin = Mathf.Asin(barrelToTarget.y / distance);
        }
        asin *= Mathf.Rad2Deg;
        // The elevation toward the target is added, then the sum is held to ±15°; a negative x
        // Euler angle tilts the barrel's forward axis up for a positive p.
        p += asin;
        if (p > 15)
        {
            p = 15;
        }
        else if (p < -15)
        {
            p = -15;
        }
        targetBarrel = Quaternion.Euler(-p, 0f, 0f);

        barrel.transform.localRotation = Quaternion.RotateTowards(barrel.transform.localRotation, targetBarrel, rotationSpeed * Time.deltaTime);
        // Cleared on every aim, so the cannon stops while turning and drives only once it roughly
        // faces a target that is out of range.
        isMoving = false;
        // The difference wraps, so headings near 0°/360° (e.g. 359° vs 1°) count as aligned.
        if (Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.y, targetRotation.eulerAngles.y)) < 5)
        {
            if (targetSet == 1 || targetSet == 2)
            {
                // Beyond attackRange it drives; within it, it fires whenever the reload has
                // finished.
                if (distance > attackRange)
                {
                    isMoving = true;
                }
                else
                {
                    if (weaponReloaded && distance < attackRange && !isMoving && isTargetAlive)
                    {
                        shoot();
                    }
                }
            }
            else if (targetSet == 3)
            {
                // Within 2 units of the enemy base it reports its own team tag to the game manager
                // through endGame, every frame while it stays there.
                if (distance > 2)
                {
                    isMoving = true;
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
        // Sets the velocity directly but keeps the current vertical speed, so gravity still acts.
        // Because it is called from FixedUpdate, a 0.02 s step gives a speed of 3 × 45 × 0.02 =
        // 2.7 units per second.
        Vector3 tempDir = transform.forward * movementSpeed * 45 * Time.deltaTime;
        tempDir.y = rigB.velocity.y;
        rigB.velocity = tempDir;
    }
    void shoot()
    {
        // Unit targets are aimed 0.2 above their pivot. The scatter of up to 0.1 per axis is added
        // after normalizing, so the direction is both spread and slightly off unit length.
        targetDirectionFromGun = targetEnemy.transform.position - gunTip.transform.position;
        if (targetSet == 1)
        {
            targetDirectionFromGun.y += 0.2f;
        }
        targetDirectionFromGun.Normalize();
        targetBarrel = Quaternion.LookRotation(targetDirectionFromGun);
        targetDirectionFromGun.x += Random.Range(-0.1f, 0.1f);
        targetDirectionFromGun.y += Random.Range(-0.1f, 0.1f);
        targetDirectionFromGun.z += Random.Range(-0.1f, 0.1f);
        gunSmoke.Play();
        aSource.PlayOneShot(cannonShotSound, 1);
        position = barrel.transform.position;
        // The ball spawns one unit in front of the barrel along its forward axis and is pushed
        // with a force of 300000. The cannon takes 50000 of recoil, and the ball is removed after
        // 3 seconds.
        position += barrel.transform.TransformDirection(Vector3.forward);
        var tempball = GameObject.Instantiate(cannonBall, position, Quaternion.identity);
        tempball.GetComponent<Rigidbody>().AddForce(targetDirectionFromGun * 300000);
        rigB.AddForce(-transform.forward * 50000);
        Destroy(tempball, 3f);
        // weaponReload is 5, so shoot waits 5 seconds between shots.
        StartCoroutine(reload(weaponReload));
    }
    IEnumerator reload(float reloadTime)
    {
        // Blocks shooting for reloadTime seconds; shootCinematic also starts this lock.
        weaponReloaded = false;
        yield return new WaitForSeconds(reloadTime);
        weaponReloaded = true;
    }
    IEnumerator scanCoolDown(float reloadTime)
    {
        // Reopens enemy scanning after the delay; both Update and targetDied use this cooldown.
        yield return new WaitForSeconds(reloadTime);
        scanForEnemy = true;
    }
    /// <summary>
    /// Reached through the kill message that Health sends when health first drops to zero.
    /// </summary>
    void kill()
    {
        gameManager.SendMessage("unitDied", gameObject, SendMessageOptions.DontRequireReceiver);
        isAlive = false;

        // Each attacker still present is told this cannon died, so it drops it as its target.
        foreach (GameObject enemy in attackingEnemies)
        {
            if (enemy != null)
                enemy.SendMessage("targetDied", gameObject, SendMessageOptions.DontRequireReceiver);
        }
        attackingEnemies.Clear();

        // The wheel hinges get a finite break strength, and every child rigidbody becomes dynamic
        // with its colliders on and is unparented. The parts therefore stay behind as loose debris
        // when the root object is destroyed.
        Rigidbody[] temp = gameObject.GetComponentsInChildren<Rigidbody>();
        rightHinge.breakForce = 8000;
        rightHinge.breakTorque = 8000;
        leftHinge.breakForce = 8000;
        leftHinge.breakTorque = 8000;
        foreach (Rigidbody tempRG in temp)
        {
            tempRG.isKinematic = false;
            Collider[] colliders = tempRG.GetComponents<Collider>();
            foreach (Collider col in colliders)
            {
                col.enabled = true;
            }

            tempRG.transform.parent = null;
        }
        gameObject.layer = 12;
        Destroy(gameObject);
    }
    /// <summary>
    /// Called by other units through SendMessage when they start or stop targeting this cannon.
    /// </summary>
    void addToAttackerList(GameObject gO)
    {
        attackingEnemies.Add(gO);
    }
    void removeFromAttackerList(GameObject gO)
    {
        attackingEnemies.Remove(gO);
    }
    /// <summary>
    /// Ignores the death of anything but the current target; otherwise it resets to no target and
    /// waits out the 0.5 s scan cooldown before searching again.
    /// </summary>
    void targetDied(GameObject gO)
    {
        if (gO == targetEnemy)
        {
            isTargetAlive = false;
            targetSet = 0;
            targetEnemy = null;
            isTargetAlive = false;
            distance = Mathf.Infinity;
            enemies = null;
            scanForEnemy = false;
            scanForBlock = true;
            StartCoroutine(scanCoolDown(0.5f));
        }
    }
    /// <summary>
    /// Until this runs isAlive is false, so Update does nothing and the cannon only answers
    /// messages.
    /// </summary>
    void activate()
    {
        isAlive = true;
        GetComponent<Rigidbody>().isKinematic = false;
    }
    /// <summary>
    /// Defence stance makes attackRange equal to detectionRadius, so anything detected is already
    /// in range; leaving it restores the default of 20.
    /// </summary>
    void setStance(bool defenceStance)
    {
        this.defenceStance = defenceStance;
        if (defenceStance)
        {
            attackRange = detectionRadius;
        }
        else
        {
            attackRange = 20;
        }
    }
    /// <summary>
    /// Fires along the barrel's current forward axis with no aiming or scatter, at higher volume
    /// and with twice the recoil unless in defence stance; it still starts the reload lock.
    /// </summary>
    void shootCinematic()
    {
        gunSmoke.Play();
        aSource.PlayOneShot(cannonShotSound, 3);
        position = barrel.transform.position;
        position += barrel.transform.TransformDirection(Vector3.forward);
        var tempball = GameObject.Instantiate(cannonBall, position, Quaternion.identity);
        tempball.GetComponent<Rigidbody>().AddForce(barrel.transform.TransformDirection(Vector3.forward) * 300000);
        if(!defenceStance)
        {
            rigB.AddForce(-transform.forward * 100000);
        }
        
        Destroy(tempball, 3f);
        StartCoroutine(reload(weaponReload));
    }

    /// <summary>
    /// An ordered target: the cannon leaves defence stance, and blocks are recognised by their
    /// spawned prefab names. Anything else counts as a unit, which stops scanning until it dies.
    /// </summary>
    void SetTarget(GameObject target)
    {
        setStance(false);
        targetEnemy = target;
        if (target.name == "LongBlockRed(Clone)" || target.name == "LongBlockBlue(Clone)" || target.name == "HalfBlockRed(Clone)" ||
            target.name == "HalfBlockBlue(Clone)" || target.name == "QuarterBlockRed(Clone)" || target.name == "QuarterBlockBlue(Clone)")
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
}
