using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Keeps at most one item alive at its own position and picks it by weight. When independent, it
/// respawns spawnTime seconds after the item is carried or gone. Pickup tracking and spawning only
/// run when not networking.
/// </summary>
public class ItemSpawner : MonoBehaviour
{
    public bool independent=false; //set to true if this isn't under hexcell
    public bool startItem=false; //determines whether or not the spawner spawns an item from the get-go
    public int spawnTime = 100; //This determines how long it takes after pick up for the create a new item
    bool pickedUp = false;
    bool generatingNewItem = false;

    public List<GameObject> Items = new List<GameObject>(); //Put items with textures here
    [Range(0, 100)]
    public List<int> randomWeights = new List<int>(); //Default weight for each item, chances of item being chosen.

    GameObject spawnedItem;
    bool online;
    int ItemToSpawn;

    // Start is called before the first frame update
    void Start()
    {
        online = WorldManager.Instance.IsNetworking();

        // Missing weights, or more weights than items, are replaced by an equal 100 per item, so
        // the weighted pick can only return a valid index into Items.
        if(randomWeights.Count == 0 || randomWeights.Count > Items.Count)
        {
            randomWeights.Clear();
            foreach (GameObject obj in Items)
            {
                randomWeights.Add(100);
            }
        }
        if (independent)
        {
            if (startItem)
            {
                CreateItem();
                generatingNewItem = false;
            }
            else
            {
                StartCoroutine(SpawnItem());
                generatingNewItem = true;
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (spawnedItem != null)
        {
            // pickedUp makes this trigger once per carried item; without it a new respawn
            // coroutine would start every frame.
            if(!online && spawnedItem.GetComponentInChildren<Item>().isCarried && !pickedUp)
            {
                pickedUp = true;
                if(independent)
                {
                    StartCoroutine(SpawnItem());
                    generatingNewItem = true;
                }
            }
        }
        else if(spawnedItem == null && generatingNewItem == false && independent)
        {
            if(!online)
            {
                StartCoroutine(SpawnItem());
                generatingNewItem = true;
            }
        }

    }

   IEnumerator SpawnItem()
    {
        yield return new WaitForSeconds(spawnTime);
        CreateItem();
        generatingNewItem = false;
    }

    public void CreateItem()
    {
        // Does nothing while an item that nobody has picked up still exists.
        if (pickedUp || spawnedItem == null)
        {
            if(!online)
            {
                int totalweights = 0;
                foreach (int weight in randomWeights)
                {
                    totalweights += weight;
                }

                // Example: weights {100, 50, 50} give a total of 200. A roll of 0-99 picks item 0,
                // 100-149 picks item 1 and 150-199 picks item 2.
                int randomInt = Random.Range(0, totalweights);
                int limit = 0;

                for (int i = 0; i < randomWeights.Count; i++)
                {
                    limit += randomWeights[i];
                    if (randomInt < limit)
                    {
                        ItemToSpawn = i;
                        break;
                    }
                }

                // If every weight is zero, no index matches and the previous ItemToSpawn (0 at
                // first) is used again.
                spawnedItem = Instantiate(Items[ItemToSpawn], gameObject.transform.position, Quaternion.identity);
                pickedUp = false;
                
            }                   
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position, 1);
    }

    //Return the int corresponding to the item that is to be spawned
    public int GetItemToSpawn()
    {
        int totalweights = 0;
        foreach (int weight in randomWeights)
        {
            totalweights += weight;
        }

        int randomInt = Random.Range(0, totalweights);
        int limit = 0;

        for (int i = 0; i < randomWeights.Count; i++)
        {
            limit += randomWeights[i];
            if (randomInt < limit)
            {
                return i;
            }
        }
        // Reached only when the list is empty or every weight is zero.
        Debug.LogError("Item randomizing failed");
        return 0;
    }

}
