/*
 * Holds an object's health, subtracts damage and, at zero or below, calls a death method picked by
 * the object's tag. In networked play a Player-tagged object takes full damage only on its owning
 * client, which sends its health each time another tenth of starting health is lost; NetworkDamage
 * sets health from such a received value.
 */
using UnityEngine;

public class HealthComponent : MonoBehaviour
{
    private float startHealth;
    public float health;

    private int playerID = -1;
    [HideInInspector]
    public bool dead = false;

    /// <summary>
    /// Number of 10% cells already passed; starting at 1 makes the first send threshold 90% of
    /// starting health.
    /// </summary>
    private float healthChunks = 1;

    private void Start()
    {
        startHealth = health;
    }

    private void OnEnable()
    {
        startHealth = health;
    }

    private void Update()
    {
        
    }

    public void TakeDamage(float amount)
    {
        if(dead == false)
        {
            if (WorldManager.Instance.IsNetworking() && gameObject.transform.tag == "Player")
            {
                if(playerID == -1)
                {
                    playerID = GetComponent<MovePosController>().GetPlayerID();
                }
                if (WorldManager.Instance.GetClientID() == playerID)
                {
                    health -= amount;
                    // this is for every 10% of HP
                    float cellValue = startHealth * 0.1f;
                    // Example: start 100, cell 10, chunks 1, hit to 85: 90 >= 85 raises chunks to
                    // 2, the loop stops at 80 < 85, health is sent once, and the next send waits
                    // until health is 80 or less.
                    if (startHealth - (healthChunks * cellValue) >= health)
                    {
                        healthChunks++;
                        while (startHealth - (healthChunks * cellValue) >= health)
                        {
                            healthChunks++;
                        }
                        WorldManager.Instance.SendHealthData(health);
                    }
                }
                else
                {
                    // this is for every 10% of HP
                    float cellValue = startHealth * 0.1f;
                    // Other clients apply the hit only while health is at or above the next
                    // threshold and would stay above zero, so these copies reach zero through
                    // NetworkDamage.
                    if (startHealth - (healthChunks * cellValue) <= health && health - amount > 0)
                    {
                        health -= amount;
                    }
                }
            }
            else
            {
                health -= amount;
            }

            CheckIfDead();
        }
    }

    private void CheckIfDead()
    {
        if (health <= 0.0f)
        {
            if (gameObject.transform.tag == "Player")
            {
                GetComponent<Player>().Death();
            }

            if (gameObject.transform.tag == "Toy")
            {
                GetComponent<Soldier>().Death();
            }

            if (gameObject.transform.tag == "Wall" || gameObject.transform.tag == "NeutralEnemy" || gameObject.transform.tag == "Vault")
            {
                gameObject.SendMessage("Death");
            }
            dead = true;
        }
        else
        {
            // Walls get remaining health as a fraction, e.g. 30 of 120 gives 0.25.
            if(gameObject.transform.tag == "Wall")
                GetComponent<Wall>().UpdateProgress(health / startHealth);
            return;
        }
    }

    /// <summary>
    /// Advances healthChunks past the received value as the owner does, then runs the same death
    /// check.
    /// </summary>
    public void NetworkDamage(float newHP)
    {
        health = newHP;
        healthChunks++;
        while (startHealth - (healthChunks * startHealth * 0.1f) >= health)
        {
            healthChunks++;
        }

        CheckIfDead();
    }


}
