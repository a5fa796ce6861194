/*
 * Stores items delivered to a player's base in its six vaults. A non-trigger collider tagged Item
 * is accepted only if it matches the player index of the base's owner. Its toys are then cleared,
 * a sound plays, its Toy children are detached and it is reparented under the base. It goes into
 * the first empty vault; when all are full, the lowest-value stored item is scrapped to make room.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerBase : MonoBehaviour
{
    public Vault[] vaults = new Vault[6];
    public GameObject ItemObjective;
    public int playerNumber = -1;

    public Player player;

    void Start()
    {
        // Numbers each vault by its array position, so vaultID matches the slot index the menus
        // use.
        for(int i = 0; i < vaults.Length; i++) {
            vaults[i].vaultID = i;
        }
    }

    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        if(other.transform.tag == "Item" && !other.isTrigger) {
            // If item isn't the same id as the base then return
            if (other.GetComponent<Item>().GetPlayerIndex() != (int)player.GetComponent<MovePosController>().playerIndex) {
                Debug.Log("Item's playerIndex didn't match with the Base's.");
                return;
            }

            // Destroy Toys
            other.GetComponent<Item>().ClearToysAndLift();
            SoundHandler.Instance.PlayItemRetrivedSound();

            // Stop all toy children from rotating alongside the item
            List<Transform> toyTransforms = new List<Transform>();
            // Toy children are collected first and detached in a second loop, so the child list is
            // not changed while it is enumerated.
            foreach (Transform child in other.GetComponent<Item>().rotatingObject.transform) {
                if (child.tag == "Toy") {
                    toyTransforms.Add(child);
                }
            }
            foreach(Transform child in toyTransforms) {
                child.parent = null;
            }

            // Put item into parents hierarchy
            other.transform.SetParent(transform);

            // WHILE item has not been set
            bool itemIsSet = other.GetComponent<Item>().itemIsSet;
            // Ends only once some vault reports itself empty, so ScrapItem must clear itemInside;
            // an item already marked set is not stored again.
            while (!itemIsSet) {
                for (int i = 0; i < vaults.Length; i++) {
                    if (!vaults[i].itemInside) {
                        vaults[i].StoreItem(other.gameObject);
                        other.GetComponent<Item>().itemIsSet = true;
                        itemIsSet = true;
                        break;
                    }
                }
                // Find item to replace
                // Determine which item has the lowest value to trash
                if (!itemIsSet) {
                    // The strict comparison keeps the first of equal values: with values 5, 3, 3,
                    // 8, 2, 9 index 4 is scrapped, and with 4, 2, 2, 7, 6, 5 index 1.
                    int lowestItemIndex = 0;
                    int lowestValue = vaults[0].storedItem.GetComponent<Item>().value;
                    for (int i = 1; i < vaults.Length; i++) {
                        if (vaults[i].storedItem.GetComponent<Item>().value < lowestValue) {
                            lowestItemIndex = i;
                            lowestValue = vaults[i].storedItem.GetComponent<Item>().value;
                        }
                    }
                    vaults[lowestItemIndex].ScrapItem(false);
                }
            }
        }
    }

    /// <summary>
    /// Waits one second and then ends; the collider argument is not read.
    /// </summary>
    IEnumerator WaitASec(Collider other)
    {
        yield return new WaitForSeconds(1f);
    }
}
