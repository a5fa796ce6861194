/*
 * Stores one item in a player base's vault, lets its value grow while stored, and releases it when
 * the vault is broken. StoreItem locks the door, parks the item above the vault and starts a timer
 * that adds value, and ScrapItem turns the stored item into the owner's resource. Death, reached
 * locally or through command 3 in ReceivedData, opens the door and puts the item back in play.
 * When networking, scrap, value and break events are sent by vault ID and replayed on other
 * machines through ReceivedData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Vault : MonoBehaviour {
    public GameObject storedItem;
    public bool itemInside = false;
    public PlayerBase playerBase;
    public BoxCollider trigger;

    private float health;
    private Animator animator;
    private TextMesh valueText;
    /// <summary>
    /// Cleared when a break arrives from the network so that Death does not send it back out; Death
    /// sets it to true again afterwards.
    /// </summary>
    private bool shouldSend = true;
    private Coroutine valueRoutine;
    public int vaultID;

    void Start() {
        animator = GetComponent<Animator>();
        // The starting health, kept so LockVault can restore it each time an item is stored.
        health = GetComponent<HealthComponent>().health;
        valueText = GetComponentInChildren<TextMesh>();
    }

    public void ReceivedData(int command) {
        switch (command) {
            // Command numbers match those passed to SendVaultData: 1 scrap, 2 value rise, 3 break.
            case 1:
                ScrapItem(false);
                break;
            case 2:
                // Logic for receiving value increase, is not necessary
                Debug.LogWarning("maybe increase value");
                break;
            case 3:
                shouldSend = false;
                gameObject.GetComponent<HealthComponent>().health = 0;
                gameObject.GetComponent<HealthComponent>().dead = true;
                Death(); // Logic for managing the breaking of the vault
                break;
            default:
                Debug.LogWarning("Unsupported vault command received: " + command);
                break;
        }
    }

    void Death() {
        if (itemInside) {
            print("A vault has been broken into");
            itemInside = false;
            trigger.enabled = false;
            StartCoroutine(SpawnItem());
            if (WorldManager.Instance.IsNetworking() && shouldSend) {
                WorldManager.Instance.SendVaultData(playerBase.playerNumber, vaultID, 3);
            }
        }
        shouldSend = true;
    }

    public void StoreItem(GameObject item) {
        LockVault();
        item.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
        // A second item replaces the first: the old one is scrapped into the owner's resources
        // without a network message.
        if (itemInside) {
            Debug.Log("An item has already been stored in this vault, attempting to scrap the stored item and replace it");
            ScrapItem(false);
        }
        storedItem = item;
        foreach (Collider c in item.GetComponents<Collider>()) {
            c.enabled = false;
        }
        // The stored item is parked 7 units above the vault, with its agent and colliders off.
        item.transform.position = new Vector3(transform.position.x, transform.position.y + 7, transform.position.z);
        itemInside = true;
        valueText.text = storedItem.GetComponent<Item>().value.ToString();
        valueRoutine = StartCoroutine(IncreaseValue());
    }

    public void ScrapItem(bool sendToOthers) {
        if (valueRoutine != null) StopCoroutine(valueRoutine);
        playerBase.player.IncreaseResource(storedItem);
        Destroy(storedItem);
        storedItem = null;
        itemInside = false;
        valueText.text = "0";
        if (WorldManager.Instance.IsNetworking() & sendToOthers) {
            WorldManager.Instance.SendVaultData(playerBase.playerNumber, vaultID, 1);
        }
    }

    IEnumerator SpawnItem() {
        if (valueRoutine != null) StopCoroutine(valueRoutine);
        animator.SetBool("DoorIsClosed", false);
        // Waits for the length of the controller's second clip before moving the item out.
        float doorAnimationDuration = animator.runtimeAnimatorController.animationClips[1].length;
        yield return new WaitForSeconds(doorAnimationDuration);
        if (storedItem == null) {
            Debug.LogError("storedItem is null!");
            yield break;
        }
        storedItem.transform.parent = null; // In case the playerBase was parented 
        storedItem.GetComponent<Item>().itemIsSet = false;
        
        // Calculate the position outside the vault
        Vector3 vaultPosition = transform.position;
        Vector3 vaultForward = transform.forward;

        float spawnDistance = 5f; // Adjust as needed (should be outside of the collider)

        // For example, a vault at the origin facing +z places the item at (0, 0, 5).
        Vector3 spawnPosition = vaultPosition + vaultForward * spawnDistance;

        // Set the item's position
        storedItem.transform.position = spawnPosition;
        storedItem.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
        foreach (Collider c in storedItem.GetComponents<Collider>()) {
            c.enabled = true;
        }
        storedItem = null;
        valueText.text = "0";
    }

    void LockVault() {
        animator.SetBool("DoorIsClosed", true);
        gameObject.GetComponent<HealthComponent>().health = health;
        gameObject.GetComponent<HealthComponent>().dead = false;
        trigger.enabled = true;
    }

    IEnumerator IncreaseValue() {
        // Each call waits 10 seconds, adds 10 to the stored item's value and schedules itself
        // again, so a value of 50 reads 60 after 10 seconds and 70 after 20. It stops once
        // itemInside is false or the routine is stopped.
        yield return new WaitForSeconds(10);
        if (itemInside) {
            storedItem.GetComponent<Item>().value += 10;
            valueText.text = storedItem.GetComponent<Item>().value.ToString();
            valueRoutine = StartCoroutine(IncreaseValue());
            if (WorldManager.Instance.IsNetworking()) {
                WorldManager.Instance.SendVaultData(playerBase.playerNumber, vaultID, 2);
            }
        }
    }
}
