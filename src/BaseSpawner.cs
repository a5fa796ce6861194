/*
 * On start, gives each Player found in the scene a randomly chosen unclaimed PlayerBase, links the
 * two both ways and registers the player with the RoundManager, then destroys every base that was
 * left unassigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseSpawner : MonoBehaviour
{
    private RoundManager rm;
    List<Player> players = new List<Player>();
    List<PlayerBase> bases = new List<PlayerBase>();

    void Start()
    {
        rm = GameObject.Find("RoundManager").GetComponent<RoundManager>();
        players.AddRange(FindObjectsOfType<Player>());
        bases.AddRange(FindObjectsOfType<PlayerBase>());
        for (int i = 0; i < players.Count; i++)
        {
            int random = Random.Range(0, bases.Count);
            players[i].playerBase = bases[random].gameObject;
            bases[random].player = players[i];
            rm.AddPlayer(players[i].gameObject);
            // Removing the claimed base shrinks the pool, so no two players get the same base and
            // only leftovers reach the destroy loop.
            bases.RemoveAt(random);

        }
        foreach (var item in bases)
        {
            Destroy(item.gameObject);
        }
    }
    void Update()
    {

    }
}
