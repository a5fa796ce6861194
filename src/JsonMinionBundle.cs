/*
 * Serializable batch of minion updates for one player: entry i of minionID, minionType and path
 * all describe the same minion, and each path is an "x,y,z" string written by MinionBundle.
 */
using System;
using UnityEngine;

[Serializable]
public class JsonMinionBundle : DomainObject
{
    public int gameID;
    public int playerID;
    public int[] minionID;
    public int[] minionType;
    public string[] path;

    public JsonMinionBundle()
    {
        this.gameID = -1;
        this.playerID = -1;
        this.minionID = new int[0];
        this.minionType = new int[0];
        this.path = new string[0];
    }

    public JsonMinionBundle(int gameID, int player, int[] minion, int[] type, string[] path)
    {
        this.gameID = gameID;
        this.playerID = player;
        this.minionID = minion;
        this.minionType = type;
        this.path = path;
    }

}
