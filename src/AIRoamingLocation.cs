/*
 * Carries a path position for one neutral AI enemy between game and server. A new request takes
 * the current game and client ids from WorldManager. GetJson wraps the values in
 * JsonAIRoamingLocation and prefixes "AI0:". The JSON constructor rebuilds an incoming message so
 * WorldManager.UpdateAI can pass Position to the matching enemy.
 */
using System;
using UnityEngine;

public class AIRoamingLocation
{

    public const string TAG = "AI0";

    public int gameID { get; }
    public int playerID { get; }
    public int ID { get; }
    public Vector3 Position { get; set; }

    public AIRoamingLocation(int index, Vector3 position)
    {
        this.gameID = WorldManager.Instance.GetGameID();
        this.playerID = WorldManager.Instance.GetClientID();
        this.ID = index;
        Position = position;
    }

    /// <summary>
    /// Only index and position are read here, so gameID and playerID keep their default of 0.
    /// </summary>
    public AIRoamingLocation(JsonAIRoamingLocation roamingLocation)
    {
        this.ID = roamingLocation.index;
        this.Position = roamingLocation.position;
    }

    public string GetJson()
    {
        var jo = new JsonAIRoamingLocation(this.gameID, this.playerID, this.ID, Position);
        return TAG + ":" + JsonUtility.ToJson(jo);
    }

}

[Serializable]
public class JsonAIRoamingLocation : DomainObject
{

    public int gameID { get; }
    public int playerID { get; }
    public int index;
    public Vector3 position;

    public JsonAIRoamingLocation()
    {
        this.gameID = -1;
        this.playerID = -1;
        this.index = 0;
        this.position = new Vector3();
    }

    public JsonAIRoamingLocation(int gameID, int playerID, int index, Vector3 position)
    {
        this.gameID = gameID;
        this.playerID = playerID;
        this.index = index;
        this.position = position;
    }
}
