/*
 * Serializable vault message naming a game, a player, a base and a vault, plus an integer command;
 * built without arguments, every field is -1.
 */
using System;

[Serializable]
public class JsonVaultData : DomainObject
{
    public int gameID;
    public int playerID;
    public int baseID;
    public int vaultID;
    public int vaultCommand;

    public JsonVaultData()
    {
        this.gameID = -1;
        this.playerID = -1;
        this.baseID = -1;
        this.vaultID = -1;
        this.vaultCommand = -1;
    }

    public JsonVaultData(int gameID, int playerID, int baseID, int vaultID, int vaultCommand)
    {
        this.gameID = gameID;
        this.playerID = playerID;
        this.baseID = baseID;
        this.vaultID = vaultID;
        this.vaultCommand = vaultCommand;
    }
}
