/*
 * Drives a player's toy car: it reads gamepad and keyboard input in Update, applies steering,
 * drifting and speed to a Rigidbody in FixedUpdate, and moves a projector aim circle in LateUpdate
 * that is used to spawn and recall toy minions. Input is kept in fields between Update and
 * FixedUpdate, so each physics step uses the latest values read. When PlayerController is false,
 * the object instead eases toward targets given through MoveTo, and GetLocation and GetJsonMessage
 * package its transform for sending. The Boost coroutine temporarily raises maxSpeed and scales
 * turnspeed, and Move and Turn read those changed values while it runs. An FMOD event instance
 * created in Start receives the Accelerate and Boost parameters from Move and Boost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;
using UnityEngine.AI;
using FMOD.Studio;
using FMODUnity;

/// <summary>
/// Start fetches a Player, a Rigidbody and a Collider from this same GameObject. carGameObject is a
/// separate model whose local rotation swings during drifts, while this object's own rotation does
/// the steering.
/// </summary>
public class MovePosControllerBackup : MonoBehaviour {
    private Player scrPlayer;
    private GameObject spawnedToy;
    private Soldier spawnedToyScript;
    private Rigidbody rb;
    private Quaternion carStartRot;
    public GameObject carGameObject;
    [Header("Speed variables")]
    public float maxSpeed;
    [Tooltip("Minimum speed required for a drift (0 at any time, 1 at max speed)")]
    [Range(0,1)]
    public float relativeDriftSpeedLimit;
    [Tooltip("The speed the car goes into the driftAngle")]
    public float driftStepSpeed = 100f;
    public float accelSpeed;
    public float deaccelSpeed;
    [Space]
    [Header("Boost variables")]
    [SerializeField]
    private float boostMultiplier;
    [SerializeField]
    [Tooltip("The cap for slowest boost speed when braking mid-boost. NOTE BOOSTMULTIPLIER")]
    [Range(0, 2.0f)]
    private float minBoostMultiplier;
    private bool isBoosting = false;
    /// <summary>
    /// Stays false from the start of a boost until its cooldown ends, so a second Boost coroutine
    /// cannot start while one is running.
    /// </summary>
    private bool canBoost = true;
    [SerializeField]
    private float boostDuration;
    [SerializeField]
    private float postBoostCooldown;
    [SerializeField]
    [Range(0, 1)]
    private float boostTurnSpeedMultiplier;
    /// <summary>
    /// Signed speed along the car's forward axis: positive moving forwards, negative in reverse.
    /// Move changes it once per physics step and converts it to velocity.
    /// </summary>
    private float actualSpeed;
    [Space]
    [Header("Other Variables")]
    [SerializeField]
    private bool carlikeBehaviour;
    [SerializeField]
    private bool rotateInPlace;
    [SerializeField]
    [Range(0, 360)]
    private float maxDriftAngle;

    public float driftTurnSpeed;

    public bool isGrounded {
        get { return isPlayerGrounded(); }
    }

    /// <summary>
    /// Turn input from the previous drifting step, reset to 0 when not drifting, so Turn can detect
    /// when the steering direction flips.
    /// </summary>
    private float lastDriftDir;
    
    public bool isDrifting { get; private set; }

    public float turnspeed;
    public PlayerIndex playerIndex;
    GamePadState state;
    /// <summary>
    /// Holds the previous frame's state, so a button action fires once, on the frame it reads
    /// Released after having been Pressed.
    /// </summary>
    GamePadState prevState;
    private float forwardInput, turnInput, aimVerticalInput, aimHorizontalInput;
    private Quaternion targetRotation;
    private Vector3 movement;
    float groundDistance;
    float colliderXBounds;
    Vector3 xOffset;
    public Camera cam;
    float callTimer;
    //Collider[] outputs
    Collider[] hitColliders;
    //Where the users cursor hits. Used for aim point location in 3d space
    Ray ray;
    RaycastHit hit;
    //The Circle aimer
    public GameObject aimObject;
    private Projector aim;
    public float aimSpeed;
    
    //Where to spawn toys
    public Vector3 spawnOffset;
    private int currentToy = 0;
    
    //Animations
    public Animator troopSelectorAnim;
    //Toy Factory variables
    public bool inToyFactory;
    public bool tfMenuOpen;
    PlayerBase HomeBase;
    public GameObject tfMenu;

    //Network movement

    [Header("Network movement")]
    private int playerId = -1; 
    
    [HideInInspector] public Vector3 lastSentPos;
    [HideInInspector] public Quaternion lastSentRot;
 
    public bool PlayerController = true;
    
    public float NonPlayerTurnSpeed = 120f;
    public float NonPlayerMoveSpeed = 15f;
    
    
    private PlayerLocation destination;
    
    /// <summary>
    /// True means there is no pending target. MoveTo clears it, and Update sets it again once
    /// within 0.01 units and 1 degree of the target.
    /// </summary>
    bool reached = true;
    /// <summary>
    /// Width of the speed band over which the drift angle scales, from the drift limit up to
    /// maxSpeed. For example, maxSpeed 20 with a limit of 0.5 gives 10.
    /// </summary>
    float driftMaxDiff;
    /// <summary>
    /// Read once when the component is created. When false, state is never refreshed and keeps its
    /// default value, so only the keyboard paths in GetInput change the input values.
    /// </summary>
    readonly bool gamePadEnabled = XEnviroment.GamePadSupported;

    Soldier.ToyType calledToyType;

    /// <summary>
    /// Recomputed whenever inspector values change, so the drift band follows an edited maxSpeed or
    /// limit.
    /// </summary>
    void OnValidate() {
        driftMaxDiff = maxSpeed - maxSpeed * relativeDriftSpeedLimit;
    }

    void Start() {
        driftMaxDiff = maxSpeed - maxSpeed * relativeDriftSpeedLimit;
        // The model's starting local rotation is the neutral pose that drifts swing away from and
        // that Turn lerps back to.
        carStartRot = carGameObject.transform.localRotation;
        scrPlayer = GetComponent<Player>();
        Cursor.visible = false;
        aim = aimObject.GetComponent<Projector>();
        // The aim starts 20 units above the player, and LateUpdate keeps it at that height.
        aim.transform.position = new Vector3(transform.position.x, transform.position.y + 20, transform.position.z);
        targetRotation = transform.rotation;
        rb = GetComponent<Rigidbody>();
        forwardInput = turnInput = 0;
        // These are half the collider's height and half its width. isPlayerGrounded casts from
        // points half a width to each side, with rays reaching 0.1 past that half height.
        groundDistance = GetComponent<Collider>().bounds.extents.y;
        colliderXBounds = GetComponent<Collider>().bounds.extents.x;
        xOffset = new Vector3(colliderXBounds, 0.5f, 0);
        rb.centerOfMass = new Vector3(0, 0, 0);
        //Get players base
        HomeBase = scrPlayer.playerBase.GetComponent<PlayerBase>();

        // The event keeps playing for the component's lifetime; Move and Boost only change its
        // parameters.
        idleAndMovingSounds = RuntimeManager.CreateInstance("event:/PlayerSounds/IdleAndMoving");
        idleAndMovingSounds.start();
    }

    void Update() {
        //Input part
        prevState = state;
        if (gamePadEnabled) {
            state = GamePad.GetState(playerIndex);   
        }

        // The Y release opens or closes the factory menu only while inside a factory trigger.
        if (state.Buttons.Y == ButtonState.Released) {
            if (prevState.Buttons.Y == ButtonState.Pressed) {
                if (inToyFactory) {
                    ToyFactoryMenuFunction();    
                }
            }
        }

        // While the menu is open, both local input and network catch-up are paused.
        if (!tfMenuOpen) {
            if (PlayerController) {
                GetInput();
            }
            else {
                if (!reached) {
                    // With NonPlayerMoveSpeed 15 the boost threshold is 1.5 units, so a 5.5 unit
                    // gap multiplies the step by 1 + 4/10 = 1.4.
                    float speed = NonPlayerMoveSpeed * Time.deltaTime;
                    float distance = Vector3.Distance(transform.position, destination.Position);
                    //If destination is more than this amount of units away we need to go faster, might not reach
                    if (distance < 10) {
                        if (distance > NonPlayerMoveSpeed / 10) {
                            speed *= 1 + ((distance - NonPlayerMoveSpeed / 10) / 10);
                        }
                        transform.position = Vector3.MoveTowards(transform.position, destination.Position, speed);
                    }
                    else {
                        // A gap of 10 units or more is closed in a single jump instead of being
                        // eased.
                        transform.position = destination.Position;
                    }

                    float angleDistance = Mathf.DeltaAngle(transform.eulerAngles.y, destination.Rotation.y);
                    float rotSpeed = NonPlayerTurnSpeed * Time.deltaTime;
                    // Only a positive gap gets the extra speed. With NonPlayerTurnSpeed 120 the
                    // threshold is 12 degrees, and a 32 degree gap triples the step.
                    if (angleDistance > NonPlayerTurnSpeed / 10) {
                        rotSpeed *= 1 + ((angleDistance - (NonPlayerTurnSpeed / 10)) / 10);
                    }

                    transform.rotation = Quaternion.RotateTowards(transform.rotation, destination.Quaternion, rotSpeed);
                    
                    // Reached once both the remaining distance and the angle gap, either way, are
                    // near zero.
                    if (Mathf.Abs(angleDistance) < 1 && Vector3.Distance(transform.position, destination.Position) < 0.01f) {
                        reached = true;
                    }
                }
            }
        }
    }

    void FixedUpdate() {
        // When the menu is open, Turn and Move are skipped, so the Rigidbody keeps the velocity it
        // was last given.
        if (!tfMenuOpen) {
            Turn();
            Move();    
        }
    }
    
    private bool isPlayerGrounded() {
        // Each ray starts half a collider width to one side, rotated with the car, 0.5 units above
        // the body, and points straight down.
        bool one = Physics.Raycast(new
                Vector3((transform.rotation * xOffset).x, xOffset.y, (transform.rotation * xOffset).z) + rb.position,
            -Vector3.up, groundDistance + 0.1f);
        bool two = Physics.Raycast(new Vector3((transform.rotation * -xOffset).x, xOffset.y,
            (transform.rotation * -xOffset).z) + rb.position, -Vector3.up, groundDistance + 0.1f);
        // One wheel side touching ground is enough to count as grounded, so the car can drive
        // along an edge.
        if (one || two) {
            return true;
        }
        else {
            // The rays are drawn in the editor only when neither one hits, which helps show why
            // the car is treated as airborne.
            Debug.DrawRay(new Vector3((transform.rotation * xOffset).x, xOffset.y, (transform.rotation * xOffset).z) + rb.position,
                -Vector3.up);
            Debug.DrawRay(new Vector3((transform.rotation * -xOffset).x, xOffset.y, (transform.rotation * -xOffset).z) + rb.position,
                -Vector3.up);
            return false;
        }
    }
    
    void GetInput() {
        // Right trigger minus left trigger gives a value from -1 to 1, so holding both triggers
        // fully cancels out.
        forwardInput = state.Triggers.Right - state.Triggers.Left;
        turnInput = state.ThumbSticks.Left.X;
        aimVerticalInput = state.ThumbSticks.Right.Y;
        aimHorizontalInput = state.ThumbSticks.Right.X;

        // Keys only override the gamepad for the local player's own car. S is checked after W and
        // D after A, so S wins over W and D wins over A when both are held.
        if (playerId == WorldManager.Instance.GetClientID()) {
            if (Input.GetKey(KeyCode.W)) {
                forwardInput = 1;
            }

            if (Input.GetKey(KeyCode.S)) {
                forwardInput = -1;
            }

            if (Input.GetKey(KeyCode.A)) {
                turnInput = -1;
            }

            if (Input.GetKey(KeyCode.D)) {
                turnInput = 1;
            }

            //keyboard controlls
            if (Input.GetKey(KeyCode.Space) && canBoost) {
                // StartCoroutine runs Boost up to its first yield straight away, and that sets
                // canBoost to false, so holding Space does not start repeated boosts.
                StartCoroutine(Boost());
            }
        }

        // Releasing A and releasing DPad Right both step forward through the toy types; DPad Left
        // steps backward.
        if (state.Buttons.A == ButtonState.Released) {
            //Change which toy you want to spawn
            if (prevState.Buttons.A == ButtonState.Pressed) {
                SwapToy();
            }
        }

        //Change which toy you want to spawn
        if (state.DPad.Left == ButtonState.Released) {
            if (prevState.DPad.Left == ButtonState.Pressed) {
                SwapToy(true);
            }
        }

        if (state.DPad.Right == ButtonState.Released) {
            if (prevState.DPad.Right == ButtonState.Pressed) {
                SwapToy();
            }
        }
        
        if (state.Buttons.RightStick == ButtonState.Released) {
            if (prevState.Buttons.RightStick == ButtonState.Pressed) {
                aim.transform.localPosition = Vector3.zero;
            }
        }

        //Boosting
        if (state.Buttons.X == ButtonState.Released) {
            // Boost triggers on the X release edge, unlike Space, which triggers while held.
            if (prevState.Buttons.X == ButtonState.Pressed) {
                if (canBoost) {
                    StartCoroutine(Boost());
                }
            }
        }
    }

    void Turn() {
        // turn
        float amount = turnInput;
        // Drifting means braking against the current direction of travel above the speed limit.
        // This first branch covers moving forward with the brake held.
        float speed = turnspeed;
        if (actualSpeed > (maxSpeed * relativeDriftSpeedLimit) && forwardInput < 0) {
            speed = driftTurnSpeed;
            float speedDif = Mathf.Abs(actualSpeed) - maxSpeed * relativeDriftSpeedLimit;
            if (speedDif > 0) {
                isDrifting = true;
                // driftMaxDiff is the speed range above the limit, set in Start, so the ratio runs
                // from 0 at the limit to 1 at maxSpeed.
                float minMaxDifPerc = speedDif / driftMaxDiff;
                // Example: maxSpeed 20, limit 0.5, speed 15 gives a ratio of 5/10 = 0.5; with
                // maxDriftAngle 40 and full right input, the drift angle is 20 degrees.
                float driftAngle = maxDriftAngle * minMaxDifPerc * turnInput;
                float newY = carStartRot.eulerAngles.y + driftAngle;

                float forward = Mathf.DeltaAngle(carStartRot.y, carGameObject.transform.localEulerAngles.y);
                
                if (forward < -maxDriftAngle) {
                    forward = -maxDriftAngle;
                }
                else if (forward > maxDriftAngle) {
                    forward = maxDriftAngle;
                }

                float input = turnInput;
                // When the steering sign differs from the previous drifting step, forward is
                // pulled toward 0.
                if (input < 0 && lastDriftDir > 0 || (input > 0 && lastDriftDir < 0)) {
                    forward = Mathf.MoveTowards(forward, 0, driftStepSpeed * 10);
                }

                if (forward >= -maxDriftAngle && forward <= maxDriftAngle) {
                    Quaternion targetRot = carGameObject.transform.localRotation;
                    // In FixedUpdate, Time.deltaTime returns the fixed step. With driftStepSpeed
                    // 100 and a 0.02 step, t is 2, which Quaternion.Lerp clamps to 1, so the model
                    // snaps to the target.
                    targetRot = Quaternion.Lerp(targetRot, Quaternion.Euler(new Vector3(carStartRot.eulerAngles.x, newY, carStartRot.eulerAngles.z)), Time.deltaTime * driftStepSpeed); 
                    carGameObject.transform.localRotation = targetRot;
                }
                
                lastDriftDir = turnInput;

            }
        }

        else if (actualSpeed < (maxSpeed * -relativeDriftSpeedLimit) && forwardInput > 0) {
            // This mirror branch handles reversing faster than the limit while pressing forward.
            // It does not set isDrifting.
            speed = driftTurnSpeed;
            float speedDif = Mathf.Abs(actualSpeed) - maxSpeed * relativeDriftSpeedLimit;
            if (speedDif > 0) {
                float minMaxDifPerc = speedDif / driftMaxDiff;

                float driftAngle = maxDriftAngle * minMaxDifPerc * turnInput;

                // Here the target yaw is measured from the model's current local yaw rather than
                // from its start rotation.
                float newY = carGameObject.transform.localRotation.eulerAngles.y + driftAngle;

                float forward = Mathf.DeltaAngle(0, carGameObject.transform.localEulerAngles.y);
                
                float input = turnInput;
                if (input < 0 && lastDriftDir > 0 || (input > 0 && lastDriftDir < 0)) {
                    forward = Mathf.MoveTowards(forward, 0, driftStepSpeed * 10);
                }

                if (forward >= -maxDriftAngle && forward <= maxDriftAngle) {
                    carGameObject.transform.localRotation =
                        Quaternion.Lerp(carGameObject.transform.localRotation,
                            Quaternion.Euler(new Vector3(carStartRot.eulerAngles.x, newY, carStartRot.eulerAngles.z)),
                            Time.deltaTime * driftStepSpeed);
                }
                
                lastDriftDir = turnInput;
            }
        }
        else {
            //Rotate car back so that its in front of the player
            carGameObject.transform.localRotation = Quaternion.Lerp(carGameObject.transform.localRotation, carStartRot, Time.deltaTime * driftStepSpeed);
            // Leaving both drift branches clears the drift state, so the next drift starts with no
            // previous direction.
            lastDriftDir = 0f;
            isDrifting = false;
        }


        if (carlikeBehaviour) {
            //corrects initial turning input to help with backwards movement
            if (actualSpeed < 0) {
                // In reverse, the turn direction is flipped so the car steers like a real car when
                // backing up.
                amount *= -1;
            }
            //rotate in place at all times, may be a little unrealistic
            if (rotateInPlace) {
                // The rotation ignores speed here, so the car can spin while standing still.
                targetRotation = Quaternion.AngleAxis(speed * amount * Time.fixedDeltaTime, Vector3.up);
            }
            else {
                //rotate when car is driving, turn direction depends on whether the car is driving forwards or backwards
                float carSpeedProp = actualSpeed / maxSpeed; //car speed proportional to top speed, for turning animation
                //if you want to turn on the spot you need to adjust this turn
                targetRotation = Quaternion.AngleAxis(speed * carSpeedProp * amount * Time.fixedDeltaTime, Vector3.up);
            }
        }
        else {
            // Without car-like behaviour, turning depends only on input, not on speed.
            targetRotation = Quaternion.AngleAxis(speed * amount * Time.fixedDeltaTime, Vector3.up);
        }

        // Each physics step adds a small yaw to the current rotation instead of setting an
        // absolute heading.
        transform.rotation *= targetRotation;
    }

    void Move() {
        if (isPlayerGrounded()) {
            // During a boost this normal drive logic is skipped, and the boost block below takes
            // over.
            if (forwardInput != 0 && isBoosting == false) {
                idleAndMovingSounds.setParameterValue("Accelerate", 1);
                //forward or reverse movement ((accelSpeed * forwardInput):translational, (deaccelSpeed * forwardInput):stops and moves in reverse too
                if (actualSpeed < maxSpeed) {
                    //up to max speed
                    actualSpeed += forwardInput * accelSpeed;
                    // Example: with accelSpeed 2 and a full trigger, speed rises by 2 per physics
                    // step until it reaches maxSpeed.
                    actualSpeed = Mathf.Clamp(actualSpeed, -maxSpeed, maxSpeed);
                }
                else if (actualSpeed > maxSpeed && forwardInput > 0) {
                    //decelerate to max speed
                    actualSpeed -= deaccelSpeed;
                    // Reached when a boost has ended and maxSpeed has been restored below the
                    // current speed. Speed falls by deaccelSpeed per step and stops at the new
                    // maximum.
                    if (actualSpeed < maxSpeed) {
                        actualSpeed = maxSpeed;
                    }
                }
                else if (actualSpeed >= maxSpeed && forwardInput < 0) {
                    //braking to go into reverse
                    actualSpeed += forwardInput * deaccelSpeed;
                }
            }
            //glide to a stop
            else if (forwardInput == 0 && isBoosting == false) {
                idleAndMovingSounds.setParameterValue("Accelerate", 0);
                // With no throttle, speed moves toward 0 by deaccelSpeed per step from either side
                // and is clamped so it never overshoots.
                if (actualSpeed > 0) {
                    actualSpeed -= deaccelSpeed;

                    if (actualSpeed < 0) {
                        actualSpeed = 0;
                    }
                }
                else if (actualSpeed < 0) {
                    actualSpeed += deaccelSpeed;
                    if (actualSpeed > 0) {
                        actualSpeed = 0;
                    }
                }
            }

            // While boosting, braking lowers speed but never below maxSpeed * minBoostMultiplier;
            // any other input keeps accelerating up to the boosted maxSpeed.
            if (forwardInput < 0 && isBoosting == true) {
                actualSpeed += forwardInput * accelSpeed;
                // Boost already raised maxSpeed to the base speed times boostMultiplier, so that is
                // the cap: a base of 20 with a multiplier of 1.5 caps at 30.
                actualSpeed = Mathf.Clamp(actualSpeed, maxSpeed * minBoostMultiplier, maxSpeed);
            }
            else if (forwardInput >= 0 && isBoosting == true) {
                actualSpeed += 1 * accelSpeed;
                // With a boosted cap of 30 and minBoostMultiplier 0.5, speed cannot fall below 15
                // during the boost.
                actualSpeed = Mathf.Clamp(actualSpeed, maxSpeed * minBoostMultiplier, maxSpeed);
            }

            // Velocity equals actualSpeed times the fixed step. At a 0.02 step, an actualSpeed of
            // 500 gives 10 units per second.
            movement = transform.forward * actualSpeed * Time.fixedDeltaTime;
        
            // The Rigidbody's vertical velocity is kept so gravity and slopes still act on the
            // car.
            movement.y = rb.velocity.y;
         
            rb.velocity = movement;

            // An extra acceleration of one fifth of the movement vector is added on top of the
            // velocity that was just set.
            rb.AddForce(movement / 5, ForceMode.Acceleration);
        }
        //airborne but still save momentum
        else {
            // While rising, vertical velocity is zeroed so the car cannot climb into the air. When
            // falling, the whole velocity is kept, and horizontal momentum carries on.
            if (rb.velocity.y > 0) {
                movement = new Vector3(rb.velocity.x, 0, rb.velocity.z);
            }
            else {
                movement = rb.velocity;
            }

            rb.velocity = movement;
        }
    }

    private IEnumerator Boost() {
        canBoost = false;
        isBoosting = true;
        // The Boost parameter stays at 1 through both the boost and the cooldown, and is reset
        // only when boosting becomes possible again.
        idleAndMovingSounds.setParameterValue("Boost", 1);
        float originalMaxSpeed = maxSpeed;
        float originalTurnSpeed = turnspeed;
        //Speed boost here
        maxSpeed *= boostMultiplier;
        // Speed jumps straight to the boosted maximum instead of ramping up.
        actualSpeed = maxSpeed;
        // The range is 0 to 1, so boosting slows or keeps the base turn rate, never increases it.
        turnspeed *= boostTurnSpeedMultiplier;
        yield return new WaitForSeconds(boostDuration);
        // The saved values are restored after the boost duration, even if something else changed
        // these fields meanwhile.
        maxSpeed = originalMaxSpeed;
        turnspeed = originalTurnSpeed;
        isBoosting = false;
        yield return new WaitForSeconds(postBoostCooldown);
        canBoost = true;
        idleAndMovingSounds.setParameterValue("Boost", 0);
    }

    void LateUpdate() {
        //Aim system
        float dist = Vector3.Distance(transform.position, aim.transform.position);
        float maxDist = 30;
        if (dist < maxDist) {
            // The aim is pitched 90 degrees, so its local up axis points along the player's
            // horizontal forward, and the vertical stick pushes it ahead or back.
            aim.transform.Translate(Vector3.up * aimVerticalInput * Time.deltaTime * aimSpeed + Vector3.right * aimHorizontalInput * Time.deltaTime * aimSpeed);
        }

        if (dist >= maxDist) {
            // The move is tested in world space before it is applied, to see whether it would
            // carry the aim farther out.
            Vector3 prospectiveMove = aim.transform.position + transform.TransformDirection(Vector3.forward * aimVerticalInput * Time.deltaTime *
                aimSpeed + Vector3.right * aimHorizontalInput * Time.deltaTime * aimSpeed);

            float prosMoveDist = Vector3.Distance(transform.position, prospectiveMove);

            if (prosMoveDist <= Vector3.Distance(transform.position, aim.transform.position)) {
                aim.transform.Translate(Vector3.up * aimVerticalInput * Time.deltaTime * aimSpeed + Vector3.right * aimHorizontalInput * Time.deltaTime * aimSpeed);
            }
            else if (Mathf.Abs(aimHorizontalInput) > 0.1) {
                // An outward sideways push at the limit swings the aim around the player instead
                // of moving it outward.
                RotateAim();
            }
        }

        // Keeping the pitch at 90 degrees makes the projector face straight down, and it follows
        // the player's yaw.
        aim.transform.rotation = Quaternion.Euler(90, transform.rotation.eulerAngles.y, transform.rotation.eulerAngles.z);
        // The aim height is pinned 20 above the player, so the downward rays in SpawnToy and
        // CallToys always start above the ground.
        aim.transform.position = new Vector3(aim.transform.position.x, transform.position.y + 20, aim.transform.position.z);

        if (!tfMenuOpen) {
            //Zoom in and out and call toys

            if (state.Buttons.LeftShoulder == ButtonState.Released && (WorldManager.Instance.GetClientID() == playerId)) {
                if (aim.orthographicSize < 10) {
                    aim.orthographicSize += Time.deltaTime * 20;
                }
                CallToys();
            }

            if (state.Buttons.LeftShoulder == ButtonState.Pressed) {
                if (prevState.Buttons.LeftShoulder == ButtonState.Released) {
                    // On the press edge, the circle shrinks back to 1.5 and then grows again from
                    // there.
                    aim.orthographicSize = 1.5f;
                }
            }

            //spawn toy if hits aim.transform

            if ((state.Buttons.RightShoulder == ButtonState.Pressed && prevState.Buttons.RightShoulder == ButtonState.Released && (WorldManager.Instance.GetClientID() == playerId)) || (Input.GetKeyDown(KeyCode.K) && (WorldManager.Instance.GetClientID() == playerId)) ) {
                // Spawning fires on the right shoulder press edge or on K, and only for the local
                // player's car.
                SpawnToy();
            }
        }
    }

    void SpawnToy()
    {
        
        ray = new Ray(aim.transform.position, Vector3.down);
        RaycastHit info;
        // Spawning requires both a hit on the Aim layer under the circle and at least one troop
        // left of the selected type.
        if (Physics.Raycast(ray, out info, Mathf.Infinity,  1 << LayerMask.NameToLayer("Aim")) && scrPlayer.troops[currentToy] > 0)
        {
            scrPlayer.troops[currentToy]--;
            // The toy appears at spawnOffset rotated by the player's yaw. Its height is
            // spawnOffset.y above the player's own height.
            spawnedToy = Instantiate(scrPlayer.toys[currentToy], new Vector3((transform.rotation * spawnOffset).x, spawnOffset.y, (transform.rotation * spawnOffset).z) + transform.position, Quaternion.identity);
            spawnedToyScript = spawnedToy.GetComponent<Soldier>();
            // Indexes 0, 1 and 2 map to Thief, Smuggler and Highwayman. Any other index leaves the
            // prefab's own type.
            switch (currentToy) {
                case 0:
                    spawnedToyScript.toyType = Soldier.ToyType.Thief;
                    break;
                
                case 1:
                    spawnedToyScript.toyType = Soldier.ToyType.Smuggler;
                    break;
                
                case 2:
                    spawnedToyScript.toyType = Soldier.ToyType.Highwayman;
                    break;
            }
            spawnedToyScript.player = gameObject;
            spawnedToyScript.animator.SetInteger("AnimNumber", 1);
            spawnedToyScript.usesNavMesh = true;
            spawnedToyScript.ownMinion = true;
            
            
            NavMeshAgent nav = spawnedToy.GetComponent<NavMeshAgent>();
            // The toy walks to the point where the aim ray hit.
            nav.SetDestination(info.point);

            // The data carries this client's ID, the toy index and the navigation destination, and
            // the minion's ID is copied from it next.
            MinionData md = new MinionData(WorldManager.Instance.GetClientID(), currentToy, nav.destination);
            md.SetGameObject(spawnedToy);

            spawnedToyScript.minionID = md.minionID;
            
            //minionNet
            spawnedToy.GetComponent<MinionController>().SetData(md);

            switch (spawnedToyScript.toyType) {
                case Soldier.ToyType.Highwayman:
                    RuntimeManager.PlayOneShot(HighwaymanEmergingEvent);
                    break;
                case Soldier.ToyType.Thief:
                    RuntimeManager.PlayOneShot(ThiefEmergingEvent);
                    break;
                case Soldier.ToyType.Smuggler:
                    RuntimeManager.PlayOneShot(SmugglerEmergingEvent);
                    break;
            }

        }
        else
        {
            print("You don't have these types of toys with you");
        }
        
        // Runs whether or not a toy spawned, so the shown counts stay in step with troops.
        scrPlayer.UpdateMinionAmounts();
    }

    public void SpawnEnemyMinion(MinionData md) {
        // The message is only logged; the spawn still goes ahead with ID -1.
        if (md.minionID == -1) {
            Debug.LogError("Recieved minion kill data in spawn method");
        }
        // An enemy minion spawns at the same offset around this car, using the prefab picked by
        // the received type.
        GameObject spawnedMinion = Instantiate(scrPlayer.toys[md.minionType], new Vector3((transform.rotation * spawnOffset).x, spawnOffset.y, (transform.rotation * spawnOffset).z) + transform.position, Quaternion.identity);
        md.SetGameObject(spawnedMinion);
        
        Soldier soldier = spawnedMinion.GetComponent<Soldier>();
        soldier.player = gameObject;
        soldier.animator.SetInteger("AnimNumber", 1);
        soldier.usesNavMesh = true;
        // Marked as not owned, so CallToys will not recall it, because its player differs.
        soldier.ownMinion = false;

        soldier.minionID = md.minionID;

        // Movement comes from the received path, not from a local NavMesh destination.
        spawnedMinion.GetComponent<MinionController>().MoveMinion(md.path);

        spawnedMinion.name = "SoldierEnemy: " + md.minionID;
    }

    void CallToys()
    {

        ray = new Ray(aim.transform.position, Vector3.down);
        
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("Aim")))
        {
            // hitColliders is only refreshed when the ray hits, so a miss reuses the last result.
            hitColliders = Physics.OverlapSphere(hit.point, 6);
        }
        // Before the first hit there is no result to use.
        if (hitColliders == null)
            return;
        foreach (Collider hitCollider in hitColliders)
        {
            //If at top of hierrarchy is toy
            if (hitCollider.gameObject.tag == "Toy")
            {
                //Check if toy is player's own toy
                if(hitCollider.gameObject.GetComponent<Soldier>().player == gameObject)
                {
                    Animator animator = hitCollider.gameObject.GetComponentInChildren<Animator>();
                    animator.SetBool("isFollowing", true);
                }

                // IdentifyCalledToy runs for every toy-tagged collider, whether or not it belongs
                // to this player.
                IdentifyCalledToy();
            }
            else
            {
                //Does anything in hierrarchy have tag
                foreach (Transform child in hitCollider.transform)
                {
                    // Only direct children are checked; iterating a Transform does not reach
                    // deeper descendants.
                    if (child.tag == "Toy" && child.gameObject.GetComponent<Soldier>().player == gameObject)
                    {
                        Animator animator = child.gameObject.GetComponentInChildren<Animator>();
                        animator.SetBool("isFollowing", true);
                    }
                }
            }
        }
    }

    void RotateAim()
    {
        // Mathf.Sign returns 1 for 0, so a centred vertical stick counts as positive and only the
        // horizontal sign decides the direction.
        Vector3 oldPos = aim.transform.position;

        //Only helps with aiming if you are aiming to the left
        Quaternion rotation = Quaternion.AngleAxis(Time.deltaTime * aimSpeed * Mathf.Sign(aimHorizontalInput) * Mathf.Sign(aimVerticalInput), Vector3.up);
        // The aim's offset from the player is rotated about the vertical axis, which keeps its
        // distance from the player unchanged.
        Vector3 targetDir = oldPos - transform.position;
        targetDir = rotation * targetDir;
        
        aim.transform.position = transform.position + targetDir;
    }

    void SwapToy(bool inReverse = false) {
        RuntimeManager.PlayOneShot("event:/UISounds/MinionSwitch");
        // Stepping forward wraps from the last troop index back to 0.
        if (currentToy == (scrPlayer.troops.Count - 1) && !inReverse) {
            currentToy = 0;
            troopSelectorAnim.SetInteger("TroopNumber", 0);
        }
        else if (currentToy == 0 & inReverse) {
            // Stepping backward from 0 wraps to the last index of toys.
            currentToy = scrPlayer.toys.Count - 1;
            troopSelectorAnim.SetInteger("TroopNumber", currentToy);
        }
        else if (inReverse) {
            currentToy -= 1;
            troopSelectorAnim.SetInteger("TroopNumber", currentToy);
        }
        else {
            currentToy += 1;
            troopSelectorAnim.SetInteger("TroopNumber", currentToy);
        }

        if (inReverse) {
            // The animator gets the direction as a flag and as a playback speed of -1 or 1.
            troopSelectorAnim.SetBool("inReverse", inReverse);
            troopSelectorAnim.SetFloat("AnimSpeed", -1);   
        }
        else {
            troopSelectorAnim.SetBool("inReverse", inReverse);
            troopSelectorAnim.SetFloat("AnimSpeed", 1);   
        }
    }

    public void MoveTo(PlayerLocation location) {
        destination = location;
        // Update eases toward this target only while PlayerController is false.
        reached = false;
    }

    public PlayerMovement GetLocation(int gameID) {
        // The packet pairs this car's playerId with the game ID and a snapshot of the current
        // transform.
        PlayerMovement move = new PlayerMovement(gameID, playerId);
        move.AddMovementData(new TransformData(transform));
        return move;
    }

    public string GetJsonMessage(int gameID) {
        return GetLocation(gameID).GetJson();
    }

    private void ToyFactoryMenuFunction()
    {
        // Inside a factory this toggles the menu; outside, every path closes it.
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
        //Escape button possibility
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

    private void OnTriggerEnter(Collider other)
    {

        //Is in HomeBase and is Toy Factory
      
        if (other.transform.root.gameObject.GetComponent<PlayerBase>() == HomeBase && other.transform.tag == "ToyFactory")
        {
            // Only the factory belonging to this player's own base enables the menu; other
            // factories are ignored.
            inToyFactory = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Exit checks only the tag, so leaving any factory clears the flag.
        if (other.tag == "ToyFactory")
        {
            inToyFactory = false;
            // With inToyFactory now false, this call closes the menu if it was open.
            ToyFactoryMenuFunction();
        }
    }

    public void SetBase(PlayerBase ob) {
        HomeBase = ob;
    }

    public void SetPlayerID(int i) {
        // Until this is called, playerId is -1, and the local-player checks in GetInput and
        // LateUpdate compare it with the client ID.
        playerId = i;
    }

    public int GetPlayerID() {
        return playerId;
    }

    void IdentifyCalledToy() {
            // calledToyType keeps its default value unless set elsewhere; only the Thief case
            // prints anything.
            switch (calledToyType) {
            case Soldier.ToyType.Thief:
                print("ThiefCalled");
                break;
            }
    }
    
    /// <summary>
    /// FMOD event paths set in the inspector. SpawnToy plays the three emerging events by toy type.
    /// </summary>
    [FMODUnity.EventRef] public string ThiefEmergingEvent;
    [FMODUnity.EventRef] public string HighwaymanEmergingEvent;
    [FMODUnity.EventRef] public string SmugglerEmergingEvent;
    [FMODUnity.EventRef] public string ThiefCalledEvent;
    [FMODUnity.EventRef] public string HighwaymanCalledEvent;
    [FMODUnity.EventRef] public string SmugglerCalledEvent;

    /// <summary>
    /// Created and started in Start; its parameters are changed by Move and Boost.
    /// </summary>
    private EventInstance idleAndMovingSounds;
}
