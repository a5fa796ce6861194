/*
 * Keeps one TCP connection to the game server across scene loads. A background thread reads
 * newline-terminated lines into a locked queue. Update takes at most one line per frame on the
 * main thread, parses it through DomainSerializer and passes the result to the world, round, menu
 * or map code according to its tag. After a start-game action, reading pauses and lines stay
 * queued until EnableReadingInput turns it back on.
 */
using System;
using System.IO;
using System.Net.Sockets;
using UnityEngine;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;

public class WebConnection : MonoBehaviour
{
    public WorldManager worldManager;
    public RoundManager roundManager;
    public MapGenerator mapGenerator;

    TcpClient tcpClient = null;
    NetworkStream stream = null;
    /// <summary>
    /// Checked by the reader loop on each pass; OnDestroy clears it.
    /// </summary>
    bool alive = true;
    Thread listener;

    public int playerCount;
    public bool generatesMap;
    public MenuScript menuScript;

    /// <summary>
    /// Shared between the reader thread and the main thread; every Enqueue and Dequeue happens
    /// under a lock on this object.
    /// </summary>
    private Queue<string> messages = new Queue<string>();
    private DomainSerializer serializer = new DomainSerializer();

    private StreamWriter streamWriter;
    private StreamReader streamReader;

    public int? CurrentGameID { get; private set; }
    public ClientData PlayerData { get; private set; }
    /// <summary>
    /// Set to false by a START_GAME lobby action and back only through EnableReadingInput.
    /// </summary>
    private bool inputActive = true;


    void Start()
    {
        try
        {
            tcpClient = new TcpClient("localhost", 3000);
            stream = tcpClient.GetStream();

            streamWriter = new StreamWriter(stream);
            // The reader and the writer wrap the same network stream.
            streamReader = new StreamReader(stream);

            listener = new Thread(DataReader);
            listener.Start();

            if (menuScript != null)
            {
                menuScript.ConnectionEstablished();
            }
        }
        catch (SocketException e)
        {
            if (menuScript != null)
            {
                menuScript.ShowError("Could not connect to server ...");
            }
            else
            {
                Debug.Log(e);
            }
        }
    }

	void Update()
	{
		// Count is read without the lock, but only Update dequeues, so the count can only grow
		// between this check and the Dequeue.
		if(messages.Count > 0 && inputActive)
		{
            String message;
            // The reader thread adds to the same queue.
            lock (messages)
                message = messages.Dequeue();
            // ParseJSON throws on an unknown or too-short line. Such a line has already been
            // dequeued and is lost, and the exception ends Update for this frame.
            DomainObjectWrapper domainObjectWrapper = serializer.ParseJSON(message);
            DomainObject domainObject = domainObjectWrapper.DomainObject;
            string label = domainObjectWrapper.Label;

            switch (label)
            {
                case ClientData.TAG:
                    // The GameData case below passes PlayerData to MenuScript to decide whether
                    // this client is host, so it relies on this message having arrived first.
                    PlayerData = new ClientData((JsonClientData)domainObject);
                    break;
                case PlayerLocation.TAG:
                    worldManager.UpdatePlayer(new PlayerLocation((JsonBlockLocation)domainObject));
                    break;
                case PlayerMovement.TAG:
                    worldManager.UpdatePlayer(new PlayerMovement((JsonPlayerMovement)domainObject));
                    break;
                case GameData.TAG:
                    menuScript.SetGameData(new GameData((JsonGameData)domainObject),PlayerData);
                    break;
                case AIRoamingLocation.TAG:
                    worldManager.UpdateAI(new AIRoamingLocation((JsonAIRoamingLocation)domainObject));
                    break;
                case RoundData.TAG:
                    roundManager.SetTimer(new RoundData((JsonRoundData)domainObject));
                    break;
                case LobbyAction.TAG:
                    LobbyAction lobbyAction = new LobbyAction((JsonLobbyAction)domainObject);
                    if (lobbyAction.GetAction() == LobyActionType.START_GAME)
                    {
                        // Input stops before the scene load starts, so later lines wait in the
                        // queue. Lobby actions other than START_GAME are ignored.
                        inputActive = false;
                        CurrentGameID = lobbyAction.GetGameID();
                        menuScript.StartGame(lobbyAction);
                    }
                    break;
                case MinionBundle.TAG:
                    MinionBundle minionBundle = new MinionBundle((JsonMinionBundle)domainObject);
                    WorldManager.Instance.ReceiveMinionBundle(minionBundle);
                    break;
                case MapData.TAG:
                    MapData mapData = new MapData((JsonMapData)domainObject);
                    mapGenerator.ReadMapData(mapData.mapString);
                    break;
                case VaultData.TAG:
                    VaultData vd = new VaultData((JsonVaultData)domainObject);
                    worldManager.HandleVaultData(vd);
                    break;
                case StatisticData.TAG:
                    StatisticData sd = new StatisticData((JsonStatisticData)domainObject);
                    roundManager.ReceivedStats(sd);
                    break;
                case HealthData.TAG:
                    HealthData healthData = new HealthData((JsonHealthData)domainObject);
                    worldManager.HandleHealthData(healthData);
                    break;
                default:
                    Debug.LogError("Unsupported domain object found: " + domainObjectWrapper.Label);
                    break;
            }
        }
	}

    void DataReader()
    {
        String data;
        while (alive)
        {
            data = streamReader.ReadLine();
            // ReadLine returns null at the end of the stream, which ends this thread.
            if (data == null)
                break;

            // Empty lines are dropped here, since ParseJSON would reject them.
            if(data != "")
                lock (messages)
                    messages.Enqueue( data );
        }
    }

    public async Task SendData(string message)
    {
        // The newline ends the message, matching the line-by-line reading DataReader does on
        // incoming data.
        await streamWriter.WriteAsync(message + "\n");
        await streamWriter.FlushAsync();
    }

    void OnDestroy()
    {
        // The flag alone cannot stop a thread blocked in ReadLine, so the thread is also aborted
        // and the stream and client closed.
        alive = false;
        if (listener != null && listener.IsAlive)
            listener.Abort();
        if (stream != null)
            stream.Close();
        if (tcpClient != null)
            tcpClient.Close();
    }

	public void EnableReadingInput(bool enable)
	{
        inputActive = enable;
    }

    void Awake()
    {
        // FindGameObjectsWithTag counts this object too, so more than one match means a connection
        // from an earlier scene already exists, and this newer copy destroys its GameObject.
        if (GameObject.FindGameObjectsWithTag("Connection").Length > 1)
        {
            Destroy(this.gameObject);
        }
        DontDestroyOnLoad(this.gameObject);
    }
}
