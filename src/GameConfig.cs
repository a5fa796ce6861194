/*
 * Holds lobby settings, a player limit and a map name. GetJsonObject builds the plain
 * JsonGameConfig that LobbyAction nests in a set-game-config message, and GetJson sends it alone
 * under the "GC0" tag.
 */
using UnityEngine;

public class GameConfig
{

    public static readonly string TAG = "GC0";

    public int MaxPlayers { get; set; }

    public string GameMap { get; set; }

    public GameConfig(JsonGameConfig gameConfig)
    {
        this.GameMap = gameConfig.gameMap;
        this.MaxPlayers = gameConfig.maxPlayers;
    }

    public GameConfig(int maxPlayers, string gameMap)
    {
        this.MaxPlayers = maxPlayers;
        this.GameMap = gameMap;
    }

    public JsonGameConfig GetJsonObject()
    {
        return new JsonGameConfig(this.MaxPlayers, this.GameMap);
    }

    public string GetJson()
    {
        return TAG + ":" + JsonUtility.ToJson(this.GetJsonObject());
    }
}
