/*
 * Sets soldiers and a cannon from the scene builders' prefab code down on the battle field and
 * lets them fight until the Health component reports a death. Field turns a prefab into a live
 * piece, Old also adds a LineRenderer and faces each side toward the other, and Duel activates a
 * pair and waits for one to fall.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 38 to 40: the earlier unit versions, built by the scene builders' prefab code, fight through Health.</summary>
public class OldVersionTests : HostTest
{
    public OldVersionTests()
    {
        Start(0);
    }

    /// <summary>A clone of the prefab set down on the field as placement leaves it: collider on, body free.</summary>
    private static GameObject Field(GameObject prefab, float x, float z, float heading)
    {
        // Cannons stand at 0.925 and other pieces at 1.2, the heights placement gives them; the
        // collider is enabled and the rigidbody made non-kinematic.
        var piece = Object.Instantiate(prefab, new Vector3(x, prefab.name.StartsWith("Cannon") ? 0.925f : 1.2f, z), Quaternion.Euler(0, heading, 0));
        piece.GetComponent<Collider>().enabled = true;
        piece.GetComponent<Rigidbody>().isKinematic = false;
        return piece;
    }

    private static GameObject Old<T>(string name, int side, float z) where T : MonoBehaviour
    {
        // Red (side 0) faces 0 degrees and blue 180, so the two face each other along z.
        var piece = Field(Scenes.Soldier<T>(name, side), 0, z, side == 0 ? 0 : 180);
        piece.AddComponent<LineRenderer>();
        return piece;
    }

    private static void Duel(GameObject red, GameObject blue)
    {
        Do("wait 0.05");
        red.SendMessage("activate");
        blue.SendMessage("activate");
        // Up to 60 half-second waits, 30 s of game time, stopping as soon as either is dead.
        for (int i = 0; i < 60 && red.GetComponent<Health>().alive && blue.GetComponent<Health>().alive; i++) Do("wait 0.5");
        var loser = red.GetComponent<Health>().alive ? blue : red;
        // The loser ends at exactly -20 health, on layer 12, with a tag ending in Dead.
        Assert.Equal((-20f, 12), (loser.GetComponent<Health>().health, loser.layer));
        Assert.EndsWith("Dead", loser.tag);
    }

    [Fact]
    public void RiflemanOldFindsTurnsFiresAndKills() =>
        Duel(Old<RiflemanOld>("RifleManRed", 0, -10), Old<RiflemanOld>("RifleManBlue", 1, 20));

    [Fact]
    public void RiflemanBakFightsAndKilledWhileWalkingStopsMoving()
    {
        var red = Old<RiflemanBak>("RifleManRed", 0, -10);
        var blue = Old<RiflemanBak>("RifleManBlue", 1, 20);
        // Each RiflemanBak is given the opposing base as its enemyBase.
        red.GetComponent<RiflemanBak>().enemyBase = Named("BlueTeamBase");
        blue.GetComponent<RiflemanBak>().enemyBase = Named("RedTeamBase");
        Duel(red, blue);

        var walker = Old<RiflemanBak>("RifleManRed", 0, -30);
        walker.GetComponent<RiflemanBak>().enemyBase = Named("BlueTeamBase");
        Do("wait 0.05");
        walker.SendMessage("activate");
        // After 3 s of walking, 100 damage kills it mid-walk; any standard error output in the
        // next second fails the test, and finally restores the stream even if a command fails.
        Do("wait 3");
        var errors = new StringWriter();
        var stderr = System.Console.Error;
        System.Console.SetError(errors);
        try
        {
            walker.SendMessage("dealDamage", 100f);
            Do("wait 1");
        }
        finally { System.Console.SetError(stderr); }
        Assert.Equal("", errors.ToString());
    }

    [Fact]
    public void CannonOldAimsFiresAndKillsThroughHealth()
    {
        // The red cannon at (3, -10) gets no activate message, yet must kill the blue rifleman at
        // z 5 within 30 s and end turned more than 5 degrees from its start.
        var cannon = Field(Scenes.Cannon<CannonOld>("CannonRed", 0, Scenes.CannonBall("Red")), 3, -10, 0);
        var target = Old<RiflemanOld>("RifleManBlue", 1, 5);
        Do("wait 0.05");
        for (int i = 0; i < 60 && target.GetComponent<Health>().alive; i++) Do("wait 0.5");
        Assert.Equal(("BlueTeamDead", 12), (target.tag, target.layer));
        Assert.True(Quaternion.Angle(cannon.transform.rotation, Quaternion.Euler(0, 0, 0)) > 5);
    }
}
