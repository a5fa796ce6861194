/*
 * Holds one player's minions in 100 slots indexed by minionID and applies network updates to them.
 * A minionType of -1 kills, an unknown id adds, and anything else forwards the new path. With an
 * owner of -1, entries are moved as items through ReceiveMovement; otherwise they are moved
 * through their controller's MoveMinion.
 */
using UnityEngine;

public class MinionManager
{
    private int ownerID;
    public MinionData[] minions = new MinionData[100];

    public MinionManager()
    {
        ownerID = -1;
        minions = new MinionData[100];
    }

    public MinionManager(int ownerID)
    {
        this.ownerID = ownerID;
    }

    public void AddMinion(MinionData data)
    {
        // Data whose playerID differs from ownerID is logged and dropped. minionID must lie in
        // 0–99.
        if (data.playerID == ownerID)
            minions[data.minionID] = data;
        else
            Debug.LogError("Trying to add minion to wrong manager");
    }

    public void UpdateMinion(MinionData md)
    {
        if (minions[md.minionID] == null && md.minionType != -1)
        {
            AddMinion(md);
            return;
        }

        if(md.minionType == -1)
        {
            // A kill for an empty slot throws on the null entry and is only logged.
            try
            {
                minions[md.minionID].minion.GetComponent<Soldier>().NetworkKill();
                KillMinion(md);
            }
            catch
            {
                Debug.LogError($"Minion already killed with id {md.minionID}");
            }
        }
        else
        {
            minions[md.minionID].path = md.path;

            if (ownerID == -1)
            {
                minions[md.minionID].minion.GetComponent<Item>().ReceiveMovement(md.path);
            }else
            {
                minions[md.minionID].controller.MoveMinion(md.path);
            }

        }
    }

    public void KillMinion(MinionData md)
    {
        minions[md.minionID] = null;
    }

    public int GetOwner()
    {
        return ownerID;
    }

    /// <summary>
    /// Returns the lowest empty slot, or -1 once all 100 are taken.
    /// </summary>
    public int GetFreeID()
    {
        for(int i = 0; i < minions.Length; i++)
        {
            if (minions[i] == null)
                return i;
        }
        return -1;
    }
}
