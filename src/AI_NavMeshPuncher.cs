using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Roaming neutral enemy. In a networked game the server picks each next roaming point, so every
/// client walks it the same way; offline it picks one near itself. It hurts players and toys that
/// it runs into.
/// </summary>
public class AI_NavMeshPuncher : MonoBehaviour
{
    public float roamRange = 20f;
    public float damage = 10f;

    private NavMeshAgent agent;
    private int id;
    private bool waitingForPath;

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        id = WorldManager.Instance.AssignNewNeutralEnemy(this);
        RequestNewPath();
    }

    void Update()
    {
        if (!waitingForPath && agent.remainingDistance <= agent.stoppingDistance)
        {
            RequestNewPath();
        }
    }

    void RequestNewPath()
    {
        if (WorldManager.Instance.IsNetworking())
        {
            waitingForPath = true;
            WorldManager.Instance.SendAIPathRequest(new AIRoamingLocation(id, transform.position));
        }
        else
        {
            Vector2 offset = Random.insideUnitCircle * roamRange;
            agent.SetDestination(transform.position + new Vector3(offset.x, 0, offset.y));
        }
    }

    public void ReceiveNewPath(Vector3 position)
    {
        waitingForPath = false;
        agent.SetDestination(position);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" || other.tag == "Toy")
        {
            other.GetComponent<HealthComponent>().TakeDamage(damage);
        }
    }
}
