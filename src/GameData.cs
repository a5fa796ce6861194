/*
 * Read-only view of a game received from the server, built from JsonGameData: game id, host,
 * connected player ids and the player limit read from the nested config.
 */
using System;
using UnityEngine;

public class GameData
{
    public int GameID { get; }

    public int GameHost { get; }

    public const string TAG = "GD0";

    private int[] players;

    private JsonGameConfig gameConfig;

    /// <summary>
    /// Leaves gameConfig null, so GetMaxPlayers throws on an instance made this way.
    /// </summary>
    public GameData() { }

    public GameData(JsonGameData gameData)
    {
        this.GameID = gameData.gameID;
        this.players = gameData.players;
        this.gameConfig = gameData.gameConfig;
        this.GameHost = gameData.gameHost;
    }

    public int[] GetConnectedPlayers()
    {
        return this.players;
    }

    public int GetMaxPlayers()
    {
        return this.gameConfig.maxPlayers;
    }
}

[Serializable]
public class JsonGameData : DomainObject
{
    public int gameID;
    public int[] players;
    public JsonGameConfig gameConfig;
    public int gameHost;
}
