/*
 * Serializable position and Euler rotation with a numeric id and a game id; PlayerLocation stores
 * a player id in blockID and reads it back the same way.
 */
using System;
using UnityEngine;

[Serializable]
public class JsonBlockLocation : DomainObject
{
    public int blockID;
    public int gameID;
    public Vector3 position;
    public Vector3 rotation;
    public JsonBlockLocation()
    {
        this.blockID = 0;
        this.gameID = 0;
        this.position = new Vector3();
        this.rotation = new Vector3();
    }

    public JsonBlockLocation(int blockId, int gameId, Vector3 position, Vector3 rotation)
    {
        this.blockID = blockId;
        this.gameID = gameId;
        this.position = position;
        this.rotation = rotation;
    }
}
