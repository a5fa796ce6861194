/*
 * Serializable movement message carrying a game id and a string payload that is not interpreted
 * here; both are empty or 0 by default.
 */
using System;

[Serializable]
public class JsonPlayerMovement : DomainObject
{
    public int gameID;
    public string payload;

    public JsonPlayerMovement() {
        gameID = 0;
        payload = "";
    }

    public JsonPlayerMovement(int gameId, string payload) {
        this.gameID = gameId;
        this.payload = payload;
    }
}
