/*
 * Moves and turns a camera once per physics step to follow a target, using one of five styles
 * picked in the inspector. Start finds the target's MovePosController and, if the target has a
 * Player component, gives it this Camera. FixedUpdate builds a goal position from the offset and
 * the target's Rigidbody position and rotation. The smoothing styles share the velocity and
 * rotSpeed state across steps. SetCameraViewports splits the screen for two players.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CamController : MonoBehaviour
{
    public enum CameraOptions
    {
        FollowCurve = 0, FollowStatic, FollowSmooth, LookAt, FollowCollision
    }

    public enum UpdateType
    {
        Update,
        FixedUpdate,
        InterpolatedFixed
    }

    public Transform target;

    /// <summary>
    /// Angular velocity that Mathf.SmoothDampAngle carries from one step to the next; FollowCurve
    /// and FollowSmooth both use it.
    /// </summary>
    float rotSpeed;

    public float smoothSpeed;

    public Vector3 offset;

    private MovePosController playerController;

    /// <summary>
    /// Set in FixedUpdate and read by CollisionCheck, so it must be filled in before CollisionCheck
    /// runs.
    /// </summary>
    Vector3 desiredPosition = Vector3.zero;
    Vector3 camPosition = Vector3.zero;

    //Smoothdamp velocity
    Vector3 velocity = Vector3.zero;
    //Cameracollision
    private Camera cam;
    /// <summary>
    /// Layers tested by the FollowCollision linecast; hits on objects tagged "Toy" are ignored.
    /// </summary>
    public LayerMask CamOcclusion;

    /// <summary>
    /// How far the camera is moved out from a hit surface, along the surface normal.
    /// </summary>
    public float wallPush = 1f;

    public CameraOptions CameraStyle;

    public UpdateType updateType = UpdateType.InterpolatedFixed;

    public int targetFrameRate = 60;
    public float fixedDeltaTime = 0.025f;

    private void Awake()
    {
        cam = GetComponent<Camera>();
    }

    // Start is called before the first frame update
    void Start()
    {
        if(target != null)
        {
            playerController = target.GetComponent<MovePosController>();
            if (target.GetComponent<Player>())
            {
                target.GetComponent<Player>().playerCamera = GetComponent<Camera>();
            }

        }
    }

    void FixedUpdate()
    {
        if(target != null)
        {
            // Determine which timestep the camera script should use
            bool useFixed = updateType == UpdateType.InterpolatedFixed;
            // Only InterpolatedFixed turns interpolation on; Update and FixedUpdate both turn it
            // off, and the camera still moves here either way. This GameObject needs an
            // InterpolatedTransform.
            GetComponent<InterpolatedTransform>().enabled = useFixed;

            switch (CameraStyle)
            {
                case CameraOptions.FollowCurve:
                    // Only x and z of the offset are turned by the target's rotation, so the
                    // height stays offset.y when the target tilts. With offset (0,2,-5) and the
                    // target turned 90 degrees about y, this gives (-5,2,0).
                    desiredPosition = new Vector3((target.rotation * offset).x,offset.y,(target.rotation * offset).z);
                    // The target must have a Rigidbody.
                    desiredPosition += target.GetComponent<Rigidbody>().position;
                    transform.position = desiredPosition;
                    
                    // The camera keeps its own roll only while the target's roll is between 60 and
                    // 300 degrees; otherwise roll goes back to 0. Both branches smooth yaw the
                    // same way. The smooth time is Time.deltaTime * smoothSpeed, so a 0.02 s step
                    // with smoothSpeed 5 gives 0.1 s.
                    if (target.transform.rotation.eulerAngles.z > 60 && target.transform.rotation.eulerAngles.z < 300)
                    {
                        float yAngle = Mathf.SmoothDampAngle(transform.eulerAngles.y, target.eulerAngles.y, ref rotSpeed, Time.deltaTime * smoothSpeed);
                        transform.rotation = Quaternion.Euler(transform.eulerAngles.x, yAngle, transform.eulerAngles.z);
                    }
                    else
                    {
                        float yAngle = Mathf.SmoothDampAngle(transform.eulerAngles.y, target.eulerAngles.y, ref rotSpeed, Time.deltaTime * smoothSpeed);
                        transform.rotation = Quaternion.Euler(transform.eulerAngles.x, yAngle, 0);

                    }
                    break;
                case CameraOptions.FollowStatic:
                    desiredPosition = offset;
                    desiredPosition += target.GetComponent<Rigidbody>().position;
                    transform.position = desiredPosition;
                    // A fixed 15 degree downward tilt, so the camera never turns with the target.
                    transform.rotation = Quaternion.Euler(15, 0, 0);
                    break;
                case CameraOptions.FollowSmooth:
                    desiredPosition = new Vector3((target.rotation * offset).x, offset.y, (target.rotation * offset).z);
                    desiredPosition += target.GetComponent<Rigidbody>().position;
                    // Eases toward the goal instead of snapping to it, using the shared velocity.
                    transform.position = Vector3.SmoothDamp(transform.position, desiredPosition, ref velocity, Time.deltaTime * smoothSpeed);

                    if (target.transform.rotation.eulerAngles.z > 60 && target.transform.rotation.eulerAngles.z < 300)
                    {
                        float yAngle = Mathf.SmoothDampAngle(transform.eulerAngles.y, target.eulerAngles.y, ref rotSpeed, Time.deltaTime * smoothSpeed);
                        transform.rotation = Quaternion.Euler(transform.eulerAngles.x, yAngle, transform.eulerAngles.z);
                    }
                    else
                    {
                        float yAngle = Mathf.SmoothDampAngle(transform.eulerAngles.y, target.eulerAngles.y, ref rotSpeed, Time.deltaTime * smoothSpeed);
                        transform.rotation = Quaternion.Euler(transform.eulerAngles.x, yAngle, 0);

                    }
                    break;
                case CameraOptions.LookAt:
                    desiredPosition = new Vector3((target.rotation * offset).x, offset.y, (target.rotation * offset).z);
                    desiredPosition += target.GetComponent<Rigidbody>().position;
                    transform.position = Vector3.SmoothDamp(transform.position, desiredPosition, ref velocity, Time.deltaTime * smoothSpeed);
                    transform.LookAt(target);
                    break;
                case CameraOptions.FollowCollision:
                    // The line cast starts 2 units above the target's origin.
                    Vector3 targetOffset = new Vector3(target.transform.position.x, target.transform.position.y + 2.0f, target.transform.position.z);

                    desiredPosition = new Vector3((target.rotation * offset).x, offset.y, (target.rotation * offset).z);
                    desiredPosition += target.GetComponent<Rigidbody>().position;

                    // CollisionCheck moves the camera first, so LookAt aims from the new position.
                    CollisionCheck(ref targetOffset);
                    transform.LookAt(target);
                    break;
            }
        }
    }

    public void SetPlayerController(MovePosController pc)
    {
        playerController = pc;
    }

    void CollisionCheck(ref Vector3 targetOffset)
    {
        RaycastHit hit = new RaycastHit();
        // The line runs from above the target to the goal. The first non-Toy hit on the chosen
        // layers pulls the camera in. For a hit at point p with normal n and wallPush 1, the new
        // goal is p + n.
        if (Physics.Linecast(targetOffset, desiredPosition, out hit, CamOcclusion) && hit.transform.tag != "Toy") {
            Vector3 backPos = hit.normal * wallPush;
            Vector3 push = hit.point + backPos;
            Debug.DrawLine(targetOffset, transform.position);
            transform.position = Vector3.SmoothDamp(transform.position, push, ref velocity, Time.deltaTime * smoothSpeed);
        }
        else
        {
            transform.position = Vector3.SmoothDamp(transform.position, desiredPosition, ref velocity, Time.deltaTime * smoothSpeed);
        }
    }

    public void SetCameraViewports(int playerCount)
    {
        // Reads the index from the target's MovePosController, not from the cached one, so the
        // target must be set.
        int playerIndex = (int)target.GetComponent<MovePosController>().playerIndex;

        Rect camRect = cam.rect;

        // Only two players change the rect: index 0 gets the top half and index 1 the bottom half.
        // Any other count or index keeps the current rect.
        if (playerCount == 2)
        {
            switch (playerIndex)
            {
                case 0:
                    camRect = new Rect(0, 0.5f, 1, 0.5f);
                    break;
                case 1:
                    camRect = new Rect(0, 0, 1, 0.5f);
                    break;
            }
        }
        
        cam.rect = camRect;
    }
}
