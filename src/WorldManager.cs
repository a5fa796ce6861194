/*
 * Scene-wide singleton that joins the network connection to the game world. Awake registers the
 * instance and tries to attach the WebConnection; SetClientData then records the ids and starts
 * the repeating send loops. Incoming messages arrive through the Update, Receive and Handle
 * methods, which spawn or move players, steer neutral enemies, and update minions, items, vaults
 * and health. The Send methods wrap outgoing data as tagged JSON for webConnection.SendData.
 * Players can't spawn until FindAllBases has run; earlier updates wait in missedMessages until
 * CheckForMissedUpdates replays them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XInputDotNetPure;

public class WorldManager : MonoBehaviour
{
    private static WorldManager instance;
    /// <summary>
    /// Becomes true only after Awake finishes attaching the connection without an exception.
    /// </summary>
    public bool networking = false;
    public GameObject playerPrefab;
    public WebConnection webConnection;
    public GameObject gameManager;
    /// <summary>
    /// Kept index-aligned with minionManagers: AddNewPlayer appends to both, and HandleMinionData
    /// uses index i in both lists. Its count is also the join order used to pick a base and a
    /// material.
    /// </summary>
    public List<MovePosController> playerScripts;
    /// <summary>
    /// Both ids stay -1 until SetClientData runs.
    /// </summary>
    private int clientID = -1;
    private int gameID = -1;
    private Dictionary<int, MovePosController> players = new Dictionary<int, MovePosController>();
    private Dictionary<int, AIController> aIList = new Dictionary<int, AIController>();
    public List<MinionManager> minionManagers = new List<MinionManager>();
    /// <summary>
    /// Holds map items as minions with owner -1; the minionID of an item is the index of the
    /// ItemSpawner that made it in FindSpawners.
    /// </summary>
    public MinionManager items = new MinionManager();
    /// <summary>
    /// Pending outgoing minion updates, created on demand by AddMinionForUpdate and sent and
    /// cleared by SendMinionData.
    /// </summary>
    public MinionBundle minionsToSend;
    /// <summary>
    /// Sorted by playerNumber in FindAllBases and null until then, which holds back player
    /// spawning.
    /// </summary>
    private PlayerBase[] bases;
    /// <summary>
    /// Neutral vault ids are 1-based, so vault n sits at index n-1; punchers follow the same rule
    /// for enemy ids.
    /// </summary>
    private List<NeutralVault> nVaults = new List<NeutralVault>();
    private List<AI_NavMeshPuncher> punchers = new List<AI_NavMeshPuncher>();
    private int vaultID = 0;
    private int enemyID = 0;
    private MovePosController ownPlayer;
    public Material[] playerMats;
    private readonly List<PlayerLocation> missedMessages = new List<PlayerLocation>();

    public static WorldManager Instance
    {
        get
        {
            return instance;
        }
    }

    private WorldManager() { }

    void Awake()
    {
        if (instance != null)
        {
            Debug.LogWarning("Two WorldManagers created! (This is bad BTW)");
        }

        instance = this;

        // Any exception here, such as no object tagged "Connection" or a failing SetClientData,
        // switches to offline mode.
        try
        {
            webConnection = GameObject.FindGameObjectWithTag("Connection").GetComponent<WebConnection>();
            SetClientData(this.webConnection.PlayerData);
            this.webConnection.worldManager = this;
            this.webConnection.EnableReadingInput(true);
            this.networking = true;
        }
        catch
        {
            this.networking = false;
            Debug.LogWarning("Webconnection not found! You are probably playing locally");
        }
    }

    public void SetClientData(ClientData clientData)
    {
        // UserID must be set, which happens only when ClientData was read from JSON; otherwise the
        // cast to int throws.
        this.gameID = (int)webConnection.CurrentGameID;
        this.clientID = (int)clientData.UserID;

        // If this client's avatar already exists, control moves to it from any previous own
        // player.
        if (players.ContainsKey(this.clientID))
        {
            if (ownPlayer != null)
            {
                ownPlayer.PlayerController = false;
            }

            ownPlayer = players[clientID];
            ownPlayer.PlayerController = true;
        }

        // InvokeRepeating finds the methods by name, so renaming UpdateLocation or SendMinionData
        // stops these loops without a compile error. Positions go out every 0.1 s and minion
        // batches every 0.25 s, both starting after 0.1 s.
        InvokeRepeating("UpdateLocation", 0.1f, 0.1f);
        InvokeRepeating("SendMinionData", 0.1f, 0.25f);
    }

    public void UpdatePlayer(PlayerMovement playerMovement)
    {
        // Each player's transforms are applied in order, so for a known player the last one
        // decides where it ends up.
        foreach (var pair in playerMovement.GetPlayerMovements())
        {
            int playerId = pair.Key;
            foreach (TransformData transformData in pair.Value)
            {
                var playerLocation = new PlayerLocation(playerId, playerMovement.GameId, transformData.Position, transformData.Rotation);
                UpdatePlayer(playerLocation);
            }
        }
    }

    public void UpdatePlayer(PlayerLocation playerLocation)
    {
        // While bases is null, every update is queued, even one for an existing player.
        if (bases != null)
        {
            if (this.players.ContainsKey(playerLocation.playerId))
            {
                players[playerLocation.playerId].MoveTo(playerLocation);
            }
            else
            {
                //Instantiates new player and adds required components
                Vector3 pos = playerLocation.Position;
                Quaternion rot = playerLocation.Quaternion;
                GameObject player = Instantiate(playerPrefab, pos, rot);
                gameManager.GetComponent<RoundManager>().AddPlayer(player);
                var player_controller = player.GetComponent<MovePosController>();
                player_controller.SetPlayerID(playerLocation.playerId);
                
                // Only the local player gets the camera; other players have their "UI" child
                // hidden.
                if (playerLocation.playerId == this.clientID)
                {
                    CamController cam = Camera.main.GetComponent<CamController>();
                    cam.target = player.transform;
                    cam.SetPlayerController(player.GetComponent<MovePosController>());
                }
                else
                {
                    player.transform.Find("UI").gameObject.SetActive(false);
                }
                AddNewPlayer(player_controller, player);
                // AddNewPlayer has just appended this player, so playerScripts.Count - 1 is its
                // zero-based join order. The third player to arrive takes the base with
                // playerNumber 2, and that base's spawn point replaces the received position. With
                // no matching base, the received position stays.
                foreach (PlayerBase playerBase in bases)
                {
                    if (playerBase.playerNumber == (playerScripts.Count - 1))
                    {
                        PlayerSpawn playerSpawn = playerBase.GetComponent<PlayerSpawn>();
                        player.transform.position = playerSpawn.GetSpawnLocation();
                        player.transform.eulerAngles = playerSpawn.spawnRotation;
                        player.GetComponent<Player>().playerBase = playerBase.gameObject;
                        playerBase.player = player.GetComponent<Player>();
                        break;
                    }
                }
                //Adds player to dictionary of players
                this.players.Add(playerLocation.playerId, player_controller);
                if (clientID == playerLocation.playerId)
                {
                    this.ownPlayer = player_controller;
                    ownPlayer.PlayerController = true;
                }
                else
                {
                    player_controller.PlayerController = false;
                }

            }
        }
        else
        {
            Debug.LogWarning("Updating location of players, but bases are not set yet");
            missedMessages.Add(playerLocation);
        }
    }

    public void SendAIPathRequest(AIRoamingLocation ai)
    {
        string json = ai.GetJson();       
        webConnection.SendData(json);
        
    }

    public void UpdateAI(AIRoamingLocation data)
    {
        // Enemy ids come 1-based from AssignNewNeutralEnemy, so ID 1 is punchers[0]; an id out of
        // range is logged and dropped.
        if (!IsValidIndex(punchers, data.ID - 1))
        {
            Debug.LogWarning("Received path for unknown enemy ID " + data.ID);
            return;
        }
        punchers[data.ID - 1].ReceiveNewPath(data.Position);
    }

    public void ReceiveMinionBundle(MinionBundle mb)
    {
        // Any missing array drops the whole bundle.
        if (mb.minionID == null || mb.minionType == null || mb.path == null)
        {
            Debug.LogWarning("Received incomplete minion bundle");
            return;
        }
        // Only complete triples are used: array lengths 3, 3 and 2 give two minions.
        int count = Mathf.Min(mb.minionID.Length, Mathf.Min(mb.minionType.Length, mb.path.Length));
        for (int i = 0; i < count; i++)
        {
            // This MinionData constructor only copies values, unlike the ones that act on minion
            // managers. A path string that isn't three comma-separated numbers makes ParsePath
            // throw and ends the loop.
            HandleMinionData(new MinionData(mb.gameID, mb.playerID, mb.minionID[i], mb.minionType[i], mb.ParsePath(mb.path[i])));
        }
    }

    public void HandleVaultData(VaultData data)
    {
        // Bases are looked up the first time a vault message needs them.
        if(bases == null)
        {
            FindAllBases();
        }
        // A playerID of -1 marks a neutral vault, whose ids are 1-based.
        if (data.playerID == -1)
        {
            if (!IsValidIndex(nVaults, data.vaultID - 1))
            {
                Debug.LogWarning("Didn't find neutral vault with ID " + data.vaultID);
                return;
            }
            nVaults[data.vaultID-1].ReceivedCommand(data.vaultCommand);
        }
        else
        {
            foreach (PlayerBase pb in bases)
            {
                if(pb.playerNumber == data.baseID)
                {
                    // bases is indexed by baseID directly, which reaches the matched base when the
                    // sorted playerNumbers run 0, 1, 2 and so on. Vault ids inside a base are
                    // 0-based.
                    if (!IsValidIndex(bases, data.baseID) || !IsValidIndex(bases[data.baseID].vaults, data.vaultID))
                    {
                        Debug.LogWarning("Didn't find vault " + data.vaultID + " in base with ID " + data.baseID);
                        return;
                    }
                    bases[data.baseID].vaults[data.vaultID].ReceivedData(data.vaultCommand);
                    return;
                }
            }
            // Reached only when no base has this playerNumber.
            Debug.LogWarning("Didn't find base with ID " + data.baseID);
            
        }
    }

    public void HandleHealthData(HealthData hd)
    {
        MovePosController target;
        // SendHealthData puts the sender's client id in ID, so the value is applied to that
        // sender's avatar.
        if (!players.TryGetValue(hd.ID, out target))
        {
            Debug.LogWarning("Received health data for unknown player ID " + hd.ID);
            return;
        }
        target.GetComponent<HealthComponent>().NetworkDamage(hd.health);
    }

    public void HandleMinionData(MinionData md)
    {
        // Owner -1 means a map item from FindSpawners rather than a player's minion.
        if(md.playerID == -1)
        {
            if (!IsValidIndex(items.minions, md.minionID))
            {
                Debug.LogWarning("Received item data with invalid ID " + md.minionID);
                return;
            }
            // An empty slot means this client hasn't created the item yet, so the prefab of the
            // given type is first instantiated at path.
            if (items.minions[md.minionID] == null)
            {
                var itemPrefabs = FindObjectOfType<ItemSpawner>().Items;
                if (!IsValidIndex(itemPrefabs, md.minionType))
                {
                    Debug.LogWarning("Received item data with invalid type " + md.minionType);
                    return;
                }
                GameObject go = Instantiate(itemPrefabs[md.minionType], md.path, Quaternion.identity);
                go.GetComponent<Item>().itemData = md;
                md.minion = go;
            }
            items.UpdateMinion(md);
        }
        else
        {
            // Data for an owner with no manager is dropped without a warning.
            for (int i = 0; i < minionManagers.Count; i++)
            {
                if (minionManagers[i].GetOwner() == md.playerID)
                {
                    if (!IsValidIndex(minionManagers[i].minions, md.minionID))
                    {
                        Debug.LogWarning("Received minion data with invalid ID " + md.minionID);
                        return;
                    }
                    // A new enemy minion is spawned only for a real type; type -1 comes from the
                    // MinionData constructor that kills a minion.
                    if(minionManagers[i].minions[md.minionID] == null && md.minionType != -1)
                    {
                        playerScripts[i].SpawnEnemyMinion(md);
                    }
                    minionManagers[i].UpdateMinion(md);
                    break;
                }
            }
        }
    }

    private void UpdateLocation()
    {
        // Sends only after the player moves more than 0.1 units or turns more than 1 degree since
        // the last send, so a player standing still sends nothing.
        if (ownPlayer != null && (Vector3.Distance(ownPlayer.lastSentPos, ownPlayer.transform.position) > 0.1 || Quaternion.Angle(ownPlayer.lastSentRot, ownPlayer.transform.rotation) > 1f))
        {
            var json = ownPlayer.GetJsonMessage(gameID);
            webConnection.SendData(json);
            ownPlayer.lastSentPos = ownPlayer.transform.position;
            ownPlayer.lastSentRot = ownPlayer.transform.rotation;
        }
    }

    private void AddNewPlayer(MovePosController newPlayer, GameObject player)
    {
        playerScripts.Add(newPlayer);
        minionManagers.Add(new MinionManager(newPlayer.GetPlayerID()));
        // Renderer.materials returns a copy, so the changed array must be assigned back;
        // playerMats needs an entry for each joined player.
        Material[] tmp = player.GetComponentInChildren<SkinnedMeshRenderer>().materials;
        tmp[0] = playerMats[playerScripts.Count-1];
        player.GetComponentInChildren<SkinnedMeshRenderer>().materials = tmp;
        // Maps join order to an XInput controller slot; any player past the fourth only logs an
        // error.
        switch(playerScripts.Count)
        {
            case 1: newPlayer.playerIndex = PlayerIndex.One;
                break;
            case 2: newPlayer.playerIndex = PlayerIndex.Two;
                break;
            case 3: newPlayer.playerIndex = PlayerIndex.Three;
                break;
            case 4: newPlayer.playerIndex = PlayerIndex.Four;
                break;
            default: Debug.LogError("Trying to spawn too many players! Player number:" + playerScripts.Count);
                break;
        }
    }

    public void AddMinionForUpdate(MinionData data)
    {
        if(minionsToSend == null)
        {
            minionsToSend = new MinionBundle(gameID, clientID);
        }
        // One entry per minion id: a second update within the same 0.25 s window replaces the
        // first, so only the latest state is sent.
        int index = System.Array.IndexOf(minionsToSend.minionID, data.minionID);
        if(index != -1)
        {
            minionsToSend.ReplaceMinion(index, data.minionID, data.minionType, data.path);
        }
        else
        {
            minionsToSend.AddMinion(data.minionID, data.minionType, data.path);
        }
    }

    private void SendMinionData()
    {
        if(this.minionsToSend != null)
        {
            var json = minionsToSend.GetJson();
            webConnection.SendData(json);
            this.minionsToSend = null;
        }
    }

    public void SendHealthData(float health)
    {
        HealthData hd = new HealthData(gameID, clientID, clientID, health);
        string json = hd.GetJson();
        webConnection.SendData(json);
    }

    public void SendMinionBundle(MinionBundle bundle)
    {
        string json = bundle.GetJson();
        webConnection.SendData(json);
    }

    public void SendVaultData(int baseID, int vaultID, int command)
    {
        // A neutral vault (baseID -1) goes out with playerID -1, which is what HandleVaultData reads.
        VaultData vaultData = new VaultData(gameID, baseID == -1 ? -1 : clientID, baseID, vaultID, command);
        string json = vaultData.GetJson();
        webConnection.SendData(json);

    }

    public void FindAllBases()
    {
        // Ascending playerNumber order lets HandleVaultData index bases by base id.
        this.bases = FindObjectsOfType<PlayerBase>().OrderBy(b => b.playerNumber).ToArray();
        
    }

    /// <summary>
    /// Returns 1-based ids: the first vault gets 1 and sits at nVaults[0].
    /// </summary>
    public int AssignNewNeutralVault(NeutralVault vault)
    {
        nVaults.Add(vault);
        this.vaultID += 1;
        return vaultID;
    }

    public int AssignNewNeutralEnemy(AI_NavMeshPuncher ai)
    {
        punchers.Add(ai);
        this.enemyID += 1;
        return this.enemyID;
    }


    /// <summary>
    /// Spawns one item per ItemSpawner and tells the other clients. Spawner index i becomes the
    /// item's minionID under owner -1, so HandleMinionData on a receiver finds the same slot in
    /// items.minions. All items go out in one bundle after the loop.
    /// </summary>
    public void FindSpawners()
    {
        ItemSpawner[] foundSpawners = FindObjectsOfType<ItemSpawner>();
        MinionBundle bundle = new MinionBundle(gameID, -1);
        for (int i = 0; i < foundSpawners.Length; i++)
        {
            
            int itemToSpawn = foundSpawners[i].GetItemToSpawn();

            GameObject go = Instantiate(foundSpawners[i].Items[itemToSpawn], foundSpawners[i].transform);
            go.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(foundSpawners[i].transform.position);
            var md = new MinionData(gameID, -1, i, itemToSpawn, foundSpawners[i].transform.position);
            md.minion = go;
            go.GetComponent<Item>().itemData = md;
            items.AddMinion(md);
            bundle.AddMinion(i, itemToSpawn, foundSpawners[i].transform.position);
        }
        webConnection.SendData(bundle.GetJson());
    }

    public void CheckForMissedUpdates()
    {
        // UpdatePlayer appends to this same list while bases is null, so call this only after the
        // bases are found.
        foreach (var location in this.missedMessages)
        {
            UpdatePlayer(location);
        }

        this.missedMessages.Clear();
    }

    public int GetGameID()
    {
        return gameID;
    }

    public int GetClientID()
    {
        return clientID;
    }

    public bool IsNetworking()
    {
        return networking;
    }

    private static bool IsValidIndex<T>(IEnumerable<T> collection, int index)
    {
        // Null-safe bounds check for lists and arrays: with three items, indexes 0 to 2 pass, and
        // 3 or -1 fail.
        return collection != null && index >= 0 && index < collection.Count();
    }

}
