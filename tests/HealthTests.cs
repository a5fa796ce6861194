/*
 * Checks damage and death on players, walls, vaults and toys, the HD0, VD0, SD0 and MD0 messages
 * the owning client sends, and how a second client applies received messages without echoing them.
 * Tests place toys with SpawnToy and let seconds pass so fights and breaks can run their course;
 * health is often lowered to 2 first so a few hits are enough.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;
using static ToyTests;

/// <summary>
/// Health and death of players, walls and vaults, shared with HD0 and VD0.
/// </summary>
public class HealthTests
{
    [Fact]
    public void Health_TheOwnerSendsEachTenPercentStepAndOthersTakeIt()
    {
        var wire = Playing(1, 1, 2);
        var own = Player(1).GetComponent<HealthComponent>();

        own.TakeDamage(5);
        Assert.Empty(wire.Sent("HD0"));
        // 5 damage stays inside the first ten-percent step and sends nothing; 30 more takes health
        // from 95 to 65, past several steps, yet only one HD0 goes out, carrying 65.
        own.TakeDamage(30);
        Assert.Single(wire.Sent("HD0"));
        Assert.Equal(65, wire.Last<JsonHealthData>("HD0").health);

        var remote = Player(2).GetComponent<HealthComponent>();
        remote.TakeDamage(5);
        // The remote player's own 5 damage is overridden by the received 40, which also sets its
        // slider.
        wire.Receive(new HealthData(1, 2, 2, 40).GetJson());
        Frames(2);

        Assert.Equal(40, remote.health);
        Assert.Equal(40, Player(2).GetComponentInChildren<Slider>().value);
    }

    [Fact]
    public void Health_APlayersDeathDefeatsItAndEndsATwoPlayerRound()
    {
        var wire = Playing(1, 1, 2);
        // The round message arrives before the death, so the death falls inside a running round
        // and one SD0 is sent.
        wire.Receive(RoundData.TAG + ":" + JsonUtility.ToJson(new JsonRoundData(300)));
        Frames(2);
        var own = Player(1).GetComponent<Player>();

        own.GetComponent<HealthComponent>().TakeDamage(100);
        Frames(1);

        Assert.False(own.gameObject.activeSelf);
        Assert.False(own.alive);
        Assert.True(own.defeatUI.activeSelf);
        Assert.Single(wire.Sent("SD0"));
    }

    [Fact]
    public void Wall_ShrinksUnderAToysHitsAndBreaks()
    {
        Playing(1, 1, 2);
        var own = Player(1);
        var wall = Object.FindObjectOfType<Wall>();
        wall.GetComponent<HealthComponent>().health = 2;
        own.transform.position = wall.transform.position + new Vector3(0, 0, -10);
        SpawnToy(own, wall.transform.position + new Vector3(0, 0, -1));
        Seconds(2.5f);

        // After 2.5 seconds the wall's y scale is down to 0.01, and one more second destroys it.
        Assert.Equal(0.01f, wall.transform.localScale.y, 3);
        Seconds(1);
        Assert.True(wall == null);
    }

    [Fact]
    public void Toys_BreakAnotherPlayersVaultAndLeaveTheirOwnWhole()
    {
        var wire = Playing(1, 1, 2);
        var own = Player(1);
        var teddy = Object.FindObjectOfType<ItemSpawner>().Items[0];
        // Stored puts an item in the owner's vault 0 and lowers that vault's health to 2.
        Vault Stored(MovePosController owner, GameObject item)
        {
            var vault = owner.GetComponent<Player>().playerBase.GetComponent<PlayerBase>().vaults[0];
            vault.StoreItem(item);
            vault.GetComponent<HealthComponent>().health = 2;
            return vault;
        }
        var item = Object.Instantiate(teddy);
        var theirs = Stored(Player(2), item);
        var mine = Stored(own, Object.Instantiate(teddy));
        // One toy stands at the own vault and must leave it whole; the other at player 2's vault
        // must break it.
        SpawnToy(own, mine.transform.position);
        own.transform.position = theirs.transform.position + new Vector3(0, 0, -10);
        SpawnToy(own, theirs.transform.position);
        Seconds(5);

        Assert.False(theirs.itemInside);
        // The freed item lands 5 units in front of the vault.
        Assert.Equal(theirs.transform.position + theirs.transform.forward * 5, item.transform.position);
        var sent = wire.Last<JsonVaultData>("VD0");
        // The break goes out as command 3 for base 1, vault 0, and counts one treasure stolen.
        Assert.Equal((3, 1, 0), (sent.vaultCommand, sent.baseID, sent.vaultID));
        Assert.Equal(1, own.GetComponent<Player>().treasuresStolen);
        Assert.True(mine.itemInside);
        Assert.Equal(2, mine.GetComponent<HealthComponent>().health);
    }

    [Fact]
    public void Item_ItsCarriersDefendItAndKillAnotherPlayersToy()
    {
        var wire = Playing(1, 1, 2);
        var own = Player(1);
        Vector3 at = own.transform.position + new Vector3(10, 0, 0);
        var item = Object.Instantiate(Object.FindObjectOfType<ItemSpawner>().Items[1], at, Quaternion.identity).GetComponent<Item>();
        Player(2).transform.position = own.transform.position;
        var lifter = new MinionBundle(1, 2);
        lifter.AddMinion(0, 0, at);
        wire.Receive(lifter.GetJson());
        // The received bundle puts one minion at the item; after 2.5 seconds it is the item's only
        // toy.
        Seconds(2.5f);
        var defender = Assert.Single(item.toys);

        var toy = SpawnToy(own, defender.transform.position);
        toy.GetComponent<HealthComponent>().health = 2;
        Seconds(4);

        // The defender ends in AnimNumber 4, the attacking toy is gone, player 2 counts one defeat
        // and the last MD0 lists type -1.
        Assert.Equal(4, defender.GetComponent<Animator>().GetInteger("AnimNumber"));
        Assert.False(toy.activeSelf);
        Assert.Equal(1, Player(2).GetComponent<Player>().enemyUnitsDefeated);
        Assert.Equal(new[] { -1 }, wire.Last<JsonMinionBundle>("MD0").minionType);
    }

    [Fact]
    public void Vault_BreaksOpenAndOnlyALocalBreakIsSent()
    {
        var wire = Playing(1, 1, 2);
        var playerBase = Player(1).GetComponent<Player>().playerBase.GetComponent<PlayerBase>();
        var teddy = Object.FindObjectOfType<ItemSpawner>().Items[0];
        // Two items go to the base so that vaults 0 and 1 both hold one.
        var items = new[] { Object.Instantiate(teddy, playerBase.transform.position, Quaternion.identity), Object.Instantiate(teddy, playerBase.transform.position, Quaternion.identity) };
        Frames(2);
        var vault = playerBase.vaults[0];

        wire.Receive(new VaultData(1, 2, 0, 0, 3).GetJson());
        Seconds(1.2f);

        Assert.False(vault.itemInside);
        Assert.Equal(vault.transform.position + vault.transform.forward * 5, items[0].transform.position);
        Assert.True(items[0].GetComponent<UnityEngine.AI.NavMeshAgent>().enabled);
        // A break received from the wire opens vault 0 and frees its item with the NavMeshAgent
        // on, but sends no VD0.
        Assert.Empty(wire.Sent("VD0"));

        playerBase.vaults[1].GetComponent<HealthComponent>().TakeDamage(100);

        var sent = wire.Last<JsonVaultData>("VD0");
        // A local break of vault 1 is sent as command 3, base 0, vault 1.
        Assert.Equal((3, 0, 1), (sent.vaultCommand, sent.baseID, sent.vaultID));

        // A neutral vault's break goes out with playerID -1 and opens it on the other client.
        Object.FindObjectOfType<NeutralVault>().GetComponent<HealthComponent>().TakeDamage(150);
        // The raw text is kept so that the second wire can receive it unchanged.
        string neutralBreak = wire.Sent("VD0").Last();
        Assert.Equal((-1, 1), (wire.Last<JsonVaultData>("VD0").playerID, wire.Last<JsonVaultData>("VD0").vaultID));

        var other = Playing(2, 1, 2);
        other.Receive(neutralBreak);
        Seconds(1.2f);
        Assert.False(Object.FindObjectOfType<NeutralVault>().itemInside);
        // The neutral vault opens on the second client, which sends no VD0 back.
        Assert.Empty(other.Sent("VD0"));
    }
}
