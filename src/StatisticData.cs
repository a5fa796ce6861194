/*
 * Holds one player's game statistics as plain counters and converts them to and from the tagged
 * JSON message. The parameterless constructor sets both IDs to -1 and zeroes every counter.
 */
using UnityEngine;

public class StatisticData
{
    public const string TAG = "SD0";
    public int score = 0;
    public int built = 0;
    public int rares = 0;
    public int owned = 0;
    public int stolen = 0;
    public int kills = 0;
    public int deaths = 0;

    /// <summary>
    /// These are get-only, so only the constructors can set them.
    /// </summary>
    public int gameID { get; }
    public int playerID { get; }

    public StatisticData()
    {
        this.gameID = -1;
        this.playerID = -1;
        score = 0;
        built = 0;
        rares = 0;
        owned = 0;
        stolen = 0;
        kills = 0;
        deaths = 0;
    }
    
    public StatisticData(int gameID, int playerID, int score, int built, int rares, int owned, int stolen, int kills, int deaths)
    {
        this.gameID = gameID;
        this.playerID = playerID;
        this.score = score;
        this.built = built;
        this.rares = rares;
        this.owned =  owned;
        this.stolen = stolen;
        this.kills = kills;
        this.deaths = deaths;
    }

    public StatisticData(JsonStatisticData data)
    {
        this.gameID = data.gameID;
        this.playerID = data.playerID;
        this.score = data.score;
        this.built = data.built;
        this.rares = data.rares;
        this.owned = data.owned;
        this.stolen = data.stolen;
        this.kills = data.kills;
        this.deaths = data.deaths;
    }
    public string GetJson()
    {
        // Every field is copied into the JSON type in constructor order, so a new field must be
        // added both here and in the JSON constructor to survive the round trip.
        JsonStatisticData data = new JsonStatisticData(this.gameID, this.playerID, this.score, this.built, this.rares, this.owned, this.stolen, this.kills, this.deaths);
        return StatisticData.TAG + ":" + JsonUtility.ToJson(data);
    }
}
