/*
 * Holds the local player's identity for the server connection. GetJson sends the steam id and
 * display name under the "CD0" tag. A reply read through the JSON constructor adds the numeric
 * UserID, which WorldManager.SetClientData uses as the client id.
 */
using System;
using UnityEngine;

public class ClientData
{
    public const string TAG = "CD0";

    public int? UserID { get; }
    public string SteamID { get; }
    public string DisplayName { get; }

    /// <summary>
    /// UserID stays null here and only gets a value from the JSON constructor, so outgoing messages
    /// carry the -1 default of JsonClientData.userID.
    /// </summary>
    public ClientData(string steamID, string displayName)
    {
        this.SteamID = steamID;
        this.DisplayName = displayName;
    }

    public ClientData(JsonClientData clientData)
    {
        this.UserID = clientData.userID;
        this.SteamID = clientData.steamID;
        this.DisplayName = clientData.displayName;
    }

    public string GetJson()
    {
        var jsonWrapper = new JsonClientData(this.SteamID, this.DisplayName);
        return TAG + ":" + JsonUtility.ToJson(jsonWrapper);
    }
}

[Serializable]
public class JsonClientData : DomainObject
{
    public int userID = -1;
    public string steamID;
    public string displayName;

    public JsonClientData() { }

    public JsonClientData(string steamID, string displayName)
    {
        this.steamID = steamID;
        this.displayName = displayName;
    }
}
