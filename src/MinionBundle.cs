/*
 * Gathers updates for many minions of one player into three parallel arrays so they travel as one
 * "MD0" message. AddMinion and ReplaceMinion keep the arrays in step and store each position as
 * text with at most two decimals. ParsePath turns that text back into a Vector3, and GetJson hands
 * the arrays to JsonMinionBundle.
 */
using System;
using System.Globalization;
using UnityEngine;

public class MinionBundle
{

    public const string TAG = "MD0";

    public int gameID { get; }
    public int playerID { get; }
    public int[] minionID;
    public int[] minionType;
    public string[] path;



    /// <summary>
    /// minionID and minionType stay null here, so AddMinion needs an instance built by one of the
    /// other constructors.
    /// </summary>
    public MinionBundle()
    {
        this.gameID = -1;
        this.path = new string[0];
    }

    public MinionBundle(int gameID, int playerID)
    {
        this.gameID = gameID;
        this.playerID = playerID;
        this.minionID = new int[0];
        this.minionType = new int[0];
        this.path = new string[0];
    }

    public MinionBundle(JsonMinionBundle data)
    {
        this.gameID = data.gameID;
        this.playerID = data.playerID;
        this.minionID = data.minionID;
        this.minionType = data.minionType;
        this.path = data.path;
    }

    public void AddMinion(int minionID, int minionType, Vector3 path)
    {
        // Each call grows all three arrays by one element, copying each array, and writes the new
        // entry at the end so index i stays shared.
        Array.Resize(ref this.minionID, this.minionID.Length + 1);
        this.minionID[this.minionID.Length - 1] = minionID;
        Array.Resize(ref this.minionType, this.minionType.Length + 1);
        this.minionType[this.minionType.Length - 1] = minionType;
        Array.Resize(ref this.path, this.path.Length + 1);
        // Invariant culture keeps '.' as the decimal mark so the ',' separator stays unambiguous;
        // for example (1.234, 0, -2.5) becomes "1.23,0,-2.5".
        this.path[this.path.Length - 1] = string.Format(CultureInfo.InvariantCulture, "{0:0.##},{1:0.##},{2:0.##}", path.x, path.y, path.z);
    }

    public void ReplaceMinion(int replacedIndex, int minionID, int minionType, Vector3 path)
    {
        this.minionID[replacedIndex] = minionID;
        this.minionType[replacedIndex] = minionType;
        this.path[replacedIndex] = string.Format(CultureInfo.InvariantCulture, "{0:0.##},{1:0.##},{2:0.##}", path.x, path.y, path.z);
    }

    public Vector3 ParsePath(string line)
    {
        var split = line.Split(',');
        return new Vector3(float.Parse(split[0], CultureInfo.InvariantCulture), float.Parse(split[1], CultureInfo.InvariantCulture), float.Parse(split[2], CultureInfo.InvariantCulture));
    }

    public string GetJson()
    {
        var jo = new JsonMinionBundle(this.gameID, this.playerID, this.minionID, this.minionType, this.path);
        return TAG + ":" + JsonUtility.ToJson(jo);
    }
}
