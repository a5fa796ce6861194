/// <summary>
/// Lobby requests; LobbyActionUtil maps each to its wire string.
/// </summary>
public enum LobyActionType
{
    CREATE_GAME,
    FIND_GAME,
    JOIN_GAME,
    START_GAME,
    QUIT_GAME,
    SET_GAME_CONFIG
}
