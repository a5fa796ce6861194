/*
 * Serializable per-player statistics for one game: a score plus counters for built, rares, owned,
 * stolen, kills and deaths.
 */
using System;

[Serializable]
public class JsonStatisticData : DomainObject
{
    public int gameID;
    public int playerID;
    public int score;
    public int built;
    public int rares;
    public int owned;
    public int stolen;
    public int kills;
    public int deaths;
    /// <summary>
    /// Built without arguments, the ids and the score start at -1 while every counter starts at 0,
    /// so an unset score can be told apart from a real zero.
    /// </summary>
    public JsonStatisticData()
    {
        this.gameID = -1;
        this.playerID = -1;
        this.score = -1;
        this.built = 0;
        this.rares = 0;
        this.owned = 0;
        this.stolen = 0;
        this.kills = 0;
        this.deaths = 0;
    }

    public JsonStatisticData(int gameID, int playerID, int score, int built, int rares, int owned, int stolen, int kills, int deaths)
    {
        this.gameID = gameID;
        this.playerID = playerID;
        this.score = score;
        this.built = built;
        this.rares = rares;
        this.owned = owned;
        this.stolen = stolen;
        this.kills = kills;
        this.deaths = deaths;
    }

}
