/*
 * Steers a minion with a NavMeshAgent and, while networking, reports its locally chosen
 * destination through WorldManager. SetData supplies the shared MinionData that Update reports.
 * MoveMinion handles movement commanded from elsewhere and sets active, which stops Update from
 * reporting.
 */
using UnityEngine;
using UnityEngine.AI;

public class MinionController : MonoBehaviour
{
    //Pathfinding
    public Vector3 path;

    private float moveSpeed = 10f;
    private float turnSpeed = 300f;

    private MinionData minionData;

    private RaycastHit hit;
    private Vector3 target;
    private Vector3 avoidPosition;

    private NavMeshAgent agent;

    private Vector3 oldPathEnd = new Vector3(0, 0, 0);
    private WorldManager wm;
    private bool active;
    private bool arrived;
    void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        wm = WorldManager.Instance;

    }

    public void SetData(MinionData data)
    {
        minionData = data;


        wm.AddMinionForUpdate(data);
    }

    private void Update()
    {

        if (wm.IsNetworking())
        {
            if (agent.enabled)
            {
                if (minionData != null && !active)
                {
                    // distance compares the agent's goal with the last reported path; distance2
                    // compares it with the path reported before that.
                    Vector3 distance = agent.destination - minionData.path;
                    Vector3 distance2 = agent.destination - oldPathEnd;

                    // A new destination is reported on two consecutive frames. The first frame
                    // sets path to it. The second still sees distance2 above 3 and shifts
                    // oldPathEnd, after which both distances are zero.
                    if (distance.magnitude > 3.5 || distance2.magnitude > 3f)
                    {
                        oldPathEnd = minionData.path;
                        Debug.DrawLine(agent.destination, minionData.path, Color.red, 1);

                        minionData.path = agent.destination;


                        wm.AddMinionForUpdate(minionData);

                        arrived = false;
                    }else
                    {
                        if (arrived == false)
                        {
                            // Arrival is latched once the agent is within its stopping distance.
                            if (agent.remainingDistance <= agent.stoppingDistance)
                            {
                                arrived = true;
                            }
                        }else
                        {
                            // After arriving, a minion more than 2 units from its goal with zero
                            // velocity is treated as stuck. Its goal becomes its current spot, and
                            // that is reported.
                            if ((transform.position - agent.destination).magnitude > 2)
                            {
                                if (agent.velocity.sqrMagnitude == 0f)
                                {
                                    minionData.path = transform.position;
                                    agent.destination = minionData.path;
                                    wm.AddMinionForUpdate(minionData);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    //Pathfinding
    public void MoveMinion(Vector3 path)
    {
        active = true;
        this.path = path;

        agent.enabled = true;
        //If agent is already stopped move boy a bit to not confuse navmesh engine
        if (agent.isStopped)
        {
            // If the stopped agent is within 4 units, it is warped onto the target before the
            // destination is set.
            if ((transform.position - path).magnitude < 4)
            {
                agent.Warp(path);
                agent.SetDestination(path);
            }else
            {
                agent.SetDestination(path);
                GetComponentInChildren<Animator>().SetBool("isFollowing", true);
            }
        }
        else
        {
            agent.SetDestination(path);
        }
    }
}
