/*
 * Checks map building and player placement on a networked client. The map string the host sends in
 * its MG0 message is replayed to a guest, which must rebuild identical cells. Malformed tokens are
 * logged and skipped, and player locations that arrive before the map are held until the map
 * exists. Remote players glide toward nearby targets but jump straight to distant ones.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// The arena map and the players at their bases.
/// </summary>
public class MapTests
{
    /// <summary>
    /// Flattens the grid into cell names, with "-" for empty slots, so that two grids compare
    /// element by element regardless of object identity.
    /// </summary>
    static string[] Cells() => Object.FindObjectOfType<HexGrid>().cells.Select(c => c == null ? "-" : c.name).ToArray();

    [Fact]
    public void Map_TheHostsMapIsRebuiltTheSameByAnotherClient()
    {
        var host = Netgame(1, true, 1, 2);
        string map = host.Last<JsonMapData>("MG0").mapString;
        string[] built = Cells();

        var guest = Netgame(2, false, 1, 2);
        // Before any MG0 message the guest's grid holds only empty slots.
        Assert.DoesNotContain(Cells(), c => c != "-");
        guest.Receive("MG0:" + JsonUtility.ToJson(new JsonMapData(map, 1)));
        Frames(2);

        Assert.Equal(built, Cells());
        Assert.Equal(2, built.Count(c => c.StartsWith("Base")));
        Assert.True(Object.FindObjectOfType<RoundManager>().isActiveAndEnabled);
    }

    [Fact]
    public void Map_BadTokensAreSkippedWithAWarning()
    {
        var guest = Netgame(2, false, 1, 2);

        string log = Console(() =>
        {
            guest.Receive("MG0:" + JsonUtility.ToJson(new JsonMapData("E2,P7,99,3,", 1)));
            Frames(2);
        });

        Assert.Contains("Map data contains an invalid player hex: 7", log);
        Assert.Contains("Map data contains an invalid hex: 99", log);
        // Trace of "E2,P7,99,3,": E2 yields two empty hexes, P7 and 99 are rejected with warnings
        // and take no slot, 3 yields a Tile 3, and the next slot stays empty.
        Assert.Equal(new[] { "Empty Hex(Clone)", "Empty Hex(Clone)", "Tile 3(Clone)", "-" }, Cells().Take(4));
    }

    [Fact]
    public void Players_LocationsBeforeTheMapWaitAndBasesGoInArrivalOrder()
    {
        var guest = Netgame(2, false, 1, 2);
        guest.Receive(new PlayerLocation(2, 1, Vector3.zero, Vector3.zero).GetJson());
        guest.Receive(new PlayerLocation(1, 1, Vector3.zero, Vector3.zero).GetJson());
        Frames(3);
        // Both locations arrived before any map, so no player exists yet.
        Assert.Empty(Object.FindObjectsOfType<Player>());

        guest.Receive("MG0:" + JsonUtility.ToJson(new JsonMapData(Map, 1)));
        Frames(2);

        // Base numbers follow the order in which the locations arrived: player 2 came first and
        // got base 0, and player 1 got base 1.
        Assert.Equal(0, Player(2).GetComponent<Player>().playerBase.GetComponent<PlayerBase>().playerNumber);
        Assert.Equal(1, Player(1).GetComponent<Player>().playerBase.GetComponent<PlayerBase>().playerNumber);
        Assert.Equal(Player(1).GetComponent<Player>().playerBase.GetComponent<PlayerSpawn>().spawnRotation, Player(1).transform.eulerAngles);
        Assert.Same(Player(2).GetComponent<Player>(), Player(2).GetComponent<Player>().playerBase.GetComponent<PlayerBase>().player);
        // Only player 2 is controlled on this client; the remote player's UI is hidden and the
        // main camera follows player 2.
        Assert.True(Player(2).PlayerController);
        Assert.False(Player(1).PlayerController);
        Assert.False(Player(1).transform.Find("UI").gameObject.activeSelf);
        Assert.Same(Player(2).transform, Camera.main.GetComponent<CamController>().target);
    }

    [Fact]
    public void Players_ARemotePlayerGlidesTowardItsMoveAndSnapsFromAfar()
    {
        var guest = Playing(2, 1, 2);
        var remote = Player(1);
        Vector3 start = remote.transform.position;

        var near = new PlayerMovement(1, 1);
        near.AddMovementData(new TransformData(start + new Vector3(5, 0, 0), Vector3.zero));
        guest.Receive(near.GetJson());
        Frames(2);
        float moved = Vector3.Distance(start, remote.transform.position);
        Frames(60);

        // A 5-unit move advances only 0.1 to 2 units in the first two frames and ends within 0.01
        // of the target after 60 more, whereas the 50-unit move below is reached within two
        // frames.
        Assert.InRange(moved, 0.1f, 2f);
        Assert.InRange(Vector3.Distance(start + new Vector3(5, 0, 0), remote.transform.position), 0, 0.01f);

        var far = new PlayerMovement(1, 1);
        far.AddMovementData(new TransformData(start + new Vector3(50, 0, 0), Vector3.zero));
        guest.Receive(far.GetJson());
        Frames(2);

        Assert.InRange(Vector3.Distance(start + new Vector3(50, 0, 0), remote.transform.position), 0, 0.01f);
    }
}
