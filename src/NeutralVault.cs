/*
 * A breakable container that holds one item. On Start it gets an ID from WorldManager, records its
 * starting health, and stores a fresh copy of itemToStore above itself with navigation and
 * colliders off. When Death runs with an item inside, the door opens and the item is released in
 * front of the vault after the opening clip's length. The break is reported as command 3 when
 * networking, unless it came from a received command. LockVault restores the recorded health so
 * the vault can be filled again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

public class NeutralVault : MonoBehaviour {

    public GameObject itemToStore;
    GameObject storedItem;
    public bool itemInside;
    public BoxCollider trigger;

    float health;
    Animator animator;
    TextMesh valueText;
    /// <summary>
    /// Cleared only by ReceivedCommand just before it calls Death, so a break that arrived from the
    /// network is not sent back; Death sets it to true again afterwards.
    /// </summary>
    bool shouldSend = true;
    public int vaultID;

    // Use this for initialization
    void Start ()
    {
        vaultID = WorldManager.Instance.AssignNewNeutralVault(this);
        animator = GetComponent<Animator>();
        // Health is read once here and written back by LockVault each time an item is stored.
        health = GetComponent<HealthComponent>().health;
        valueText = GetComponentInChildren<TextMesh>();

        // StoreItem uses animator and valueText, so it has to come after they are fetched above.
        StoreItem(itemToStore);
	}
	

	void Death ()
    {
        // Death with nothing inside only resets shouldSend, so repeated deaths release the item
        // just once.
        if(itemInside)
        {
            print("A vault has been broken into");
            itemInside = false;
            trigger.enabled = false;
            StartCoroutine(SpawnItem());

            if (WorldManager.Instance.IsNetworking() && shouldSend)
            {
                WorldManager.Instance.SendVaultData(-1, vaultID, 3);
            }
        }
        shouldSend = true;
    }

    public void StoreItem(GameObject item)
    {
        LockVault();
        GameObject newInstance = Instantiate(item);
        // While stored, the copy has its agent and colliders off, so it cannot move or collide
        // until SpawnItem turns them back on.
        newInstance.GetComponent<NavMeshAgent>().enabled = false;
        storedItem = newInstance;
        foreach (Collider col in newInstance.GetComponents<Collider>())
        {
            col.enabled = false;
        }
        newInstance.transform.position = new Vector3(transform.position.x, transform.position.y + 7, transform.position.z);

        itemInside = true;

        valueText.text = storedItem.GetComponent<Item>().value.ToString();
    }

	IEnumerator SpawnItem()
    {
        animator.SetBool("DoorIsClosed", false);

        // The wait is the length of the second clip in the controller's clip list, so the order of
        // clips in the controller decides which animation is waited on.
        float waitTime = animator.runtimeAnimatorController.animationClips[1].length;
        yield return new WaitForSeconds(waitTime);

        if(storedItem == null)
        {
            Debug.LogError("storedItem is null!");
        }

        storedItem.transform.parent = null;

        storedItem.GetComponent<Item>().itemIsSet = false;

        Vector3 vaultPos = transform.position;
        Vector3 vaultForward = transform.forward;
        float offset = 5f;
        // Example: a vault at the origin facing +z releases the item at (0, 0, 5).
        Vector3 spawnPos = vaultPos + vaultForward * offset;

        storedItem.transform.position = spawnPos;

        storedItem.GetComponent<NavMeshAgent>().enabled = true;
        foreach (Collider col in storedItem.GetComponents<Collider>())
        {
            col.enabled = true;
        }

        // With the reference cleared, another StoreItem is needed before a later break releases
        // anything; the label shows 0 meanwhile.
        storedItem = null;
        valueText.text = "0";
    }

    void LockVault()
    {
        animator.SetBool("DoorIsClosed", true);
        //Restore hp
        gameObject.GetComponent<HealthComponent>().health = health;
        gameObject.GetComponent<HealthComponent>().dead = false;

        //Activate vault trigger
        trigger.enabled = true;
    }

    public void ReceivedCommand(int command)
    {
        switch (command)
        {
            case 1:
                Debug.LogWarning("Can't scrap items in neutral vaults");
                break;
            case 2:
                Debug.LogWarning("Neutrals can't gain value");
                break;
            case 3:
                shouldSend = false;
                // Health is zeroed and dead set so that this HealthComponent matches a break that
                // happened elsewhere.
                gameObject.GetComponent<HealthComponent>().health = 0;
                gameObject.GetComponent<HealthComponent>().dead = true;
                Death();
                break;
            default:
                Debug.LogWarning("Unsupported vault command received: " + command);
                break;
        }
    }
}
