/*
 * A movement message that works in one of two modes. Built from a game and player ID, it is
 * writable: it collects TransformData entries, and GetJson flattens them into a comma-separated
 * payload. Built from received JSON, it is read-only, and its payload is parsed into lists of
 * transforms keyed by player ID. Which fields are set tells the modes apart, and most methods log
 * an error when used in the wrong mode.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class PlayerMovement
{
    public const string TAG = "PM0";
    /// <summary>
    /// Filled only in read-only mode; keys are player IDs.
    /// </summary>
    private Dictionary<int, List<TransformData>> playerMovementMap;
    /// <summary>
    /// Non-null only in writable mode; holds this player's transforms in the order they were added.
    /// </summary>
    private List<TransformData> playerTransformData;
    private int playerID = -1;

    public int GameId { get; }

    public PlayerMovement(int gameId, int playerID)
    {
        this.GameId = gameId;
        this.playerID = playerID;
        this.playerTransformData = new List<TransformData>();
    }

    public PlayerMovement(JsonPlayerMovement playerMovement)
    {
        GameId = playerMovement.gameID;
        playerMovementMap = ParsePayload(playerMovement.payload);
    }

    public void AddMovementData(TransformData transformData)
    {
        if(playerTransformData != null)
        {
            playerTransformData.Add(transformData);
        }
        else
        {
            Debug.LogError("Cannot add movement data to a readonly PlayerMovement object");
        }
    }
    
    /// <summary>
    /// This overload tells the modes apart by playerID instead, which stays -1 in read-only mode.
    /// </summary>
    public void AddMovementData(TransformData[] transformData)
    {
        if (playerID != -1)
        {
            playerTransformData.AddRange(transformData);
        }
        else
        {
            Debug.LogError("Cannot add movement data to a readonly PlayerMovement object");
        }
    }

    public Dictionary<int, List<TransformData>> GetPlayerMovements()
    {
        if(playerMovementMap == null)
        {
            Debug.LogError("Unsuported Operation: Cannot get movement dictionary of editable PlayerMovement objecct");
        }
        // In writable mode this logs an error and returns null.
        return playerMovementMap;
    }

    private string ConstructPayload()
    {
        if(playerTransformData == null)
        {
            Debug.LogError("Unsuported Operation: Constructing the payload of a readonly PlayerMovement is not supported");
            return null;
        }

        // Payload layout is the player ID followed by six numbers per transform; one transform at
        // position (1.5, 0, 3) with rotation (0, 90, 0) for player 2 gives "2,1.5,0,3,0,90,0".
        string payload = playerID.ToString();
        foreach(TransformData transformData in playerTransformData)
        {
            payload += "," + transformData.ToMinimalString();
        }

        return payload;
    }

    private Dictionary<int, List<TransformData>> ParsePayload(string payload)
    {
        Dictionary<int, List<TransformData>> playerTransformations = new Dictionary<int, List<TransformData>>();
        // A received payload can hold several players separated by '|'. A player ID that appears
        // twice is merged into one list, in order.
        string[] playerLines = payload.Split('|');

        foreach (string playerLine in playerLines)
        {
            string[] values = playerLine.Split(',');
            // A failed int.Parse becomes a PlayerMovementParseException naming the line. An empty
            // payload fails here as well, since its single line is "".
            try
            {
                int playerID = int.Parse(values[0]);
                List<TransformData> movements = null;
                if (playerTransformations.ContainsKey(playerID))
                {
                    movements = playerTransformations[playerID];
                }
                else
                {
                    movements = new List<TransformData>();
                }

                movements.AddRange(ParsePlayerPositions(values));

                playerTransformations[playerID] = movements;
            }
            catch (FormatException)
            {
                throw new PlayerMovementParseException("NumberFormatException in line: "+ playerLine);
            }
        }

        return playerTransformations;
    }

    private List<TransformData> ParsePlayerPositions(string[] values)
    {
        // A valid line is one ID plus whole groups of six values (1, 7, 13, ...); 8 values gives 8
        // % 6 = 2 and is rejected.
        if(values.Length % 6 != 1)
        {
            throw new PlayerMovementParseException("Unexpected line length: " + values.Length);
        }

        List<TransformData> transformDatas = new List<TransformData>();
        for (int i = 1; i < values.Length; i += 6)
        {
            try
            {
                // The invariant culture matches the '.' decimal separator that ToMinimalString
                // writes, whatever the machine's locale.
                Vector3 position = new Vector3(float.Parse(values[i], CultureInfo.InvariantCulture), float.Parse(values[i + 1], CultureInfo.InvariantCulture), float.Parse(values[i + 2], CultureInfo.InvariantCulture));
                Vector3 rotation = new Vector3(float.Parse(values[i + 3], CultureInfo.InvariantCulture), float.Parse(values[i + 4], CultureInfo.InvariantCulture), float.Parse(values[i + 5], CultureInfo.InvariantCulture));

                transformDatas.Add(new TransformData(position, rotation));
            }
            catch (FormatException)
            {
                throw new PlayerMovementParseException("NumberFormatException while parsing transform data: " + values[i] + ", " + values[i + 1] + ", " + values[i + 2] + ", " + values[i + 3] + ", " + values[i + 4]+ ", " + values[i + 5]);
            }
        }

        return transformDatas;
    }

    public string GetJson()
    {
        JsonPlayerMovement data = new JsonPlayerMovement(this.GameId, ConstructPayload());
        // The output is the tag, a colon and then the JSON, which DomainSerializer splits apart
        // again at the fourth character.
        return PlayerMovement.TAG + ":" + JsonUtility.ToJson(data);
    }
}

/// <summary>
/// Thrown for malformed payload lines, including number format errors rethrown with the offending
/// text.
/// </summary>
public class PlayerMovementParseException : Exception
{
    public PlayerMovementParseException(string message) : base(message)
    {
    }
}
