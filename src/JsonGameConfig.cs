/*
 * Plain serializable game settings, nested in lobby config and game data messages or sent alone by
 * GameConfig.
 */
using System;

[Serializable]
public class JsonGameConfig
{
    // Maximum amount of allowed players
    public int maxPlayers;
    public string gameMap;

    public JsonGameConfig() { }

    public JsonGameConfig(int maxPlayers, string gameMap)
    {
        this.maxPlayers = maxPlayers;
        this.gameMap = gameMap;
    }
}
