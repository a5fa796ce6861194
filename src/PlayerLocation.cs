/*
 * Position and rotation of one player in a game, sent under the "BL0" tag through
 * JsonBlockLocation, whose blockID field holds the player id. Rotation is kept as Euler angles and
 * turned into a Quaternion on each read.
 */
using UnityEngine;

public class PlayerLocation
{
    public const string TAG = "BL0";

    public int playerId { get; }
    public int GameId { get; }
    public Vector3 Position { get; set; }
    public Vector3 Rotation { get; set; }

    public Quaternion Quaternion
    {
        get
        {
            return Quaternion.Euler(Rotation);
        }
    }

    /// <summary>
    /// blockId is stored as playerId.
    /// </summary>
    public PlayerLocation(int blockId, int gameId, Vector3 position, Vector3 rotation)
    {
        this.playerId = blockId;
        this.GameId = gameId;
        this.Position = position;
        this.Rotation = rotation;
    }

    public PlayerLocation(JsonBlockLocation blockLocation)
    {
        this.Position = blockLocation.position;
        this.Rotation = blockLocation.rotation;
        this.playerId = blockLocation.blockID;
        this.GameId = blockLocation.gameID;
    }

    public string GetJson()
    {
        var jo = new JsonBlockLocation(this.playerId, this.GameId, this.Position, this.Rotation);
        return TAG + ":" + JsonUtility.ToJson(jo);
    }
}
