/*
 * Serializable update for a single minion, with one position held as a Vector3 in path; built
 * without arguments, every id and the type default to -1.
 */
using System;
using UnityEngine;

[Serializable]
public class JsonMinionData : DomainObject
{
    public int gameID;
    public int playerID;
    public int minionID;
    public int minionType;
    public Vector3 path;
    public JsonMinionData()
    {
        this.gameID = -1;
        this.playerID = -1;
        this.minionID = -1;
        this.minionType = -1;
        this.path = new Vector3();
    }

    public JsonMinionData(int gameID, int player, int minion, int type, Vector3 path)
    {
        this.gameID = gameID;
        this.playerID = player;
        this.minionID = minion;
        this.minionType = type;
        this.path = path;
    }
}
