/*
 * Drives a medic unit that scans for nearby teammates, follows the nearest eligible one, and every
 * five seconds heals every teammate within healRadius. Update handles scanning, turning, animation
 * and healing, and FixedUpdate applies velocity only after aimAtTarget has set isMoving. Other
 * objects reach it by SendMessage. activate must run first, since isAlive starts false.
 * SetTargetAlly, targetDied, addToAttackerList and collisions through kill change its target or
 * end its life. Coroutines turn the scanForAlly and heal flags back on after their cooldowns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Medic : MonoBehaviour
{
    /// <summary>
    /// Chosen in Start from the team tag. FindTarget falls back to it as a targetSet 3 goal when no
    /// ally is found and the unit is not in defence stance.
    /// </summary>
    public GameObject enemyBase;
    public GameObject targetAlly;
    /// <summary>
    /// Found in Start only in defence stance, otherwise in SetWeapon. It receives endGame and
    /// unitDied.
    /// </summary>
    public GameObject gameManager;
    /// <summary>
    /// Its local position is snapped back to (0, -1.2, 0) once the unit stops moving.
    /// </summary>
    public GameObject armature;

    public int medicBagIndex;

    /// <summary>
    /// Shared by the detection scan and the heal scan, so each overwrites the other's result.
    /// </summary>
    private Collider[] friendlies;
    /// <summary>
    /// Snapshot of this unit's position taken before FindTarget, which measures all distances from
    /// it.
    /// </summary>
    private Vector3 position;

    private Vector3 targetDirection;
    private Quaternion targetRotation;

    private Rigidbody rigB;

    /// <summary>
    /// Target mode: 0 none, 1 an ally, 2 a block-named object from SetTargetAlly, 3 the enemy base.
    /// aimAtTarget also handles 4 with a 1.4 stop distance.
    /// </summary>
    private int targetSet;

    private string friendlyTeam;
    private string enemyTeam;
    private bool isMoving;
    /// <summary>
    /// False until activate and false again after kill. It gates the whole Update body and
    /// FixedUpdate movement.
    /// </summary>
    private bool isAlive;
    private bool isTargetAlive;

    public bool defenceStance;

    public int cost = 100;
    public float detectionRadius = 30.0f;
    public float healRadius = 10.0f;


    private float followingDistance = 5.0f;
    private float rotationSpeed = 100.0f;
    private float movementSpeed = 3.0f;

    /// <summary>
    /// Holds a squared distance while FindTarget runs, but a plain distance after aimAtTarget.
    /// </summary>
    private float distance = Mathf.Infinity;

    private int friendlyLayer;

    /// <summary>
    /// Cleared after each scan and set again 0.5 s later by scanCoolDown, so OverlapSphere runs at
    /// most about twice a second.
    /// </summary>
    private bool scanForAlly = true;

    private Animator anim;
    private AudioSource aSource;

    /// <summary>
    /// Set once the unit has moved, so the armature is reset only once after it stops.
    /// </summary>
    private bool resetArmaturePosition = false;

    /// <summary>
    /// Units that registered through addToAttackerList. Each gets targetDied when this unit is
    /// killed.
    /// </summary>
    private List<GameObject> attackingEnemies = new List<GameObject>();

    private int unitsLayers = 3 << 12;

    private bool heal = true;
    // Use this for initialization
    void Start()
    {
        // The team strings and the enemy base come from the tag, and the friendly layer mask below
        // is built from friendlyTeam.
        if (tag == "RedTeam")
        {
            friendlyTeam = "RedTeam";
            enemyTeam = "BlueTeam";
            enemyBase = GameObject.Find("BlueTeamBase");
        }
        else if (tag == "BlueTeam")
        {
            friendlyTeam = "BlueTeam";
            enemyTeam = "RedTeam";
            enemyBase = GameObject.Find("RedTeamBase");
        }

        friendlyLayer = 1 << LayerMask.NameToLayer(friendlyTeam);

        anim = gameObject.GetComponentInChildren<Animator>();
        rigB = gameObject.GetComponent<Rigidbody>();

        RaycastHit hit;

        // A downward ray of up to 8 units. Standing on an object named Block turns on defence
        // stance, which stops walking and skips the enemy-base fallback.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 8.0f)) {
            if (hit.transform.name == "Block") {
                defenceStance = true;
            }
        }

        if (defenceStance)
        {
            gameManager = GameObject.Find("GameManager");
        }
        
        aSource = GetComponent<AudioSource>();
    }
    // Update is called once per frame
    void Update()
    {
        if (isAlive) {
            // Rescans only when not following an ally and once the cooldown allows. The target is
            // cleared first so a scan that finds nobody leaves no stale ally.
            if (targetSet != 1 && scanForAlly) {
                friendlies = null;
                isTargetAlive = false;
                targetAlly = null;
                distance = Mathf.Infinity;
                if (scanForAlly) {
                    friendlies = Physics.OverlapSphere(transform.position, detectionRadius, friendlyLayer);

                    if (friendlies.Length > 0) {
                        position = transform.position;
                        FindTarget();
                    }

                    scanForAlly = false;
                    StartCoroutine(scanCoolDown(0.5f));
                }
            }

            if (targetSet != 0) {

                // Once the target is flagged dead, the target state is dropped and the next scan
                // picks a new one.
                if (isTargetAlive) {
                    aimAtTarget();
                }
                else {
                    targetAlly = null;
                    isTargetAlive = false;
                    distance = Mathf.Infinity;
                    friendlies = null;
                }
            }

            // AnimParameter 1 plays walking and 0 plays idle. A defending unit never shows
            // walking.
            if (isMoving && !defenceStance) {
                anim.SetInteger("AnimParameter", 1);
            }
            else {
                anim.SetInteger("AnimParameter", 0);
            }

            if (heal) {
                // The heal pulse sends heal with 10 to every friendly collider in range except
                // itself and cannon clones, then waits 5 s before the next pulse.
                friendlies = Physics.OverlapSphere(transform.position, healRadius, friendlyLayer);

                foreach (Collider col in friendlies) {
                    if (col.gameObject != this.gameObject && col.name != "CannonBlue(Clone)" && col.name != "CannonRed(Clone)") {
                        col.SendMessage("heal", 10.0f, SendMessageOptions.DontRequireReceiver);
                    }
                }

                heal = false;
                StartCoroutine(healCoolDown(5.0f));
            }
        }

        if (!resetArmaturePosition && isMoving) {
            resetArmaturePosition = true;
        }

        // Runs once after movement stops, because resetArmaturePos clears the flag again.
        if (!isMoving && resetArmaturePosition) {
            resetArmaturePos();
        }
    }

    void FixedUpdate()
    {
        // Velocity is set in the physics step. It needs isMoving, which only aimAtTarget sets.
        if (isAlive && isMoving && !defenceStance)
        {
            move();
        }
    }

    /// <summary>
    /// Picks the closest teammate, skipping itself, cannons and other medics. It compares squared
    /// distances, so allies at 3 and 4 units compare as 9 and 16 and the first wins.
    /// </summary>
    void FindTarget() {
        distance = Mathf.Infinity;
        Collider nearestTarget = null;

        foreach (Collider c in friendlies)
        {
            if(c.gameObject != this.gameObject && c.name != "CannonBlue(Clone)" &&
                c.name != "CannonRed(Clone)" && c.name != "MedicBlue(Clone)" && c.name != "MedicRed(Clone)")
            {
                Vector3 diff = c.transform.position - position;
                float curDistance = diff.sqrMagnitude;
                if (curDistance < distance)
                {
                    nearestTarget = c;
                    distance = curDistance;
                }
            }
        }
        if (nearestTarget != null)
        {
            // Registering with the ally lets it notify this medic through targetDied.
            targetAlly = nearestTarget.gameObject;
            targetSet = 1;
            isTargetAlive = true;
            targetAlly.SendMessage("addToAttackerList", this.gameObject, SendMessageOptions.DontRequireReceiver);
        }
        else if (!defenceStance) {
            targetAlly = enemyBase;
            targetSet = 3;
            isTargetAlive = true;
        }
    }

    void aimAtTarget()
    {
        targetDirection = targetAlly.transform.position - transform.position;
        // Zeroing y keeps the turn to yaw only. RotateTowards turns at most 100 degrees per
        // second, about 1.67 degrees per frame at 60 fps.
        targetDirection.y = 0;
        targetDirection.Normalize();
        targetRotation = Quaternion.LookRotation(targetDirection);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);

        isMoving = false;
        // The unit only decides to move once its heading is within 5 degrees of the target; until
        // then isMoving stays false, so it turns in place. The difference wraps, so 359 and 1
        // degrees count as aligned.
        if (Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.y, targetRotation.eulerAngles.y)) < 5.0f)
        {
            // Uses the real distance, not the squared one that FindTarget left behind.
            distance = (targetAlly.transform.position - transform.position).magnitude;
            if (targetSet == 1)
            {
                // Follows until within 5 units of the ally, then stands still.
                if (distance > followingDistance)
                {
                    isMoving = true;
                }
            }
            else if (targetSet == 3)
            {
                if (distance > 2.0f)
                {
                    isMoving = true;
                }
                else
                {
                    // Reaching within 2 units of the enemy base sends endGame with this unit's
                    // team tag.
                    gameManager.SendMessage("endGame", transform.tag, SendMessageOptions.DontRequireReceiver);
                }
            }
            else if (targetSet == 4) {
                if (distance > 1.4f) {
                    isMoving = true;
                }
            }
        }
    }

    /// <summary>
    /// Sets forward velocity to movementSpeed * 45 * deltaTime and keeps the current vertical
    /// velocity so gravity still acts. Inside FixedUpdate with a 0.02 s step, that is 3 * 45 * 0.02
    /// = 2.7 units per second.
    /// </summary>
    void move() {

        Vector3 targetVelocity = transform.forward * movementSpeed * 45 * Time.deltaTime;
        targetVelocity.y = rigB.velocity.y;
        rigB.velocity = targetVelocity;
    }

    IEnumerator scanCoolDown(float reloadTime)
    {
        yield return new WaitForSeconds(reloadTime);
        scanForAlly = true;
    }

    IEnumerator healCoolDown(float reloadTime) {
        yield return new WaitForSeconds(reloadTime);
        heal = true;
    }

    /// <summary>
    /// Reports the death, tells every registered attacker, then turns the unit into a ragdoll. The
    /// root rigidbody, collider and animator are removed or disabled, and each child rigidbody
    /// becomes dynamic with its collider enabled and is detached. Finally the unit moves to layer
    /// 12.
    /// </summary>
    void kill() {
        gameManager.SendMessage("unitDied", gameObject, SendMessageOptions.DontRequireReceiver);
        isAlive = false;
        foreach (GameObject attacker in attackingEnemies) {
            if (attacker != null) {
                attacker.SendMessage("targetDied", this.gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
        attackingEnemies.Clear();
        Destroy(rigB);
        Destroy(GetComponent<Collider>());
        anim.enabled = false;

        Rigidbody[] rbs = gameObject.GetComponentsInChildren<Rigidbody>();

        foreach (Rigidbody rb in rbs) {
            rb.isKinematic = false;
            rb.GetComponent<Collider>().enabled = true;
            rb.transform.parent = null;
        }

        gameObject.layer = 12;
    }

    void addToAttackerList(GameObject gO) {
        attackingEnemies.Add(gO);
    }
    void removeFromAttackerList(GameObject gO) {
        attackingEnemies.Remove(gO);
    }

    /// <summary>
    /// Reacts only when the dead object is the current target. targetSet 0 lets the next allowed
    /// scan run after 0.5 s.
    /// </summary>
    void targetDied(GameObject gO) {
        if (gO == targetAlly) {
            isTargetAlive = false;
            targetSet = 0;
            targetAlly = null;
            distance = Mathf.Infinity;
            friendlies = null;
            scanForAlly = false;
            StartCoroutine(scanCoolDown(0.5f));
        }
    }

    void activate()
    {
        // Starts the behaviour and hands the body to physics.
        isAlive = true;
        GetComponent<Rigidbody>().isKinematic = false;
    }

    void setStance(bool defenceStance) {
        this.defenceStance = defenceStance;
    }

    void resetArmaturePos() {
        resetArmaturePosition = false;

        Vector3 armatureStartPosition = new Vector3(0.0f, -1.2f, 0.0f);
        armature.transform.localPosition = armatureStartPosition;
    }

    /// <summary>
    /// Ignores a request to target itself. An order leaves defence stance, and block names select
    /// mode 2 rather than 1.
    /// </summary>
    void SetTargetAlly(GameObject target)
    {
        if (target != gameObject) {
            setStance(false);
            targetAlly = target;
            if (target.name == "LongBlockRed(Clone)" || target.name == "LongBlockBlue(Clone)" || 
                target.name == "HalfBlockRed(Clone)" || target.name == "HalfBlockBlue(Clone)" ||
                target.name == "QuarterBlockRed(Clone)" || target.name == "QuarterBlockBlue(Clone)") {
                targetSet = 2;
            }
            else {
                targetSet = 1;
            }
            isTargetAlive = true;
            targetAlly.SendMessage("addToAttackerList", this.gameObject, SendMessageOptions.DontRequireReceiver);

        }
    }

    /// <summary>
    /// Stores the bag index and finds the GameManager that death and endGame messages go to.
    /// </summary>
    void SetWeapon(int index) {

        medicBagIndex = index;
        gameManager = GameObject.Find("GameManager");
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
