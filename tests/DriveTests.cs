/*
 * Builds bare objects by hand and steps the engine to check RifleTest and WheelTest by their
 * effect on transforms, the CharacterController and the Animator.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 30 and 31: a rifleman on a CharacterController and a cannon on its wheels.</summary>
public class DriveTests : EngineTest
{
    [Fact]
    public void RifleTestFallsToTheGroundThenWalksAndTurnsByInput()
    {
        // The box is 1 thick and centered at -0.5, so the ground's top is at y 0.
        var ground = new GameObject("Ground");
        ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        ground.transform.position = new Vector3(0, -0.5f, 0);
        var rifleman = new GameObject("Rifleman");
        rifleman.transform.position = new Vector3(0, 3, 0);
        rifleman.AddComponent<CharacterController>().height = 2.4f;
        var body = new GameObject("Body");
        body.transform.parent = rifleman.transform;
        var animator = body.AddComponent<Animator>();
        rifleman.AddComponent<RifleTest>();

        Run(2);
        var controller = rifleman.GetComponent<CharacterController>();
        Assert.True(controller.isGrounded);
        // The 2.4-high controller settles with its center at 1.2, half its height above the
        // ground.
        Assert.Equal(1.2f, rifleman.transform.position.y, 2);

        // Forward input is given both as a held key and as the Vertical axis.
        Input.Hold(Input.KeyOf("up"), true);
        Input.SetAxis("Vertical", 1);
        Run(1);
        Assert.Equal(1, animator.GetInteger("AnimParameter"));
        // One second of walking covers about 6 units and sets AnimParameter to 1, while the height
        // stays on the ground.
        Assert.InRange(rifleman.transform.position.z, 5.5f, 6.5f);
        Assert.Equal(1.2f, rifleman.transform.position.y, 2);

        Input.Hold(Input.KeyOf("up"), false);
        Input.SetAxis("Vertical", 0);
        // Releasing forward and holding Horizontal for 1.5 s returns AnimParameter to 0 and leaves
        // the heading at 90 degrees.
        Input.SetAxis("Horizontal", 1);
        Run(1.5f);
        Assert.Equal(0, animator.GetInteger("AnimParameter"));
        Assert.Equal(90f, rifleman.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void WheelTestDrivesTheCannonForwardAndTurnsItsWheels()
    {
        var cannon = new GameObject("Cannon");
        cannon.AddComponent<Rigidbody>().mass = 800;
        var wheelTest = cannon.AddComponent<WheelTest>();
        wheelTest.LeftWheel = new GameObject("LeftWheel");
        wheelTest.RightWheel = new GameObject("RightWheel");
        wheelTest.LeftWheel.transform.parent = cannon.transform;
        wheelTest.RightWheel.transform.parent = cannon.transform;

        Run(1);
        // The expected values work out to 1.6 units forward and 64 degrees of wheel turn after one
        // second; both wheels turn by the same angle.
        Assert.Equal(50 * 80 * 0.02f * 0.02f, cannon.transform.position.z, 2);
        float turned = Quaternion.Angle(Quaternion.identity, wheelTest.LeftWheel.transform.localRotation);
        Assert.Equal(50 * 80 * 0.02f * 0.8f, turned, 1);
        Assert.Equal(turned, Quaternion.Angle(Quaternion.identity, wheelTest.RightWheel.transform.localRotation), 2);
    }
}
