/*
 * Moves an AI block toward a location passed to MoveTo, easing in over short distances and jumping
 * over long ones, and reports its current position as a roaming-location JSON message. Update
 * reads the destination and reached flag that MoveTo sets.
 */
using UnityEngine;

public class AIController : MonoBehaviour
{
    public int BlockId;
    public float RotationSpeed = 120f;
    public float MovementSpeed = 15f;

    private bool reached = true;
    private AIRoamingLocation destination;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!reached)
        {
            float movement = MovementSpeed * Time.deltaTime;

            float distance = Vector3.Distance(transform.position, destination.Position);

            if (distance < 10f)
            { 
                // Within 10 units, speed gets a boost of one tenth of the distance beyond
                // MovementSpeed/10. With the default 15 and a distance of 6.5, the step of 15*dt
                // is multiplied by 1.5.
                if (distance > MovementSpeed/10)
                {
                    movement = movement * ( 1 + (distance-MovementSpeed/10)/10);
                }

                transform.position = Vector3.MoveTowards(transform.position, destination.Position, movement);

            }
            else
            {
                transform.position = destination.Position;
            }

            // AI does not rotate
        }
    }

    public void MoveTo(AIRoamingLocation location)
    {
        destination = location;
        reached = false;
    }

    public AIRoamingLocation GetLocation()
    {
        return new AIRoamingLocation(BlockId, transform.position);
    }

    public string GetJsonMessage()
    {
        return GetLocation().GetJson();
    }
}
