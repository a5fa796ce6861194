/*
 * Describes one minion (owner, id, type and position) and links it to its scene object and
 * controller. Some constructors act on the world: one asks the owning player's MinionManager to
 * kill the minion, and another reserves a free id from that manager and registers itself there.
 * The JSON and all-values constructors only copy data. Owners are found by scanning
 * WorldManager.minionManagers for a matching GetOwner().
 */
using UnityEngine;

public class MinionData
{
    public int gameID { get; }
    public int playerID { get; }
    public int minionID { get; }
    public int minionType { get; }
    public Vector3 path { get; set; }

    public GameObject minion;
    public MinionController controller;

    private MinionManager ownManager;
    /// <summary>
    /// Read as the object is created, before any constructor body runs, so WorldManager.Instance
    /// must already exist.
    /// </summary>
    WorldManager wm = WorldManager.Instance;

    public MinionData()
    {
        this.gameID = -1;
        this.path = new Vector3(0, 0, 0);
    }

    public MinionData(int player, int minionID)
    {
        this.gameID = WorldManager.Instance.GetGameID();
        this.playerID = player;
        this.minionID = minionID;
        // A type of -1 stops WorldManager.HandleMinionData from spawning a minion for this data.
        this.minionType = -1;
        this.path = new Vector3(0, 0, 0);

        for (int i = 0; i < wm.minionManagers.Count; i++)
        {
            if(wm.minionManagers[i].GetOwner() == player)
            {
                wm.minionManagers[i].KillMinion(this);
            }
        }
    }

    public MinionData(int player, int type, Vector3 path)
    {
        this.gameID = WorldManager.Instance.GetGameID();
        this.playerID = player;
        this.minionID = GetFreeMinionID(player);
        this.minionType = type;
        this.path = path;
        // The id is -1 when no manager belongs to the player or that manager's GetFreeID returned
        // -1; the minion is registered only when an id was found.
        if (this.minionID == -1)
        {
            Debug.LogWarning("Ignore if offline. Could not find free MinionID. This could be because Minion max cap was reached but a new data was created");
        }
        else
        {
            ownManager.AddMinion(this);
        }

    }

    public MinionData(int gameID, int playerID, int minionID, int minionType, Vector3 path)
    {

        this.gameID = gameID;
        this.playerID = playerID;
        this.minionID = minionID;
        this.minionType = minionType;
        this.path = path;

    }

    public MinionData(JsonMinionData data)
    {
        this.gameID = data.gameID;
        this.playerID = data.playerID;
        this.minionID = data.minionID;
        this.minionType = data.minionType;
        this.path = data.path;
    }
    
    /// <summary>
    /// As a side effect, stores the first matching manager in ownManager, which the reserving
    /// constructor then uses.
    /// </summary>
    public int GetFreeMinionID(int player)
    {
        for (int i = 0; i < wm.minionManagers.Count; i++)
        {
            if (wm.minionManagers[i].GetOwner() == player)
            {
                ownManager = wm.minionManagers[i];
                return ownManager.GetFreeID();
            }
        }
        return -1;
    }

    public void SetGameObject(GameObject ob)
    {
        this.minion = ob;
        this.controller = ob.GetComponent<MinionController>();
    }

}
