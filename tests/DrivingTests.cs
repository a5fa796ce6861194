/*
 * Drives the own player through simulated keys, a mouse axis and seconds of play, then checks
 * speed, drift, boost timing and cooldown, the sent PM0 movement, and where the camera, the aim
 * marker and its cone end up.
 */
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// Driving, boost, aim and camera of the own player.
/// </summary>
public class DrivingTests
{
    [Fact]
    public void Driving_KeyWReachesMaxSpeedTheCameraFollowsAndOnlyMovesAreSent()
    {
        var wire = Playing(1, 1, 2);
        var own = Player(1);
        Seconds(0.5f);
        int sentStanding = wire.Sent("PM0").Count;
        Seconds(0.5f);
        // Half a second more of standing still must add no PM0 message.
        Assert.Equal(sentStanding, wire.Sent("PM0").Count);

        Input.SetKey(KeyCode.W, true);
        Seconds(1);
        Input.SetKey(KeyCode.W, false);

        Assert.True(own.isGrounded);
        Assert.Equal(own.maxSpeed, own.playerAnim.GetFloat("ActualSpeed"));
        Assert.False(own.isDrifting);
        Assert.True(wire.Sent("PM0").Count > sentStanding);
        Vector3 sent = new PlayerMovement(wire.Last<JsonPlayerMovement>("PM0")).GetPlayerMovements()[1][0].Position;
        // The last sent position, read back through PlayerMovement, must lie within 4 units of the
        // player.
        Assert.InRange(Vector3.Distance(sent, own.transform.position), 0, 4);
        float cameraDistance = Vector3.Distance(Camera.main.transform.position, own.transform.position);
        // The camera is expected 15 to 21 units from the player after driving.
        Assert.InRange(cameraDistance, 15, 21);

        // Braking at speed while steering drifts.
        Input.SetKey(KeyCode.S, true);
        Input.SetKey(KeyCode.D, true);
        Frames(2);
        Assert.True(own.isDrifting);
    }

    [Fact]
    public void Boost_RaisesTheCapForItsDurationThenCoolsDown()
    {
        // Player 2 boosts from its base along a lane that the neutral enemies do not block.
        Playing(2, 1, 2);
        var own = Player(2);

        Input.SetKey(KeyCode.W, true);
        Press(KeyCode.Space);
        Assert.True(own.isBoosting);
        // Boost lifts the cap from 1500 to 2250, and half a second of W reaches it.
        Assert.Equal(2250, own.maxSpeed);
        Seconds(0.5f);
        Assert.Equal(2250, own.playerAnim.GetFloat("ActualSpeed"));
        Input.SetKey(KeyCode.W, false);

        // 2.1 seconds after the press the boost is over and the cap is back at 1500.
        Seconds(1.6f);
        Assert.False(own.isBoosting);
        Assert.Equal(1500, own.maxSpeed);

        Press(KeyCode.Space);
        Assert.False(own.isBoosting);
        // A press right after the boost is refused; three seconds later it is taken, so the
        // cooldown ends within those seconds.
        Seconds(3);
        Press(KeyCode.Space);
        Assert.True(own.isBoosting);
    }

    [Fact]
    public void Aim_TheMouseMovesTheMarkerAndTheConeLiesOnTheGround()
    {
        Playing(1, 1, 2);
        var own = Player(1);
        Vector3 before = own.aimObject.transform.position;

        Input.SetAxis("Mouse X", 1);
        Frames(5);
        Input.SetAxis("Mouse X", 0);
        Frames(1);

        Assert.NotEqual(before, own.aimObject.transform.position);
        // The marker stays 20 above the player, and the Cone child lies at height 0 directly below
        // it in x.
        Assert.Equal(own.transform.position.y + 20, own.aimObject.transform.position.y, 3);
        Transform cone = own.aimObject.transform.Find("Cone");
        Assert.Equal(0, cone.position.y, 3);
        Assert.Equal(own.aimObject.transform.position.x, cone.position.x, 3);
    }
}
