/*
 * Drives a block either from local keyboard axes or by easing toward the last PlayerLocation given
 * to MoveTo, and packs its transform into a PlayerMovement JSON message for a game id. Local
 * blocks turn around Y, move along their own forward axis and wrap across the play area. Other
 * blocks chase position and yaw until both are close enough to stop.
 */
using UnityEngine;

public class BlockController : MonoBehaviour
{
    public int BlockId;
    public bool PlayerController;
    public float RotationSpeed = 120f;
    public float MovementSpeed = 15f;

    private bool reached = true;
    private PlayerLocation destination;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerController)
        {
            float rotation = Input.GetAxis("Horizontal") * RotationSpeed * Time.deltaTime;
            float forwardMovement = Input.GetAxis("Vertical") * MovementSpeed * Time.deltaTime;

            transform.Rotate(0f, rotation, 0f);
            transform.Translate(0, 0, forwardMovement);

            // Past ±22 on x or ±12 on z the coordinate is negated, which moves the block to the
            // opposite edge.
            if (transform.position.x > 22f || transform.position.x < -22f)
            {
                transform.position = new Vector3(-transform.position.x, transform.position.y, transform.position.z);
            }
            if (transform.position.z > 12f || transform.position.z < -12f)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, -transform.position.z);
            }
        }
        else
        {
            if (!reached)
            {
                float movement = MovementSpeed * Time.deltaTime;

                float distance = Vector3.Distance(transform.position, destination.Position);

                if (distance < 10f)
                { 
                    if (distance > MovementSpeed/10)
                    {
                        movement = movement * ( 1 + (distance-MovementSpeed/10)/10);
                    }

                    transform.position = Vector3.MoveTowards(transform.position, destination.Position, movement);

                }
                else
                {
                    // At 10 units or more away, the block jumps straight to the destination
                    // instead of gliding.
                    transform.position = destination.Position;
                }

                // DeltaAngle gives the signed shortest turn in degrees, so going from 350 to 10
                // reads as 20.
                float deltaAngle = Mathf.DeltaAngle(transform.eulerAngles.y, destination.Rotation.y);
                float rotation = RotationSpeed * Time.deltaTime;

                // Only positive differences get the boost. With RotationSpeed 120 and deltaAngle
                // 52, the step of 120*dt grows by 1 + 40/10 = 5 times.
                if (deltaAngle > RotationSpeed/10)
                {
                    rotation = rotation * (1 + (deltaAngle - RotationSpeed/10)/10);
                }
                transform.rotation = Quaternion.RotateTowards(transform.rotation, destination.Quaternion, rotation);

                // Yaw must be within 1 degree and position within 0.01 units before Update stops
                // chasing.
                if (Mathf.Abs(deltaAngle) < 1f && Vector3.Distance(transform.position, destination.Position) < 0.01f)
                {
                    reached = true;
                }
            }
        }
    }

    public void MoveTo(PlayerLocation location)
    {
        destination = location;
        reached = false;
    }

    public PlayerMovement GetLocation(int gameID)
    {
        PlayerMovement m = new PlayerMovement(gameID, BlockId);
        m.AddMovementData(new TransformData(transform));

        return m;
    }

    public string GetJsonMessage(int gameID)
    {
        return GetLocation(gameID).GetJson();
    }
}
