/*
 * Wire forms of lobby requests: the action enum becomes its string through LobbyActionUtil, and
 * JsonLobbyConfig adds the settings to apply.
 */
using System;

[Serializable]
public class JsonLobbyAction : DomainObject
{
    public string action;
    public int gameID;

    public JsonLobbyAction() { }

    public JsonLobbyAction(LobyActionType action, int? gameId = null)
    {
        this.action = LobbyActionUtil.ToJsonString(action);
        // A missing game id is written as -1, which the JSON constructor of LobbyAction reads back
        // as no id.
        this.gameID = gameId.HasValue ? gameId.Value : -1;
    }
}

[Serializable]
public class JsonLobbyConfig : DomainObject
{
    public string action;
    public int gameID;
    // The new config to apply
    public JsonGameConfig config;

    public JsonLobbyConfig() { }

    public JsonLobbyConfig(LobyActionType action, int gameId, JsonGameConfig config = null)
    {
        this.action = LobbyActionUtil.ToJsonString(action);
        this.gameID = gameId;
        this.config = config;
    }
}
