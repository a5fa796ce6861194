/*
 * A map tile with a 0–10 toughness used for prefab selection, its grid coordinates and the item
 * spawners beneath it. When independantItemSpawn is set, it asks a random spawner for an item
 * every spawnTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HexCell : MonoBehaviour
{
    [Range(0, 10)]
    public int toughness;

    public bool independantItemSpawn;
    public int spawnTime;
    public List<ItemSpawner> itemSpawners = new List<ItemSpawner>();
    public HexCoordinates coordinates;

    void Start()
    {
        itemSpawners.AddRange(GetComponentsInChildren<ItemSpawner>());

        if(independantItemSpawn)
        {
            StartCoroutine(SpawnTimer());
        }
    }

    IEnumerator SpawnTimer()
    {
        yield return new WaitForSeconds(spawnTime);
        SpawnItem();
        StartCoroutine(SpawnTimer());
    }

    public void SpawnItem()
    {
        // With no spawners, index 0 is out of range.
        int spawnIndex = Random.Range(0, itemSpawners.Count);
        itemSpawners[spawnIndex].CreateItem();
    }
}
