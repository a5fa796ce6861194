/*
 * Pins down the TAG:json wire format with serializer tests that need no scene. ParseJSON maps each
 * three-character tag to its Json wire class and rejects short or unknown messages, and GetJson
 * writes the tag, a colon and the public fields. PlayerMovement packs transforms into a payload
 * separated by commas and pipes, MinionBundle writes positions as x,y,z strings with two decimals,
 * and LobbyAction enforces which actions may carry a game id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The TAG:json wire format that the networked game rests on.
/// </summary>
public class WireTests
{
    /// <summary>
    /// Each row pairs a message with the class its tag must produce; several rows leave fields out,
    /// so parsing does not need every field to be present.
    /// </summary>
    [Theory]
    [InlineData("BL0:{\"blockID\":3,\"gameID\":1,\"position\":{\"x\":1.5,\"y\":0,\"z\":2}}", typeof(JsonBlockLocation))]
    [InlineData("PM0:{\"gameID\":1,\"payload\":\"3,1,0,2,0,90,0\"}", typeof(JsonPlayerMovement))]
    [InlineData("CD0:{\"userID\":7}", typeof(JsonClientData))]
    [InlineData("GD0:{\"gameID\":1,\"players\":[1,2],\"gameHost\":1}", typeof(JsonGameData))]
    [InlineData("AI0:{\"index\":1,\"position\":{\"x\":1,\"y\":0,\"z\":1}}", typeof(JsonAIRoamingLocation))]
    [InlineData("LA0:{\"action\":\"start-game\",\"gameID\":4}", typeof(JsonLobbyAction))]
    [InlineData("RD0:{\"timer\":60}", typeof(JsonRoundData))]
    [InlineData("MD0:{\"gameID\":1,\"playerID\":2,\"minionID\":[0],\"minionType\":[1],\"path\":[\"1,0,2\"]}", typeof(JsonMinionBundle))]
    [InlineData("MG0:{\"mapString\":\"E2,P0,\",\"gameID\":1}", typeof(JsonMapData))]
    [InlineData("VD0:{\"baseID\":1,\"vaultID\":2,\"vaultCommand\":3}", typeof(JsonVaultData))]
    [InlineData("SD0:{\"playerID\":2,\"score\":70}", typeof(JsonStatisticData))]
    [InlineData("HD0:{\"ID\":2,\"health\":40}", typeof(JsonHealthData))]
    public void ParseJSON_ReadsEachTagIntoItsWireClass(string message, Type expected)
    {
        DomainObjectWrapper parsed = new DomainSerializer().ParseJSON(message);

        // The label is the first three characters of the message, which is the tag without its
        // colon.
        Assert.Equal(message.Substring(0, 3), parsed.Label);
        Assert.IsType(expected, parsed.DomainObject);
    }

    [Fact]
    public void ParseJSON_KeepsFieldValuesAndDefaults()
    {
        var location = (JsonBlockLocation)new DomainSerializer().ParseJSON("BL0:{\"blockID\":3,\"position\":{\"x\":1.5,\"y\":0,\"z\":2}}").DomainObject;
        var round = (JsonRoundData)new DomainSerializer().ParseJSON("RD0:{}").DomainObject;

        Assert.Equal(3, location.blockID);
        Assert.Equal(new Vector3(1.5f, 0, 2), location.position);
        // A field absent from the JSON keeps its initial value, which for the round timer is 300.
        Assert.Equal(300f, round.timer);
    }

    [Theory]
    [InlineData("CD0:")]
    [InlineData("XX0:{\"a\":1}")]
    public void ParseJSON_RefusesShortMessagesAndUnknownTags(string message)
    {
        // A tag with nothing after it and an unknown tag both raise NetworkException with the same
        // message prefix.
        var error = Assert.Throws<NetworkException>(() => new DomainSerializer().ParseJSON(message));
        Assert.StartsWith("Unsupported message received: ", error.Message);
    }

    [Fact]
    public void GetJson_GivesTheTagAndPublicFieldsOnly()
    {
        // The tag comes first, fields follow in a fixed order, and floats keep a decimal point, as
        // in 40.0.
        Assert.Equal("HD0:{\"gameID\":1,\"playerID\":2,\"ID\":2,\"health\":40.0}", new HealthData(1, 2, 2, 40).GetJson());
        Assert.Equal("VD0:{\"gameID\":1,\"playerID\":2,\"baseID\":0,\"vaultID\":5,\"vaultCommand\":1}", new VaultData(1, 2, 0, 5, 1).GetJson());
        Assert.Equal("MG0:{\"mapString\":\"E2,P0,\",\"gameID\":3}", new MapData("E2,P0,", 3).GetJson());
        Assert.Equal("CD0:{\"userID\":-1,\"steamID\":\"ST400\",\"displayName\":\"Player\"}", new ClientData("ST400", "Player").GetJson());
        Assert.Equal("SD0:{\"gameID\":1,\"playerID\":2,\"score\":3,\"built\":4,\"rares\":5,\"owned\":6,\"stolen\":7,\"kills\":8,\"deaths\":9}",
            new StatisticData(1, 2, 3, 4, 5, 6, 7, 8, 9).GetJson());
        // The ids of a roaming location are properties, so they never reach the wire.
        var roaming = new AIRoamingLocation(new JsonAIRoamingLocation(5, 6, 1, new Vector3(1, 0, 2)));
        Assert.Equal("AI0:{\"index\":1,\"position\":{\"x\":1.0,\"y\":0.0,\"z\":2.0}}", roaming.GetJson());
    }

    [Fact]
    public void PlayerMovement_PayloadRoundTripsEveryTransform()
    {
        var movement = new PlayerMovement(4, 3);
        movement.AddMovementData(new TransformData(new Vector3(1.234f, 0, -5.5f), new Vector3(0, 90, 0)));
        movement.AddMovementData(new TransformData(new Vector3(2, 1, 0), new Vector3(0, 180.5f, 0)));
        string json = movement.GetJson();

        var parsed = new PlayerMovement((JsonPlayerMovement)new DomainSerializer().ParseJSON(json).DomainObject);
        List<TransformData> moves = parsed.GetPlayerMovements()[3];

        // Each player entry holds the id followed by position x,y,z and rotation x,y,z for every
        // transform. 1.234 is written with two decimals as 1.23, so the round trip returns 1.23
        // rather than the value that was added.
        Assert.Contains("\"payload\":\"3,1.23,0,-5.5,0,90,0,2,1,0,0,180.5,0\"", json);
        Assert.Equal(4, parsed.GameId);
        Assert.Equal(new Vector3(1.23f, 0, -5.5f), moves[0].Position);
        Assert.Equal(new Vector3(0, 180.5f, 0), moves[1].Rotation);
    }

    [Fact]
    public void PlayerMovement_MergesRepeatedPlayersInArrivalOrder()
    {
        // A pipe separates player entries, and entries for the same player are appended in order,
        // so player 3 gets x values 1 then 2 while player 4 gets one transform.
        var parsed = new PlayerMovement(new JsonPlayerMovement(1, "3,1,0,0,0,0,0|4,5,0,0,0,0,0|3,2,0,0,0,0,0"));

        Assert.Equal(new[] { 1f, 2f }, parsed.GetPlayerMovements()[3].Select(t => t.Position.x));
        Assert.Single(parsed.GetPlayerMovements()[4]);
    }

    /// <summary>
    /// An entry must be the id plus whole groups of six values, so six fields are refused; a bad id
    /// and a bad transform value each raise their own message.
    /// </summary>
    [Theory]
    [InlineData("3,1,0,0,0,0", "Unexpected line length: 6")]
    [InlineData("x,1,0,0,0,0,0", "NumberFormatException in line: x,1,0,0,0,0,0")]
    [InlineData("3,1,0,zero,0,0,0", "NumberFormatException while parsing transform data: 1, 0, zero, 0, 0, 0")]
    public void PlayerMovement_RefusesMalformedPayloads(string payload, string message)
    {
        var error = Assert.Throws<PlayerMovementParseException>(() => new PlayerMovement(new JsonPlayerMovement(1, payload)));
        Assert.Equal(message, error.Message);
    }

    [Fact]
    public void PlayerMovement_ParsedMessagesAreReadOnly()
    {
        // A payload of just "3" parses to player 3 with no transforms. A parsed object refuses
        // AddMovementData by logging instead of throwing, which leaves the list empty.
        var parsed = new PlayerMovement(new JsonPlayerMovement(1, "3"));

        string log = Harness.Console(() => parsed.AddMovementData(new TransformData()));

        Assert.Contains("Cannot add movement data to a readonly PlayerMovement object", log);
        Assert.Empty(parsed.GetPlayerMovements()[3]);
    }

    [Fact]
    public void MinionBundle_PathsAreInvariantXYZWithTwoDecimals()
    {
        var bundle = new MinionBundle(1, 2);
        bundle.AddMinion(0, 1, new Vector3(1.234f, 0, -5.5f));
        bundle.ReplaceMinion(0, 0, 2, new Vector3(3.456f, 1, 2));
        bundle.AddMinion(1, 0, new Vector3(1000.5f, 0, 0));

        // ReplaceMinion overwrites entry 0, so its path and type become the new ones. 3.456 rounds
        // to 3.46, and 1000.5 is written with no separator, while ParsePath refuses input with
        // only two parts.
        Assert.Equal(new[] { "3.46,1,2", "1000.5,0,0" }, bundle.path);
        Assert.Equal(new[] { 2, 0 }, bundle.minionType);
        Assert.Equal(new Vector3(3.46f, 1, 2), bundle.ParsePath(bundle.path[0]));
        Assert.ThrowsAny<Exception>(() => bundle.ParsePath("1,2"));
    }

    [Fact]
    public void LobbyAction_GameIdRules()
    {
        // JOIN_GAME needs a game id and CREATE_GAME must not have one, and each violation throws a
        // plain Exception. FIND_GAME is written as join-game with gameID -1.
        Assert.Throws<Exception>(() => new LobbyAction(LobyActionType.JOIN_GAME));
        Assert.Throws<Exception>(() => new LobbyAction(LobyActionType.CREATE_GAME, 3));
        Assert.Equal("LA0:{\"action\":\"join-game\",\"gameID\":-1}", new LobbyAction(LobyActionType.FIND_GAME).GetJson());
        Assert.Equal("LA0:{\"action\":\"quit-game\",\"gameID\":3}", new LobbyAction(LobyActionType.QUIT_GAME, 3).GetJson());
        Assert.Equal("LA0:{\"action\":\"set-game-config\",\"gameID\":3,\"config\":{\"maxPlayers\":2,\"gameMap\":\"fun-fun-island\"}}",
            new LobbyAction(3, new GameConfig(2, "fun-fun-island")).GetJson());
        // A parsed "join-game" with the -1 sentinel is a find; with a game id it is a join.
        var parsed = new LobbyAction(new JsonLobbyAction(LobyActionType.FIND_GAME));
        Assert.Equal(LobyActionType.FIND_GAME, parsed.GetAction());
        Assert.Null(parsed.GetGameID());
        var join = new LobbyAction(new JsonLobbyAction(LobyActionType.JOIN_GAME, 4));
        Assert.Equal((LobyActionType.JOIN_GAME, 4), (join.GetAction(), join.GetGameID().Value));
    }
}
