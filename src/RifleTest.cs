/*
 * Keyboard test controller: holding the up arrow sets animator parameter 1 and releasing it sets
 * 0. The Vertical axis moves a CharacterController forward only while it is grounded, and the
 * Horizontal axis turns the object at turnSpeed degrees per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class RifleTest : MonoBehaviour
{
    Animator anim;
    CharacterController controller;

    Vector3 moveDirection = Vector3.zero;
    public float gravity = 20.0f;

    public float speed = 6.0f;
    public float turnSpeed = 60.0f;

    // Use this for initialization
    void Start()
    {
        anim = gameObject.GetComponentInChildren<Animator>();
        controller = GetComponent<CharacterController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey("up") )
        {
            anim.SetInteger("AnimParameter", 1);
        }
        else
        {
            anim.SetInteger("AnimParameter", 0);
        }

        if (controller.isGrounded)
        {
            moveDirection = transform.forward * Input.GetAxis("Vertical") * speed;
        }

        float turn = Input.GetAxis("Horizontal");
        transform.Rotate(0, turn * turnSpeed * Time.deltaTime, 0);

        controller.Move(moveDirection * Time.deltaTime);
        // Gravity is applied after the move. Each grounded frame overwrites moveDirection, so fall
        // speed only builds up in the air, for example 20 × 0.02 = 0.4 more per frame at 50 fps.
        moveDirection.y -= gravity * Time.deltaTime;
    }
}
