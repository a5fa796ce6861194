/*
 * Serializable map string with its game id, written and read by MapData under the "MG0" tag.
 */
using System;
using UnityEngine;

[Serializable]
public class JsonMapData : DomainObject
{
    public string mapString;
    public int gameID;
    public JsonMapData() { }
    public JsonMapData(string map, int gameID)
    {
        this.mapString = map;
        this.gameID = gameID;
    }
}
