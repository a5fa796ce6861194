/*
 * Drives an enemy that wanders round a home cell, charges players and toys, damages what it
 * touches, then stays dizzy before wandering again. FixedUpdate dispatches on state: Patrol picks
 * random points and starts a charge when a Player or Toy is within 5 units, Attack damages each
 * physics step until the charge destination is reached, and Dizzy starts a timed wait back to
 * Patrol. A self-restarting coroutine also scans targets, kept by the trigger callbacks, for one
 * in view and starts the same charge.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.AI;
using FMODUnity;

public class SpinningTop : MonoBehaviour
{
    private float stamina = 100;
    public float waitTime = 5;

    /// <summary>
    /// Full cone angle in degrees; all checks compare against half of it.
    /// </summary>
    public float fieldOfViewAngle;
    public float maxFovLength;
	private NavMeshAgent agent;
	private AIState state = AIState.Patrol;

    public float patrolRange = 45;
    public Vector3 patrolOffset;
    private Vector3 homeCenter;

    public float attackMultiplier = 3f;
	/// <summary>
	/// Lets Dizzying start WaitAndChase only once per dizzy spell.
	/// </summary>
	private bool dizzy;
	private Animator animator;

    public float speed = 4f;
    public int damage = 35;
    List<GameObject> targets = new List<GameObject>();
    public GameObject homeCell;
	GameObject target;
	private Vector3 attackDir;
	private bool checkingTargets;
	private bool attackMoving;
	private bool returningHome;
    Vector2 patrolPoint;

	private void Start() 
	{
		agent = GetComponent<NavMeshAgent>();
		animator = GetComponentInChildren<Animator>();
        homeCenter = homeCell.transform.position + patrolOffset;
        state = AIState.Patrol;
        // insideUnitCircle is 2D, so its y maps to world z; with range 45 the point is up to 45
        // units from homeCenter.
        patrolPoint = new Vector2(homeCenter.x, homeCenter.z) + Random.insideUnitCircle * patrolRange;
        StartCoroutine(CheckTargets());
	}

	private void FixedUpdate()
	{
		switch (state)
		{
			case AIState.Patrol:
				Patrolling();
				break;
			case AIState.Attack:
				Attacking();
				break;
			case AIState.Dizzy:
				Dizzying();
				break;
			default:
				// AIState.Dead and any other value are reset to Patrol here.
				if (state != AIState.Patrol)
					state = AIState.Patrol;
                Debug.LogError("Spinning Top FixedUpdate default? Should never go here");
                break;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
        if(other.tag == "Player" || other.tag == "Toy")
		{
			if (targets.Any((target) => target == other.gameObject) == false)
			{
				targets.Add(other.gameObject);
                print("ADDED PLAYER");
			}
		}
	}

    private void OnTriggerStay(Collider other)
    {
		// While patrolling, an item within half the view angle and first hit by a ray up to
		// maxFovLength sets isFollowing on all toys assigned to it.
		if(state == AIState.Patrol && other.transform.tag == "Item")
		{
			if (Vector3.Angle(other.transform.position - this.transform.position, transform.forward) < fieldOfViewAngle * 0.5)
			{
				Vector3 heading = other.transform.position - this.transform.position;
				if (Physics.Raycast(this.transform.position, heading, out RaycastHit hit, maxFovLength))
				{
					if (hit.transform.tag == "Item")
					{
                        Item item = other.transform.GetComponent<Item>();
						if (item.toys.Count > 0 || item.positionToys.Count > 0)
						{
                            foreach (GameObject toy in item.positionToys)
                            {
                                var toyAnim = toy.GetComponentInChildren<Animator>();
                                toyAnim.SetBool("isFollowing", true);
                            }
                            
                            foreach (GameObject toy in item.toys)
                            {
                                var toyAnim = toy.GetComponentInChildren<Animator>();
                                toyAnim.SetBool("isFollowing", true);
                            }
						}
					}
				}
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player" || other.tag == "Toy")
		{
            // A target stays listed while its collider is still within 5 units; the break after
            // Remove avoids continuing the foreach over a changed list.
            if (Physics.OverlapSphere(transform.position, 5).Any((player) => player.transform == other.transform) == false)
            {
                foreach (GameObject target in targets)
                {
                    if (other.gameObject == target)
                    {
                        targets.Remove(target);
                        break;
                    }
                }
            }

		}
	}

	private void Patrolling()
	{
        // A new point is picked only when no path is pending, the agent is within stopping
        // distance and has no path or has stopped; it keeps the current height.
        if (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
        {
            if (!agent.hasPath || agent.velocity.sqrMagnitude == 0f)
            {
                patrolPoint = new Vector2(homeCenter.x, homeCenter.z) + Random.insideUnitCircle * patrolRange;
                agent.SetDestination(new Vector3(patrolPoint.x, transform.position.y, patrolPoint.y));
                returningHome = false;
            }
        }

        if (!returningHome)
        {
            // Each Player or Toy within 5 units sets a destination 20 units past the first
            // obstacle in its direction, or 20 units ahead if none is hit; with several, the last
            // in the array wins.
            Collider[] hitPlayers = Physics.OverlapSphere(transform.position, 5f);
            List<GameObject> hitPlayerList = new List<GameObject>();
            foreach (Collider target in hitPlayers)
            {
                if (target.transform.tag == "Toy" || target.transform.tag == "Player")
                {
                    hitPlayerList.Add(target.transform.gameObject);
                    Vector3 attackDir = ((target.transform.position - transform.position).normalized);
                    if (Physics.Raycast(transform.position, attackDir, out RaycastHit hit, 20f))
                    {
                        Debug.DrawLine(transform.position, hit.point + attackDir * 20f, Color.red);
                        agent.SetDestination(hit.point + attackDir * 20f);
                    }
                    else
                    {
                        Debug.DrawLine(transform.position, transform.position + attackDir * 20f, Color.red, 2f);
                        agent.SetDestination(transform.position + attackDir * 20f);
                    }
                    animator.SetInteger("AnimNum", 1);
                    // With the defaults the charge runs at 4 * 3 = 12, with avoidance off.
                    agent.speed = speed * attackMultiplier;
                    agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
                    state = AIState.Attack;
                }
            }
        }
	}

	private void Attacking()
	{
        print(targets.Count);
        // The capsule spans 2 below to 2 above the center with radius 2; each non-trigger Toy
        // takes full damage and Player 75% (35 and 26.25 by default) every physics step of the
        // charge.
        Collider[] hits = Physics.OverlapCapsule(new Vector3(transform.position.x, transform.position.y - 2, transform.position.z), new Vector3(transform.position.x, transform.position.y + 2, transform.position.z), 2);
        foreach (Collider hit in hits)
        {
            if (hit.isTrigger == false && hit.transform.tag == "Toy")
            {
                hit.transform.GetComponent<HealthComponent>().TakeDamage(damage);
            }
            else if (hit.isTrigger == false && hit.transform.tag == "Player")
            {
                hit.transform.GetComponent<HealthComponent>().TakeDamage(damage * 0.75f);
            }
        }

        print(targets.Count);
        // Reaching the destination and stopping ends the charge: speed returns to normal and the
        // state becomes Dizzy.
        if (!agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
        {
            if (!agent.hasPath || agent.velocity.sqrMagnitude == 0f)
            {
                dizzy = true;
                animator.SetInteger("AnimNum", 2); // start dizzy animation
                agent.speed = speed;
                state = AIState.Dizzy;
            }
        }
    }

	private void Dizzying()
	{
		if (dizzy == true)
		{
			dizzy = false;
			StartCoroutine(WaitAndChase());
		}
	}

	/// <summary>
	/// After waitTime seconds restores speed and avoidance, drops inactive targets, collected first
	/// because a list cannot change during its foreach, and resumes patrol.
	/// </summary>
	IEnumerator WaitAndChase()
	{
		yield return new WaitForSeconds(waitTime);
		animator.SetInteger("AnimNum", 0);
        agent.speed = speed;
        agent.obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        dizzy = false;

        List<GameObject> removeTargets = new List<GameObject>();
        foreach (GameObject target in targets)
        {
            if (target.activeSelf == false)
            {
                removeTargets.Add(target);
            }
        }
        foreach (GameObject target in removeTargets)
        {
            targets.Remove(target);
		}
		state = AIState.Patrol;
	}

    /// <summary>
    /// While patrolling, the first target within half the view angle whose ray first hits a Player
    /// or Toy becomes target and starts a charge as Patrolling does.
    /// </summary>
    IEnumerator CheckTargets()
    {
        checkingTargets = true;
		if (state == AIState.Patrol)
		{
			foreach (GameObject target in targets)
			{
				Vector3 heading = target.transform.position - transform.position;
				if (Vector3.Angle(heading, this.transform.forward) < (fieldOfViewAngle / 2))
				{
					if (Physics.Raycast(transform.position, heading, out RaycastHit hit, maxFovLength))
					{
						if (hit.transform.tag == "Player" || hit.transform.tag == "Toy")
						{
							Debug.DrawLine(transform.position, hit.point, Color.red, 5);
							this.target = target;
                            animator.SetInteger("AnimNum", 1);
							Vector3 attackDir = ((target.transform.position - transform.position).normalized);
							if (Physics.Raycast(transform.position, attackDir, out RaycastHit hit2, maxFovLength))
							{
								Debug.DrawLine(transform.position, hit2.point + attackDir * 20, Color.red);
								agent.SetDestination(hit2.point + attackDir * 20);
							}
							else
							{
								Debug.DrawLine(transform.position, transform.position + attackDir * 40, Color.red, 2);
								agent.SetDestination(transform.position + attackDir * 20);
							}
							agent.speed = speed * attackMultiplier;
							agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
							state = AIState.Attack;
							break;
						}
					}
				}
			}
		}
		yield return new WaitForSeconds(0.2f);
		checkingTargets = false;
		// Starting a fresh coroutine chains one scan per 0.2 seconds until Death's
		// StopAllCoroutines ends it.
		StartCoroutine(CheckTargets());
	}

	/// <summary>
	/// Destroy takes effect at the end of the current frame.
	/// </summary>
	public void Death()
	{
		StopAllCoroutines();
		animator.SetTrigger("Death");
		Destroy(gameObject);
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(homeCenter, 1);
        Gizmos.DrawWireSphere(homeCell.transform.position + patrolOffset, patrolRange);
        Gizmos.DrawSphere(new Vector3(patrolPoint.x, transform.position.y, patrolPoint.y), 1);

        Vector3 fovLine1 = Quaternion.AngleAxis(fieldOfViewAngle / 2, transform.up) * transform.forward * maxFovLength;
		Vector3 fovLine2 = Quaternion.AngleAxis(-fieldOfViewAngle / 2, transform.up) * transform.forward * maxFovLength;
		Gizmos.color = Color.blue;
		Gizmos.DrawRay(transform.position, fovLine1);
		Gizmos.DrawRay(transform.position, fovLine2);
	}
}
