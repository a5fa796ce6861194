using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// <summary>
/// Job 12: the round clock and the end-of-round statistics.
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
        wire.Receive(new StatisticData(1, 2, 70, 6, 1, 3, 1, 0, 2).GetJson());
        Frames(3);

        Assert.Equal("Points: 70", Find<Text>("gold points").text);
        Assert.Equal("Minions: 6", Find<Text>("gold minions").text);
        Assert.Equal("Points: 30", Find<Text>("silver points").text);
        Assert.Equal(30, Player(1).GetComponent<Player>().points);
        Assert.Equal(3, Player(2).GetComponent<Player>().treasuresOwned);
    }
}
