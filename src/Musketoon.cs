/*
 * Drives a musketoon unit that scans for enemy units, walks to the nearest and fires a five-ray
 * spread once it is in range and facing the target. Update runs scanning: an OverlapSphere for
 * units and, while walking, a SphereCast ahead for enemy blocks. It then aims, picks the animation
 * and advances the short shooting counter, while FixedUpdate moves the body. shoot sends damage at
 * once and sets killNextFrame, so dealForce pushes rigidbodies on the next frame, casting only
 * against layers 12 and 13. SetWeapon must run before combat, since it finds the GameManager and
 * loads the weapon stats. activate must run before any behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Musketoon : MonoBehaviour
{

    /// <summary>
    /// Origin and facing for every shot ray and for the aim check in shoot.
    /// </summary>
    public GameObject gunTip;
    public ParticleSystem gunSmoke;

    public GameObject enemyBase;
    public GameObject targetEnemy;
    public GameObject gameManager;
    public GameObject armature;
    public GameObject weaponLocation;

    /// <summary>
    /// Index into the WeaponManager arrays. Index 1 also gets a long reload on every second shot.
    /// </summary>
    public int weaponIndex;

    public int cost = 300;
    public float detectionRadius = 20.0f;
    public float attackRange = 10.0f;

    public AudioClip gunShotSound;

    /// <summary>
    /// Single shared effects, each moved to the hit point and turned back along the ray before
    /// playing.
    /// </summary>
    public ParticleSystem blueBlood;
    public ParticleSystem redBlood;
    public ParticleSystem spark;

    private Collider[] enemies;
    private Vector3 position;

    private Vector3 targetDirection;
    /// <summary>
    /// Last shot direction. dealForce reuses it as the push direction for all rays.
    /// </summary>
    private Vector3 targetDirectionFromGun;
    private Quaternion targetRotation;

    private Rigidbody rigB;

    /// <summary>
    /// Target mode: 0 none, 1 an enemy unit, 2 an enemy block from the SphereCast or SetTarget, 3
    /// the enemy base.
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
    /// 0 when idle. shoot sets it to 1, then shootingTick counts it up to 5 and back to 0, so the
    /// firing animation shows for about five frames.
    /// </summary>
    private int shooting;

    /// <summary>
    /// Defaults that SetWeapon replaces with the WeaponManager values for the chosen weapon.
    /// </summary>
    private int baseDamage = 40;
    private float weaponReload = 3.0f;
    private float bulletSpread = 0.02f;

    public bool defenceStance;

    private float rotationSpeed = 100.0f;
    private float movementSpeed = 3.0f;

    private float distance = Mathf.Infinity;

    private int enemyLayer;
    private int enemyBlockLayer;

    private bool scanForEnemy = true;
    /// <summary>
    /// Lets the forward SphereCast claim only one block. FindTarget, SetTarget or targetDied turn
    /// it back on.
    /// </summary>
    private bool scanForBlock = true;

    private Animator anim;
    /// <summary>
    /// Set by shoot so that dealForce runs exactly once, on the following frame.
    /// </summary>
    private bool killNextFrame;
    private AudioSource aSource;

    private bool resetArmaturePosition = false;

    private List<GameObject> attackingEnemies = new List<GameObject>();

    private bool weaponReloaded = true;

    /// <summary>
    /// The five ray directions of the last shot, kept so dealForce can cast them again.
    /// </summary>
    private Vector3[] shots = new Vector3[5];

    /// <summary>
    /// 3 &lt;&lt; 12 sets bits 12 and 13, so casts with this mask hit only layers 12 and 13. kill
    /// moves a dead unit to layer 12.
    /// </summary>
    private int unitsLayers = 3 << 12;

    /// <summary>
    /// Counts shots for weapon index 1 so that every second reload is lengthened.
    /// </summary>
    private int shotCounter;
    // Use this for initialization
    void Start()
    {
        if (tag == "RedTeam")
        {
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

        // Single-bit masks for the enemy unit layer and the enemy block layer, built from the team
        // names chosen above.
        enemyLayer = 1 << LayerMask.NameToLayer(enemyTeam);
        enemyBlockLayer = 1 << LayerMask.NameToLayer(enemyTeamBlocks);

        anim = gameObject.GetComponentInChildren<Animator>();
        rigB = gameObject.GetComponent<Rigidbody>();

        RaycastHit hit;

        // Standing on an object named Block within 8 units below turns on defence stance, so the
        // unit neither walks nor falls back to the enemy base.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 8.0f)) {
            if (hit.transform.name == "Block") {
                defenceStance = true;
            }
        }

        aSource = GetComponent<AudioSource>();
        aSource.clip = gunShotSound;

    }

    // Update is called once per frame
    void Update()
    {
        if (isAlive) {

            if (killNextFrame)
            {
                // Applies the physical push of the shot fired on the previous frame.
                dealForce();
            }

            // Scans again unless it is already locked on an enemy unit, and only once the 0.5 s
            // cooldown allows.
            if (targetSet != 1 && scanForEnemy)
            {

                enemies = null;

                // A block target survives the scan. If no units are found, the musketoon keeps
                // attacking the block.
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


                        // Units were found, so it unregisters from the block before FindTarget
                        // switches it to the nearest unit.
                        if (targetSet == 2)
                        {
                            targetEnemy.SendMessage("removeFromAttackerList", this.gameObject, SendMessageOptions.DontRequireReceiver);
                        }

                        FindTarget();
                    }
                    else if (targetSet != 2 && !defenceStance)
                    {
                        // With no units, no block and no defence stance, the enemy base becomes
                        // the goal.
                        targetEnemy = enemyBase;
                        targetSet = 3;
                        isTargetAlive = true;
                    }

                    scanForEnemy = false;
                    StartCoroutine(scanCoolDown(0.5f));

                }


                RaycastHit hit;

                if (isMoving && targetSet != 1 && scanForBlock && !defenceStance)
                {

                    // While walking, a sphere of radius 0.5 swept up to 200 units ahead claims the
                    // first enemy block in the path. This replaces a base goal or an earlier block
                    // target.
                    if (Physics.SphereCast(transform.position, 0.5f, transform.forward, out hit, 200.0f, enemyBlockLayer))
                    {

                        targetEnemy = hit.transform.gameObject;
                        targetEnemy.SendMessage("addToAttackerList", this.gameObject, SendMessageOptions.DontRequireReceiver);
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
                    // Target state is dropped once the target is flagged dead, and aiming stops
                    // too.
                    targetEnemy = null;
                    isTargetAlive = false;
                    distance = Mathf.Infinity;
                    enemies = null;
                    aiming = false;

                }
            }


            // AnimParameter 1 walk, 3 firing, 2 aiming, 0 idle. Walking takes priority, and a
            // defending unit never shows it.
            if (isMoving && !defenceStance)
            {
                anim.SetInteger("AnimParameter", 1);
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
                anim.SetInteger("AnimParameter", 0);
            }

            if (shooting != 0)
            {
                shootingTick();
            }
        }

        if (!resetArmaturePosition && isMoving) {
            resetArmaturePosition = true;
        }

        if (!isMoving && resetArmaturePosition) {
            resetArmaturePos();
        }
    }

    void FixedUpdate()
    {
        if (isAlive && isMoving && !defenceStance)
        {
            move();
        }
    }

    /// <summary>
    /// Chooses the nearest unit found by the scan using squared distances, with no exclusions. It
    /// also re-enables block detection for later.
    /// </summary>
    void FindTarget()
    {
        distance = Mathf.Infinity;
        Collider nearestTarget = null;
        foreach (Collider c in enemies)
        {
            Vector3 diff = c.transform.position - position;
            float curDistance = diff.sqrMagnitude;
            if (curDistance < distance)
            {
                nearestTarget = c;
                distance = curDistance;
            }
        }
        if (nearestTarget != null)
        {
            targetEnemy = nearestTarget.gameObject;
            targetSet = 1;
            isTargetAlive = true;
            scanForBlock = true;
            targetEnemy.SendMessage("addToAttackerList", this.gameObject, SendMessageOptions.DontRequireReceiver);

        }
    }

    void aimAtTarget()
    {
        targetDirection = targetEnemy.transform.position - transform.position;
        targetDirection.y = 0;
        targetDirection.Normalize();
        targetRotation = Quaternion.LookRotation(targetDirection);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);

        isMoving = false;

        // Same 5-degree heading check as the medic, wrapping at 0/360 in the same way.
        if (Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.y, targetRotation.eulerAngles.y)) < 5.0f)
        {

            // Real distance, which decides between walking and aiming.
            distance = (targetEnemy.transform.position - transform.position).magnitude;

            if (targetSet == 1 || targetSet == 2)
            {

                // For a unit or block, it walks while beyond attackRange and aims once within it.
                // For example, at 12 units with range 10 it walks, and at 9 it aims.
                if (distance > attackRange)
                {
                    isMoving = true;
                    aiming = false;
                }
                else
                {
                    aiming = true;
                }

                // Fires only when reloaded, strictly inside range, standing still, and with the
                // base animator layer already in the Aim state. A shot therefore waits until the
                // aim animation has been entered.
                if (weaponReloaded && distance < attackRange && !isMoving)
                {
                    if (anim.GetCurrentAnimatorStateInfo(0).IsName("Aim") && isTargetAlive)
                    {
                        shoot();
                    }
                }
            }
            else if (targetSet == 3)
            {
                if (distance > 2.0f)
                {
                    isMoving = true;
                    aiming = false;
                }
                else
                {
                    // Reaching within 2 units of the enemy base sends endGame with this unit's
                    // team tag.
                    gameManager.SendMessage("endGame", transform.tag, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    void move()
    {

        // Same velocity rule as the medic: 3 * 45 * 0.02 gives 2.7 units per second in a 0.02 s
        // physics step, and vertical velocity is kept for gravity.
        Vector3 targetVelocity = transform.forward * movementSpeed * 45 * Time.deltaTime;
        targetVelocity.y = rigB.velocity.y;
        rigB.velocity = targetVelocity;
    }

    void shoot()
    {

        targetDirectionFromGun = targetEnemy.transform.position - gunTip.transform.position;

        // A dot product above 0.95 means the target is within about 18 degrees of the barrel's
        // facing. Otherwise nothing fires and no reload starts.
        if (Vector3.Dot(targetDirectionFromGun.normalized, gunTip.transform.forward.normalized) > 0.95f)
        {

            if (targetSet == 1)
            {
                // Against units the aim is raised by 0.2 before normalizing. Blocks are aimed at
                // their origin.
                targetDirectionFromGun.y += 0.2f;
            }

            targetDirectionFromGun.Normalize();

            // Centre ray plus yaw offsets of 7.5 and 15 degrees to each side.
            shots[0] = targetDirectionFromGun;
            shots[1] = (Quaternion.Euler(0, 7.5f, 0) * targetDirectionFromGun).normalized;
            shots[2] = (Quaternion.Euler(0, 15, 0) * targetDirectionFromGun).normalized;
            shots[3] = (Quaternion.Euler(0, -7.5f, 0) * targetDirectionFromGun).normalized;
            shots[4] = (Quaternion.Euler(0, -15, 0) * targetDirectionFromGun).normalized;

            gunSmoke.Play();
            aSource.PlayOneShot(gunShotSound, 2.0f);


            shooting = 1;


            RaycastHit hit;

            for (int rayIndex = 0; rayIndex < 5; rayIndex++)
            {

                // Each ray hits anything within attackRange, and one unit may be hit by several
                // rays. With base damage 40, five hits on a rifleman deal 200, while each ray on a
                // cannon or musketoon deals 40 * 0.2 = 8.
                if (Physics.Raycast(gunTip.transform.position, shots[rayIndex], out hit, attackRange))
                {

                    string hitName = hit.transform.name;
                    float damageMod;

                    // The effect faces back along the incoming ray.
                    Quaternion targetRot = Quaternion.LookRotation(-shots[rayIndex]);
                    damageMod = 1.0f;

                    if (hitName == "RifleManRed(Clone)")
                    {
                        redBlood.transform.position = hit.point;
                        redBlood.transform.rotation = targetRot;
                        redBlood.Play();
                    }
                    else if (hitName == "RifleManBlue(Clone)")
                    {
                        blueBlood.transform.position = hit.point;
                        blueBlood.transform.rotation = targetRot;
                        blueBlood.Play();
                    }
                    else if (hitName == "CannonRed(Clone)" || hitName == "CannonBlue(Clone)")
                    {
                        spark.transform.position = hit.point;
                        spark.transform.rotation = targetRot;
                        spark.Play();
                        damageMod = 0.2f;
                    }
                    else if (hitName == "SniperRed(Clone)")
                    {
                        redBlood.transform.position = hit.point;
                        redBlood.transform.rotation = targetRot;
                        redBlood.Play();
                    }
                    else if (hitName == "SniperBlue(Clone)")
                    {
                        blueBlood.transform.position = hit.point;
                        blueBlood.transform.rotation = targetRot;
                        blueBlood.Play();
                    }
                    else if (hitName == "MusketoonRed(Clone)" || hitName == "MusketoonBlue(Clone)")
                    {
                        spark.transform.position = hit.point;
                        spark.transform.rotation = targetRot;
                        spark.Play();
                        damageMod = 0.2f;
                    }

                    // Names not listed above, such as blocks, take full damage.
                    hit.transform.SendMessage("dealDamage", baseDamage * damageMod, SendMessageOptions.DontRequireReceiver);

                }
            }

            // reload marks the weapon as unloaded before its first yield, so no second shot can
            // start in the same frame.
            killNextFrame = true;
            StartCoroutine(reload(weaponReload));


        }
    }

    IEnumerator reload(float reloadTime)
    {

        // Weapon 1 uses the normal delay on one shot and six times it on the next. A 3 s reload
        // becomes 18 s on every second shot.
        if (weaponIndex == 1)
        {
            shotCounter += 1;
            if (shotCounter > 1)
            {
                reloadTime *= 6;
                shotCounter = 0;
            }
        }

        weaponReloaded = false;

        yield return new WaitForSeconds(reloadTime);
        weaponReloaded = true;
    }

    IEnumerator scanCoolDown(float reloadTime)
    {
        yield return new WaitForSeconds(reloadTime);
        scanForEnemy = true;
    }

    /// <summary>
    /// Recasts the stored rays against layers 12 and 13 and pushes any rigidbody hit with 30000
    /// along the centre shot direction at the hit point.
    /// </summary>
    void dealForce()
    {

        RaycastHit hit;

        for (int rayIndex = 0; rayIndex < 5; rayIndex++)
        {
            if (Physics.Raycast(gunTip.transform.position, shots[rayIndex], out hit, attackRange, unitsLayers))
            {
                if (hit.rigidbody != null)
                {
                    hit.rigidbody.AddForceAtPosition(targetDirectionFromGun * 30000.0f, hit.point);
                }
            }
        }
        // Cleared so the push is applied once per shot.
        killNextFrame = false;
    }

    /// <summary>
    /// Reports the death, tells every registered attacker, then ragdolls the unit. The root
    /// rigidbody, collider and animator go, and child rigidbodies become dynamic, get colliders and
    /// are detached, before the unit moves to layer 12.
    /// </summary>
    void kill()
    {
        gameManager.SendMessage("unitDied", gameObject, SendMessageOptions.DontRequireReceiver);
        isAlive = false;
        foreach (GameObject attacker in attackingEnemies)
        {
            if (attacker != null)
            {
                attacker.SendMessage("targetDied", this.gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
        attackingEnemies.Clear();
        Destroy(rigB);
        Destroy(GetComponent<Collider>());
        anim.enabled = false;

        Rigidbody[] rbs = gameObject.GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody rb in rbs)
        {
            rb.isKinematic = false;
            rb.GetComponent<Collider>().enabled = true;
            rb.transform.parent = null;
        }

        gameObject.layer = 12;
    }

    /// <summary>
    /// Counts 1 to 5 and then resets to 0. It runs once per Update while nonzero.
    /// </summary>
    void shootingTick()
    {

        if (shooting < 5)
        {
            shooting += 1;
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

    void targetDied(GameObject gO)
    {
        // Only the current target matters. Clearing shooting stops the firing animation, and block
        // detection is switched back on for the next advance.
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
        // Starts the behaviour and hands the body to physics.
        isAlive = true;
        GetComponent<Rigidbody>().isKinematic = false;
    }

    void setStance(bool defenceStance)
    {
        this.defenceStance = defenceStance;
    }

    void resetArmaturePos()
    {
        resetArmaturePosition = false;

        Vector3 armatureStartPosition = new Vector3(0.0f, -1.2f, 0.0f);
        armature.transform.localPosition = armatureStartPosition;
    }

    /// <summary>
    /// An order leaves defence stance. Block names select mode 2, and anything else is treated as a
    /// unit.
    /// </summary>
    void SetTarget(GameObject target)
    {
        setStance(false);
        targetEnemy = target;
        if (target.name == "LongBlockRed(Clone)" || target.name == "LongBlockBlue(Clone)" ||
                target.name == "HalfBlockRed(Clone)" || target.name == "HalfBlockBlue(Clone)" ||
                target.name == "QuarterBlockRed(Clone)" || target.name == "QuarterBlockBlue(Clone)")
        {
            targetSet = 2;
        }
        else
        {
            targetSet = 1;
        }
        isTargetAlive = true;
        scanForBlock = true;
        targetEnemy.SendMessage("addToAttackerList", this.gameObject, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Spawns the chosen gun prefab under weaponLocation at a fixed local pose. It then loads
    /// damage, reload and spread from the WeaponManager arrays, which need an entry at weaponIndex.
    /// </summary>
    void SetWeapon(int weaponIndex)
    {

        this.weaponIndex = weaponIndex;
        gameManager = GameObject.Find("GameManager");

        GameObject musketoonGun;

        WeaponManager wM = gameManager.GetComponent<WeaponManager>();

        musketoonGun = Instantiate(wM.musketoonGun[weaponIndex]);
        musketoonGun.transform.SetParent(weaponLocation.transform);
        musketoonGun.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        musketoonGun.transform.localRotation = Quaternion.Euler(0.0f, -180.0f, 220.0f);

        baseDamage = wM.musketoonDamage[weaponIndex];
        weaponReload = wM.musketoonReload[weaponIndex];
        bulletSpread = wM.musketoonSpread[weaponIndex];
    }

    void OnCollisionEnter(Collision col)
    {

        // Only while alive, so kill runs once. A relative impact speed of 6 or more kills the
        // unit.
        if (isAlive) {
            if (col.relativeVelocity.magnitude >= 6) {
                kill();
            }
        }
    }



}
