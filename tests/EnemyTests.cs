/*
 * Runs the spinning top and the puncher in a local or networked game and checks their animator
 * states, the AI0 requests sent and answered over the wire, and the damage dealt to a player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static Harness;

/// <summary>
/// The spinning top and the roaming puncher.
/// </summary>
public class EnemyTests
{
    [Fact]
    public void SpinningTop_PatrolsChargesAToyInRangeGetsDizzyAndPatrolsAgain()
    {
        Local();
        var top = Object.FindObjectOfType<SpinningTop>();
        var player = Object.FindObjectOfType<MovePosController>();
        // A toy from the player's first minion pool is placed 3 units from the top and given that
        // player as owner.
        var toy = Object.Instantiate(player.minionPools[0].prefab, top.transform.position + new Vector3(3, 0, 0), Quaternion.identity);
        toy.GetComponent<Soldier>().player = player.gameObject;
        var animator = top.GetComponent<Animator>();
        var seen = new List<int> { animator.GetInteger("AnimNum") };

        for (int i = 0; i < 600; i++)
        {
            Frames(1);
            // Only changes of AnimNum are recorded, so the expected 0, 1, 2, 0 means each state
            // was entered once, in that order.
            if (animator.GetInteger("AnimNum") != seen[seen.Count - 1])
                seen.Add(animator.GetInteger("AnimNum"));
        }

        Assert.Equal(new[] { 0, 1, 2, 0 }, seen);
        Assert.False(toy.activeSelf);
    }

    [Fact]
    public void Puncher_WalksTheServersPathAndAsksForTheNextOnArrival()
    {
        var wire = Playing(2, 1, 2);
        var puncher = Object.FindObjectOfType<AI_NavMeshPuncher>();
        // Exactly one AI0 request goes out before any reply.
        Assert.Single(wire.Sent("AI0"));
        Vector3 point = puncher.transform.position + new Vector3(10, 0, 0);

        wire.Receive("AI0:" + JsonUtility.ToJson(new JsonAIRoamingLocation(1, 1, 1, point)));
        Frames(2);
        Assert.Equal(point, puncher.GetComponent<NavMeshAgent>().destination);
        // The reply points 10 units along x; after 2.5 seconds the puncher is expected to have
        // arrived.
        Seconds(2.5f);

        var request = wire.Last<JsonAIRoamingLocation>("AI0");
        Assert.Equal(2, wire.Sent("AI0").Count);
        // The second request carries index 1 and a position within 0.1 of the reached point.
        Assert.Equal(1, request.index);
        Assert.InRange(Vector3.Distance(point, request.position), 0, 0.1f);
    }

    [Fact]
    public void Puncher_HurtsAPlayerItRunsInto()
    {
        Local();
        var puncher = Object.FindObjectOfType<AI_NavMeshPuncher>();
        var player = Object.FindObjectOfType<Player>();

        player.transform.position = puncher.transform.position;
        Frames(2);

        // Contact costs 10 health, from 100 to 90.
        Assert.Equal(90, player.GetComponent<HealthComponent>().health);
    }
}
