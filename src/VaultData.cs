/*
 * A vault event message with game, player, base and vault IDs plus a command number, converted to
 * and from its tagged JSON form. The parameterless constructor sets every field to -1.
 */
using UnityEngine;

public class VaultData
{
    public const string TAG = "VD0";
    public int gameID;
    public int playerID;
    public int baseID;
    public int vaultID;
    public int vaultCommand;

    public VaultData()
    {
        this.gameID = -1;
        this.playerID = -1;
        this.baseID = -1;
        this.vaultID = -1;
        this.vaultCommand = -1;
    }

    /// <summary>
    /// Parameters are taken in the order game, player, base, vault, command, and the same order is
    /// used to build the JSON in GetJson.
    /// </summary>
    public VaultData(int game, int player, int baseID, int id, int command)
    {
        this.gameID = game;
        this.playerID = player;
        this.baseID = baseID;
        this.vaultID = id;
        this.vaultCommand = command;
    }

    public VaultData(JsonVaultData data)
    {
        this.gameID = data.gameID;
        this.playerID = data.playerID;
        this.baseID = data.baseID;
        this.vaultID = data.vaultID;
        this.vaultCommand = data.vaultCommand;
    }

    public string GetJson()
    {
        JsonVaultData data = new JsonVaultData(this.gameID, this.playerID, this.baseID, this.vaultID, this.vaultCommand);
        return VaultData.TAG + ":" + JsonUtility.ToJson(data);
    }
}
