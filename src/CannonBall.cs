using UnityEngine;

/// <summary>
/// Projectile that damages the enemy units and blocks within 3 units ahead along its flight. It
/// keeps dealing damage every frame while it moves faster than 10 units/s.
/// </summary>
public class CannonBall : MonoBehaviour
{
    private float damage = 100;
    private string enemyTeam;
    private int enemyLayer;
    private float ballRadius = 0.3f;
    private bool collisionOn;
    // Use this for initialization
    void Start()
    {
        if (this.tag == "RedTeam")
        {
            enemyTeam = "BlueTeam";
        }
        else if (this.tag == "BlueTeam")
        {
            enemyTeam = "RedTeam";
        }
        enemyLayer = 1 << LayerMask.NameToLayer(enemyTeam) | 1 << LayerMask.NameToLayer(enemyTeam + "Blocks");
    }

    // Update is called once per frame
    void Update()
    {
        if (!collisionOn)
        {
            collisionOn = true;
        }
        if (GetComponent<Rigidbody>().velocity.magnitude > 10)
        {
            RaycastHit hitInfo;
            // The sphere cast looks ahead rather than using collisions, so one ball can damage the
            // same object on several frames.
            if (Physics.SphereCast(transform.position, ballRadius, GetComponent<Rigidbody>().velocity.normalized, out hitInfo, 3, enemyLayer))
            {
                hitInfo.transform.SendMessage("dealDamage", damage, SendMessageOptions.DontRequireReceiver);
            }
        }
    }    
}
