using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// A toy minion. It walks with its NavMeshAgent where it was sent, lifts and carries items with
/// other toys, and while its animator's isFollowing is set it leaves its item and returns to its
/// player. Once a second it hits what it touches. AnimNumber: 0 idle, 1 walking, 2 lifting,
/// 3 carrying, 4 defending.
/// </summary>
public class Soldier : MonoBehaviour
{
    public enum ToyType
    {
        Thief,
        Smuggler,
        Highwayman
    }

    public ToyType toyType;
    public GameObject player;
    public Animator animator;
    public bool usesNavMesh;
    public bool ownMinion;
    public int minionID;
    public int strength = 1;
    public GameObject carriedItem;
    public bool callSoundPlayed;
    private float returnDistance = 4f;
    private float reach = 1f;

    private NavMeshAgent agent;
    private bool carrierAdded;
    private float nextHitTime;

    void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        animator = GetComponentInChildren<Animator>();
    }

    void Update()
    {
        if (ownMinion && animator.GetBool("isFollowing"))
        {
            FollowPlayer();
            return;
        }

        int animNumber = animator.GetInteger("AnimNumber");
        if (carriedItem != null && (animNumber == 2 || animNumber == 3))
        {
            // Lifting or carrying: the toy rides on the item instead of walking.
            agent.enabled = false;
        }

        if (carriedItem != null && animNumber == 3)
        {
            if (!carrierAdded)
            {
                carrierAdded = true;
                carriedItem.GetComponent<Item>().AddCarrier();
            }
        }
        else
        {
            carrierAdded = false;
        }

        if (animNumber == 1 && carriedItem == null && usesNavMesh && agent.enabled && agent.remainingDistance <= agent.stoppingDistance)
        {
            animator.SetInteger("AnimNumber", 0);
        }

        if (carriedItem == null && Time.time >= nextHitTime)
        {
            nextHitTime = Time.time + 1f;
            HitWhatItTouches();
        }
    }

    /// <summary>
    /// Hits each body within its reach that it may hit with its strength. A kill of another
    /// player's toy and a break of another player's vault count for its player.
    /// </summary>
    void HitWhatItTouches()
    {
        foreach (Collider other in Physics.OverlapSphere(transform.position, reach))
        {
            HealthComponent target = other.GetComponent<HealthComponent>();
            if (other.isTrigger || target == null || target.dead || !CanHit(other.gameObject))
            {
                continue;
            }
            target.TakeDamage(strength);

            Vault vault = other.GetComponent<Vault>();
            if (other.tag == "Toy" && target.dead)
            {
                player.GetComponent<Player>().enemyUnitsDefeated++;
            }
            else if (vault != null && !vault.itemInside)
            {
                player.GetComponent<Player>().treasuresStolen++;
            }
        }
    }

    /// <summary>
    /// A locked vault of another player's base or a neutral vault, a wall, a neutral enemy, and
    /// while defending a toy of another player.
    /// </summary>
    bool CanHit(GameObject other)
    {
        switch (other.tag)
        {
            case "Vault":
                Vault vault = other.GetComponent<Vault>();
                if (vault != null)
                {
                    return vault.itemInside && vault.playerBase.player != player.GetComponent<Player>();
                }
                return other.GetComponent<NeutralVault>().itemInside;
            case "Wall":
            case "NeutralEnemy":
                return true;
            case "Toy":
                return animator.GetInteger("AnimNumber") == 4 && other.GetComponent<Soldier>().player != player;
            default:
                return false;
        }
    }

    void FollowPlayer()
    {
        LeaveItem();
        agent.SetDestination(player.transform.position);
        animator.SetInteger("AnimNumber", 1);

        if (Vector3.Distance(transform.position, player.transform.position) <= returnDistance)
        {
            // Back with its player: into the troops, and inactive in its pool.
            animator.SetBool("isFollowing", false);
            animator.SetInteger("AnimNumber", 0);
            callSoundPlayed = false;
            player.GetComponent<Player>().AddToys(gameObject);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Carrying the toy itself releases it from its item.
    /// </summary>
    public void Carry(GameObject item)
    {
        carrierAdded = false;
        if (item == gameObject)
        {
            carriedItem = null;
            agent.enabled = true;
        }
        else
        {
            carriedItem = item;
        }
    }

    void LeaveItem()
    {
        if (carriedItem != null)
        {
            Item item = carriedItem.GetComponent<Item>();
            carriedItem = null;
            item.RemoveToy(gameObject, strength);
            transform.SetParent(null);
            agent.enabled = true;
        }
    }

    /// <summary>
    /// An own toy's death is sent to the others, whose copies die by NetworkKill.
    /// </summary>
    public void Death()
    {
        if (ownMinion && WorldManager.Instance.IsNetworking())
        {
            MinionData kill = new MinionData(player.GetComponent<MovePosController>().GetPlayerID(), minionID);
            WorldManager.Instance.AddMinionForUpdate(kill);
        }
        NetworkKill();
    }

    public void NetworkKill()
    {
        LeaveItem();
        SoundHandler.Instance.PlayMinionDyingSound(toyType, transform.position);
        player.GetComponent<Player>().deadUnits++;
        gameObject.SetActive(false);
    }
}
