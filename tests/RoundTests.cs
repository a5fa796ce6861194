/*
 * Checks the end of a round. When the round clock received from the wire runs out, the client must
 * send exactly one SD0 message with its own score and deaths. Statistics received from the server
 * fill the gold and silver rows by points and update the players' fields. In local play, a
 * player's death brings up the statistics with both players and their vault items.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// <summary>
/// The round clock and the end-of-round statistics.
/// </summary>
public class RoundTests
{
    [Fact]
    public void Round_WhenTheClockRunsOutTheOwnStatisticsGoToTheServer()
    {
        var wire = Playing(1, 1, 2);
        var own = Player(1).GetComponent<Player>();
        own.points = 120;
        own.deadUnits = 2;
        // With JsonRoundData(1), nothing is sent just after the round starts, and by the end of
        // the 1.2 seconds waited below the statistics have gone out exactly once.
        wire.Receive(RoundData.TAG + ":" + JsonUtility.ToJson(new JsonRoundData(1)));
        Frames(2);
        Assert.Empty(wire.Sent("SD0"));

        Seconds(1.2f);

        var sent = wire.Last<JsonStatisticData>("SD0");
        Assert.Single(wire.Sent("SD0"));
        Assert.Equal((1, 120, 2), (sent.playerID, sent.score, sent.deaths));
    }

    [Fact]
    public void Round_StatisticsFromTheServerFillTheScreenInPointsOrder()
    {
        var wire = Playing(1, 1, 2);

        wire.Receive(new StatisticData(1, 1, 30, 4, 0, 2, 0, 1, 0).GetJson());
        // Player 2 has 70 points against player 1's 30, so player 2 takes the gold row even though
        // its data arrived second.
        wire.Receive(new StatisticData(1, 2, 70, 6, 1, 3, 1, 0, 2).GetJson());
        Frames(3);

        Assert.Equal("Points: 70", Find<Text>("gold points").text);
        Assert.Equal("Minions: 6", Find<Text>("gold minions").text);
        Assert.Equal("Points: 30", Find<Text>("silver points").text);
        Assert.Equal(30, Player(1).GetComponent<Player>().points);
        Assert.Equal(3, Player(2).GetComponent<Player>().treasuresOwned);
    }

    [Fact]
    public void LocalRound_APlayersDeathShowsBothPlayersAndTheItemsInTheirVaults()
    {
        Local();
        var players = Object.FindObjectsOfType<Player>();
        var items = Object.FindObjectOfType<ItemSpawner>().Items;
        var vaults = players[0].playerBase.GetComponent<PlayerBase>().vaults;
        vaults[0].StoreItem(Object.Instantiate(items[0]));
        vaults[1].StoreItem(Object.Instantiate(items[1]));
        players[0].points = 10;

        players[1].GetComponent<HealthComponent>().TakeDamage(100);
        Frames(1);

        Assert.Equal(players[0].playerName, Find<Text>("gold name").text);
        Assert.Equal("Items: 2", Find<Text>("gold items").text);
        // Of the two stored items, exactly one counts toward rareTreasuresOwned.
        Assert.Equal(1, players[0].rareTreasuresOwned);
        Assert.Equal(players[1].playerName, Find<Text>("silver name").text);
    }
}
