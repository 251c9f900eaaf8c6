/*
 * Drives a physics-based player character from Rewired input. Each frame Update reads the stick
 * and buttons and runs a fixed chain of handlers for movement, ledge grabs, wall jumps, jumps,
 * ground pounds, attacks, gliding, dashing, swimming, powerup timers, water ripples and footsteps.
 * These handlers mostly set shared fields and flags such as accel, curAccel, moveDirection,
 * jumpButtonPressed, gliding and dashRolling. FixedUpdate then refreshes grounded through
 * IsGrounded and turns those fields into forces through the CharacterMotor and the Rigidbody.
 * Water, powerup and camera state are switched from outside through the public PlayerEnteredWater,
 * PlayerLeftWater, Activate… and Cancel… methods. Many handlers test flags that earlier handlers
 * set in the same frame, so the call order in Update matters.
 */
using System.Collections;
using PathologicalGames;
using Rewired;
using UnityEngine;

// Require all necessary components for proper control of the player.
[RequireComponent(typeof(DealDamage))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(CharacterMotor))]
public class PlayerMove : MonoBehaviour
{
    /// <summary>
    /// When set, Update zeroes input and horizontal velocity, cancels any jump, dash and glide, and
    /// skips every handler. FixedUpdate still runs, so gravity and IsGrounded keep acting.
    /// </summary>
    [HideInInspector]
    public bool disableControl;
    /// <summary>
    /// Snapshots of the inspector values, taken in Awake. The handlers scale or temporarily change
    /// accel, airAccel, rotateSpeed, airRotateSpeed, maxSpeed and accelFactor and restore them from
    /// these.
    /// </summary>
    private float startingAccel;
    private float startingAirAccel;
    private float startingRotateSpeed;
    private float startingAirRotateSpeed;
    private float startingAccelFactor;

    [Header("Movement Variables")]
    [SerializeField]
    private float accel = 70f;
    [SerializeField]
    private float airAccel = 18f;
    [SerializeField]
    private float decel = 7.6f;
    [SerializeField]
    private float airDecel = 1.1f;
    /// <summary>
    /// Ground turn rate. It is multiplied by 5 before it reaches CharacterMotor.RotateToDirection,
    /// set to 0 while hanging from a ledge, and scaled by rotateMultiplier in sidescroller mode.
    /// </summary>
    public float rotateSpeed = 0.7f;
    [SerializeField]
    private float airRotateSpeed = 0.4f;
    [SerializeField]
    private float rotateMultiplier = 2.5f;
    /// <summary>
    /// Speed cap passed to ManageSpeed on foot. Dashing swaps it for dashSpeed, and AbortDash puts
    /// back startingMaxSpeed.
    /// </summary>
    [SerializeField]
    private float maxSpeed = 9f;
    /// <summary>
    /// Rate at which curAccel eases toward accel on the ground. HandleMovement drops it to 1 on
    /// slippery surfaces, so at 60 frames per second curAccel closes about 1.7 percent of the gap
    /// per frame instead of about 17 percent.
    /// </summary>
    [SerializeField]
    private float accelFactor = 10f;
    /// <summary>
    /// Ground steeper than this many degrees, measured between the hit normal and up, counts as not
    /// grounded in IsGrounded, pushes the body down by slideAmount and blocks the ground jump.
    /// </summary>
    public float slopeLimit = 40f;
    public float slideAmount = 35f;
    [SerializeField]
    private float defaultPitchMin = 0.8f;
    [SerializeField]
    private float defaultPitchMax = 1.2f;
    [SerializeField]
    private float footstepDelay = 0.25f;
    /// <summary>
    /// Footstep gate: cleared when a step sound plays and set again by WaitForMovingSound after a
    /// speed-dependent delay.
    /// </summary>
    private bool movingSound = true;

    private bool onSlipperySurface;

    [HideInInspector]
    public bool inQuickSand;

    /// <summary>
    /// Horizontal and Vertical axis values read in HandleMovement. They are zeroed while control is
    /// disabled, and they also steer pitch and yaw during flight.
    /// </summary>
    private float h;
    private float v;

    [SerializeField]
    private Transform playerModel;

    [Header("Water Movement")]
    [SerializeField]
    private float waterAccel = 30f;
    [SerializeField]
    private float waterSwimForce = 10f;
    [SerializeField]
    private float swimDelay = 0.2f;
    /// <summary>
    /// Ratio of the inspector accel to airAccel, fixed in Awake. Dividing the water acceleration by
    /// it keeps the dry-land ground-to-air proportion in water: 70 / 18 ≈ 3.89, so waterAccel 30
    /// gives an air value of about 7.7.
    /// </summary>
    private float waterAirAccelRatio;
    private bool canSwim = true;
    [HideInInspector]
    public bool nearWaterSurface;
    [SerializeField]
    private ParticleSystem[] waterRipples;
    [SerializeField]
    private float waterSpeedMultiplier = 0.5f;
    [HideInInspector]
    public float waterSurface;
    /// <summary>
    /// Set by a swim stroke. While it is set, HandleMovement uses 1.5 times waterAccel until
    /// tempSwimResetTimer runs out in HandleSwimming.
    /// </summary>
    private bool tempResetSwimAccel;
    private float tempSwimResetTimer;
    private float startingSwimResetTimer;
    private bool playerInWater;

    [Header("Jumping Variables")]
    [SerializeField]
    private float jumpHeldLimit = 0.3f;
    [SerializeField]
    private float jumpForce = 2f;
    [SerializeField]
    private float doubleJumpForce = 12f;
    /// <summary>
    /// Air jumps left. A double jump spends one. The landing branch of IsGrounded, a long grounded
    /// stay after a jump, or entering water put it back to 1.
    /// </summary>
    [HideInInspector]
    public int doubleJumpCount = 1;
    /// <summary>
    /// Set by IsGrounded when standing without steering on a MovingPlatform-tagged object. It
    /// routes the Jump press to the single fixed-impulse path and stops ManageSpeed from slowing
    /// the copied platform velocity.
    /// </summary>
    private bool onMovingPlatform;
    [SerializeField]
    private float glideSpeed = 1.5f;
    [SerializeField]
    private float wallJumpForce = 10f;
    [SerializeField]
    private float wallJumpHeight = 16f;
    /// <summary>
    /// Countdown in seconds during which wallJumping stays set after a wall jump. While it runs,
    /// the double jump is blocked.
    /// </summary>
    private float wallJumpTimer = 0.25f;

    /// <summary>
    /// Capsule whose physic material IsGrounded swaps between standardMat on the ground and
    /// airbornMat in the air.
    /// </summary>
    private Collider mainCollider;
    [SerializeField]
    private PhysicMaterial airbornMat;
    private PhysicMaterial standardMat;

    [Header("Ground Pound Variables")]
    [SerializeField]
    private float poundForce = 20f;
    [SerializeField]
    private float flipPoundDelay = 0.7f;
    public int groundPoundDamage = 5;
    /// <summary>
    /// Window in seconds after a first airborne Attack press. A second press inside it starts a
    /// ground pound; if it elapses, a normal attack plays instead.
    /// </summary>
    [SerializeField]
    private float secondAttackPressDelay = 0.2f;

    [Header("Dashing Variables")]
    [SerializeField]
    private float dashAccel = 150f;
    [SerializeField]
    private float dashAirAccel = 30f;
    [SerializeField]
    private float dashSpeed = 50f;

    [Header("Attack Variables")]
    [SerializeField]
    private AudioClip attackSound;
    public int attackDamage = 1;

	[Header("Grounded Variables")]
    [SerializeField]
	private float groundedCheckDistance = 0.6f;
    [SerializeField]
	private Transform floorChecks;

    [Header("Flying Powerup Variables")]
    [SerializeField]
    private float flyingLength = 12f;
    [SerializeField]
    private float flyingForce = 2f;
    [SerializeField]
    private float flyingMaxSpeed = 20f;
    [SerializeField]
    private float flyingTurnSpeed = 80f;
    [SerializeField]
    private Vector3 flyingWingScale = new Vector3(2, 2, 2);
    [SerializeField]
    private Transform leftWing;
    [SerializeField]
    private Transform rightWing;
    [SerializeField]
    private PigeonCoopToolkit.Effects.Trails.Trail leftTrail;
    [SerializeField]
    private PigeonCoopToolkit.Effects.Trails.Trail rightTrail;
    private float startingFlyingLength;
    /// <summary>
    /// flyingPowerupActive spans the whole powerup time. currentlyFlying covers only the stretches
    /// of actual flight within it, which landing, water or a ground pound can end.
    /// </summary>
    private bool flyingPowerupActive;
    private bool currentlyFlying;

    [SerializeField]
    private GameObject powerupExpiredParticles;
    [SerializeField]
    private AudioClip powerupExpiredSound;

    [Header("Invincibility Powerup Variables")]
    [SerializeField]
    private float invincibilityDuration = 5f;
    private float startingInvincibilityDuration;
    [HideInInspector]
    public bool invincibilityActive;
    [SerializeField]
    private GameObject invincibilityBox;
    [SerializeField]
    private Material invincibilityMaterial;
    private Material playerMat1;
    private Material playerMat2;
    private SkinnedMeshRenderer playerRenderer;

    [Header("Ledge Grab Variables")]
    [SerializeField]
    private LayerMask ledgeGrabMask;
    [SerializeField]
    private float ledgeJumpForce = 8f;
    /// <summary>
    /// canLedgeGrab is cleared on a grab and set again by the pull-up or drop. checkForLedge is
    /// then cleared for one second by DelayLedgeGrab, so no new grab can start in that time.
    /// transitioningLedge keeps a second pull-up or drop from starting while one runs.
    /// </summary>
    private bool ledgeGrabbed;
    private bool grabbedMovingObj;
    private bool canLedgeGrab = true;
    private bool transitioningLedge;
    [SerializeField]
    private float ledgeHeightCheck = 1f;
    [SerializeField]
    private float ledgeCheckDistance = 1.5f;
    private bool checkForLedge = true;

    [Header("Effect Assignments")]
    [SerializeField]
    private float particleEffectAdjust = 0.45f;
    [SerializeField]
    private AudioClip jumpSound;
    [SerializeField]
    private GameObject doubleJumpParticles;
    [SerializeField]
    private AudioClip doubleJumpSound;
    [SerializeField]
    private GameObject landingParticles;
    [SerializeField]
    private AudioClip landSound;
    /// <summary>
    /// Armed by IsGrounded after more than 0.3 seconds in the air and spent on the landing. Short
    /// hops therefore neither play landing effects nor reset jump state through that branch.
    /// </summary>
    private bool playLandEffects = true;
    [HideInInspector]
    public bool ignoreLandSound;
    [SerializeField]
    private GameObject wallJumpParticles;
    [SerializeField]
    private AudioClip wallJumpSound;
    [HideInInspector]
    public bool inDialogArea;
    [SerializeField]
    private AudioClip groundPoundFlipSound;
    [SerializeField]
    private AudioClip groundPoundLandSound;
    [SerializeField]
    private GameObject groundPoundParticles;

	[HideInInspector]
	public Animator anim;

    private CharacterMotor characterMotor;
    private EnemyAI enemyAI;
    private DealDamage dealDamage;
    private Rigidbody rb;

    private Transform mainCam;
    private CameraFollow camFollow;
    private Player input;

    /// <summary>
    /// Values handed to CharacterMotor in FixedUpdate. curAccel eases toward accel on the ground
    /// but switches straight to airAccel in the air; curDecel and curRotateSpeed pick the ground or
    /// air setting.
    /// </summary>
    private float curAccel;
    private float curDecel;
    private float curRotateSpeed;
    [HideInInspector]
    public bool grounded;
    /// <summary>
    /// Angle in degrees between the last ground hit normal and up, written by IsGrounded. It keeps
    /// its last value while airborne.
    /// </summary>
    private float slope;

    private Vector3 direction;
    /// <summary>
    /// World-space point the motor steers toward: the current position plus the camera-relative
    /// input vector, or the current position itself while control is off.
    /// </summary>
    private Vector3 moveDirection;
    private Vector3 screenMovementForward;
    private Vector3 screenMovementRight;
    private Quaternion screenMovementSpace;

    private float currentJumpHeldTime;
    private bool jumping;
    private bool jumpButtonPressed;
    private bool gliding;
    [SerializeField]
    private ParticleSystem[] glideParticles;
    private bool wallJumping;
    /// <summary>
    /// Counts consecutive physics-step ground checks that found an Enemy underneath while not
    /// rising. Any other ground hit resets it to 0.
    /// </summary>
    [HideInInspector]
    public int onEnemyBounce;
    private AudioSource flyingGlidingSource;

    [SerializeField]
    private GameObject groundPoundBox;
    private bool waitingSecondAttackPress;
    private float originalsecondAttackDelay;
    [HideInInspector]
    public bool groundPounding;

    [SerializeField]
    private ParticleSystem[] dashParticles;
    private float startingMaxSpeed;
    private bool dashing;
    /// <summary>
    /// While DashAttack sets dashRolling, HandleMovementFixed writes dashVelocity into the body
    /// every physics step. This holds the velocity captured at the start of the roll.
    /// </summary>
    private bool dashRolling;
    private Vector3 dashVelocity;

    [SerializeField]
    private GameObject attackBox;
    [HideInInspector]
    public bool attacking;

    void Awake()
    {
        // Camera.main must exist and carry a CameraFollow. The flight code saves and restores the
        // follow target's rotation through it.
        mainCam = Camera.main.transform;
        camFollow = mainCam.GetComponent<CameraFollow>();

        dealDamage = GetComponent<DealDamage>();
        characterMotor = GetComponent<CharacterMotor>();
        rb = GetComponent<Rigidbody>();

        anim = GetComponentInChildren<Animator>();

        // The collider is fetched as a CapsuleCollider, and its starting material is kept as the
        // grounded material.
        mainCollider = GetComponent<CapsuleCollider>();
        standardMat = mainCollider.material;

        flyingGlidingSource = GetComponent<AudioSource>();
        flyingGlidingSource.Stop();

        playerRenderer = GetComponentInChildren<SkinnedMeshRenderer>();

        // Each child of floorChecks becomes a ray origin for IsGrounded. The child order decides
        // which hit is used first.
        floorCheckers = new Transform[floorChecks.childCount];

        for (int i = 0; i < floorCheckers.Length; i++)
        {
            floorCheckers[i] = floorChecks.GetChild(i);
        }

        // Initial Variable Assignments
        startingAccel = accel;
        startingAirAccel = airAccel;
        startingRotateSpeed = rotateSpeed;
        startingAirRotateSpeed = airRotateSpeed;
        startingMaxSpeed = maxSpeed;
        startingAccelFactor = accelFactor;

        // Hit boxes start disabled. Attacks, ground pounds and invincibility enable them only for
        // their duration.
        attackBox.SetActive(false);

        startingFlyingLength = flyingLength;

        // Runs before any handler changes accel or airAccel, so it reads the inspector values.
        waterAirAccelRatio = accel / airAccel;

        // The swim boost lasts swimDelay plus one second, which is 1.2 seconds with the defaults.
        // The value is kept so each stroke can restart the countdown.
        tempSwimResetTimer = (swimDelay + 1);
        startingSwimResetTimer = tempSwimResetTimer;

        originalsecondAttackDelay = secondAttackPressDelay;

        startingInvincibilityDuration = invincibilityDuration;

        invincibilityBox.SetActive(false);

        // All effect systems start silent. The handlers switch emission on and off as their states
        // begin and end.
        for (int i = 0; i < glideParticles.Length; i++)
        {
            glideParticles[i].enableEmission = false;
        }

        leftTrail.Emit = false;
        rightTrail.Emit = false;

        for (int i = 0; i < dashParticles.Length; i++)
        {
            dashParticles[i].enableEmission = false;
        }

        for (int i = 0; i < waterRipples.Length; i++)
        {
            waterRipples[i].enableEmission = false;
        }

        groundPoundBox.SetActive(false);
    }

    void Start()
    {
        // Picks the ground and air turn rates for the camera mode the motor starts in.
        if (characterMotor.sidescroller)
        {
            ToggleSidescrollRotateSpeed(true);
        }
        else
        {
            ToggleSidescrollRotateSpeed(false);
        }

        // The two original shared materials are kept so CancelInvincibilityPowerup can put them
        // back after the invincibility swap. The renderer needs at least two material slots.
        playerMat1 = (playerRenderer.sharedMaterials[0]);
        playerMat2 = (playerRenderer.sharedMaterials[1]);

        // Rewired player 0 supplies all buttons and axes. Update only runs after Start, so every
        // handler can rely on this.
        input = ReInput.players.GetPlayer(0);
    }

    void Update()
    {
        // The body is woken every frame so physics keeps simulating it at rest, for instance after
        // OnCollisionStay has zeroed its velocity and turned off gravity.
        rb.WakeUp();

        // While control is disabled or a ground pound is under way, no handler runs. Horizontal
        // velocity is cleared and jumps, dashes and glides are cut off. Vertical velocity is kept
        // unless a jump was in progress, so the pound's downward impulse still carries the body.
        if (disableControl || groundPounding)
        {
            h = 0;
            v = 0;
            // Targeting its own position makes CharacterMotor.MoveTo in FixedUpdate request no
            // movement.
            moveDirection = transform.position;

            Vector3 vel = rb.velocity;
            vel.x = 0;
            vel.z = 0;
            rb.velocity = vel;

            if (jumping)
            {
                rb.velocity = Vector3.zero;
                jumpButtonPressed = false;
                jumping = false;
            }

            if (dashing)
            {
                AbortDash();
            }

            if (gliding)
            {
                AbortGlide();
            }

            anim.SetFloat("DistanceToTarget", 0);
			return;
        }

        // Ledge and wall checks run before HandleJumping, so their use of the Jump press sets
        // ledgeGrabbed or wallJumping first and blocks a double jump on the same press.
        // HandleGroundPound runs before HandleAttacking, so a first airborne Attack press opens
        // the second-press window and HandleAttacking then skips it.
        HandleMovement();
        HandleLedgeGrabbing();
        HandleWallJumping();
        HandleJumping();
        HandleGroundPound();
        HandleAttacking();
        HandleGliding();
        HandleDashing();
        HandleSwimming();
        HandlePowerupTimers();
        HandleWaterRipples();
        HandleFootstepSounds();
    }

    void LateUpdate()
    {
        // Wing scale is forced in LateUpdate because Unity evaluates animation between Update and
        // LateUpdate, and the Animator would otherwise overwrite the scale.
        if (flyingPowerupActive)
        {
            leftWing.localScale = flyingWingScale;
            rightWing.localScale = flyingWingScale;
        }
    }

    void FixedUpdate()
    {
        // Ground state is refreshed once per physics step, before the motor uses it. IsGrounded
        // also updates slope, platform, slippery, pound and landing state as side effects.
        grounded = IsGrounded();

        HandleMovementFixed();
        HandleGlidingFixed();

        // Animator ground and speed parameters are left untouched while in quicksand.
        if (!inQuickSand)
        {
            anim.SetFloat("DistanceToTarget", characterMotor.distanceToTarget);
            anim.SetBool("Grounded", grounded);
            anim.SetFloat("YVelocity", rb.velocity.y);
        }

        if (!playerInWater && !inQuickSand)
        {
            // Need to check the distanceToTarget is not that small, otherwise it causes console spam
            // The run speed anim parameter values can't be 0 or less or it will break
            if (characterMotor.distanceToTarget > 0.025f)
            {
                anim.SetFloat("RunSpeed", characterMotor.distanceToTarget);
            }
            else
            {
                anim.SetFloat("RunSpeed", 1.0f);
            }
        }
    }

    void HandleMovement()
    {
        h = input.GetAxis("Horizontal");
        v = input.GetAxis("Vertical");

        // In water the base is waterAccel, raised to 1.5 times that during a stroke boost. The air
        // value is divided by waterAirAccelRatio.
        if (playerInWater && !currentlyFlying)
        {
            if (tempResetSwimAccel)
            {
                accel = characterMotor.distanceToTarget * (waterAccel * 1.5f);
                airAccel = characterMotor.distanceToTarget * ((waterAccel * 1.5f) / waterAirAccelRatio);
            }
            else
            {
                accel = characterMotor.distanceToTarget * waterAccel;
                airAccel = characterMotor.distanceToTarget * (waterAccel / waterAirAccelRatio);
            }
        }
        else if (!grounded && flyingPowerupActive && currentlyFlying)
        {
            // In flight the body is pushed forward every frame. The Horizontal and Vertical axes
            // only rotate it.
            rb.AddForce(transform.forward * flyingForce, ForceMode.VelocityChange);

            // Pushing the Vertical axis up tilts the target nose-down. For example, v = 1 gives
            // the direction (0, -1.5, 1), about 56 degrees below level, so pushing dives and
            // pulling climbs.
            Vector3 targetDir = new Vector3(0.0f, v * -1.5f, 1.0f);
            Quaternion angle = Quaternion.LookRotation(targetDir);

            // The Horizontal axis offsets the target yaw from the current heading by up to
            // flyingTurnSpeed degrees, 80 with the default.
            angle.eulerAngles += new Vector3(0.0f, (transform.eulerAngles.y) + (h * flyingTurnSpeed), 0.0f);

            // With the stick outside a 0.025 dead zone, the body turns toward that target.
            // Otherwise it slerps back to level flight, keeping only its yaw.
            if (h > 0.025f || h < -0.025f || v > 0.025f || v < -0.025f)
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, angle, 1.1f * Time.deltaTime);
            }
            else
            {
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0.0f, transform.eulerAngles.y, 0.0f), 1.5f * Time.deltaTime);
            }
        }
        else if (dashing)
        {
            // A dash uses dashAccel on the ground but keeps the normal air value.
            accel = characterMotor.distanceToTarget * dashAccel;
            airAccel = characterMotor.distanceToTarget * startingAirAccel;
        }
        else
        {
            // Outside flight, each branch multiplies a base by characterMotor.distanceToTarget, so
            // accel and airAccel are rebuilt here every frame and changes made to them elsewhere
            // last only until this point. For example, a distance of 0.5 on land gives 70 × 0.5 =
            // 35.
            accel = characterMotor.distanceToTarget * startingAccel;
            airAccel = characterMotor.distanceToTarget * startingAirAccel;
        }
		
		// Input is mapped through the camera's yaw only, so up on the stick moves away from the
		// camera along the ground plane whatever the camera pitch is.
		screenMovementSpace = Quaternion.Euler(0f, mainCam.eulerAngles.y, 0f);
		screenMovementForward = screenMovementSpace * Vector3.forward;
		screenMovementRight = screenMovementSpace * Vector3.right;

        // Player Movement and Model Direction
        if (!characterMotor.sidescroller)
        {
            direction = (screenMovementForward * v) + (screenMovementRight * h);
        }
        else
        {
            // In sidescroller mode only Horizontal moves the player, along world X; Vertical is
            // ignored for movement.
            direction = Vector3.right * h;
        }

        accelFactor = onSlipperySurface ? 1 : startingAccelFactor;

        // On the ground curAccel eases toward accel at accelFactor per second. In the air it
        // switches to airAccel at once.
        curAccel = grounded ? Mathf.Lerp(curAccel, accel, (Time.deltaTime * accelFactor)) : airAccel;
        curDecel = grounded ? decel : airDecel;
        curRotateSpeed = grounded ? rotateSpeed : airRotateSpeed;

        // On slippery ground, steering against the facing direction while moving faster than 4
        // units per second removes all acceleration. Reversing then cannot brake; only curDecel in
        // ManageSpeed slows the body.
        if (onSlipperySurface)
        {
            Vector3 fwd = transform.TransformDirection(Vector3.forward);

            if (Vector3.Dot(fwd, direction) < 0 && grounded)
            {
                if (rb.velocity.magnitude > 4.0f)
                {
                    curAccel = 0.0f;
                }
            }
        }

        moveDirection = transform.position + direction;

        // Gravity that OnCollisionStay turned off while standing still comes back once speed
        // reaches 2. The exceptions are a ledge hang and an active flying powerup.
        if (rb.velocity.magnitude >= 2.0f && !ledgeGrabbed && !flyingPowerupActive)
        {
            rb.useGravity = true;
        }
    }

    void HandleJumping()
    {
        // On moving platforms and with the flying powerup, the press gives one fixed 15-unit
        // upward impulse instead of the held jump. With the powerup active, flight begins 0.45
        // seconds later through JumpToFlyDelay. Both jumps need more than 0.1 seconds of ground
        // contact.
        if (input.GetButtonDown("Jump") && slope < slopeLimit && !ledgeGrabbed && !playerInWater && !nearWaterSurface && !groundPounding && grounded && groundedCount > 0.10f && !jumping)
        {
            if (flyingPowerupActive || onMovingPlatform)
            {
                SoundManager.PlaySFX(jumpSound, false, 0.0f, 0.75f, Random.Range(0.75f, 1.0f), transform.position);
                rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                rb.AddForce(Vector3.up * 15f, ForceMode.Impulse);
                if (flyingPowerupActive)
                {
                    StartCoroutine(JumpToFlyDelay());
                }
            }
        }

        // Single Jump (with an increase to jump height hold)
        if (input.GetButton("Jump") && !flyingPowerupActive && !onMovingPlatform && slope < slopeLimit && !ledgeGrabbed && !playerInWater && !nearWaterSurface && !groundPounding)
        {
            // The held jump starts with a small 1.25 impulse. While the button stays down and less
            // than jumpHeldLimit (0.3 s) of hold time has passed, jumpButtonPressed lets
            // HandleMovementFixed add jumpForce upward every physics step, so holding longer jumps
            // higher.
            if (grounded && groundedCount > 0.10f && !jumping)
            {
                SoundManager.PlaySFX(jumpSound, false, 0.0f, 0.75f, Random.Range(0.75f, 1.0f), transform.position);
                rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                rb.AddForce(Vector3.up * 1.25f, ForceMode.Impulse);
                jumping = true;
            }

            currentJumpHeldTime += Time.deltaTime;

            if (currentJumpHeldTime < jumpHeldLimit && jumping)
            {
                jumpButtonPressed = true;
            }
            else
            {
                jumpButtonPressed = false;
            }
        }

        // Releasing the button ends the extra lift at once, whatever hold time remains.
        if (input.GetButtonUp("Jump"))
        {
            jumpButtonPressed = false;
        }

        // Double Jump
        if (input.GetButtonDown("Jump") && !grounded && doubleJumpCount > 0 && !wallJumping && !ledgeGrabbed && !playerInWater && !gliding && !currentlyFlying && !groundPounding)
        {
            rb.useGravity = true;

            // Pushing the hold time past its limit stops any held-jump lift from adding to the
            // double jump.
            currentJumpHeldTime = jumpHeldLimit + 1;

            Jump(doubleJumpForce, doubleJumpSound);

            if (doubleJumpParticles)
            {
                Vector3 tempPos = transform.position;
                tempPos.y -= particleEffectAdjust;
                Transform jumpVFX = PoolManager.Pools["PoolManager"].Spawn(doubleJumpParticles.transform, tempPos, Quaternion.identity);
                PoolManager.Pools["PoolManager"].Despawn(jumpVFX, jumpVFX.GetComponent<ParticleSystem>().duration);
            }

            // A double jump is allowed only while doubleJumpCount is above zero. IsGrounded and
            // PlayerEnteredWater refill it.
            doubleJumpCount--;

            anim.SetBool("DoubleJump", true);
            // Air control is reset here, which undoes the halved airAccel and reduced
            // airRotateSpeed that a wall jump leaves behind.
            airAccel = startingAirAccel;
            if (characterMotor.sidescroller)
            {
                airRotateSpeed = startingAirRotateSpeed * rotateMultiplier;
            }
            else
            {
                airRotateSpeed = startingAirRotateSpeed;
            }
        }
    }

    void HandleDashing()
    {
        // The Glide button doubles as dash. While it is held outside water, flight, pounds and
        // attacks, the dash values apply whether grounded or not. The dust particles run only when
        // grounded and distanceToTarget is above 0.5, and element 0 stands for the emission state
        // of each whole array.
        if (input.GetButton("Glide") && !playerInWater && !currentlyFlying && !groundPounding && !attacking)
        {
            if (grounded && characterMotor.distanceToTarget > 0.5f)
            {
                if (glideParticles.Length != 0)
                {
                    if (!glideParticles[0].enableEmission)
                    {
                        for (int i = 0; i < glideParticles.Length; i++)
                        {
                            glideParticles[i].enableEmission = true;
                        }
                    }
                }

                if (dashParticles.Length != 0)
                {
                    if (!dashParticles[0].enableEmission)
                    {
                        for (int i = 0; i < dashParticles.Length; i++)
                        {
                            dashParticles[i].enableEmission = true;
                        }
                    }
                }
            }
            else
            {
                if (glideParticles.Length != 0)
                {
                    if (glideParticles[0].enableEmission)
                    {
                        for (int i = 0; i < glideParticles.Length; i++)
                        {
                            glideParticles[i].enableEmission = false;
                        }
                    }
                }

                if (dashParticles.Length != 0)
                {
                    if (dashParticles[0].enableEmission)
                    {
                        for (int i = 0; i < dashParticles.Length; i++)
                        {
                            dashParticles[i].enableEmission = false;
                        }
                    }
                }
            }

            anim.SetBool("Dashing", true);
            accel = dashAccel;
            airAccel = dashAirAccel;
            maxSpeed = dashSpeed;
            dashing = true;
        }
        else if (dashing)
        {
            // Letting go of Glide, or entering any blocking state, ends a running dash and
            // restores the base values.
            AbortDash();
        }
    }

    void HandleGliding()
    {
        // A glide starts only in the air with the button held and vertical speed below 0.5, that
        // is, falling or nearly so. Rising, swimming, flying or pounding cancel it.
        if (input.GetButton("Glide") && !grounded)
        {
            if (rb.velocity.y < 0.5f && !playerInWater && !currentlyFlying && !groundPounding)
            {
                if (!flyingGlidingSource.isPlaying)
                {
                    flyingGlidingSource.Play();
                }

                if (glideParticles.Length != 0)
                {
                    if (!glideParticles[0].enableEmission)
                    {
                        for (int i = 0; i < glideParticles.Length; i++)
                        {
                            glideParticles[i].enableEmission = true;
                        }
                    }
                }

                gliding = true;
            }
            else
            {
                AbortGlide();
            }
        }
        else if (gliding)
        {
            AbortGlide();
        }
    }

    void HandleGlidingFixed()
    {
        if (gliding)
        {
            // Each physics step discards vertical speed and adds glideSpeed along the body's local
            // down. The glide therefore sinks at a steady 1.5 units per second with the defaults
            // instead of accelerating under gravity.
            rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
            rb.AddRelativeForce(Vector3.down * glideSpeed, ForceMode.VelocityChange);
            anim.SetBool("Gliding", true);
        }
    }

    void HandleGroundPound()
    {
        // A first airborne Attack press only opens the second-press window. A second press while
        // it is still open starts the pound.
        if (input.GetButtonDown("Attack") && !grounded && !ledgeGrabbed && !playerInWater && !groundPounding && !dashing && !attacking)
        {
            if (!waitingSecondAttackPress)
            {
                waitingSecondAttackPress = true;
            }
            else
            {
                groundPounding = true;
                StartCoroutine(GroundPound());
            }
        }

        // If the window runs out with no second press, the first press is played as a normal
        // attack. The countdown pauses while flying, and the attack is held back until any running
        // attack clears.
        if (waitingSecondAttackPress && !currentlyFlying)
        {
            secondAttackPressDelay -= Time.deltaTime;

            if (secondAttackPressDelay <= 0.0f)
            {
                if (!attacking)
                {
                    waitingSecondAttackPress = false;
                    secondAttackPressDelay = originalsecondAttackDelay;
                    StartCoroutine(Attack());
                }
            }
        }
    }

    IEnumerator GroundPound()
    {
        // A pound started in flight first ends the flight, then waits 0.01 seconds.
        if (flyingPowerupActive && currentlyFlying)
        {
            TransitionFromFlight();
            yield return new WaitForSeconds(0.01f);
        }

        // Making the body kinematic holds it still in mid-air for flipPoundDelay (0.7 s) while the
        // flip plays. The hit box and a downward impulse of poundForce follow. IsGrounded handles
        // the landing and calls CancelGroundPound.
        rb.isKinematic = true;

        if (groundPoundFlipSound)
        {
            SoundManager.PlaySFX(groundPoundFlipSound, false, 0.00f, SoundManager.GetVolumeSFX() * 1.0f, 1.0f, transform.position);
        }

        anim.SetBool("GroundPounding", true);
        anim.Play("GroundPound");

        yield return new WaitForSeconds(flipPoundDelay);

        groundPoundBox.SetActive(true);

        rb.isKinematic = false;

        rb.AddForce(Vector3.up * -poundForce, ForceMode.Impulse);

        // Closing the second-press window here keeps HandleGroundPound from turning the finished
        // press into a normal attack after the landing.
        waitingSecondAttackPress = false;
        secondAttackPressDelay = originalsecondAttackDelay;
    }

    void HandleAttacking()
    {
        // Attacks are refused while the second-press window is open, so airborne Attack presses go
        // through HandleGroundPound. A press during a dash becomes a dash roll.
        if (input.GetButtonDown("Attack") && !waitingSecondAttackPress && !attacking && !ledgeGrabbed && !gliding && !playerInWater && !currentlyFlying && !inDialogArea && !groundPounding)
        {
            if (dashing)
            {
                StartCoroutine(DashAttack());
            }
            else
            {
                StartCoroutine(Attack());
            }
        }
    }

    public void AbortDash()
    {
        // Returns at once unless a dash is running, so calling it every frame has no effect.
        // Otherwise it resets the dash speeds to the starting values and stops both particle sets.
        if (!dashing) { return; }

        anim.SetBool("Dashing", false);
        accel = startingAccel;
        airAccel = startingAirAccel;
        maxSpeed = startingMaxSpeed;

        if (glideParticles.Length != 0)
        {
            if (glideParticles[0].enableEmission)
            {
                for (int i = 0; i < glideParticles.Length; i++)
                {
                    glideParticles[i].enableEmission = false;
                }
            }
        }

        if (dashParticles.Length != 0)
        {
            if (dashParticles[0].enableEmission)
            {
                for (int i = 0; i < dashParticles.Length; i++)
                {
                    dashParticles[i].enableEmission = false;
                }
            }
        }

        dashing = false;
    }

    public void AbortGlide()
    {
        // Returns at once unless a glide is running. Otherwise it clears the animation flag and
        // particles and stops the shared flying/gliding AudioSource.
        if (!gliding) { return; }

        anim.SetBool("Gliding", false);

        if (glideParticles.Length != 0)
        {
            if (glideParticles[0].enableEmission)
            {
                for (int i = 0; i < glideParticles.Length; i++)
                {
                    glideParticles[i].enableEmission = false;
                }
            }
        }

        flyingGlidingSource.Stop();

        gliding = false;
    }

    void HandleWallJumping()
    {
        if (!grounded)
        {
            RaycastHit hit;

            // A wall jump needs an airborne body with vertical speed below 2 and a non-Player
            // surface within 1 unit straight ahead. It is also blocked while gliding, hanging,
            // swimming, flying or dashing. Holding Glide in the air also sets dashing, so it
            // blocks wall jumps too.
            if (rb.velocity.y < 2.0f && !gliding && !ledgeGrabbed && !playerInWater && !currentlyFlying && !dashing && Physics.Raycast(transform.position, transform.forward, out hit, 1.0f) && !hit.transform.CompareTag("Player"))
            {
                // Only surfaces within 20 degrees of vertical (70 to 110) count as walls.
                float wallAngle = Vector3.Angle(hit.normal, Vector3.up);

                if (input.GetButtonDown("Jump") && wallAngle > 70.0f && wallAngle < 110.0f)
                {
                    wallJumping = true;
                    wallJumpTimer = 0.25f;

                    // In sidescroller mode the facing snaps between yaw 90 and 270, and air
                    // turning is switched off so the jump keeps that heading. For example, a yaw
                    // of 90 is below 200 and becomes 270.
                    if (characterMotor.sidescroller)
                    {
                        airRotateSpeed = 0.0f;

                        if (transform.localEulerAngles.y < 200.0f)
                        {
                            transform.rotation = Quaternion.Euler(new Vector3(transform.localEulerAngles.x, 270.0f, transform.localEulerAngles.z));
                        }
                        else
                        {
                            transform.rotation = Quaternion.Euler(new Vector3(transform.localEulerAngles.x, 90.0f, transform.localEulerAngles.z));
                        }
                    }
                    else
                    {
                        // In 3D the new heading is the forward vector mirrored off the wall and
                        // flattened. Facing (0,0,1) into a wall with normal (0,0,-1) gives
                        // (0,0,-1), straight back out. Air turning drops to one eighth so the body
                        // holds that line.
                        airRotateSpeed = startingAirRotateSpeed / 8;

                        Vector3 newDir = Vector3.Reflect(transform.forward, hit.normal);
                        newDir.y = 0;
                        transform.rotation = Quaternion.LookRotation(newDir);
                    }

                    anim.SetBool("DoubleJump", false);
                    anim.Play("WallJump");

                    if (wallJumpSound)
                    {
                        SoundManager.PlaySFX(wallJumpSound, false, 0.00f, SoundManager.GetVolumeSFX() * 1.0f, 1.0f, transform.position);
                    }

                    if (wallJumpParticles)
                    {
                        Vector3 tempPos = transform.position;
                        tempPos.y -= particleEffectAdjust;
                        Transform jumpVFX = PoolManager.Pools["PoolManager"].Spawn(wallJumpParticles.transform, tempPos, Quaternion.identity);
                        PoolManager.Pools["PoolManager"].Despawn(jumpVFX, jumpVFX.GetComponent<ParticleSystem>().duration);
                    }

                    // Air control is halved until a landing or double jump restores it. The push
                    // off the wall comes before Jump, which clears only vertical velocity before
                    // its upward impulse, so the sideways push is kept.
                    airAccel = startingAirAccel / 2.0f;
                    rb.AddForce(transform.forward * wallJumpForce, ForceMode.Impulse);
                    Jump(wallJumpHeight, wallJumpSound);
                }
            }
        }

        // wallJumping lasts 0.25 seconds, and the timer is then reloaded for the next wall jump.
        if (wallJumping)
        {
            if (wallJumpTimer > 0.0f)
            {
                wallJumpTimer -= Time.deltaTime;

                if (wallJumpTimer <= 0.0f)
                {
                    wallJumpTimer = 0.25f;
                    wallJumping = false;
                }
            }
        }
    }

    void HandleLedgeGrabbing()
    {
        if (canLedgeGrab && !ledgeGrabbed && !grounded && checkForLedge)
        {
            if (rb.velocity.y < 0.5f && !playerInWater && !currentlyFlying)
            {
                RaycastHit hit;
                // Two forward rays detect a ledge edge. The ray at ledgeHeightCheck above the
                // origin must hit a wall in ledgeGrabMask, and the ray 0.1 higher and 20 percent
                // longer must miss, which places the wall's top between them.
                bool hitWall = Physics.Raycast(new Vector3(transform.position.x, transform.position.y + ledgeHeightCheck, transform.position.z), transform.forward, out hit, ledgeCheckDistance, ledgeGrabMask);
                bool hitWallTop = Physics.Raycast(new Vector3(transform.position.x, transform.position.y + (ledgeHeightCheck + 0.1f), transform.position.z), transform.forward, ledgeCheckDistance * 1.2f, ledgeGrabMask);

                if (hitWall && !hitWallTop && !hit.transform.CompareTag("Player") && !hit.transform.CompareTag("Enemy"))
                {
                    canLedgeGrab = false;

                    // Yaw is set opposite the wall normal so the player faces the wall. A normal
                    // of (0,0,-1) gives Atan2(0, -1) = 180 degrees, and adding 180 makes 360,
                    // facing +Z into the wall.
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, Mathf.Atan2(hit.normal.x, hit.normal.z) * Mathf.Rad2Deg + 180.0f, transform.eulerAngles.z);
                    anim.Play("LedgeHang");
                    anim.SetBool("LedgeGrabbed", true);

                    ledgeGrabbed = true;

                    // All motion is frozen and turning disabled for the hang. The hang point is
                    // 0.8 below the ray hit and a third of a unit toward the wall, so with
                    // ledgeHeightCheck 1 the body rises by 0.2.
                    rb.constraints = RigidbodyConstraints.FreezeAll;
                    rotateSpeed = 0.0f;

                    transform.position = new Vector3(transform.position.x, (hit.point.y) - 0.8f, transform.position.z) + transform.forward / 3;

                    // On a moving platform the body is made kinematic and parented to it so it
                    // rides along. PullUpLedge and DropDownLedge unparent it.
                    if (hit.transform.CompareTag("MovingPlatform"))
                    {
                        rb.velocity = Vector3.zero;

                        grabbedMovingObj = true;
                        rb.isKinematic = true;

                        transform.parent = hit.transform;
                    }
                }
            }
        }

        // While hanging, Jump pulls up and Glide drops. transitioningLedge keeps presses during a
        // transition from starting another one.
        if (ledgeGrabbed && !transitioningLedge)
        {
            if (input.GetButtonDown("Jump"))
            {
                StartCoroutine(PullUpLedge());
            }

            if (input.GetButtonDown("Glide"))
            {
                StartCoroutine(DropDownLedge());
            }
        }
    }

    void HandleSwimming()
    {
		if (playerInWater)
		{
			// A stroke under water gives an upward impulse of waterSwimForce and raises
			// acceleration to 1.5 times the water value for 1.2 seconds. Another stroke is blocked
			// for swimDelay (0.2 s).
			if (input.GetButtonDown("Jump") && canSwim && !nearWaterSurface)
			{
				rb.AddForce(Vector3.up * waterSwimForce, ForceMode.Impulse);

                tempResetSwimAccel = true;
                tempSwimResetTimer = startingSwimResetTimer;

                accel = waterAccel * 1.5f;
                airAccel = (waterAccel) * 1.5f / waterAirAccelRatio;

                canSwim = false;
				StartCoroutine(DelaySwimAbility());
			}
			else if (input.GetButtonDown("Jump") && nearWaterSurface)
			{
                // At the surface, Jump clears vertical speed and leaves the water with a fixed
                // 14-unit jump. With the flying powerup, flight follows after 0.45 seconds.
                rb.useGravity = true;

                if (flyingPowerupActive)
                {
                    StartCoroutine(JumpToFlyDelay());
                }

                rb.velocity = new Vector3(rb.velocity.x, 0.0f, rb.velocity.z);

                Jump(14, jumpSound);
			}

			// When the boost timer expires, acceleration returns to the plain water values.
			if (tempResetSwimAccel)
			{
				tempSwimResetTimer -= Time.deltaTime;
				if (tempSwimResetTimer < 0.0f)
				{
					accel = waterAccel;
					airAccel = waterAccel / waterAirAccelRatio;
					tempResetSwimAccel = false;
				}
			}
		}
    }

    IEnumerator DelaySwimAbility()
    {
        yield return new WaitForSeconds(swimDelay);
        canSwim = true;
    }

    IEnumerator PullUpLedge()
    {
        transitioningLedge = true;

        // Constraints are rebuilt from scratch. Rotation stays frozen, and in sidescroller mode
        // the Z position does too, so the body stays on the 2D plane.
        if (characterMotor.sidescroller)
        {
            rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        }
        else
        {
            rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        }

        if (grabbedMovingObj)
        {
            transform.parent = null;
            grabbedMovingObj = false;
        }

        disableControl = true;
        anim.SetBool("LedgeGrabbed", false);

        rb.isKinematic = false;
        rb.useGravity = true;

        rotateSpeed = startingRotateSpeed;

        disableControl = false;

        // The climb is an upward impulse followed, after 0.55 seconds, by a forward push onto the
        // ledge. ledgeGrabbed stays set during the wait, which keeps the jump, double jump and
        // wall jump handlers from acting.
        rb.velocity = Vector3.zero;
        rb.AddForce(Vector3.up * ledgeJumpForce, ForceMode.Impulse);

        yield return new WaitForSeconds(0.55f);

        rb.AddForce(transform.forward * 2.25f, ForceMode.Impulse);

        canLedgeGrab = true;

        transitioningLedge = false;

        ledgeGrabbed = false;

        // After the pull-up, ledge detection pauses for one second.
        StartCoroutine(DelayLedgeGrab());
    }

    IEnumerator DropDownLedge()
    {
        transitioningLedge = true;

        if (characterMotor.sidescroller)
        {
            rb.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        }
        else
        {
            rb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        }

        if (grabbedMovingObj)
        {
            transform.parent = null;
            grabbedMovingObj = false;
        }

        anim.SetBool("LedgeGrabbed", false);
        rotateSpeed = startingRotateSpeed;

        rb.isKinematic = false;
        rb.useGravity = true;

        // Dropping pushes the body away from the wall with a small backward impulse. The hang
        // flags stay set for 0.35 seconds before the player is released.
        rb.AddForce(transform.forward * -1.5f, ForceMode.Impulse);

        yield return new WaitForSeconds(0.35f);

        transitioningLedge = false;
        ledgeGrabbed = false;

        disableControl = false;

        canLedgeGrab = true;

        StartCoroutine(DelayLedgeGrab());
    }

    IEnumerator DelayLedgeGrab()
    {
        checkForLedge = false;
        yield return new WaitForSeconds(1.0f);
        checkForLedge = true;
    }

    /// <summary>
    /// Turns the per-frame decisions into physics. Held-jump lift comes first, then either the
    /// dash-roll velocity lock or motor steering toward moveDirection with a speed cap. In flight
    /// only the flying speed cap applies.
    /// </summary>
    void HandleMovementFixed()
    {
        if (!currentlyFlying)
        {
            if (jumpButtonPressed)
            {
                rb.useGravity = true;
                rb.AddForce(Vector3.up * jumpForce, ForceMode.Force);
            }

            if (dashRolling)
            {
                rb.velocity = dashVelocity;
            }
            else
            {
                characterMotor.MoveTo(moveDirection, curAccel, 0.1f, true);

                if (characterMotor.distanceToTarget > 0.1f && !ledgeGrabbed)
                {
                    // The body turns toward the move direction only with stick input beyond 0.1,
                    // so it keeps its facing when coasting.
                    if (h > 0.1f || h < -0.1f || v > 0.1f || v < -0.1f)
                    {
                        characterMotor.RotateToDirection(moveDirection, curRotateSpeed * 5.0f, true);
                    }
                }

                // On a moving platform the speed cap is skipped, so ManageSpeed does not slow the
                // copied platform velocity.
                if (!onMovingPlatform)
                {
                    characterMotor.ManageSpeed(curDecel, maxSpeed, true);
                }
            }
        }

        if (currentlyFlying)
        {
            characterMotor.ManageSpeed(curDecel, flyingMaxSpeed, false);
        }
    }

    void OnCollisionStay(Collision col)
    {
        // Only Untagged colliders can pin the player. When grounded with no input on walkable
        // ground and moving slower than 2, gravity is turned off and velocity zeroed so the body
        // rests without sliding down slopes. HandleMovement or OnCollisionExit turn gravity back
        // on.
        if (!col.collider.CompareTag("Untagged")) { return; }

        if (grounded)
        {
            if (direction.magnitude == 0 && slope < slopeLimit)
            {
                if (rb.velocity.magnitude < 2.0f)
                {
                    rb.useGravity = false;
                    rb.velocity = Vector3.zero;
                }
            }
        }
    }

    void OnCollisionExit(Collision col)
    {
        // Leaving any collider restores gravity, except while hanging from a ledge or holding the
        // flying powerup, where gravity is set by those states.
        if (!rb.useGravity && !ledgeGrabbed && !flyingPowerupActive)
        {
            rb.useGravity = true;
        }
    }

    /// <summary>
    /// Entering water stores the surface height for the ripples, ends a ground pound and any
    /// flight, refills the double jump and switches to water acceleration.
    /// </summary>
    public void PlayerEnteredWater(float surface)
    {
		waterSurface = surface;
		
		CancelGroundPound();

        if (currentlyFlying)
        {
            TransitionFromFlight();
        }

        playerInWater = true;
        doubleJumpCount = 1;
        anim.SetBool("DoubleJump", false);
        anim.SetBool("Swimming", true);
        accel = waterAccel;
        airAccel = (waterAccel / waterAirAccelRatio);
		anim.SetFloat("RunSpeed", waterSpeedMultiplier);
    }

    /// <summary>
    /// Leaving water drops the swim boost and the surface flag and restores land acceleration.
    /// </summary>
    public void PlayerLeftWater()
    {
        tempResetSwimAccel = false;
        anim.SetBool("Swimming", false);
        playerInWater = false;
		nearWaterSurface = false;
        accel = startingAccel;
        airAccel = startingAirAccel;
    }

    public void ToggleWaterAnimBool(bool enabling)
    {
        anim.SetBool("Swimming", enabling);
    }

    /// <summary>
    /// groundedCount and airCount are running totals of physics-step time spent grounded and
    /// airborne, and each one resets the other. groundedCount gates the ground jump (over 0.1 s),
    /// the landing effects (under 0.1 s), the pound landing (over 0.05 s) and the late jump reset
    /// (over 1 s).
    /// </summary>
    private float groundedCount;
    private Transform[] floorCheckers;
    private float airCount;
    bool IsGrounded()
    {
        // The first floor checker whose downward ray hits within groundedCheckDistance decides the
        // result, and later checkers are skipped.
        foreach (Transform origin in floorCheckers)
        {
            RaycastHit hit;

            if (Physics.Raycast(origin.position, Vector3.down, out hit, groundedCheckDistance))
            {
                groundedCount += Time.deltaTime;
                airCount = 0f;
                slope = Vector3.Angle(hit.normal, Vector3.up);

                // A hit that is too steep reports not grounded and pushes the body down by
                // slideAmount. It returns before the airborne bookkeeping, so airCount, the
                // collider material and the model tilt stay as they were, and groundedCount keeps
                // the time just added.
                if (slope > slopeLimit)
                {
                    rb.AddForce(new Vector3(0, -slideAmount, 0), ForceMode.Force);
                    return false;
                }

                // The model is tilted to match the ground by projecting its forward onto the
                // surface plane. Forward (0,0,1) on a normal of (0,0.707,0.707) becomes
                // (0,-0.5,0.5), pointing down the slope. Local yaw is then zeroed, so the model
                // only pitches and rolls while the parent keeps the heading.
                Vector3 newDir = playerModel.transform.forward - Vector3.Dot(playerModel.transform.forward, hit.normal) * hit.normal;
                playerModel.transform.rotation = Quaternion.Slerp(playerModel.transform.rotation, Quaternion.LookRotation(newDir, hit.normal), Time.deltaTime * 4);
                playerModel.transform.localEulerAngles = new Vector3(playerModel.transform.localEulerAngles.x, 0, playerModel.transform.localEulerAngles.z);

                if (mainCollider.material != standardMat)
                {
                    mainCollider.material = standardMat;
                }

                // A pound ends once the player has been grounded for more than 0.05 seconds, with
                // the landing sound and particles.
                if (groundPounding && groundedCount > 0.05f)
                {
                    if (groundPoundLandSound)
                    {
                        SoundManager.PlaySFX(groundPoundLandSound, false, 0.00f, SoundManager.GetVolumeSFX() * 1.0f, Random.Range(0.8f, 1.1f), transform.position);
                    }

                    if (groundPoundParticles)
                    {
                        Transform poundVFX = PoolManager.Pools["PoolManager"].Spawn(groundPoundParticles.transform, transform.position, Quaternion.Euler(new Vector3(-90.0f, transform.localEulerAngles.y, 0.0f)));
                        PoolManager.Pools["PoolManager"].Despawn(poundVFX, poundVFX.GetComponent<ParticleSystem>().duration);
                    }

                    if (flyingPowerupActive && currentlyFlying)
                    {
                        TransitionFromFlight();
                    }

                    CancelGroundPound();
                }

                // Standing on an Enemy while not rising (vertical speed below 0.05) and not
                // pounding tells the enemy it was bounced on. It also deals 1 damage unless the
                // enemy is immune. This repeats every physics step the contact lasts.
                if (hit.transform.CompareTag("Enemy") && rb.velocity.y < 0.05 && !groundPounding)
                {
                    enemyAI = hit.transform.GetComponent<EnemyAI>();
                    enemyAI.BouncedOn();
                    onEnemyBounce++;
                    anim.Play("Flip");

                    if (!enemyAI.immuneToBounceAttack)
                    {
                        dealDamage.Attack(hit.transform.gameObject, 1, 0);
                    }
                }
                else
                {
                    onEnemyBounce = 0;
                }

                if (hit.transform.CompareTag("Slippery"))
                {
                    onSlipperySurface = true;
                }
                else
                {
                    onSlipperySurface = false;
                }

                // The platform's Rigidbody velocity is copied only while the player is not
                // steering (distanceToTarget below 0.1). The platform must carry a Rigidbody.
                if (hit.transform.CompareTag("MovingPlatform") && characterMotor.distanceToTarget < 0.1f)
                {
                    onMovingPlatform = true;
                    rb.velocity = hit.transform.GetComponent<Rigidbody>().velocity;
                }
                else
                {
                    onMovingPlatform = false;
                }

                // Landing effects and the full jump reset run within the first 0.1 seconds of
                // ground contact. They need the preceding airtime to have passed 0.3 seconds and
                // the body not to be rising faster than 1. playLandEffects then stays off until
                // the next long fall.
                if (playLandEffects)
                {
                    if (groundedCount < 0.10 && groundedCount > 0)
                    {
                        if (rb.velocity.y < 1f)
                        {
                            if (landSound && !ignoreLandSound)
                            {
                                SoundManager.PlaySFX(landSound, false, 0.00f, SoundManager.GetVolumeSFX() * 1.0f, 1.0f, transform.position);
                            }

                            if (landingParticles)
                            {
                                Vector3 tempPos = transform.position;
                                tempPos.y -= particleEffectAdjust;
                                Transform landVFX = PoolManager.Pools["PoolManager"].Spawn(landingParticles.transform, tempPos, Quaternion.identity);
                                PoolManager.Pools["PoolManager"].Despawn(landVFX, landVFX.GetComponent<ParticleSystem>().duration);
                            }

                            jumping = false;
                            currentJumpHeldTime = 0;

                            doubleJumpCount = 1;

                            anim.SetBool("DoubleJump", false);
                            if (!playerInWater)
                            {
                                airAccel = startingAirAccel;
                            }
                            if (characterMotor.sidescroller)
                            {
                                airRotateSpeed = startingAirRotateSpeed * rotateMultiplier;
                            }
                            else
                            {
                                airRotateSpeed = startingAirRotateSpeed;
                            }

                            playLandEffects = false;
                        }
                    }
                }

                // A jump that ended without the landing branch, such as a short hop, has its state
                // cleared only after more than one second on the ground with the button up. Until
                // then jumping stays set and the ground jump is refused.
                if (jumping)
                {
                    if (!jumpButtonPressed)
                    {
                        if (groundedCount > 1.0f)
                        {
                            jumping = false;
                            currentJumpHeldTime = 0;
                            doubleJumpCount = 1;
                            anim.SetBool("DoubleJump", false);
                        }
                    }
                }

                // Touching ground ends active flight, but the powerup itself keeps running until
                // its timer expires.
                if (flyingPowerupActive)
                {
                    if (currentlyFlying)
                    {
                        TransitionFromFlight();
                    }
                }

                return true;
            }
        }

        // Once airborne, the ground-only states are cleared and the collider takes airbornMat.
        // Landing effects are armed after 0.3 seconds in the air, and the model eases back to its
        // untilted local rotation.
        airCount += Time.deltaTime;

        groundedCount = 0f;
        onMovingPlatform = false;
        onSlipperySurface = false;

        if (mainCollider.material != airbornMat)
        {
            mainCollider.material = airbornMat;
        }

        if (airCount > 0.3f)
        {
            playLandEffects = true;
        }

        playerModel.transform.localRotation = Quaternion.Slerp(playerModel.transform.localRotation, Quaternion.Euler(Vector3.zero), Time.deltaTime * 10.0f);

        return false;
    }

    /// <summary>
    /// Clears the pound animation flag, the hit box and the state flag. It does not touch the
    /// Rigidbody.
    /// </summary>
    public void CancelGroundPound()
    {
        anim.SetBool("GroundPounding", false);
        groundPoundBox.SetActive(false);
        groundPounding = false;
    }

    /// <summary>
    /// Shared by the double, wall and water-exit jumps. The jumpForce parameter hides the field of
    /// the same name. Vertical speed is cleared first so the impulse gives the same lift whether
    /// falling or rising, and the force is in local up.
    /// </summary>
    public void Jump(float jumpForce, AudioClip sound)
    {
        if (sound)
        {
            SoundManager.PlaySFX(sound, false, 0.00f, SoundManager.GetVolumeSFX() * 1.0f, 1.0f, transform.position);
        }

        rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);

        rb.AddRelativeForce(Vector3.up * jumpForce, ForceMode.Impulse);
    }

    void HandleFootstepSounds()
    {
        RaycastHit hit;

        // A step plays only when distanceToTarget is above 0.3, the player is grounded and out of
        // water, and the previous step's delay has passed. The ray uses ledgeGrabMask to find the
        // surface underfoot.
        if (characterMotor.distanceToTarget > 0.3f && grounded && movingSound && !playerInWater)
        {
            if (Physics.Raycast(transform.position, Vector3.down, out hit, 1.5f, ledgeGrabMask))
            {
                CheckTextureSurface(hit);
            }
        }
    }

    [Header("Footstep Sounds")]
    public TextureGroup[] textureFootstepSounds;
    /// <summary>
    /// Maps a ground texture, matched by name, to its own step clips and pitch range.
    /// </summary>
    [System.Serializable]
    public class TextureGroup
    {
        public Texture2D texture;
        public AudioClip[] stepSounds;
        public float pitchMin = 0.75f;
        public float pitchMax = 1.0f;
    }

    void CheckTextureSurface(RaycastHit hit)
    {
        string name = "Default";
        // Colliders without a Renderer, or with a Hazard component, use the name Default. Any
        // other collider here must also have a MeshFilter and a MeshRenderer with a material for
        // each submesh.
        if (hit.collider.GetComponent<Renderer>() && !hit.collider.GetComponent<Hazard>())
        {
            Mesh mesh = hit.collider.GetComponent<MeshFilter>().sharedMesh;
            // Finds the submesh of the hit triangle by subtracting each submesh's index count.
            // triangleIndex 5 gives index 15; a first submesh with 12 indices leaves 3, and if the
            // second has more than 3 the loop stops with texNum 1, the second material.
            int polyNum = hit.triangleIndex * 3;
            int texNum = 0;
            for (int i = 0; i < mesh.subMeshCount; i++)
            {
                int size = mesh.GetTriangles(i).Length;
                if (size > polyNum)
                {
                    break;
                }
                polyNum -= size;
                texNum++;
            }

            if (hit.collider.GetComponent<MeshRenderer>().sharedMaterials[texNum].mainTexture)
            {
                name = hit.collider.GetComponent<MeshRenderer>().sharedMaterials[texNum].mainTexture.name;
            }
        }

        PlayAppropriateFootstepSound(name);
    }

    [SerializeField]
    private AudioClip[] defaultFootstepSounds;
    void PlayAppropriateFootstepSound(string texName)
    {
        // Starts from a random default clip and pitch, then overrides them for every TextureGroup
        // whose texture name matches, so a later match wins; groups with no clips are skipped.
        // defaultFootstepSounds must not be empty, because Random.Range with ints excludes the
        // upper bound.
        AudioClip soundToUse = defaultFootstepSounds[Random.Range(0, defaultFootstepSounds.Length)];
        // The delay before the next step shrinks with speed: 0.25 / 0.5 = 0.5 seconds and 0.25 /
        // 1.25 = 0.2 seconds. The 0.3 threshold in HandleFootstepSounds caps it near 0.83 seconds.
        // Dashing fixes it at 0.25 / 1.7 ≈ 0.15.
        float delay = footstepDelay / characterMotor.distanceToTarget;
        float pitch = Random.Range(defaultPitchMin, defaultPitchMax);

        if (dashing)
        {
            delay = footstepDelay / 1.7f;
        }

        for (int j = 0; j < textureFootstepSounds.Length; j++)
        {
            if (textureFootstepSounds[j].texture.name == texName)
            {
                if (textureFootstepSounds[j].stepSounds.Length != 0)
                {
                    soundToUse = textureFootstepSounds[j].stepSounds[Random.Range(0, textureFootstepSounds[j].stepSounds.Length)];
                    pitch = Random.Range(textureFootstepSounds[j].pitchMin, textureFootstepSounds[j].pitchMax);
                }
            }
        }

        SoundManager.PlaySFX(soundToUse, false, 0.0f, SoundManager.GetVolumeSFX() * 0.5f, pitch, transform.position);

        movingSound = false;
        StartCoroutine(WaitForMovingSound(delay));
    }

    IEnumerator WaitForMovingSound(float delay)
    {
        yield return new WaitForSeconds(delay);
        movingSound = true;
    }

    void HandlePowerupTimers()
    {
        // Both powerups count down in frame time. When a timer passes zero, the matching cancel
        // method ends the powerup.
        if (flyingPowerupActive)
        {
            flyingLength -= Time.deltaTime;

            if (flyingLength < 0.0f)
            {
                CancelFlyingPowerup();
            }
        }

        if (invincibilityActive)
        {
            invincibilityDuration -= Time.deltaTime;

            if (invincibilityDuration < 0.0f)
            {
                CancelInvincibilityPowerup();
            }
        }
    }

    /// <summary>
    /// Restarts the full flight time. In the air, flight begins at once. On the ground it waits for
    /// a jump, which reaches TransitionToFlight through JumpToFlyDelay.
    /// </summary>
    public void ActivateFlyingPowerup()
    {
        flyingLength = startingFlyingLength;
        flyingPowerupActive = true;

        if (!grounded)
        {
            TransitionToFlight();
        }
    }

    /// <summary>
    /// Both material slots show the invincibility material. The timer is not reset here but by
    /// CancelInvincibilityPowerup, so reactivating during a run continues the remaining time.
    /// </summary>
    public void ActivateInvincibilityPowerup()
    {
        invincibilityActive = true;
        invincibilityBox.SetActive(true);

        Material[] mats = new Material[] { invincibilityMaterial, invincibilityMaterial };
        playerRenderer.materials = mats;
    }

    public void CancelInvincibilityPowerup()
    {
        invincibilityBox.SetActive(false);
        invincibilityDuration = startingInvincibilityDuration;
        Material[] mats = new Material[] { playerMat1, playerMat2 };
        playerRenderer.materials = mats;
        invincibilityActive = false;
    }

    IEnumerator JumpToFlyDelay()
    {
        yield return new WaitForSeconds(0.45f);
        TransitionToFlight();
    }

    /// <summary>
    /// Flight cancels vertical speed and gravity. The camera follow target's rotation is saved and
    /// locked so TransitionFromFlight or CancelFlyingPowerup can restore it.
    /// </summary>
    void TransitionToFlight()
    {
        rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.z);
        anim.SetBool("FlyingActive", true);
        rb.useGravity = false;
        camFollow.preFlyingRotation = camFollow.followTarget.rotation;
        camFollow.lockRotation = true;
        flyingGlidingSource.Play();
        leftTrail.Emit = true;
        rightTrail.Emit = true;
        currentlyFlying = true;
    }

    /// <summary>
    /// Leaves flight but keeps the powerup active, so a later jump can start flight again.
    /// </summary>
    void TransitionFromFlight()
    {
        anim.SetBool("FlyingActive", false);
        rb.useGravity = true;
        camFollow.lockRotation = false;
        camFollow.followTarget.rotation = camFollow.preFlyingRotation;
        flyingGlidingSource.Stop();
        leftTrail.Emit = false;
        rightTrail.Emit = false;
        currentlyFlying = false;
    }

    /// <summary>
    /// Ends the powerup for good, with expiry particles and sound. The flight sound is stopped only
    /// when flying, since the same AudioSource also carries the glide loop.
    /// </summary>
    void CancelFlyingPowerup()
    {
        anim.SetBool("FlyingActive", false);
        rb.useGravity = true;
        camFollow.lockRotation = false;
        camFollow.followTarget.rotation = camFollow.preFlyingRotation;
        leftTrail.Emit = false;
        rightTrail.Emit = false;

        if (powerupExpiredParticles)
        {
            Transform powerExpire = PoolManager.Pools["PoolManager"].Spawn(powerupExpiredParticles.transform, transform.position, Quaternion.identity);
            PoolManager.Pools["PoolManager"].Despawn(powerExpire, powerExpire.GetComponent<ParticleSystem>().duration);
        }

        if (powerupExpiredSound)
        {
            SoundManager.PlaySFX(powerupExpiredSound, false, 0.00f, SoundManager.GetVolumeSFX() * 1.0f, 1.0f, transform.position);
        }

        if (currentlyFlying)
        {
            flyingGlidingSource.Stop();
        }
        currentlyFlying = false;

        flyingPowerupActive = false;
    }

    void HandleWaterRipples()
    {
		// Ripples need at least one system. The first one is lifted to the stored waterSurface
		// height while swimming at the surface and moving, and it returns to its local origin when
		// emission stops.
		if (playerInWater && nearWaterSurface && characterMotor.distanceToTarget > 0.2f)
		{
			if (!waterRipples[0].enableEmission)
			{
			    for (int i = 0; i < waterRipples.Length; i++)
			    {
				    waterRipples[i].enableEmission = true;
			    }
			}
			
			Vector3 ripplePos = waterRipples[0].transform.position;
			ripplePos.y = waterSurface;
			
			waterRipples[0].transform.position = ripplePos;
		}
		else
		{
		    if (waterRipples[0].enableEmission)
		    {
				waterRipples[0].transform.localPosition = Vector3.zero;
				
			    for (int i = 0; i < waterRipples.Length; i++)
			    {
				    waterRipples[i].enableEmission = false;
			    }
		    }
		}
    }

    /// <summary>
    /// A 0.45-second swing on animator layer 1 with the attack hit box on. Acceleration is halved
    /// here and restored afterward only out of water. attacking clears only after a further
    /// end-of-frame wait.
    /// </summary>
    IEnumerator Attack()
    {
        attacking = true;

        accel = startingAccel / 2;
        airAccel = startingAirAccel / 2;

        anim.SetLayerWeight(1, 1.0f);
        anim.Play("Attack", 1);

        attackBox.SetActive(true);

        if (attackSound)
        {
            SoundManager.PlaySFX(attackSound, false, 0.00f, SoundManager.GetVolumeSFX() * 1.0f, Random.Range(1.0f, 1.25f), transform.position);
        }

        attackBox.GetComponentInChildren<ParticleSystem>().Play();

        yield return new WaitForSeconds(0.45f);

        attackBox.SetActive(false);

        anim.SetLayerWeight(1, 0.0f);

        if (!playerInWater)
        {
            accel = startingAccel;
            airAccel = startingAirAccel;
        }

        yield return new WaitForEndOfFrame();

        attacking = false;
    }

    /// <summary>
    /// The dash roll locks in the velocity at the press for 0.45 seconds through dashRolling, which
    /// HandleMovementFixed applies in place of motor steering. The hit box stays on for the same
    /// time.
    /// </summary>
    IEnumerator DashAttack()
    {
        attacking = true;
        dashRolling = true;
        dashVelocity = rb.velocity;

        anim.Play("DashRoll");
        attackBox.SetActive(true);

        if (attackSound)
        {
            SoundManager.PlaySFX(attackSound, false, 0.00f, SoundManager.GetVolumeSFX() * 1.0f, Random.Range(1.0f, 1.25f), transform.position);
        }

        yield return new WaitForSeconds(0.45f);

        attackBox.SetActive(false);

        yield return new WaitForEndOfFrame();

        attacking = false;
        dashRolling = false;
    }
	
	/// <summary>
	/// Sidescroller mode scales both turn rates by rotateMultiplier: 0.7 × 2.5 = 1.75 on the ground
	/// and 0.4 × 2.5 = 1.0 in the air. 3D mode uses the starting values.
	/// </summary>
	public void ToggleSidescrollRotateSpeed(bool switchToSidescroller)
    {
        if (switchToSidescroller)
        {
            rotateSpeed = startingRotateSpeed * rotateMultiplier;
            airRotateSpeed = startingAirRotateSpeed  * rotateMultiplier;
        }
        else
        {
            rotateSpeed = startingRotateSpeed;
            airRotateSpeed = startingAirRotateSpeed;
        }
    }
}
