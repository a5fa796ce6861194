/*
 * Holds a map as a string with its game id and converts it to and from JsonMapData; GetJson
 * prefixes "MG0:" so the receiver can tell the message type.
 */
using UnityEngine;

public class MapData
{
    public const string TAG = "MG0";
    public int gameID { get; }
    public string mapString;
    public MapData(string map, int gameID)
    {
        this.mapString = map;
        this.gameID = gameID;
    }

    public MapData(JsonMapData mapData)
    {
        this.gameID = mapData.gameID;
        this.mapString = mapData.mapString;
    }

    public string GetJson()
    {
        var jo = new JsonMapData(this.mapString, this.gameID);
        return TAG + ":" + JsonUtility.ToJson(jo);
    }
}
