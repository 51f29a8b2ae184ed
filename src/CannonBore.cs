using UnityEngine;

public class CannonBore : MonoBehaviour {

    private Quaternion targetAngle;
    private float maxAngle = 15;
    private float pivotSpeed = 15;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// The bore turns around z toward the clamped angle, pivotSpeed degrees a second.
    /// </summary>
    void tiltBore(float angle)
    {
        print(angle);
        // The angle is clamped to within 15° of zero in 0–360 Euler form, i.e. [0, 15] or [345,
        // 360].
        if (angle > maxAngle && angle <180)
        {
            angle = maxAngle;
        }
        else if (angle < (360 - maxAngle) && angle >180)
        {
            angle = (360 - maxAngle);
        }
        targetAngle = Quaternion.Euler(0, 0, angle);
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetAngle, pivotSpeed * Time.deltaTime);
    }
}
