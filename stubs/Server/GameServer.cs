// Stand-in for the game's server: a console program on 127.0.0.1 that logs in clients, keeps
// lobbies and relays messages between the members of a game, one "TAG:json" line a message, in the
// project's own wire classes. It computes no game rule.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class GameServer
{
    class Client
    {
        public int userID = -1;
        public StreamWriter writer;
        public Game game;
    }

    class Game
    {
        public int gameID;
        public Client host;
        public List<Client> members = new List<Client>();
        public JsonGameConfig config = new JsonGameConfig(4, "fire-sanctuary");
        public bool started;
    }

    readonly TcpListener listener;
    readonly float roundSeconds;
    readonly object gate = new object();
    readonly List<Game> games = new List<Game>();
    readonly System.Random random = new System.Random();
    int nextUserID = 1;
    int nextGameID = 1;

    /// <summary>
    /// Port 0 takes any free port (see Port).
    /// </summary>
    public GameServer(int port, float roundSeconds)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
        this.roundSeconds = roundSeconds;
    }

    public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

    public static void Main(string[] args)
    {
        int port = 3000;
        float roundSeconds = 300;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port")
                port = int.Parse(args[i + 1]);
            else if (args[i] == "--round-seconds")
                roundSeconds = float.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture);
        }
        var server = new GameServer(port, roundSeconds);
        server.Start();
        Console.WriteLine("Game server stand-in listening on 127.0.0.1:" + server.Port + ", rounds of " + roundSeconds + " s");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop() => listener.Stop();

    void Serve(TcpClient tcp)
    {
        var client = new Client { writer = new StreamWriter(tcp.GetStream()) };
        var reader = new StreamReader(tcp.GetStream());
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length == 0)
                    continue;
                lock (gate)
                {
                    Console.WriteLine("<- " + client.userID + " " + line);
                    try
                    {
                        Handle(client, line);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("!! " + client.userID + " " + e.Message);
                    }
                }
            }
        }
        catch (IOException)
        {
        }
        lock (gate)
        {
            Leave(client);
        }
        tcp.Close();
    }

    void Send(Client client, string line)
    {
        Console.WriteLine("-> " + client.userID + " " + line);
        try
        {
            client.writer.Write(line + "\n");
            client.writer.Flush();
        }
        catch (IOException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
    }

    void Handle(Client client, string line)
    {
        string tag = line.Substring(0, Math.Min(3, line.Length));
        string body = line.Length > 4 ? line.Substring(4) : "{}";
        Game game = client.game;
        switch (tag)
        {
            case ClientData.TAG:
                JsonClientData login = JsonUtility.FromJson<JsonClientData>(body);
                client.userID = nextUserID++;
                login.userID = client.userID;
                Send(client, ClientData.TAG + ":" + JsonUtility.ToJson(login));
                break;
            case LobbyAction.TAG:
                HandleLobby(client, JsonUtility.FromJson<JsonLobbyConfig>(body));
                break;
            case MapData.TAG:
                if (game == null || game.host != client)
                    break;
                Relay(client, line, false);
                foreach (Client member in game.members)
                {
                    var location = new PlayerLocation(member.userID, game.gameID, Vector3.zero, Vector3.zero);
                    SendAll(game, location.GetJson());
                }
                SendAll(game, RoundData.TAG + ":" + JsonUtility.ToJson(new JsonRoundData(roundSeconds)));
                break;
            case PlayerMovement.TAG:
            case MinionBundle.TAG:
            case VaultData.TAG:
            case HealthData.TAG:
                Relay(client, line, false);
                break;
            case StatisticData.TAG:
                Relay(client, line, true);
                break;
            case AIRoamingLocation.TAG:
                if (game == null)
                    break;
                // The next roaming point lies within 15 units of where the enemy reported itself.
                JsonAIRoamingLocation request = JsonUtility.FromJson<JsonAIRoamingLocation>(body);
                double angle = random.NextDouble() * 2 * Math.PI, distance = 5 + random.NextDouble() * 10;
                Vector3 next = request.position + new Vector3((float)(Math.Cos(angle) * distance), 0, (float)(Math.Sin(angle) * distance));
                SendAll(game, AIRoamingLocation.TAG + ":" + JsonUtility.ToJson(new JsonAIRoamingLocation(game.gameID, client.userID, request.index, next)));
                break;
            default:
                Console.WriteLine("!! unsupported message " + tag);
                break;
        }
    }

    void HandleLobby(Client client, JsonLobbyConfig request)
    {
        Game game = client.game;
        switch (request.action)
        {
            case "create-game":
                Leave(client);
                game = new Game { gameID = nextGameID++, host = client };
                games.Add(game);
                Join(client, game);
                break;
            case "join-game":
                Game wanted = request.gameID == -1
                    ? games.FirstOrDefault(g => !g.started && g.members.Count < g.config.maxPlayers)
                    : games.FirstOrDefault(g => g.gameID == request.gameID && !g.started);
                if (wanted != null && wanted != game)
                {
                    Leave(client);
                    Join(client, wanted);
                }
                break;
            case "set-game-config":
                if (game != null && game.host == client && request.config != null)
                {
                    game.config = request.config;
                    SendGameData(game);
                }
                break;
            case "quit-game":
                Leave(client);
                break;
            case "start-game":
                if (game != null && game.host == client)
                {
                    game.started = true;
                    SendAll(game, LobbyAction.TAG + ":" + JsonUtility.ToJson(new JsonLobbyAction(LobyActionType.START_GAME, game.gameID)));
                }
                break;
        }
    }

    void Join(Client client, Game game)
    {
        client.game = game;
        game.members.Add(client);
        SendGameData(game);
    }

    /// <summary>
    /// The next member hosts a game that its host left; an empty game is closed.
    /// </summary>
    void Leave(Client client)
    {
        Game game = client.game;
        if (game == null)
            return;
        client.game = null;
        game.members.Remove(client);
        if (game.members.Count == 0)
        {
            games.Remove(game);
            return;
        }
        if (game.host == client)
            game.host = game.members[0];
        if (!game.started)
            SendGameData(game);
    }

    void SendGameData(Game game)
    {
        var data = new JsonGameData
        {
            gameID = game.gameID,
            players = game.members.Select(m => m.userID).ToArray(),
            gameConfig = game.config,
            gameHost = game.host.userID,
        };
        SendAll(game, GameData.TAG + ":" + JsonUtility.ToJson(data));
    }

    void SendAll(Game game, string line)
    {
        foreach (Client member in game.members)
            Send(member, line);
    }

    void Relay(Client sender, string line, bool toSenderToo)
    {
        if (sender.game == null)
            return;
        foreach (Client member in sender.game.members)
        {
            if (member != sender || toSenderToo)
                Send(member, line);
        }
    }
}
