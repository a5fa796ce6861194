/*
 * Drives one player's cart and the aim reticle it uses to command pooled minions. Update reads
 * XInput gamepad or keyboard input into forwardInput and turnInput, or, for a remote player, eases
 * the transform toward the PlayerLocation last passed to MoveTo. FixedUpdate then runs Turn before
 * Move, which read those inputs and the persistent signed actualSpeed to rotate the body, tilt the
 * child car model into drifts and set the Rigidbody velocity. LateUpdate moves a downward
 * Projector that marks where SpawnToy sends new minions and where CallToys makes nearby own
 * minions follow. The Boost coroutine temporarily scales maxSpeed and turnspeed and restores them
 * from values captured in Awake, and an open toy factory menu suspends input, driving and
 * spawning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using XInputDotNetPure;

/// <summary>
/// Expects a Rigidbody, a Collider and a Player component on the same object, since Start fetches
/// them with GetComponent, plus an Animator on a child.
/// </summary>
public class MovePosController : MonoBehaviour
{
    //Units
    #region Variables
    #region Script references
    private Player scrPlayer;
    /// <summary>
    /// Last minion taken from a pool by SpawnToy and returned by it; when a call spawns nothing,
    /// the previous value is returned, which is null before the first spawn.
    /// </summary>
    private GameObject spawnedToy;
    private Soldier spawnedToyScript;
    #endregion

    #region GameobjectReferences
    private Rigidbody rb;
    public GameObject carGameObject;
    /// <summary>
    /// Local rotation of the child car model captured in Start; drifts lean the model relative to
    /// it, and outside a drift Turn eases the model back to it.
    /// </summary>
    private Quaternion carStartRot;
    [Header("Speed variables")]
    public float maxSpeed;
    [Tooltip("The speed the car goes into the driftAngle")] public float driftStepSpeed = 100f;
    /// <summary>
    /// Captured in Awake so Boost and StopBoosting can restore maxSpeed after multiplying it.
    /// </summary>
    private float originalMaxSpeed;
    /// <summary>
    /// Cleared when Boost starts and set again only after the post-boost cooldown, so a new boost
    /// cannot start during a boost or its cooldown.
    /// </summary>
    private bool canBoost = true;
    /// <summary>
    /// Compared with WorldManager's client ID to decide whether this instance takes local button,
    /// key and mouse actions; stays -1 until SetPlayerID is called.
    /// </summary>
    [Header("Network movement"), SerializeField] private int playerId = -1;
    //Car rotation
    private float originalTurnSpeed;
    /// <summary>
    /// Handle that StopBoosting uses to cancel a running Boost; Boost clears it itself when its
    /// boosted phase ends, before the cooldown starts.
    /// </summary>
    private Coroutine boostCoroutine;
    /// <summary>
    /// The drift threshold is maxSpeed times this value, so with maxSpeed 20 and 0.5 a drift needs
    /// a speed above 10.
    /// </summary>
    [Tooltip("Minimum speed required for a drift (0 at any time, 1 at max speed)"), Range(0, 1)] public float relativeDriftSpeedLimit;
    /// <summary>
    /// Added to actualSpeed once per physics step while accelerating, not scaled by time.
    /// </summary>
    public float accelSpeed;
    /// <summary>
    /// Taken off actualSpeed once per physics step while coasting, so the car stops without
    /// crossing zero.
    /// </summary>
    public float deaccelSpeed;
    #endregion

    #region BoostVariables
    [Space]
    [Header("Boost variables")]
    [SerializeField] private float boostMultiplier;
    /// <summary>
    /// During a boost actualSpeed is clamped between maxSpeed times this and maxSpeed; with a
    /// boosted maxSpeed of 30 and 0.5 it stays between 15 and 30.
    /// </summary>
    [SerializeField, Tooltip("The cap for slowest boost speed when braking mid-boost. NOTE BOOSTMULTIPLIER"), Range(0.0f, 2.0f)] private float minBoostMultiplier;
    /// <summary>
    /// Enabled again when the cooldown after a boost ends.
    /// </summary>
    [SerializeField] private flashScript[] flashScripts;
    [SerializeField] private float boostDuration;
    [SerializeField] private float postBoostCooldown;
    /// <summary>
    /// Multiplies turnspeed during a boost; the 0 to 1 range means boosting can only slow turning.
    /// </summary>
    [SerializeField, Range(0, 1)] float boostTurnSpeedMultiplier;
    /// <summary>
    /// Signed speed kept across physics steps, positive forward; Move multiplies it by
    /// fixedDeltaTime to get the velocity, so 1000 at a 0.02 step gives 20 units per second.
    /// </summary>
    float actualSpeed;
    #endregion

    [Space]
    [Header("Other Variables")]
    [SerializeField] private bool carlikeBehaviour;
    [SerializeField] private bool rotateInPlace;
    /// <summary>
    /// Largest yaw, in degrees, that a drift leans the car model away from its start rotation.
    /// </summary>
    [SerializeField, Range(0f, 360f)] private float maxDriftAngle;
    public float driftTurnSpeed;
    /// <summary>
    /// turnInput from the previous drift step, 0 outside drifts; a sign change against turnInput
    /// means the player steered the other way mid-drift.
    /// </summary>
    private float lastDriftDir;
    public float turnspeed;

    //Aiming variables
    #region Aiming vaariables
    public PlayerIndex playerIndex;
    /// <summary>
    /// prevState is copied from state before each new read, so a check for Pressed now and Released
    /// before fires once per button press.
    /// </summary>
    GamePadState state;
    GamePadState prevState;
    float forwardInput;
    float turnInput;
    float aimVerticalInput;
    float aimHorizontalInput;
    Quaternion targetRotation;
    //Calculating velocity of the cart
    Vector3 movement;

    //Ground check variables
    float groundDistance;
    float colliderXBounds;
    /// <summary>
    /// Recomputed with two raycasts on every read.
    /// </summary>
    public bool isGrounded
    {
        get { return isPlayerGrounded(); }
    }
    //check the ground under the player
    Vector3 xOffset;
    public Camera cam;
    float callTimer;
    /// <summary>
    /// Kept between calls; when the aim raycast misses, CallToys loops over the colliders found at
    /// the last hit.
    /// </summary>
    Collider[] hitColliders;
    Ray ray;
    RaycastHit hit;
    public GameObject aimObject;
    /// <summary>
    /// Its orthographicSize doubles as the radius that CallToys searches.
    /// </summary>
    Projector aim;
    public float aimSpeed;
    /// <summary>
    /// Size the projector returns to when the call button is released.
    /// </summary>
    [SerializeField] private float aimStartSize;
    /// <summary>
    /// Spawn point relative to the player; x and z follow the player's rotation, y is added to the
    /// player's height unrotated.
    /// </summary>
    public Vector3 spawnOffset;
    /// <summary>
    /// Index into the player's troop counts and into the three pool tags in SpawnToy.
    /// </summary>
    int currentToy;
    public Animator troopSelectorAnim;
    public bool inToyFactory;
    PlayerBase HomeBase;
    public GameObject tfMenu;
    #endregion
    #endregion

    #region NetworkVariables
    /// <summary>
    /// True for a locally driven cart; when false, Update moves the cart toward the destination set
    /// by MoveTo instead of reading input.
    /// </summary>
    public bool PlayerController = true;
    public float NonPlayerTurnSpeed = 120;
    public float NonPlayerMoveSpeed = 15;
    [HideInInspector]
    public Vector3 lastSentPos;
    [HideInInspector]
    public Quaternion lastSentRot;
    /// <summary>
    /// False from MoveTo until the cart is within 1 degree and 0.01 units of the destination.
    /// </summary>
    bool reached = true;
    PlayerLocation destination;
    #endregion
    /// <summary>
    /// Read once when the component is created.
    /// </summary>
    private readonly bool gamePadEnabled = XEnviroment.GamePadSupported;
    public bool usingGamePad;
    /// <summary>
    /// Speed range over which a drift grows from nothing to maxDriftAngle, the divisor for
    /// driftRatio in Turn.
    /// </summary>
    float driftMaxDiff;

    //Animations
    public Animator playerAnim;
    public bool isDrifting { get; private set; }
    /// <summary>
    /// True for the boosted phase only; Move then uses the boost speed rules instead of normal
    /// acceleration.
    /// </summary>
    public bool isBoosting { get; private set; }
    void OnValidate()
    {
        // This is the divisor for driftRatio in Turn. It is recomputed here so inspector edits
        // take effect, and again in Awake before boosting can scale maxSpeed. For example,
        // maxSpeed 20 and a limit of 0.5 give 10.
        driftMaxDiff = maxSpeed - maxSpeed * relativeDriftSpeedLimit;
    }
    /// <summary>
    /// Must run before any boost so originalMaxSpeed and originalTurnSpeed hold unboosted values.
    /// </summary>
    void Awake()
    {
        driftMaxDiff = maxSpeed - maxSpeed * relativeDriftSpeedLimit;
        originalMaxSpeed = maxSpeed;
        originalTurnSpeed = turnspeed;
    }
    /// <summary>
    /// Builds the minion pools, caches components and places the aim 20 units above the player.
    /// </summary>
    void Start()
    {
        playerAnim = GetComponentInChildren<Animator>(); //Grab a reference to the animator component on the child gameobject

        #region Minions
        // One queue per pool tag; Dictionary.Add throws if two pools share a tag.
        minionPoolDictionary = new Dictionary<string, Queue<GameObject>>();
        foreach (Pool pool in minionPools)
        {
            Queue<GameObject> minionPool = new Queue<GameObject>();
            // Each pool gets its own holder object, named from the player index and the tag.
            GameObject minionsHolderObject = new GameObject();
            minionsHolderObject.name = "Player" + playerIndex.ToString() + " minions(" + pool.tag + ")";

            for (int i = 0; i < pool.size; i++)
            {
                GameObject minion = Instantiate(pool.prefab);
                // Instances wait inactive until SpawnToy or SpawnEnemyMinion activates them.
                minion.SetActive(false);
                minion.transform.parent = minionsHolderObject.transform;
                minionPool.Enqueue(minion);
            }
            minionPoolDictionary.Add(pool.tag, minionPool);
        }
        #endregion
        #region Other
        carStartRot = carGameObject.transform.localRotation;
        scrPlayer = GetComponent<Player>();
        Cursor.visible = false;
        aim = aimObject.GetComponent<Projector>();
        // LateUpdate keeps the aim at this height of 20 above the player on every frame.
        aim.transform.position = new Vector3(transform.position.x, transform.position.y + 20, transform.position.z);
        targetRotation = transform.rotation;
        rb = GetComponent<Rigidbody>();
        forwardInput = turnInput = 0;
        //Tells you the bounds of the collider
        groundDistance = GetComponent<Collider>().bounds.extents.y;
        colliderXBounds = GetComponent<Collider>().bounds.extents.x;
        // Built from the bounds read above; the 0.5 height is used as is in isPlayerGrounded.
        xOffset = new Vector3(colliderXBounds, .5f, 0);
        // Puts the centre of mass at the object's pivot.
        rb.centerOfMass = new Vector3(0, 0, 0);
        HomeBase = scrPlayer.playerBase.GetComponent<PlayerBase>();

        // When networking, only the instance whose playerId equals this client's ID takes
        // Camera.main; with cam null, LateUpdate uses the gamepad aim branch even without a
        // gamepad.
        if (WorldManager.Instance.IsNetworking())
        {
            if (playerId == WorldManager.Instance.GetClientID())
            {
                cam = Camera.main;
            }
        }
        #endregion
    }
    /// <summary>
    /// Reads the input device, handles the toy factory key, then drives either local input or
    /// remote interpolation.
    /// </summary>
    void Update()
    {
        prevState = state;
        // A gamepad is used when support is on and the player's index is within the connected
        // joystick count; PlayerIndex.One is 0, so it needs at least one joystick name.
        if (gamePadEnabled && (int)playerIndex <= (Input.GetJoystickNames().Length - 1))//Checking if player is using controller by runnng true in options menu
        {
            state = GamePad.GetState(playerIndex);
            usingGamePad = true;
        }
        else
        {
            // Without a gamepad the cursor is locked on every frame.
            Cursor.lockState = CursorLockMode.Locked;
            usingGamePad = false;

        }
        #region ToyFactoryCheck
        if (usingGamePad) //Check by controller
        {
            // Y toggles the menu once per press, and only while inside the own toy factory.
            if (state.Buttons.Y == ButtonState.Pressed)
            {
                if (prevState.Buttons.Y == ButtonState.Released && inToyFactory == true)
                {
                    ToyFactoryMenuFunction();
                }
            }
        }
        else //Check by keypress
        {
            // The keyboard route also requires this instance to belong to the local client.
            if (Input.GetKeyDown(KeyCode.F)  && WorldManager.Instance.GetClientID() == playerId && inToyFactory == true)
            {
                ToyFactoryMenuFunction();
            }
        }
#endregion
        // With the menu open, neither local input nor remote interpolation runs.
        if (!tfMenuOpen)
        {
            if (PlayerController)
            {
                GetInput();
            }
            else
            {
                // Within 10 units the cart moves NonPlayerMoveSpeed times deltaTime, tripled while
                // farther than NonPlayerMoveSpeed / 10; with 15 at 0.02 s that is 0.3, or 0.9
                // beyond 1.5 units. Farther than 10 it snaps to the destination.
                if (!reached)
                {
                    float newspeed = NonPlayerMoveSpeed * Time.deltaTime;
                    float dist = Vector3.Distance(transform.position, destination.Position);
                    if (dist < 10)
                    {
                        if (dist > (NonPlayerMoveSpeed / 10f))
                        {
                            newspeed *= 3;
                        }
                        transform.position = Vector3.MoveTowards(transform.position, destination.Position, newspeed);
                    }
                    else
                        transform.position = destination.Position;

                    // Signed shortest yaw difference from the current heading, between -180 and
                    // 180 degrees.
                    float angle = Mathf.DeltaAngle(transform.eulerAngles.y, destination.Rotation.y);

                    float newTurnSpeed = NonPlayerTurnSpeed * Time.deltaTime;
                    // The step grows with the angle: with 120 at 0.02 s the base is 2.4 degrees,
                    // and a 30 degree gap gives 2.4 × (1 + (30 - 12) / 10) = 6.72.
                    if (angle > NonPlayerTurnSpeed * Time.deltaTime)
                    {
                        newTurnSpeed *= (1 + ((angle - NonPlayerTurnSpeed / 10) / 10));
                    }
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, destination.Quaternion, newTurnSpeed);
                    // Once close enough, interpolation stops until the next MoveTo.
                    if (Mathf.Abs(angle) < 1 && Vector3.Distance(transform.position, destination.Position) < 0.01f)
                    {
                        reached = true;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Turn runs first, so it works with the actualSpeed left by the previous Move.
    /// </summary>
    void FixedUpdate()
    {
        if (!tfMenuOpen)
        {
            Turn();
            Move();
        }
    }
    /// <summary>
    /// Casts one ray straight down from each side of the cart, starting 0.5 above the Rigidbody
    /// position; either hit counts as grounded.
    /// </summary>
    bool isPlayerGrounded()
    {
        // The Rigidbody is only cached in Start, so earlier calls report not grounded.
        if (rb == null)
            return false;
        //Checks each side, so both ends of the cart
        bool first = Physics.Raycast(new Vector3((transform.rotation * xOffset).x, xOffset.y, (transform.rotation * xOffset).z) + rb.position, -Vector3.up, groundDistance + .1f);
        bool second = Physics.Raycast(new Vector3((transform.rotation * -xOffset).x, xOffset.y, (transform.rotation * -xOffset).z) + rb.position, -Vector3.up, groundDistance + .1f);

        if (first || second)
            return true;

        // The debug rays are drawn only when neither side touches ground.
        Debug.DrawRay(new Vector3((transform.rotation * xOffset).x, xOffset.y, (transform.rotation * xOffset).z) + rb.position, -Vector3.up);
        Debug.DrawRay(new Vector3((transform.rotation * -xOffset).x, xOffset.y, (transform.rotation * -xOffset).z) + rb.position, -Vector3.up);

        return false;
    }

    /// <summary>
    /// Reads the device into the movement and aim fields, handles button presses for the local
    /// client, then sets the movement animation flags.
    /// </summary>
    void GetInput()
    {
        if (usingGamePad)
        {
            // Analog triggers give a forward value from -1 to 1; both pulled fully cancel out to
            // 0.
            forwardInput = state.Triggers.Right - state.Triggers.Left;
            turnInput = state.ThumbSticks.Left.X;
            aimVerticalInput = state.ThumbSticks.Right.Y;
            aimHorizontalInput = state.ThumbSticks.Right.X;
            // Actions run only for the local client, while the analog movement values above are
            // read for any player using a gamepad.
            if (playerId == WorldManager.Instance.GetClientID())
            {
                if (state.Buttons.A == ButtonState.Pressed)
                {
                    if (prevState.Buttons.A == ButtonState.Released)
                    {
                        SwapToy();
                    }
                }
                if (state.DPad.Left == ButtonState.Pressed)
                {
                    if (prevState.DPad.Left == ButtonState.Released)
                    {
                        SwapToy(true);
                    }
                }
                if (state.DPad.Right == ButtonState.Pressed)
                {
                    if (prevState.DPad.Right == ButtonState.Released)
                    {
                        SwapToy();
                    }
                }
                if (state.Buttons.RightStick == ButtonState.Pressed)
                {
                    if (prevState.Buttons.RightStick == ButtonState.Released)
                    {
                        // Clicking the right stick puts the aim back at the player's centre.
                        aim.transform.localPosition = Vector3.zero;
                    }
                }
                if (state.Buttons.X == ButtonState.Pressed)
                {
                    if (prevState.Buttons.X == ButtonState.Released && canBoost)
                    {
                        boostCoroutine = StartCoroutine(Boost());
                    }
                }
            }
        }
        else if (playerId == WorldManager.Instance.GetClientID() && !usingGamePad)
        {
            // W and S together, or neither, give 0; A and D below work the same way.
            forwardInput =
                Input.GetKey(KeyCode.W) && !Input.GetKey(KeyCode.S) ?
                1 :
                Input.GetKey(KeyCode.S) && !Input.GetKey(KeyCode.W) ? -1 : 0;
            turnInput =
                Input.GetKey(KeyCode.A) && !Input.GetKey(KeyCode.D) ?
                -1 :
                Input.GetKey(KeyCode.D) && !Input.GetKey(KeyCode.A) ? 1 : 0;
            if (Input.GetKeyDown(KeyCode.Space) && canBoost)
            {
                StartCoroutine(Boost());
            }
            if (Input.GetKeyDown(KeyCode.Q))
                SwapToy(true);
            if (Input.GetKeyDown(KeyCode.E))
                SwapToy();

        }
        // These animator checks compare with exactly 0, -1 and 1, so partial analog values set no
        // turn or movement flags here.
        if (forwardInput == 0)
        {
            playerAnim.SetBool("Accelerate", false);
            playerAnim.SetBool("Reverse", false);
            playerAnim.SetBool("ForwardMax", false);
            playerAnim.SetBool("BackwardMax", false);
            playerAnim.SetBool("Default", true);
        }

        if (turnInput == 0)
        {
            playerAnim.SetBool("TurnRight", false);
            playerAnim.SetBool("TurnLeft", false);
            playerAnim.SetBool("TurnRightMoveF", false);
            playerAnim.SetBool("TurnRightMoveB", false);
            playerAnim.SetBool("TurnLeftMoveF", false);
            playerAnim.SetBool("TurnLeftMoveB", false);
        }

        // Steering left clears the opposite and combined flags first so only one turning state
        // stays set.
        if (turnInput == -1)
        {
            playerAnim.SetBool("Default", false);
            playerAnim.SetBool("TurnRight", false);

            //Reset left turning ifcachecheck
            playerAnim.SetBool("TurnLeftMoveB", false);
            playerAnim.SetBool("TurnLeftMoveF", false);

            playerAnim.SetBool("TurnLeft", true);

            if (forwardInput == -1)
            {
                playerAnim.SetBool("BackwardMax", false);
                playerAnim.SetBool("TurnLeft", true);
                playerAnim.SetBool("Reverse", true);
                playerAnim.SetBool("TurnLeftMoveB", true);
            }
            else if (forwardInput == 1)
            {
                playerAnim.SetBool("ForwardMax", false);
                playerAnim.SetBool("TurnLeft", true);
                playerAnim.SetBool("Accelerate", true);
                playerAnim.SetBool("TurnLeftMoveF", true);
            }
        }
        else if (turnInput == 1)
        {
            playerAnim.SetBool("Default", false);
            playerAnim.SetBool("TurnLeft", false);
            playerAnim.SetBool("TurnRight", true);

            if (forwardInput == -1)
            {
                playerAnim.SetBool("BackwardMax", false);
                playerAnim.SetBool("TurnRight", true);
                playerAnim.SetBool("Reverse", true);
                playerAnim.SetBool("TurnRightMoveB", true);
            }
            else if (forwardInput == 1)
            {
                playerAnim.SetBool("ForwardMax", false);
                playerAnim.SetBool("TurnRight", true);
                playerAnim.SetBool("Accelerate", true);
                playerAnim.SetBool("TurnRightMoveF", true);
            }
        }
    }

    /// <summary>
    /// Rotates the body by turnspeed, or driftTurnSpeed while drifting, and leans only the child
    /// car model for drifts. A drift happens when braking while moving forward, or accelerating
    /// while reversing, faster than the threshold.
    /// </summary>
    void Turn()
    {
        float actualTurnInput = turnInput;
        float actualTurnSpeed = turnspeed;
        //If speed is above the drift speed limit while braking, do the drift
        if (actualSpeed > maxSpeed * relativeDriftSpeedLimit && forwardInput < 0)
        {
            actualTurnSpeed = driftTurnSpeed;
            // Speed above the threshold; the branch condition already makes it positive.
            float drift = Mathf.Abs(actualSpeed) - maxSpeed * relativeDriftSpeedLimit;
            if (drift > 0)
            {
                isDrifting = true;

                // The drift ratio grows with the speed above the threshold. For example, with
                // maxSpeed 20, a limit of 0.5, a speed of 20 and driftMaxDiff 10, the ratio is
                // 10 / 10 = 1, the whole maxDriftAngle.
                float driftRatio = drift / driftMaxDiff;
                // Target lean in degrees: a ratio of 1, maxDriftAngle 30 and turnInput -1 give
                // -30.
                float driftSpeed = maxDriftAngle * driftRatio * turnInput;

                // The lean is measured from the model's start yaw, so it does not add up over
                // steps.
                float current = carStartRot.eulerAngles.y + driftSpeed;


                float currentAngleDrift = Mathf.DeltaAngle(carStartRot.y, carGameObject.transform.localEulerAngles.y);
                //Clamping at max angle
                if (currentAngleDrift < -maxDriftAngle)
                {
                    currentAngleDrift = -maxDriftAngle;
                }
                else if (currentAngleDrift > maxDriftAngle)
                {
                    currentAngleDrift = maxDriftAngle;
                }
                //Is drfiting backwards and turning the other way
                if ((turnInput < 0 && lastDriftDir > 0) || (turnInput > 0 && lastDriftDir < 0))
                {
                    currentAngleDrift = Mathf.MoveTowards(currentAngleDrift, 0, driftStepSpeed * 10);
                }

                if (!(currentAngleDrift < -maxDriftAngle || currentAngleDrift > maxDriftAngle))
                {
                    Quaternion driftRot = carGameObject.transform.localRotation;
                    // Time.deltaTime here is the fixed step, and Quaternion.Lerp clamps its factor
                    // to 1, so with driftStepSpeed 100 and a 0.02 step (factor 2) the model snaps
                    // to the target.
                    driftRot = Quaternion.Lerp(driftRot, Quaternion.Euler(new Vector3(carStartRot.eulerAngles.x, current, carStartRot.eulerAngles.z)), Time.deltaTime * driftStepSpeed);
                    carGameObject.transform.localRotation = driftRot;
                }

                lastDriftDir = turnInput;
            }
        }
        else if (actualSpeed < -maxSpeed * relativeDriftSpeedLimit && forwardInput > 0)
        {

            actualTurnSpeed = driftTurnSpeed;

            float drift = Mathf.Abs(actualSpeed) - maxSpeed * relativeDriftSpeedLimit;
            if (drift > 0)
            {
                float driftRatio = drift / driftMaxDiff;
                float driftSpeed = maxDriftAngle * driftRatio * turnInput;

                // Here the target starts from the model's current yaw, so each step adds to the
                // lean; the bound check below stops applying it once the local yaw passes
                // maxDriftAngle.
                float current = carGameObject.transform.localRotation.eulerAngles.y + driftSpeed;


                float currentAngleDrift = Mathf.DeltaAngle(0, carGameObject.transform.localEulerAngles.y);

                //Is drfiting backwards and turning the other way
                if ((turnInput < 0 && lastDriftDir > 0) || (turnInput > 0 && lastDriftDir < 0))
                {
                    currentAngleDrift = Mathf.MoveTowards(currentAngleDrift, 0, driftStepSpeed * 10);
                }
                if (!(currentAngleDrift < -maxDriftAngle || currentAngleDrift > maxDriftAngle))
                {
                    carGameObject.transform.localRotation = Quaternion.Lerp(carGameObject.transform.localRotation, Quaternion.Euler(new Vector3(carStartRot.eulerAngles.x, current, carStartRot.eulerAngles.z)), Time.deltaTime * driftStepSpeed);
                }


                lastDriftDir = turnInput;
            }
        }
        else
        {

            // No drift: the model eases back to its start rotation, snapping when deltaTime ×
            // driftStepSpeed is 1 or more.
            carGameObject.transform.localRotation = Quaternion.Lerp(carGameObject.transform.localRotation, carStartRot, Time.deltaTime * driftStepSpeed);
            lastDriftDir = 0;
            isDrifting = false;
        }
        if (carlikeBehaviour)
        {
            if (actualSpeed < 0)
            {
                // Reversing mirrors the steering, as a car does.
                actualTurnInput *= -1;
            }
            if (!rotateInPlace)
            {
                // Turn rate scales with speed: turnspeed 90 at half speed, full input and a 0.02
                // step gives 0.9 degrees per step.
                float speedRatio = actualSpeed / maxSpeed;
                targetRotation = Quaternion.AngleAxis(actualTurnSpeed * speedRatio * actualTurnInput * Time.fixedDeltaTime, Vector3.up);
                transform.rotation *= targetRotation;
            }
            else
            {
                targetRotation = Quaternion.AngleAxis(actualTurnSpeed * actualTurnInput * Time.fixedDeltaTime, Vector3.up);
                transform.rotation *= targetRotation;
            }
        }
        else
        {
            // Without car-like behaviour the cart turns at a fixed rate, even standing still.
            targetRotation = Quaternion.AngleAxis(actualTurnSpeed * actualTurnInput * Time.fixedDeltaTime, Vector3.up);
            transform.rotation *= targetRotation;
        }
    }

    /// <summary>
    /// Updates actualSpeed only while grounded and turns it into Rigidbody velocity; in the air it
    /// just drops any upward velocity.
    /// </summary>
    void Move()
    {
        //Basic non fancy wall behaviour, we are grounded

        if (isPlayerGrounded())
        {
            if (forwardInput != 0 && !isBoosting)
            {
                SoundHandler.Instance.ModifyMovingSounds(1);
                //Animations
                playerAnim.SetBool("Default", false);
                // Below the cap each step adds accelSpeed in the input's direction; one step can
                // overshoot, and the next step clamps.
                if (Mathf.Abs(actualSpeed) < maxSpeed)
                {
                    actualSpeed += forwardInput * accelSpeed;

                    if (forwardInput == 1)
                    {
                        playerAnim.SetBool("Reverse", false);
                        playerAnim.SetBool("Accelerate", true);
                    }
                    else
                    {
                        playerAnim.SetBool("Accelerate", false);
                        playerAnim.SetBool("Reverse", true);
                    }
                }
                else if (Mathf.Abs(actualSpeed) >= maxSpeed)
                {
                    // At the cap, holding full forward keeps the speed at maxSpeed: it is clamped,
                    // reduced by deaccelSpeed, then raised back.
                    actualSpeed = Mathf.Clamp(actualSpeed, -maxSpeed, maxSpeed);
                    if (forwardInput == 1)
                    {
                        actualSpeed -= deaccelSpeed;
                        if (actualSpeed < maxSpeed)
                        {
                            actualSpeed = maxSpeed;
                        }
                        playerAnim.SetBool("BackwardMax", false);
                        playerAnim.SetBool("ForwardMax", true);
                    }
                    else
                    {
                        // Any other input at the cap moves speed by deaccelSpeed in the input's
                        // direction; reversing from +maxSpeed drops below the cap and hands
                        // control back to the branch above.
                        actualSpeed += forwardInput * deaccelSpeed;
                        playerAnim.SetBool("ForwardMax", false);
                        playerAnim.SetBool("BackwardMax", true);
                    }
                }
            }
            else if (forwardInput == 0 && !isBoosting)
            {
                SoundHandler.Instance.ModifyMovingSounds(0);
                // Coasting eases speed toward zero by deaccelSpeed per step and stops at zero
                // rather than crossing it.
                if (actualSpeed > 0)
                {
                    actualSpeed -= deaccelSpeed;
                    if (actualSpeed < 0)
                    {
                        actualSpeed = 0;
                    }
                }
                else if (actualSpeed < 0)
                {
                    actualSpeed += deaccelSpeed;
                    if (actualSpeed > 0)
                    {
                        actualSpeed = 0;
                    }
                }
            }

            // During a boost, braking lowers speed but the clamp keeps it at or above the boost
            // floor; with no input or forward input the car keeps accelerating up to the boosted
            // maxSpeed.
            if (forwardInput < 0 && isBoosting)
            {
                actualSpeed += forwardInput * accelSpeed;
                // During a boost the speed stays between the boosted maxSpeed and minBoostMultiplier
                // times it. Braking can only slow the car down to that floor.
                actualSpeed = Mathf.Clamp(actualSpeed, maxSpeed * minBoostMultiplier, maxSpeed);
                SoundHandler.Instance.BoostSound(0);
            }
            else if (forwardInput >= 0 && isBoosting)
            {
                actualSpeed += 1 * accelSpeed;
                actualSpeed = Mathf.Clamp(actualSpeed, maxSpeed * minBoostMultiplier, maxSpeed);
                SoundHandler.Instance.BoostSound(1);
            }

            // Horizontal velocity comes from speed and heading, while the current vertical
            // velocity is kept so gravity still acts.
            movement = transform.forward * actualSpeed * Time.fixedDeltaTime;
            movement.y = rb.velocity.y;
            rb.velocity = movement;
            // Adds a further fifth of that vector as acceleration on top of the set velocity.
            rb.AddForce(movement / 5, ForceMode.Acceleration);
        }
        else
        {
            //Drop any upward velocity while in the air
            if (rb.velocity.y > 0)
                movement = new Vector3(rb.velocity.x, 0, rb.velocity.z);
            else
                movement = rb.velocity;
            rb.velocity = movement;
        }
        // actualSpeed drives the animator blend tree, in air as well as on ground.
        playerAnim.SetFloat("ActualSpeed", actualSpeed); //Utilizing this value to set a blend tree threshold
    }
    /// <summary>
    /// Runs the boosted phase, then the cooldown. maxSpeed 20 with multiplier 1.5 becomes 30, and
    /// actualSpeed jumps straight to it.
    /// </summary>
    private IEnumerator Boost()
    {
        canBoost = false;
        isBoosting = true;
        SoundHandler.Instance.BoostSound(1);
        maxSpeed *= boostMultiplier;
        actualSpeed = maxSpeed;
        turnspeed *= boostTurnSpeedMultiplier;
        yield return new WaitForSeconds(boostDuration);
        // actualSpeed is not reset here; Move brings it down afterwards by clamping to maxSpeed at
        // full forward input, or by deaccelSpeed per step while coasting.
        maxSpeed = originalMaxSpeed;
        turnspeed = originalTurnSpeed;
        isBoosting = false;
        boostCoroutine = null;
        // canBoost stays false through this cooldown.
        yield return new WaitForSeconds(postBoostCooldown);
        foreach (flashScript flash in flashScripts)
        {
            flash.enabled = true;
        }
        canBoost = true;
        SoundHandler.Instance.BoostSound(0);
    }
    /// <summary>
    /// Must be run with StartCoroutine; with no stored Boost handle it ends at once. Otherwise it
    /// ends the boost early and then runs the same cooldown as Boost.
    /// </summary>
    public IEnumerator StopBoosting()
    {
        if (boostCoroutine == null)
            yield break;

        StopCoroutine(boostCoroutine);
        boostCoroutine = null;
        maxSpeed = originalMaxSpeed;
        turnspeed = originalTurnSpeed;
        isBoosting = false;
        yield return new WaitForSeconds(postBoostCooldown);
        foreach (flashScript flash in flashScripts)
        {
            flash.enabled = true;
        }
        canBoost = true;
        SoundHandler.Instance.BoostSound(0);
    }

    /// <summary>
    /// Moves the aim reticle, then handles calling toys and spawning them.
    /// </summary>
    void LateUpdate()
    {
        //Sure, why not do a camera mouse movement from here?
        if (!usingGamePad && cam != null)
        {
            // Mouse deltas move the aim in its local space, one unit per unit of axis.
            Vector3 newPos = new Vector3(Input.GetAxis("Mouse X"), 0, Input.GetAxis("Mouse Y"));
            aim.transform.localPosition += newPos;

            // This distance includes the 20 unit height, so a 30 limit allows about 22.4 units of
            // horizontal reach, from the square root of 30² − 20².
            float aimDist = Vector3.Distance(transform.position, aim.transform.position);
            float maxAimDist = 30;
            if (aimDist >= maxAimDist)
            {
                // Pulls the aim back by the overshoot, so an aim 32 units away moves 2 units
                // toward the player.
                float dist = aimDist - maxAimDist;
                Vector3 clampPos = Vector3.MoveTowards(aim.transform.position, transform.position, dist);
                aim.transform.position = clampPos;
            }
        }
        else
        {
            // Stick input moves the aim in its own space; pitched down 90 degrees, its local up
            // points along the player's horizontal forward when the player has no roll.
            float aimDist = Vector3.Distance(transform.position, aim.transform.position);
            float maxAimDist = 30;
            if (aimDist < maxAimDist)
            {
                aim.transform.Translate(Vector3.up * aimVerticalInput * Time.deltaTime * aimSpeed
           + Vector3.right * aimHorizontalInput * Time.deltaTime * aimSpeed);
            }
            if (aimDist >= maxAimDist)
            {
                Vector3 wantedPos = aim.transform.position + transform.TransformDirection(Vector3.forward * aimVerticalInput * Time.deltaTime * aimSpeed
                    + Vector3.right * aimHorizontalInput * Time.deltaTime * aimSpeed);
                // At the limit, stick movement is applied only if it does not increase the
                // distance; otherwise a clear sideways push orbits the aim around the player
                // instead.
                if (Vector3.Distance(transform.position, wantedPos) <= Vector3.Distance(transform.position, aim.transform.position))
                {
                    aim.transform.Translate(Vector3.up * aimVerticalInput * Time.deltaTime * aimSpeed
                                            + Vector3.right * aimHorizontalInput * Time.deltaTime * aimSpeed);

                }
                else if (Mathf.Abs(aimHorizontalInput) > 0.1)
                {
                    RotateAim();
                }
            }

        }
        #region AimUpdateCordinates
        // Keeps the projector facing down and turned with the player's yaw.
        aim.transform.rotation = Quaternion.Euler(90,
            transform.rotation.eulerAngles.y,
            transform.rotation.eulerAngles.z);
        aim.transform.position = new Vector3(aim.transform.position.x, transform.position.y + 20, aim.transform.position.z); 
        #endregion

        if (!tfMenuOpen)
        {
            if (usingGamePad)
            {
                // Holding the left shoulder grows the projector by 20 per second up to 10 and
                // calls toys in that radius every frame; from 4 it reaches 10 in 0.3 seconds.
                if (state.Buttons.LeftShoulder == ButtonState.Pressed)
                {
                    if (WorldManager.Instance.GetClientID() == playerId)
                    {
                        if (aim.orthographicSize < 10)
                        {
                            aim.orthographicSize += Time.deltaTime * 20;
                        }
                        CallToys(aim.orthographicSize);
                    }
                }
                if (state.Buttons.LeftShoulder == ButtonState.Released)
                {
                    if (prevState.Buttons.LeftShoulder == ButtonState.Pressed)
                    {
                        aim.orthographicSize = aimStartSize;
                    }
                }
                // && binds tighter than ||, so this spawns either when the local client releases
                // the right shoulder or when the local client presses K.
                if (state.Buttons.RightShoulder == ButtonState.Released &&
                    prevState.Buttons.RightShoulder == ButtonState.Pressed
                    && WorldManager.Instance.GetClientID() == playerId
                    || Input.GetKeyDown(KeyCode.K)
                    && WorldManager.Instance.GetClientID() == playerId)
                {
                    SpawnToy(currentToy);
                }
            }
            else
            {
                if (Input.GetKey(KeyCode.Mouse1) && WorldManager.Instance.GetClientID() == playerId)
                {
                    if (aim.orthographicSize < 10)
                    {
                        aim.orthographicSize += Time.deltaTime * 20;
                    }
                    CallToys(aim.orthographicSize);
                }
                else
                {
                    // The keyboard route resets the size on every frame in which the right mouse
                    // button is not held.
                    aim.orthographicSize = aimStartSize;
                }
                if (Input.GetKeyDown(KeyCode.Mouse0) && WorldManager.Instance.GetClientID() == playerId)
                {
                    SpawnToy(currentToy);
                }
                if (Input.GetKeyDown(KeyCode.Mouse2) && WorldManager.Instance.GetClientID() == playerId)
                {
                    // The height line above has already run, so the aim sits at the player's
                    // height until the next LateUpdate raises it again.
                    aim.transform.position = transform.position;
                }
            }
        }
    }

    /// <summary>
    /// Takes a minion from the pool matching minionIndex and sends it toward the ground under the
    /// aim. It needs an aim ray hit and a troop count above zero.
    /// </summary>
    GameObject SpawnToy(int minionIndex)
    {
        string tag = "";
        switch (minionIndex)
        {
            case 0:
                tag = "Thief";
                break;

            case 1:
                tag = "Smuggler";
                break;

            case 2:
                tag = "Highwayman";
                break;

            default:
                break;
        }
        // Indexes other than 0 to 2 leave the tag empty, which matches no pool, so nothing spawns
        // and null is returned.
        if (!minionPoolDictionary.ContainsKey(tag))
        {
            Debug.LogWarning("Pool with tag " + tag + " doesn't exist.");
            return null;
        }
        ray = new Ray(aim.transform.position, Vector3.down);
        RaycastHit hit;
        // Casts straight down from the aim against the Aim layer only; the hit point becomes the
        // minion's NavMesh destination.
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Aim")) && scrPlayer.troops[currentToy] > 0)
        {
            scrPlayer.troops[currentToy]--;

            // Dequeued, then enqueued again below, so the pool cycles in order, and once every
            // instance is active the oldest one is moved and reused.
            spawnedToy = minionPoolDictionary[tag].Dequeue();
            // The minion appears next to the player, not at the aim, and walks to the hit point.
            spawnedToy.transform.position = new Vector3((transform.rotation * spawnOffset).x,
            spawnOffset.y, (transform.rotation * spawnOffset).z) + transform.position;
            spawnedToy.transform.rotation = Quaternion.identity;
            spawnedToy.SetActive(true);
            minionPoolDictionary[tag].Enqueue(spawnedToy);
            spawnedToyScript = spawnedToy.GetComponent<Soldier>();
            switch (currentToy)
            {
                case 0:
                    spawnedToyScript.toyType = Soldier.ToyType.Thief;
                    break;

                case 1:
                    spawnedToyScript.toyType = Soldier.ToyType.Smuggler;
                    break;

                case 2:
                    spawnedToyScript.toyType = Soldier.ToyType.Highwayman;
                    break;

                default:
                    break;
            }

            spawnedToyScript.player = this.gameObject;
            spawnedToyScript.animator.SetInteger("AnimNumber", 1);
            spawnedToyScript.usesNavMesh = true;
            spawnedToyScript.ownMinion = true;
            NavMeshAgent agent = spawnedToy.GetComponent<NavMeshAgent>();
            agent.SetDestination(hit.point);

            MinionData md = new MinionData(WorldManager.Instance.GetClientID(), currentToy, agent.transform.position);
            md.SetGameObject(spawnedToy);
            // The Soldier gets the ID from the new MinionData so both refer to the same minion.
            spawnedToyScript.minionID = md.minionID;
            spawnedToy.GetComponent<MinionController>().SetData(md);
            SoundHandler.Instance.PlayMinionEmergingSound(spawnedToyScript.toyType);
        }
        else
        {
            print("You don't have these types of toys with you");
        }
        // Runs after every attempt, whether or not a minion spawned.
        scrPlayer.UpdateMinionAmounts();
        return spawnedToy;
    }

    #region MinionPooling
    /// <summary>
    /// Filled in Start, one queue per Pool entry.
    /// </summary>
    public Dictionary<string, Queue<GameObject>> minionPoolDictionary;

    /// <summary>
    /// Inspector entry; tag must match one of the three names used in SpawnToy and SpawnEnemyMinion
    /// to be reachable.
    /// </summary>
    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
    }
    public List<Pool> minionPools;

    /// <summary>
    /// Activates a pooled minion for MinionData that was not created here, marks it not owned, and
    /// hands md.path to MinionController.MoveMinion.
    /// </summary>
    public void SpawnEnemyMinion(MinionData md)
    {
        if (md.minionID == -1)
        {
            Debug.LogError("Recieved minion kill data in spawn method");
        }
        string tag = "";
        switch (md.minionType)
        {
            case 0:
                tag = "Thief";
                break;
            case 1:
                tag = "Smuggler";
                break;
            case 2:
                tag = "Highwayman";
                break;

            default:
                break;
        }
        if (!minionPoolDictionary.ContainsKey(tag))
        {
            Debug.LogWarning("Pool with tag " + tag + " doesn't exist.");
        }

        // If the tag has no pool, the warning above is logged and this indexer then throws
        // KeyNotFoundException.
        GameObject enemySoldier = minionPoolDictionary[tag].Dequeue();
        enemySoldier.transform.position = new Vector3((transform.rotation * spawnOffset).x,
            spawnOffset.y, (transform.rotation * spawnOffset).z) + transform.position;
        enemySoldier.transform.rotation = Quaternion.identity;
        enemySoldier.SetActive(true);
        minionPoolDictionary[tag].Enqueue(enemySoldier);
        md.SetGameObject(enemySoldier);

        Soldier enemySoldierScr = enemySoldier.GetComponent<Soldier>();
        enemySoldierScr.player = this.gameObject;
        enemySoldierScr.animator.SetInteger("AnimNumber", 1);
        enemySoldierScr.usesNavMesh = true;
        enemySoldierScr.ownMinion = false;
        enemySoldierScr.minionID = md.minionID;
        enemySoldier.GetComponent<MinionController>().MoveMinion(md.path);
        enemySoldier.name = "SoldierEnemy: " + md.minionID;
    }
    #endregion

    /// <summary>
    /// Finds colliders within sphereSize of the ground under the aim and makes this player's toys
    /// follow, including toys held by an Item's rotating object.
    /// </summary>
    void CallToys(float sphereSize = 6)
    {

        ray = new Ray(aim.transform.position, Vector3.down);
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Aim")))
        {
            // Only a hit on the Aim layer refreshes hitColliders.
            hitColliders = Physics.OverlapSphere(hit.point, sphereSize);
        }
        if (hitColliders == null)
            return;
        //Searching for toys on the ground and in a map item
        foreach (Collider coli in hitColliders)
        {
            if (coli.gameObject.tag == "Toy")
            {
                // Only toys whose Soldier.player is this object are called.
                if (coli.gameObject.GetComponent<Soldier>().player == gameObject)
                {
                    coli.gameObject.GetComponentInChildren<Animator>().SetBool("isFollowing", true);
                    SoundHandler.Instance.PlayMinionCalledSound(coli, coli.gameObject.GetComponent<Soldier>());
                }
            }
            else if (coli.transform.tag == "Item")
            {
                foreach (Transform child in coli.GetComponent<Item>().rotatingObject.transform)
                {
                    if (child.tag == "Toy" && (child.gameObject.GetComponent<Soldier>().player == gameObject))
                    {
                        child.gameObject.GetComponentInChildren<Animator>().SetBool("isFollowing", true);
                        SoundHandler.Instance.PlayMinionCalledSound(coli, child.gameObject.GetComponent<Soldier>());
                    }

                }
            }
        }
    }

    /// <summary>
    /// Orbits the aim around the player by aimSpeed × deltaTime degrees, such as 1 degree per frame
    /// at 50 and 0.02 s. Mathf.Sign returns 1 for 0, so with no vertical input the direction comes
    /// from the horizontal input alone.
    /// </summary>
    void RotateAim()
    {
        Vector3 aimPos = aim.transform.position;
        Quaternion angle = Quaternion.AngleAxis(Time.deltaTime * aimSpeed * Mathf.Sign(aimHorizontalInput) * Mathf.Sign(aimVerticalInput), Vector3.up);
        Vector3 dirAim = aimPos - transform.position;
        dirAim = angle * dirAim;
        aim.transform.position = transform.position + dirAim;
    }

    /// <summary>
    /// Steps currentToy forward or back with wrap-around at both ends and tells the selector
    /// animator the new index and direction.
    /// </summary>
    void SwapToy(bool inReverse = false)
    {
        SoundHandler.Instance.PlaySwapToySound();
        if (currentToy == scrPlayer.troops.Count - 1 && !inReverse)
        {
            currentToy = 0;
            troopSelectorAnim.SetInteger("TroopNumber", 0);
        }
        else if (currentToy == 0 && inReverse)
        {
            currentToy = scrPlayer.toys.Count - 1;
            troopSelectorAnim.SetInteger("TroopNumber", currentToy);
        }
        else if (inReverse)
        {
            currentToy -= 1;
            troopSelectorAnim.SetInteger("TroopNumber", currentToy);
        }
        else
        {
            currentToy += 1;
            troopSelectorAnim.SetInteger("TroopNumber", currentToy);
        }

        // AnimSpeed -1 plays the selector animation backwards for a reverse swap.
        if (inReverse)
        {
            troopSelectorAnim.SetBool("inReverse", inReverse);
            troopSelectorAnim.SetFloat("AnimSpeed", -1f);
        }
        else
        {
            troopSelectorAnim.SetBool("inReverse", inReverse);
            troopSelectorAnim.SetFloat("AnimSpeed", 1f);
        }
    }

    /// <summary>
    /// Only has an effect when PlayerController is false, since that is when Update interpolates
    /// toward destination.
    /// </summary>
    public void MoveTo(PlayerLocation location)
    {
        destination = location;
        reached = false;
    }

    /// <summary>
    /// Snapshot of the current transform, tagged with the game ID and this player's ID.
    /// </summary>
    public PlayerMovement GetLocation(int gameID)
    {
        PlayerMovement location = new PlayerMovement(gameID, playerId);
        location.AddMovementData(new TransformData(transform));
        return location;
    }
    public string GetJsonMessage(int gameID)
    {
        return GetLocation(gameID).GetJson();
    }

    /// <summary>
    /// Opens the menu only when inside the own toy factory with the menu closed; every other
    /// combination closes it.
    /// </summary>
    void ToyFactoryMenuFunction()
    {
        if (inToyFactory && !tfMenuOpen)
        {
            tfMenuOpen = true;
            tfMenu.SetActive(true);
        }
        else if (inToyFactory && tfMenuOpen)
        {
            tfMenuOpen = false;
            tfMenu.SetActive(false);
        }
        else if (!inToyFactory && tfMenuOpen)
        {
            tfMenuOpen = false;
            tfMenu.SetActive(false);
        }
        else
        {
            tfMenuOpen = false;
            tfMenu.SetActive(false);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.transform.tag == "ToyFactory")
        {
            // Only the own base's factory counts, found either on the collider's root or above its
            // parent.
            if (other.transform.root.gameObject.GetComponent<PlayerBase>() == HomeBase || other.transform.parent.GetComponentInParent<PlayerBase>() == HomeBase)
            {
                inToyFactory = true;
            }
        }
    }
    /// <summary>
    /// Leaving any ToyFactory trigger clears the flag, and the menu call that follows then closes
    /// the menu.
    /// </summary>
    void OnTriggerExit(Collider other)
    {
        if (other.tag == "ToyFactory")
        {

            inToyFactory = false;
            ToyFactoryMenuFunction();
        }
    }
    /// <summary>
    /// Shared gate read by Update, FixedUpdate and LateUpdate to suspend input, driving and
    /// spawning.
    /// </summary>
    public bool tfMenuOpen;

    /// <summary>
    /// Start assigns HomeBase from the Player's base, so this only takes lasting effect when called
    /// after Start.
    /// </summary>
    public void SetBase(PlayerBase ob)
    {
        HomeBase = ob;
    }
    /// <summary>
    /// Should be set before Start, which compares playerId with the client ID to pick the camera.
    /// </summary>
    public void SetPlayerID(int i)
    {
        playerId = i;
    }
    public int GetPlayerID()
    {
        return playerId;
    }
}
