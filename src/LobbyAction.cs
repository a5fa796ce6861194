/*
 * Models a lobby request and converts it to and from the tagged "LA0" JSON used by the server. The
 * constructors check which actions may carry a game id. GetJson picks JsonLobbyConfig when
 * settings are attached and JsonLobbyAction otherwise. LobbyActionUtil maps enum values to wire
 * strings and back; FIND_GAME and JOIN_GAME share "join-game" and are told apart only by whether a
 * game id is present.
 */
using System;
using UnityEngine;

public class LobbyAction
{
    public const string TAG = "LA0";

    private LobyActionType action;
    private GameConfig config;
    private int? gameId;

    /// <summary>
    /// JOIN_GAME is refused because it needs a game id; for every other action gameId stays null.
    /// </summary>
    public LobbyAction(LobyActionType action)
    {
        this.action = action;
        if (action == LobyActionType.JOIN_GAME)
        {
            throw new Exception("GameId required for action type " + action);
        }
    }

    public LobyActionType GetAction()
    {
        return this.action;
    }

    public int? GetGameID()
    {
        return this.gameId;
    }

    /// <summary>
    /// Only join, start and quit accept a game id; any other action throws before any field is set.
    /// </summary>
    public LobbyAction(LobyActionType action, int gameId)
    {
        switch (action)
        {
            case LobyActionType.JOIN_GAME:
            case LobyActionType.START_GAME:
            case LobyActionType.QUIT_GAME:
                break;
            default:
                throw new Exception("Cannot specify gameId for action type " + action);
        }

        this.config = null;
        this.action = action;
        this.gameId = gameId;
    }

    /// <summary>
    /// The only way to attach settings, and it always sets gameId, which GetJson relies on when
    /// config is not null.
    /// </summary>
    public LobbyAction(int gameId, GameConfig config)
    {
        this.action = LobyActionType.SET_GAME_CONFIG;
        this.gameId = gameId;
        this.config = config;
    }

    /// <summary>
    /// A gameID of -1 is read as no game id, so "join-game" without one is FIND_GAME.
    /// </summary>
    public LobbyAction(JsonLobbyAction lobbyAction)
    {
        int? gameId = lobbyAction.gameID == -1 ? (int?)null : lobbyAction.gameID;
        // An unknown action string throws UnkownArgumentException from LobbyActionUtil.
        this.action = LobbyActionUtil.ToLobyActionType(lobbyAction.action, gameId);
        this.gameId = gameId;
    }

    public string GetJson()
    {
        string json = TAG + ":";
        if (this.config == null)
        {
            // A null gameId becomes -1 here; for example FIND_GAME produces
            // LA0:{"action":"join-game","gameID":-1}.
            json += JsonUtility.ToJson(new JsonLobbyAction(this.action, this.gameId));
        }
        else
        {
            json += JsonUtility.ToJson(new JsonLobbyConfig(this.action, this.gameId.Value, this.config.GetJsonObject()));
        }
        return json;
    }
}

internal class LobbyActionUtil
{
    public class UnkownArgumentException : Exception { }

    public static string ToJsonString(LobyActionType lobyAction)
    {
        switch (lobyAction)
        {
            case LobyActionType.CREATE_GAME: return "create-game";
            case LobyActionType.FIND_GAME: return "join-game";
            case LobyActionType.JOIN_GAME: return "join-game";
            case LobyActionType.START_GAME: return "start-game";
            case LobyActionType.QUIT_GAME: return "quit-game";
            case LobyActionType.SET_GAME_CONFIG: return "set-game-config";
            // Any enum value not listed maps to null.
            default: return null;
        }
    }

    public static LobyActionType ToLobyActionType(string str, int? gameId)
    {
        switch (str)
        {
            case "create-game": return LobyActionType.CREATE_GAME;

            // Example: "join-game" with gameId 5 gives JOIN_GAME, and with no id it gives
            // FIND_GAME.
            case "join-game":
                if (gameId.HasValue)
                {
                    return LobyActionType.JOIN_GAME;
                }
                else
                {
                    return LobyActionType.FIND_GAME;
                }
            case "start-game": return LobyActionType.START_GAME;
            case "quit-game": return LobyActionType.QUIT_GAME;
            case "set-game-config": return LobyActionType.SET_GAME_CONFIG;
            default: throw new UnkownArgumentException();
        }
    }
}
