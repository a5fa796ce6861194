/*
 * Lets toys of one player lift and carry an item once their summed strength reaches its heft. A
 * toy touching the trigger joins positionToys and walks to a point on the item's base; Update
 * moves one arrived toy per frame into toys, adds its strength to lift, and either starts the
 * carry (animation 3, isCarried) or leaves the group straining (animation 2). While carried, the
 * rotating child tilts toward the ground normal and, in networked play, positions are sent.
 * RemoveToy, ClearToysAndLift and DefendItem take toys out, and CheckLiftAmount drops the item
 * once lift falls below heft.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AI;

public class Item : MonoBehaviour
{
    public GameObject carryIndicator;
	private Camera playerCam;

    public Sprite menuImage;

    public int value;

    [Header("Resources")]
    [Range(0, 50)]
    public int common;
    [Range(0, 50)]
    public int uncommon;
    [Range(0, 50)]
    public int rare;

    public int heft;

    /// <summary>
    /// Toys that reached their point; only these count in lift. positionToys holds toys still
    /// walking.
    /// </summary>
    public List<GameObject> toys = new List<GameObject>();
    public List<GameObject> positionToys = new List<GameObject>();

    public bool itemIsSet;

    private List<GameObject> removeList = new List<GameObject>();
    /// <summary>
    /// Sum of strengths added on arrival, shown in liftTextObject and compared with heft.
    /// </summary>
    private int lift;
    private int carriers;
    public TextMeshProUGUI liftTextObject;
    public TextMeshProUGUI heftTextObject;
    public float maxRayDist = 10f;

    private int offsetX;
    private int offsetZ;

    private int tempStrength;

    public float slopeRotChangeSpeed = 10;

    private float posX;
    private float posY;
    private float posZ;

    private int playerIndex;

    public bool isCarried;
    private NavMeshAgent agent;
    public GameObject rotatingObject;
    public Vector3 originOffset;
    /// <summary>
    /// Its path holds the last position sent or received for this item.
    /// </summary>
    public MinionData itemData;

    private FMOD.Studio.EventInstance LiftingSounds;
    private FMOD.Studio.EventInstance CarryingSounds;

    private void Start()
    {
        heftTextObject.text = heft.ToString();
        agent = GetComponent<NavMeshAgent>();
        CarryingSounds = FMODUnity.RuntimeManager.CreateInstance("event:/MinionSounds/ItemCarryingSounds/CarryingSounds");
        LiftingSounds = FMODUnity.RuntimeManager.CreateInstance("event:/MinionSounds/ItemCarryingSounds/LiftingSounds");
    }

    /* 1 = lower left
	 * 2 = lower right
	 * 3 = upper right
	 * 4 = upper left
	 **/
    public Vector3[] GetColliderVertexPositions(GameObject obj)
    {
        // Each point lies on the bottom face, slid randomly along one edge: -x, -z, +x, +z in
        // order. The 0.5 halves the size, so with size.z 2, Random.Range(0, 4) gives a local z
        // from -1 to +1.
        Vector3[] vertices = new Vector3[4];

        BoxCollider col = obj.GetComponent<BoxCollider>();
        var vert1 = col.center + new Vector3(-col.size.x, -col.size.y, -col.size.z + UnityEngine.Random.Range(0, col.size.z *2)) * 0.5f;
        var vert2 = col.center + new Vector3(col.size.x - UnityEngine.Random.Range(0, col.size.x * 2), -col.size.y, -col.size.z) * 0.5f;
        var vert3 = col.center + new Vector3(col.size.x, -col.size.y, col.size.z - UnityEngine.Random.Range(0, col.size.z * 2)) * 0.5f;
        var vert4 = col.center + new Vector3(-col.size.x + UnityEngine.Random.Range(0, col.size.x * 2), -col.size.y, col.size.z) * 0.5f;

        vertices[0] = obj.transform.TransformPoint(vert1);
        vertices[1] = obj.transform.TransformPoint(vert2);
        vertices[2] = obj.transform.TransformPoint(vert3);
        vertices[3] = obj.transform.TransformPoint(vert4);

        return vertices;
    }

    /// <summary>
    /// Storing the received position in itemData.path keeps Update from sending it back until the
    /// item drifts 2 units from it.
    /// </summary>
    public void ReceiveMovement(Vector3 path)
    {
        transform.position = path;
        itemData.path = path;
    }

    private void Update()
    {
        // A carried item sends its position only after moving at least 2 units from the last sent
        // or received one, which then becomes the new reference.
        if (WorldManager.Instance.IsNetworking())
        {
            if (agent.enabled && itemData != null)
            {
                if (agent.remainingDistance >= agent.stoppingDistance && isCarried)
                {
                    if ((transform.position - itemData.path).magnitude >= 2)
                    {
                        itemData.path = transform.position;
                        MinionBundle bundle = new MinionBundle(WorldManager.Instance.GetGameID(), -1);
                        bundle.AddMinion(itemData.minionID, itemData.minionType, itemData.path);
                        WorldManager.Instance.SendMinionBundle(bundle);
                    }
                }
            }
        }
        // Sets the indicator parent's world rotation to identity every frame, so it does not
        // follow the item's tilt.
        carryIndicator.transform.parent.rotation = Quaternion.Euler(Vector3.zero);

        // Only the first arrived toy is handled per frame; the break after Remove also stops the
        // foreach from continuing over a changed list.
        foreach (GameObject toy in positionToys)
        {
            var agent = toy.GetComponent<NavMeshAgent>();
            if(agent.enabled && !agent.pathPending && agent.remainingDistance <= agent.stoppingDistance)
            {
                toys.Add(toy);

                // Camera and index always come from toys[0]; indices 0 to 3 put the indicator on
                // layers 20 to 23, any other leaves the layer unchanged.
                playerCam = toys[0].GetComponent<Soldier>().player.GetComponent<MovePosController>().cam;

                playerIndex = (int)toys[0].GetComponent<Soldier>().player.GetComponent<MovePosController>().playerIndex;
				switch (playerIndex)
				{
					case 0:
                        carryIndicator.transform.parent.gameObject.layer = 20;
                        Debug.Log("Setting layer to 20");
                        break;
					case 1:
						carryIndicator.transform.parent.gameObject.layer = 21;
                        break;
					case 2:
						carryIndicator.transform.parent.gameObject.layer = 22;
                        break;
					case 3:
						carryIndicator.transform.parent.gameObject.layer = 23;
                        break;
				}

                lift += toy.GetComponent<Soldier>().strength;
				liftTextObject.text = lift.ToString();
				// Example: heft 5, toys of strength 2 arriving in turn: at lift 4 both strain; the
				// third makes 6 >= 5, so every toy in toys switches to animation 3, loses its
				// collider and the item counts as carried.
				if (lift >= heft)
                {
                    carriers = 0;

                    foreach (GameObject t in toys)
                    {
                        t.GetComponent<Soldier>().StopAllCoroutines();
                        t.GetComponentInChildren<Animator>().SetInteger("AnimNumber", 3);
                        t.gameObject.GetComponent<Collider>().enabled = false;
					}
                    isCarried = true;
                    SoundHandler.Instance.ModifyLiftingSounds(LiftingSounds, positionToys, lift, heft);
                    SoundHandler.Instance.CarryingSoundsStart(toys, this, CarryingSounds);
                }
                else
                {
                    foreach (GameObject t in toys)
                    {
                        t.GetComponent<Soldier>().StopAllCoroutines();
                        t.GetComponentInChildren<Animator>().SetInteger("AnimNumber", 2);
                    }
                    SoundHandler.Instance.LiftingSoundsStart(LiftingSounds, positionToys, gameObject);
                }
				// Parenting to the rotating child makes the toy follow the item's movement and
				// tilt.
				toy.transform.SetParent(rotatingObject.transform);
                positionToys.Remove(toy);
                break;
            }
        }
        // A downward ray against the Aim layer finds the ground below, and rotation blends toward
        // one whose up axis matches the hit normal at slopeRotChangeSpeed times frame time.
        if (isCarried)
        {
            Transform itemTransform = rotatingObject.transform;
            Vector3 rayDetectionOffset = itemTransform.position;
            int aimMask = 1 << LayerMask.NameToLayer("Aim");
            if (Physics.Raycast(rayDetectionOffset + originOffset, Vector3.down, out RaycastHit hit, maxRayDist, aimMask))
            {
                Debug.DrawLine(rayDetectionOffset + originOffset, hit.point, Color.red);
                Quaternion targetRotation = Quaternion.FromToRotation(itemTransform.up, hit.normal) * itemTransform.rotation;
                itemTransform.rotation = Quaternion.Lerp(itemTransform.rotation, targetRotation, Time.deltaTime * slopeRotChangeSpeed);
            }
            SoundHandler.Instance.UpdateCarryingSoundPosition(CarryingSounds, gameObject);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Toy")
        {
            if(positionToys.Contains(other.gameObject) == false && toys.Contains(other.gameObject) == false)
            {
                // Toys in animation 4, which DefendItem sets, cannot join; with no toys yet, All
                // on an empty sequence is true, so a toy of any player may start the group.
                if (other.transform.GetComponent<Soldier>().animator.GetInteger("AnimNumber") != 4)
                {
                    // Only toys of the player whose toys already hold the item, or walk to it, may
                    // join.
                    if (toys.Concat(positionToys).All(toy => toy.GetComponent<Soldier>().player == other.gameObject.GetComponent<Soldier>().player))
                    {
                        // The toy must carry nothing, the item must not be lifted yet, and the toy
                        // must be idle or walking (animation 0 or 1).
                        if (other.gameObject.GetComponent<Soldier>().carriedItem == null && isCarried == false)
                        {
                            Animator otherAnimator = other.gameObject.GetComponentInChildren<Animator>();
                            bool isWalkingOrIdle = otherAnimator.GetInteger("AnimNumber") == 0 ||
                                                       otherAnimator.GetInteger("AnimNumber") == 1;
                            if (isWalkingOrIdle)
                            {
                                positionToys.Add(other.gameObject);

                                other.gameObject.GetComponent<Soldier>().Carry(gameObject);
                                // RemoveToy and DefendItem restore colliders and set the 0.1 agent
                                // radius back to 0.5.
                                other.gameObject.GetComponent<Collider>().enabled = false;

                                other.gameObject.GetComponent<NavMeshAgent>().radius = 0.1f;
                                other.gameObject.GetComponent<NavMeshAgent>().stoppingDistance = GetComponent<BoxCollider>().bounds.extents.x / 2;
                                other.gameObject.GetComponent<NavMeshAgent>().isStopped = false;

                                //Set pos from 0 - 3 cyclically
                                int positionIndex = 0;
                                // The count includes this toy, so the first four get points 0 to 3
                                // in order (third toy: 3 - 1 = 2); later toys get a random index,
                                // as Random.Range(0, 4) excludes 4.
                                if (toys.Count + positionToys.Count <= 4)
                                {
                                    positionIndex = toys.Count + positionToys.Count - 1;
                                }
                                else
                                {
                                    positionIndex = UnityEngine.Random.Range(0, 4);
                                }
                                // Each call draws new random offsets, so toys sent to one index
                                // still get different points.
                                other.gameObject.GetComponent<NavMeshAgent>().SetDestination(GetColliderVertexPositions(gameObject)[positionIndex]);
                            }
                        }
                    }
                }
                // A toy of another player touching an item that already has toys makes the group
                // let go and defend.
                if (toys.Count > 0 && toys[0].GetComponent<Soldier>().player != other.gameObject.GetComponent<Soldier>().player)
                {
                    DefendItem();
                }
            }
        }
    }

    /// <summary>
    /// Only a toy in toys lowers lift, so strength must match what was added on arrival; the drop
    /// may end the carry through CheckLiftAmount.
    /// </summary>
    public void RemoveToy(GameObject toy, int strength)
	{
        toy.GetComponent<NavMeshAgent>().radius = 0.5f;
        if (positionToys.Contains(toy))
        {
            positionToys.Remove(toy);
            foreach(Collider col in toy.GetComponents<Collider>())
            {
                col.enabled = true;
            }
        }
        if (toys.Contains(toy))
        {
            toys.Remove(toy);
			lift -= strength;
			liftTextObject.text = lift.ToString();
            CheckLiftAmount();
            foreach (Collider col in toy.GetComponents<Collider>())
            {
                col.enabled = true;
            }
        }
        SoundHandler.Instance.ModifyLiftingSounds(LiftingSounds, positionToys, lift, heft);
    }

    /// <summary>
    /// Releases every toy by calling Carry with the toy itself, sets it idle and empties both
    /// lists; colliders, parents and agents are left unchanged here.
    /// </summary>
    public void ClearToysAndLift()
    {
        foreach (GameObject toy in toys)
        {
            toy.GetComponent<Soldier>().Carry(toy);
            toy.GetComponentInChildren<Animator>().SetInteger("AnimNumber", 0);
        }
        foreach (GameObject toy in positionToys)
        {
            toy.GetComponent<Soldier>().Carry(toy);
            toy.GetComponentInChildren<Animator>().SetInteger("AnimNumber", 0);
        }
        positionToys.Clear();
        toys.Clear();
        lift = 0;
        liftTextObject.text = lift.ToString();

        CheckLiftAmount();
    }

    /// <summary>
    /// Each toy is unparented, gets colliders and its agent back and enters animation 4, which also
    /// bars it from rejoining; lift resets and the carry stops.
    /// </summary>
    public void DefendItem()
    {
        foreach (GameObject toy in toys)
        {
            toy.GetComponent<Soldier>().Carry(toy);
            foreach(Collider col in toy.GetComponents<Collider>())
            {
                col.enabled = true;
            }
            toy.transform.parent = null;

            toy.GetComponent<NavMeshAgent>().enabled = true;
            toy.GetComponent<NavMeshAgent>().radius = 0.5f;
            toy.GetComponent<NavMeshAgent>().stoppingDistance = 1f;

            toy.GetComponentInChildren<Animator>().SetInteger("AnimNumber", 4);
        }
        foreach(GameObject toy in positionToys)
		{
			toy.GetComponent<Soldier>().Carry(toy);
			foreach (Collider col in toy.GetComponents<Collider>())
			{
				col.enabled = true;
			}
			toy.transform.parent = null;

			toy.GetComponent<NavMeshAgent>().enabled = true;

			toy.GetComponentInChildren<Animator>().SetInteger("AnimNumber", 4);
		}
        positionToys.Clear();
        toys.Clear();
        lift = 0;
        liftTextObject.text = lift.ToString();

        CheckLiftAmount();
    }

    /// <summary>
    /// Only a carried item changes state: below heft, remaining toys strain again, the item's agent
    /// stops and carry sound ends; lifting sounds update in every case.
    /// </summary>
    private void CheckLiftAmount()
    {
        if (lift < heft)
        {
            if (isCarried)
            {
                isCarried = false;
                foreach (GameObject toy in toys)
                {
                    toy.GetComponentInChildren<Animator>().SetInteger("AnimNumber", 2);
                }
                GetComponent<NavMeshAgent>().isStopped = true;
                SoundHandler.Instance.CarryingSoundsStop(CarryingSounds);
            }
        }
        SoundHandler.Instance.ModifyLiftingSounds(LiftingSounds, positionToys, lift, heft);
    }

    /// <summary>
    /// Once no toy is walking and every toy shows animation 3, the item heads for the first toy's
    /// player's base objective; toys must then be non-empty, as toys[0] is read.
    /// </summary>
    public void AddCarrier()
    {
        carriers++;

        if (positionToys.Count == 0)
        {
			bool carrierReady = toys.All((toy) =>
			{
                return toy.GetComponentInChildren<Animator>().GetInteger("AnimNumber") == 3;
			});
            if (carrierReady)
            {
                agent.isStopped = false;
                agent.SetDestination(toys[0].GetComponent<Soldier>().player.GetComponent<Player>().playerBase.GetComponent<PlayerBase>().ItemObjective.transform.position);
            }
        }
    }

    public int GetPlayerIndex()
    {
        return playerIndex;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        foreach (GameObject toy in positionToys)
        {
            Gizmos.DrawSphere(toy.GetComponent<NavMeshAgent>().destination, 0.5f);
        }
    }
}
