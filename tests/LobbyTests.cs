/*
 * Exercises the menu scene's login and lobby flow by clicking named buttons and reading named
 * texts. Lobby messages that the client sends are captured on the harness wire, and server replies
 * are injected into it. One test runs a real GameServer instead and waits for the WebConnection to
 * receive player data. The host test checks panel switching, the player-count buttons, the config
 * sent after a map change and the generatesMap flag across start and exit, while the guest test
 * checks that a non-host can only ready up.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Harness;

/// <summary>
/// Login and the lobby, through the menu scene's buttons.
/// </summary>
public class LobbyTests
{
    [Fact]
    public void Login_ThroughTheServerGivesAUserIdAndOnlinePlay()
    {
        // The server is stopped in finally, so a failed assertion does not leave it running for
        // later tests.
        var server = new GameServer(3000, 60);
        server.Start();
        try
        {
            EngineHost.Reset();
            Scenes.Build("Menu", false);
            var connection = Object.FindObjectOfType<WebConnection>();
            // Polls for up to 1000 frames with a short sleep between them, giving the connection
            // time to complete its round trip to the server before PlayerData is read.
            for (int i = 0; i < 1000 && connection.PlayerData == null; i++)
            {
                Frames(1);
                System.Threading.Thread.Sleep(5);
            }

            Assert.True(connection.PlayerData.UserID > 0);
            Assert.True(Find<Button>("Play Online").interactable);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void Lobby_HostCreatesSetsStartsAndExits()
    {
        var wire = Menu(1);
        var mainPanel = GameObject.Find("Main Panel");

        Click("Create Game");
        wire.Receive(GameData(1, 1, 2));
        Frames(2);
        var gamePanel = GameObject.Find("Game Panel");

        Assert.Equal("create-game", wire.Last<JsonLobbyAction>("LA0").action);
        Assert.False(mainPanel.activeSelf);
        Assert.Equal("2/4 Players", Find<Text>("Players").text);
        Assert.Equal("Start Game", Find<Text>("Start Game Label").text);
        Assert.False(Find<Button>("Add Player").interactable);

        // The maximum starts at 4, with Add disabled at that cap. Remove lowers it to 3 and
        // enables Add, Remove lowers it to 2, and Add raises it back to 3, which is what the sent
        // config must hold.
        Click("Remove Player");
        Assert.True(Find<Button>("Add Player").interactable);
        Click("Remove Player");
        Click("Add Player");
        Assert.True(Find<Button>("Remove Player").interactable);
        Click("Prev Map");
        // The text after the four-character tag and colon is the JSON body of the latest LA0
        // config message.
        var config = JsonUtility.FromJson<JsonLobbyConfig>(wire.Sent("LA0").Last().Substring(4)).config;
        Assert.Equal(3, config.maxPlayers);
        Assert.Equal("fun-fun-island", config.gameMap);

        Click("Start Game");
        Assert.True(wire.connection.generatesMap);
        Assert.Equal("start-game", wire.Last<JsonLobbyAction>("LA0").action);

        Click("Exit Game");
        Assert.Equal("quit-game", wire.Last<JsonLobbyAction>("LA0").action);
        Assert.False(wire.connection.generatesMap);
        Assert.True(mainPanel.activeSelf);
        Assert.False(gamePanel.activeSelf);
    }

    [Fact]
    public void Lobby_GuestFindsAGameAndOnlyReadies()
    {
        var wire = Menu(2);

        Click("Find Game");
        // Find Game sends a lobby action with gameID -1, meaning that no particular game has been
        // chosen.
        Assert.Equal(-1, wire.Last<JsonLobbyAction>("LA0").gameID);
        wire.Receive(GameData(1, 1, 2));
        Frames(2);
        Click("Start Game");

        Assert.Equal("Ready", Find<Text>("Start Game Label").text);
        Assert.False(Find<Button>("Next Map").interactable);
        Assert.False(wire.connection.generatesMap);
    }

    [Fact]
    public void Lobby_JoinByIdIsNotImplementedYet()
    {
        Menu(1);

        Click("Join Game");

        Assert.Equal("Not implemented yet :/", Find<Text>("Error").text);
    }
}
