using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// <summary>
/// Job 10: health and death of players, walls and vaults, shared with HD0 and VD0.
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
        own.TakeDamage(30);
        Assert.Single(wire.Sent("HD0"));
        Assert.Equal(65, wire.Last<JsonHealthData>("HD0").health);

        var remote = Player(2).GetComponent<HealthComponent>();
        remote.TakeDamage(5);
        wire.Receive(new HealthData(1, 2, 2, 40).GetJson());
        Frames(2);

        Assert.Equal(40, remote.health);
        Assert.Equal(40, Player(2).GetComponentInChildren<Slider>().value);
    }

    [Fact]
    public void Health_APlayersDeathDefeatsItAndEndsATwoPlayerRound()
    {
        var wire = Playing(1, 1, 2);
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
    public void Wall_ShowsWhatIsLeftAndBreaksAtZero()
    {
        Local();
        var wall = new GameObject("Wall") { tag = "Wall" };
        wall.AddComponent<HealthComponent>().health = 100;
        wall.AddComponent<Wall>();
        Frames(1);

        wall.GetComponent<HealthComponent>().TakeDamage(60);
        Assert.Equal(0.4f, wall.transform.localScale.y, 3);

        wall.GetComponent<HealthComponent>().TakeDamage(40);
        Frames(1);
        Assert.True(wall == null);
    }

    [Fact]
    public void Vault_BreaksOpenAndOnlyALocalBreakIsSent()
    {
        var wire = Playing(1, 1, 2);
        var playerBase = Player(1).GetComponent<Player>().playerBase.GetComponent<PlayerBase>();
        var teddy = Object.FindObjectOfType<ItemSpawner>().Items[0];
        var items = new[] { Object.Instantiate(teddy, playerBase.transform.position, Quaternion.identity), Object.Instantiate(teddy, playerBase.transform.position, Quaternion.identity) };
        Frames(2);
        var vault = playerBase.vaults[0];

        wire.Receive(new VaultData(1, 2, 0, 0, 3).GetJson());
        Seconds(1.2f);

        Assert.False(vault.itemInside);
        Assert.Equal(vault.transform.position + vault.transform.forward * 5, items[0].transform.position);
        Assert.True(items[0].GetComponent<UnityEngine.AI.NavMeshAgent>().enabled);
        Assert.Empty(wire.Sent("VD0"));

        playerBase.vaults[1].GetComponent<HealthComponent>().TakeDamage(100);

        var sent = wire.Last<JsonVaultData>("VD0");
        Assert.Equal((3, 0, 1), (sent.vaultCommand, sent.baseID, sent.vaultID));

        // A neutral vault's break goes out with playerID -1 and opens it on the other client.
        Object.FindObjectOfType<NeutralVault>().GetComponent<HealthComponent>().TakeDamage(150);
        string neutralBreak = wire.Sent("VD0").Last();
        Assert.Equal((-1, 1), (wire.Last<JsonVaultData>("VD0").playerID, wire.Last<JsonVaultData>("VD0").vaultID));

        var other = Playing(2, 1, 2);
        other.Receive(neutralBreak);
        Seconds(1.2f);
        Assert.False(Object.FindObjectOfType<NeutralVault>().itemInside);
        Assert.Empty(other.Sent("VD0"));
    }
}
