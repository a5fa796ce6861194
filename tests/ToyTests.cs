/*
 * Covers toys in a networked match. SpawnToy aims at a point and clicks, and other tests reuse it.
 * Spawned toys are checked for registration with the minion manager, outgoing MD0 bundles, walking
 * to the aim, death messages and id release, while remote toys are created and killed by incoming
 * bundles. The item tests place an item near the player and follow toys lifting it, carrying it to
 * the base's item objective and storing it in a vault, with the FMOD lifting and carrying sounds
 * checked, plus recalled toys returning to the player.
 */
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static Harness;

/// <summary>
/// Toys spawned, shared and killed; toys lifting an item and carrying it home.
/// </summary>
public class ToyTests
{
    /// <summary>
    /// Places the aim object 20 units above the target and presses the left mouse button, then
    /// reads the controller's spawnedToy member by name; HudTests also uses this helper.
    /// </summary>
    public static GameObject SpawnToy(MovePosController player, Vector3 at)
    {
        player.aimObject.transform.position = at + Vector3.up * 20;
        Press(KeyCode.Mouse0);
        return Get<GameObject>(player, "spawnedToy");
    }

    [Fact]
    public void Toys_ASpawnedToyIsRegisteredSentAndWalksToTheAim()
    {
        var wire = Playing(1, 1, 2);
        var own = Player(1);
        Vector3 target = own.transform.position + new Vector3(8, 0, 0);

        var toy = SpawnToy(own, target);
        Seconds(1.5f);

        var soldier = toy.GetComponent<Soldier>();
        // Spawning uses one troop of type 0, so the count drops from 10 to 9; the recall test sees
        // it return to 10.
        Assert.Equal(9, own.GetComponent<Player>().troops[0]);
        // The toy's minionID indexes the minions list of minion manager 0, and that slot holds the
        // spawned object.
        Assert.Same(toy, WorldManager.Instance.minionManagers[0].minions[soldier.minionID].minion);
        var sent = wire.Last<JsonMinionBundle>("MD0");
        Assert.Equal(1, sent.playerID);
        Assert.Equal(new[] { soldier.minionID }, sent.minionID);
        Assert.Equal(new[] { 0 }, sent.minionType);
        Assert.InRange(Vector3.Distance(toy.transform.position, target), 0, 1);
        Assert.Contains("event:/MinionSounds/ThiefSounds/ThiefEmerging", RuntimeManager.playedOneShots);
    }

    [Fact]
    public void Toys_AKilledOwnToySendsItsDeathAndFreesItsId()
    {
        var wire = Playing(1, 1, 2);
        var own = Player(1);
        var toy = SpawnToy(own, own.transform.position + new Vector3(8, 0, 0));
        int id = toy.GetComponent<Soldier>().minionID;
        Seconds(0.5f);

        toy.GetComponent<HealthComponent>().TakeDamage(100);
        Seconds(0.5f);

        Assert.False(toy.activeSelf);
        // A death goes out as an MD0 bundle carrying the same id with minion type -1, and the
        // manager slot is cleared to null.
        Assert.Equal(new[] { -1 }, wire.Last<JsonMinionBundle>("MD0").minionType);
        Assert.Equal(new[] { id }, wire.Last<JsonMinionBundle>("MD0").minionID);
        Assert.Null(WorldManager.Instance.minionManagers[0].minions[id]);
        Assert.Equal(1, own.GetComponent<Player>().deadUnits);
    }

    [Fact]
    public void Toys_AnotherClientsToyAppearsWalksAndDiesByItsKillMessage()
    {
        var wire = Playing(2, 1, 2);
        Vector3 target = Player(1).transform.position + new Vector3(6, 0, 0);
        var spawn = new MinionBundle(1, 1);
        // AddMinion(0, 1, target) makes minion 0 of type 1, which the receiving side turns into a
        // Smuggler walking to the target.
        spawn.AddMinion(0, 1, target);
        wire.Receive(spawn.GetJson());
        Seconds(1.5f);

        var toy = GameObject.Find("SoldierEnemy: 0");
        Assert.False(toy.GetComponent<Soldier>().ownMinion);
        Assert.Equal(Soldier.ToyType.Smuggler, toy.GetComponent<Soldier>().toyType);
        Assert.InRange(Vector3.Distance(toy.transform.position, target), 0, 1);

        var kill = new MinionBundle(1, 1);
        // Type -1 is the kill signal for minion 0, and the death counts toward the remote player's
        // deadUnits.
        kill.AddMinion(0, -1, Vector3.zero);
        wire.Receive(kill.GetJson());
        Frames(2);

        Assert.False(toy.activeSelf);
        Assert.Equal(1, Player(1).GetComponent<Player>().deadUnits);
    }

    [Fact]
    public void Item_ToysLiftItCarryItHomeAndTheBaseStoresIt()
    {
        Playing(1, 1, 2);
        var own = Player(1);
        var playerBase = own.GetComponent<Player>().playerBase.GetComponent<PlayerBase>();
        Vector3 at = own.transform.position + new Vector3(10, 0, 0);
        var item = Object.Instantiate(Object.FindObjectOfType<ItemSpawner>().Items[0], at, Quaternion.identity).GetComponent<Item>();
        var first = SpawnToy(own, at);
        Seconds(2.5f);

        // One thief of strength 1 lifts against a heft of 2.
        Assert.Equal(2, first.GetComponent<Animator>().GetInteger("AnimNumber"));
        var lifting = Get<EventInstance>(item, "LiftingSounds");
        lifting.getParameterValue("Thief", out float thiefLifting);
        Assert.Equal(1, thiefLifting);
        // The carry indicator's parent is expected on layer 20 while the lift is under way.
        Assert.Equal(20, item.carryIndicator.transform.parent.gameObject.layer);

        var second = SpawnToy(own, at);
        Seconds(2.5f);

        // With a second thief the lift succeeds: the item is carried, its agent heads to the
        // base's ItemObjective, and the carrying sound plays while the lifting sound has stopped.
        Assert.True(item.isCarried);
        Assert.Equal(playerBase.ItemObjective.transform.position, item.GetComponent<NavMeshAgent>().destination);
        Get<EventInstance>(item, "CarryingSounds").getPlaybackState(out PLAYBACK_STATE carrying);
        lifting.getPlaybackState(out PLAYBACK_STATE stillLifting);
        Assert.Equal(PLAYBACK_STATE.PLAYING, carrying);
        Assert.Equal(PLAYBACK_STATE.STOPPED, stillLifting);

        Seconds(8);

        // After eight more seconds the item is in vault 0 and marked as set, the first toy has no
        // parent, and the second toy's animation is back to 0.
        Assert.Same(item.gameObject, playerBase.vaults[0].storedItem);
        Assert.True(item.itemIsSet);
        Assert.Null(first.transform.parent);
        Assert.Equal(0, second.GetComponent<Animator>().GetInteger("AnimNumber"));
        Assert.Contains("event:/UISounds/ItemRetrieved", RuntimeManager.playedOneShots);
    }

    [Fact]
    public void Item_ToysOfAnotherPlayerCannotJoinWhileTheFirstToysWalkIn()
    {
        var wire = Playing(1, 1, 2);
        var own = Player(1);
        Vector3 at = own.transform.position + new Vector3(10, 0, 0);
        var item = Object.Instantiate(Object.FindObjectOfType<ItemSpawner>().Items[1], at, Quaternion.identity).GetComponent<Item>();
        // Player 2 is moved onto player 1's position and rotation before its toy arrives by wire
        // at the same item; once both toys have reached it, only one is in item.toys.
        Player(2).transform.position = own.transform.position;
        Player(2).transform.rotation = own.transform.rotation;
        var theirs = new MinionBundle(1, 2);
        theirs.AddMinion(0, 0, at);
        wire.Receive(theirs.GetJson());
        SpawnToy(own, at);
        Seconds(2.5f);

        Assert.Single(item.toys);
    }

    [Fact]
    public void Toys_CalledToysLeaveTheirItemAndReturnToTheirPlayer()
    {
        Playing(1, 1, 2);
        var own = Player(1);
        Vector3 at = own.transform.position + new Vector3(10, 0, 0);
        var item = Object.Instantiate(Object.FindObjectOfType<ItemSpawner>().Items[1], at, Quaternion.identity).GetComponent<Item>();
        var toy = SpawnToy(own, at);
        Seconds(2.5f);
        Assert.Single(item.toys);

        // Holding the right mouse button for two frames while aiming at the item recalls the toy:
        // it leaves the item, the lift text returns to "0", the toy is deactivated and its troop
        // is given back.
        own.aimObject.transform.position = at + Vector3.up * 20;
        Input.SetKey(KeyCode.Mouse1, true);
        Frames(2);
        Input.SetKey(KeyCode.Mouse1, false);
        Seconds(3);

        Assert.Empty(item.toys);
        Assert.Equal("0", item.liftTextObject.text);
        Assert.False(toy.activeSelf);
        Assert.Equal(10, own.GetComponent<Player>().troops[0]);
    }
}
