/*
 * Starts a local two-player game with no server. It checks the generated map, the one-to-one
 * pairing of players and bases, a horizontal split screen, that holding W moves the first player,
 * and that the map generator can spawn exactly one more item.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Harness;

/// <summary>
/// Local play without a server.
/// </summary>
public class LocalTests
{
    [Fact]
    public void LocalPlay_BuildsTheMapGivesEachPlayerABaseSplitsTheScreenAndSpawnsItems()
    {
        Local();
        var players = Object.FindObjectsOfType<Player>();

        Assert.False(WorldManager.Instance.IsNetworking());
        Assert.Contains(Object.FindObjectOfType<HexGrid>().cells, c => c != null && c.name.StartsWith("Tile"));
        Assert.Equal(2, players.Length);
        Assert.NotSame(players[0].playerBase, players[1].playerBase);
        Assert.All(players, p => Assert.Same(p, p.playerBase.GetComponent<PlayerBase>().player));
        // Viewport rects are normalised: camera 1 covers the upper half, starting at y 0.5, and
        // camera 2 covers the lower half.
        Assert.Equal(new Rect(0, 0.5f, 1, 0.5f), Find<Camera>("Camera 1").rect);
        Assert.Equal(new Rect(0, 0, 1, 0.5f), Find<Camera>("Camera 2").rect);

        Vector3 start = players[0].transform.position;
        Input.SetKey(KeyCode.W, true);
        Seconds(0.5f);
        Input.SetKey(KeyCode.W, false);
        Assert.NotEqual(start, players[0].transform.position);

        int items = Object.FindObjectsOfType<Item>().Length;
        Object.FindObjectOfType<MapGenerator>().SpawnItem();
        Assert.Equal(items + 1, Object.FindObjectsOfType<Item>().Length);
    }
}
