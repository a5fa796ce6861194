using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the example's scenes on the engine stand-in, frame by frame, as the start does.
/// </summary>
static class Harness
{
    /// <summary>
    /// A map of two bases with tiles around them and the toughest tile, with its neutral vault, in
    /// the middle, as a host would send it.
    /// </summary>
    public const string Map = "E34,5,P0,5,10,5,P1,5,";

    static Harness()
    {
        SceneManager.sceneLoaded += (scene, mode) => Scenes.Build(scene.name, false);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            EngineHost.Frame(0.02f);
    }

    public static void Seconds(float seconds) => Frames((int)Math.Ceiling(seconds / 0.02f));

    public static void Local()
    {
        EngineHost.Reset();
        Scenes.Build("Netgame", true);
        Frames(3);
    }

    public static Wire Menu(int userID)
    {
        EngineHost.Reset();
        Scenes.Build("Menu", false);
        Frames(1);
        var wire = new Wire(UnityEngine.Object.FindObjectOfType<WebConnection>());
        wire.Receive("CD0:" + JsonUtility.ToJson(new JsonClientData { userID = userID }));
        Frames(2);
        return wire;
    }

    /// <summary>
    /// Joined as the program joins it: login, the lobby's GD0, start-game, then the scene load.
    /// The host builds and sends the map.
    /// </summary>
    public static Wire Netgame(int userID, bool host, params int[] players)
    {
        var wire = Menu(userID);
        wire.Receive(GameData(host ? userID : players.First(p => p != userID), players));
        Frames(2);
        if (host)
            Click("Start Game");
        wire.Receive("LA0:" + JsonUtility.ToJson(new JsonLobbyAction(LobyActionType.START_GAME, 1)));
        Frames(3);
        return wire;
    }

    /// <summary>
    /// A guest with the shared map and a BL0 for each player, in that order.
    /// </summary>
    public static Wire Playing(int userID, params int[] players)
    {
        var wire = Netgame(userID, false, players);
        wire.Receive("MG0:" + JsonUtility.ToJson(new JsonMapData(Map, 1)));
        foreach (int id in players)
            wire.Receive(new PlayerLocation(id, 1, Vector3.zero, Vector3.zero).GetJson());
        Frames(players.Length + 3);
        return wire;
    }

    public static string GameData(int host, params int[] players)
    {
        var data = new JsonGameData { gameID = 1, players = players, gameConfig = new JsonGameConfig(4, "fire-sanctuary"), gameHost = host };
        return "GD0:" + JsonUtility.ToJson(data);
    }

    public static void Click(string name)
    {
        UnityEngine.Object.FindObjectsOfType<Button>().First(b => b.name == name && b.interactable).onClick.Invoke();
    }

    public static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Frames(1);
        Input.SetKey(key, false);
        Frames(1);
    }

    public static MovePosController Player(int id) => UnityEngine.Object.FindObjectsOfType<MovePosController>().First(p => p.GetPlayerID() == id);

    public static T Find<T>(string name) where T : Component => UnityEngine.Object.FindObjectsOfType<T>().First(c => c.name == name);

    public static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    public static string Console(Action action)
    {
        var output = new StringWriter();
        TextWriter old = System.Console.Out;
        System.Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetOut(old);
        }
        return output.ToString();
    }
}

/// <summary>
/// The connection's wire in memory: what the client sends, and lines that the server would send.
/// </summary>
class Wire
{
    readonly MemoryStream sent = new MemoryStream();
    public readonly WebConnection connection;

    public Wire(WebConnection connection)
    {
        this.connection = connection;
        typeof(WebConnection).GetField("streamWriter", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(connection, new StreamWriter(sent));
    }

    public void Receive(string line) => Harness.Get<Queue<string>>(connection, "messages").Enqueue(line);

    public List<string> Sent(string tag)
    {
        return Encoding.UTF8.GetString(sent.ToArray()).Split('\n').Where(l => l.StartsWith(tag + ":")).ToList();
    }

    public T Last<T>(string tag) where T : DomainObject
    {
        return (T)new DomainSerializer().ParseJSON(Sent(tag).Last()).DomainObject;
    }
}
