/*
 * A simpler cannon that takes its team from its tag, treating any tag other than RedTeam as blue.
 * Each frame without a target it rescans the detection sphere and takes the nearest collider still
 * carrying the enemy tag. It keeps that target while its Health component reports health above
 * zero. aimAtTarget turns the body and the bore, pushes the cannon toward targets out of range and
 * fires on a 3-second reload, tagging each ball with its own team.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CannonOld : MonoBehaviour
{
    public GameObject cannonBall, cannonBore;
    private GameObject shotBall;
    private Collider[] enemies;
    private Vector3 position;
    private Vector3 targetDirection;
    private Quaternion targetRotation;
    private Quaternion targetBarrel;
    private GameObject targetEnemy;
    private Health enemyHealth;
    private string friendlyTeam;
    private string enemyTeam;
    private int enemyLayer;
    private bool targetSet;
    public float detectionRadius = 30;
    public float attackRange = 20;
    private float rotationSpeed = 30;
    private float movementSpeed = 10;
    private float distance = Mathf.Infinity;
    private bool weaponReloaded = true;
    // Use this for initialization
    void Start()
    {
        if (this.tag == "RedTeam")
        {
            friendlyTeam = "RedTeam";
            enemyTeam = "BlueTeam";
        }
        else
        {
            friendlyTeam = "BlueTeam";
            enemyTeam = "RedTeam";
        }
        enemyLayer = 1 << LayerMask.NameToLayer(enemyTeam);
    }

    // Update is called once per frame
    void Update()
    {
        // There is no cooldown here: the sphere is queried every frame until a target is found.
        if (!targetSet)
        {

            enemies = null;
            enemyHealth = null;
            targetSet = false;
            targetEnemy = null;
            distance = Mathf.Infinity;
            enemies = Physics.OverlapSphere(transform.position, detectionRadius, enemyLayer);
        }
        // OverlapSphere returns an empty array rather than null when nothing is near, so
        // FindTarget still runs and simply leaves targetSet false.
        if (!targetSet && enemies != null)
        {
            position = transform.position;
            FindTarget();
        }
        if (targetSet)
        {
            // Health is read directly every frame; once it reaches zero the target is dropped and
            // the next frame rescans.
            if (enemyHealth.health > 0)
            {
                aimAtTarget();
            }
            else
            {
                enemyHealth = null;
                targetSet = false;
                targetEnemy = null;
                distance = Mathf.Infinity;
                enemies = null;

            }
        }
    }
    void FixedUpdate()
    {
    }
    void FindTarget()
    {
        Collider nearestEnemy = null;
        foreach (Collider nearEnemy in enemies)
        {
            // The tag test skips enemies that Health has already retagged as dead.
            if (nearEnemy.tag == enemyTeam)
            {
                Vector3 temp = nearEnemy.transform.position - position;
                float currentDistance = temp.sqrMagnitude;
                if (currentDistance < distance)
                {
                    nearestEnemy = nearEnemy;
                    distance = currentDistance;
                }
            }
        }
        if (nearestEnemy != null)
        {
            targetEnemy = nearestEnemy.gameObject;
            enemyHealth = targetEnemy.GetComponent<Health>();
            targetSet = true;
        }
    }
    void aimAtTarget()
    {
        targetDirection = targetEnemy.transform.position - transform.position;
        Vector3 gunDir = targetDirection;

        targetDirection.y = 0;
        targetDirection.Normalize();
        targetRotation = Quaternion.LookRotation(targetDirection);
        distance = (targetEnemy.transform.position - this.transform.position).magnitude;

        // The same flat-ground launch angle as in Cannon for a 60 units/s shot, about 1.56° at 20
        // units with gravity at 9.81.
        float p = 0.5f * Mathf.Asin(Physics.gravity.magnitude * distance / (60 * 60));
        p = p * Mathf.Rad2Deg;
        gunDir.Normalize();
        // The bore points straight at the target, then tilts up by p, turning at 30 degrees per
        // second.
        targetBarrel = Quaternion.LookRotation(gunDir);
        targetBarrel *= Quaternion.Euler(-p, 0f, 0f);
        cannonBore.transform.rotation = Quaternion.RotateTowards(cannonBore.transform.rotation, targetBarrel, rotationSpeed * Time.deltaTime);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        // After the body turns, the bore keeps only its own pitch and copies the body's yaw and
        // roll, so it stays lined up with the carriage.
        cannonBore.transform.rotation = Quaternion.Euler(new Vector3(cannonBore.transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z));

        if (Mathf.Abs(Mathf.DeltaAngle(transform.rotation.eulerAngles.y, targetRotation.eulerAngles.y)) < 5)
        {
            distance = (targetEnemy.transform.position - this.transform.position).magnitude;
            // Out of range, the cannon is pushed along the normalized 3D direction to the target;
            // in range, it fires whenever reloaded.
            if (distance > attackRange)
            {
                move(gunDir);
            }
            if (weaponReloaded && distance < attackRange)
            {
                shoot();
            }
        }

    }
    void move(Vector3 tempDir)
    {
        Vector3 tempForce = tempDir * movementSpeed;
        gameObject.GetComponent<Rigidbody>().AddForce(tempForce);
        print(transform.TransformDirection(Vector3.forward)*movementSpeed);
    }
    void shoot()
    {
        position = cannonBore.transform.position;
        position += cannonBore.transform.TransformDirection(Vector3.forward);
        shotBall = GameObject.Instantiate(cannonBall, position, Quaternion.identity);

        Vector3 ballDirection = cannonBore.transform.TransformDirection(Vector3.forward);
        // Scatter is added only on z and y, then the direction is normalized again, so the force
        // stays at 300000.
        ballDirection.z += Random.Range(-0.1f, 0.1f);
        ballDirection.y += Random.Range(-0.1f, 0.1f);
        ballDirection.Normalize();
        shotBall.GetComponent<Rigidbody>().AddForce(ballDirection *300000);
        // CannonBall reads its own tag to choose which team's layers it damages.
        shotBall.tag = friendlyTeam;
        Destroy(shotBall, 3f);
        StartCoroutine(reload(3));
    }
    IEnumerator reload(float reloadTime)
    {
        weaponReloaded = false;
        yield return new WaitForSeconds(reloadTime);
        weaponReloaded = true;
    }
}
