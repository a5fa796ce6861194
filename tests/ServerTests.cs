/*
 * Runs GameServer on port 0, reads back the port it actually uses, and talks to it over loopback
 * TCP with two line-based clients. Both clients log in and get distinct user ids. The host creates
 * a game, the guest's find puts it in that game, and both see the same game id and host. After the
 * host starts the game, each client's message reaches the other.
 */
using System.IO;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The server stand-in's lobby over real connections on loopback.
/// </summary>
public class ServerTests
{
    /// <summary>
    /// A minimal client in which each message is one line of TAG:json and replies are parsed with
    /// the same DomainSerializer the game uses.
    /// </summary>
    class Client
    {
        readonly StreamWriter writer;
        readonly StreamReader reader;

        public Client(int port)
        {
            var tcp = new TcpClient("127.0.0.1", port);
            // The five-second receive timeout makes a missing reply fail the test with an
            // IOException instead of blocking forever.
            tcp.ReceiveTimeout = 5000;
            writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
            reader = new StreamReader(tcp.GetStream());
        }

        public void Send(string line) => writer.Write(line + "\n");

        public DomainObjectWrapper Read() => new DomainSerializer().ParseJSON(reader.ReadLine());
    }

    [Fact]
    public void Lobby_TwoClientsMeetStartAndRelay()
    {
        var server = new GameServer(0, 60);
        server.Start();
        try
        {
            var host = new Client(server.Port);
            var guest = new Client(server.Port);
            host.Send(new ClientData("ST400", "Host").GetJson());
            guest.Send(new ClientData("ST400", "Guest").GetJson());
            int hostID = new ClientData((JsonClientData)host.Read().DomainObject).UserID.Value;
            int guestID = new ClientData((JsonClientData)guest.Read().DomainObject).UserID.Value;

            host.Send(new LobbyAction(LobyActionType.CREATE_GAME).GetJson());
            // The host's reply to create-game is read and discarded, so that its next read is the
            // game data sent after the guest joins.
            host.Read();
            guest.Send(new LobbyAction(LobyActionType.FIND_GAME).GetJson());
            var seenByHost = new GameData((JsonGameData)host.Read().DomainObject);
            var seenByGuest = new GameData((JsonGameData)guest.Read().DomainObject);

            Assert.NotEqual(hostID, guestID);
            Assert.Equal(new[] { hostID, guestID }, seenByHost.GetConnectedPlayers());
            Assert.Equal(hostID, seenByGuest.GameHost);
            Assert.Equal(seenByHost.GameID, seenByGuest.GameID);

            host.Send(new LobbyAction(LobyActionType.START_GAME, seenByHost.GameID).GetJson());
            Assert.Equal(LobyActionType.START_GAME, new LobbyAction((JsonLobbyAction)host.Read().DomainObject).GetAction());
            Assert.Equal(LobyActionType.START_GAME, new LobbyAction((JsonLobbyAction)guest.Read().DomainObject).GetAction());

            var move = new PlayerMovement(seenByHost.GameID, guestID);
            move.AddMovementData(new TransformData(new Vector3(1, 0, 2), Vector3.zero));
            guest.Send(move.GetJson());
            host.Send(new HealthData(seenByHost.GameID, hostID, hostID, 50).GetJson());
            // The first line each client reads is the message the other client sent.
            Assert.Equal("PM0", host.Read().Label);
            Assert.Equal("HD0", guest.Read().Label);
        }
        finally
        {
            server.Stop();
        }
    }
}
