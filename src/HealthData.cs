using System;
using UnityEngine;

//This data update package will tell information about player's health
public class HealthData
{

    public const string TAG = "HD0";

    public int gameID;
    public int playerID;
    
    //Which player's health is it?
    public int ID;

    //The amount of health associated with this player
    public float health;

    /// <summary>
    /// Default values of -1 mark an unset message.
    /// </summary>
    public HealthData()
    {
        this.gameID = -1;
        this.playerID = -1;
        this.ID = -1;
        this.health = 0;
    }
    
    public HealthData(int gameID, int playerID, int ID, float health)
    {
        this.gameID = gameID;
        this.playerID = playerID;
        this.ID = ID;
        this.health = health;
    }

    //fills constructor variables out from deserialized data structure
    public HealthData(JsonHealthData data)
    {
        this.gameID = data.gameID;
        this.playerID = data.playerID;
        this.ID = data.ID;
        this.health = data.health;
    }

    //packages all variables into class of JsonHealthData
    //wraps up the json data and provides it with a 'tag' so that the backend can identify what kind of data it is
    public string GetJson()
    {
        var jo = new JsonHealthData(this.gameID, this.playerID, this.ID, this.health);
        return TAG + ":" + JsonUtility.ToJson(jo);
    }
}

/// <summary>
/// Wire shape for HealthData. The field names must match the server keys.
/// </summary>
[Serializable]
public class JsonHealthData : DomainObject
{
    public int gameID;
    public int playerID;
    //Which health is it?
    public int ID;

    //The amount of health associated with this player
    public float health;

    public JsonHealthData()
    {
        this.gameID = -1;
        this.playerID = -1;
        this.ID = -1;
        this.health = 0;
    }

    public JsonHealthData(int gameID, int playerID, int ID, float health)
    {
        this.gameID = gameID;
        this.playerID = playerID;
        this.ID = ID;
        this.health = health;
    }
}
