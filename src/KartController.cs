/*
 * FixedUpdate works on the horizontal velocity alone. It steers while rolling, removes sideways
 * slide, adds thrust or coasts, caps the speed at maxSpeed times speedMultiplier, and then puts
 * the vertical speed back. Boosts and penalties run one shared coroutine that sets
 * speedMultiplier, holds it, and eases it back to 1. Spin and Wiggle turn the body from
 * coroutines; while a spin runs, FixedUpdate skips steering, grip and thrust and only slows down.
 */
using System.Collections;
using UnityEngine;

// Drives the kart's Rigidbody from Thrust and Steering (set by KartInput) while canDrive, and
// plays the track items' effects: jumps, speed boosts and penalties, spins and wiggles.
[RequireComponent(typeof(Rigidbody))]
public class KartController : MonoBehaviour
{
    public float Thrust { get; set; }
    public float Steering { get; set; }
    [HideInInspector]
    public bool canDrive;

    [Header("Driving")]
    [SerializeField]
    private float acceleration = 25f;
    [SerializeField]
    private float maxSpeed = 20f;
    [SerializeField]
    private float steerSpeed = 120f;
    [SerializeField]
    private float grip = 8f;
    [SerializeField]
    private float coastDecel = 1.5f;
    [SerializeField]
    private float jumpVelocity = 8f;

    [Header("Speed Effects")]
    [SerializeField]
    private float boostAmount = 1.5f;
    [SerializeField]
    private float boostTime = 2f;
    [SerializeField]
    private float boostRecovery = 1f;
    [SerializeField]
    private float penaltyAmount = 0.5f;
    [SerializeField]
    private float penaltyTime = 1.5f;
    [SerializeField]
    private float penaltyRecovery = 1f;
    [SerializeField]
    private float spinTurnsPerSecond = 1.5f;
    [SerializeField]
    private float spinDecel = 1.5f;
    [SerializeField]
    private float wiggleAngle = 20f;
    [SerializeField]
    private float wiggleFrequency = 4f;

    [Header("Object Assignments")]
    public Renderer[] kartRenderers;
    public GameObject playerModel;
    public AudioSource kartSource;
    public Transform exitTransform;
    public GameObject respawnParticles;

    [HideInInspector]
    public Vector3 startingPosition;
    [HideInInspector]
    public Quaternion startingRotation;

    private Rigidbody rb;
    private float speedMultiplier = 1f;
    private Coroutine speedRoutine;
    private bool spinning;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    void Start()
    {
        startingPosition = transform.position;
        startingRotation = transform.rotation;
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step, so the examples below assume
        // Unity's default of 0.02 s.
        float dt = Time.deltaTime;
        Vector3 velocity = rb.velocity;
        Vector3 flat = new Vector3(velocity.x, 0f, velocity.z);

        // Steering turns the kart only while it rolls, reversed when going backwards.
        float forwardSpeed = Vector3.Dot(flat, transform.forward);
        if (canDrive && !spinning && Mathf.Abs(forwardSpeed) > 0.5f)
        {
            // Steering 1 at steerSpeed 120 turns 2.4° per step; Mathf.Sign flips the turn when
            // rolling backwards.
            transform.Rotate(new Vector3(0f, Steering * steerSpeed * Mathf.Sign(forwardSpeed) * dt, 0f));
        }

        Vector3 forward = transform.forward;
        forward.y = 0f;
        forward = forward.normalized;

        if (spinning)
        {
            // A spin only bleeds speed: spinDecel 1.5 removes 3% of the flat velocity per step.
            flat -= flat * spinDecel * dt;
        }
        else
        {
            // Grip takes away sideways sliding, so the kart goes where it points.
            flat -= (flat - forward * Vector3.Dot(flat, forward)) * grip * dt;

            if (canDrive && Thrust != 0f)
            {
                // Thrust 1 adds 25 × speedMultiplier × 0.02 = 0.5 m/s per step at normal speed;
                // with no input, or with canDrive false, the kart coasts down 3% per step instead.
                flat += forward * (Thrust * acceleration * speedMultiplier * dt);
            }
            else
            {
                flat -= flat * coastDecel * dt;
            }
        }

        // speedMultiplier scales the cap too: a 1.5 boost allows 30, and a 0.5 penalty clamps the
        // speed to 10 at once.
        float topSpeed = maxSpeed * speedMultiplier;
        if (flat.magnitude > topSpeed)
        {
            flat = flat.normalized * topSpeed;
        }

        // Vertical speed stays with physics, so gravity and Jump are left untouched.
        rb.velocity = new Vector3(flat.x, velocity.y, flat.z);
    }

    public void Jump(float amount)
    {
        // amount scales jumpVelocity: 1 gives an 8 m/s upward kick, added to the current vertical
        // speed.
        rb.AddForce(Vector3.up * jumpVelocity * amount, ForceMode.VelocityChange);
    }

    public void SpeedBoost()
    {
        SpeedBoost(boostAmount, boostTime, boostRecovery);
    }

    public void SpeedBoost(float amount, float time, float recovery)
    {
        ChangeSpeed(amount, time, recovery);
    }

    public void SpeedPenalty()
    {
        SpeedPenalty(penaltyAmount, penaltyTime, penaltyRecovery);
    }

    public void SpeedPenalty(float amount, float time, float recovery)
    {
        ChangeSpeed(amount, time, recovery);
    }

    void ChangeSpeed(float amount, float time, float recovery)
    {
        // A new boost or penalty replaces the one running.
        if (speedRoutine != null)
        {
            StopCoroutine(speedRoutine);
        }
        // The handle is kept so that the next change can stop this one.
        speedRoutine = StartCoroutine(SpeedChange(amount, time, recovery));
    }

    IEnumerator SpeedChange(float amount, float time, float recovery)
    {
        speedMultiplier = amount;
        yield return new WaitForSeconds(time);

        // Example: amount 1.5 and recovery 1 give 1.25 after half a second; recovery 0 skips the
        // loop and snaps to 1.
        for (float t = 0f; t < recovery; t += Time.deltaTime)
        {
            speedMultiplier = Mathf.Lerp(amount, 1f, t / recovery);
            yield return null;
        }

        speedMultiplier = 1f;
        speedRoutine = null;
    }

    public void Spin(float time)
    {
        StartCoroutine(SpinRoutine(time));
    }

    // Whole turns over the time, ending on the heading it started with.
    IEnumerator SpinRoutine(float time)
    {
        // A spin already running carries on; a second one would start from a sideways heading.
        if (spinning)
        {
            yield break;
        }

        spinning = true;
        float startYaw = transform.eulerAngles.y;
        // Turns are rounded from time × spinTurnsPerSecond, with at least one: 2 s at 1.5 gives 3
        // turns (1080°), and 0.2 s still gives 360°.
        float degrees = 360f * Mathf.Max(1f, Mathf.Round(time * spinTurnsPerSecond));

        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            // The yaw is set outright each frame, overriding any other turning made between
            // frames.
            SetYaw(startYaw + degrees * t / time);
            yield return null;
        }

        SetYaw(startYaw);
        spinning = false;
    }

    public void Wiggle(float time)
    {
        StartCoroutine(WiggleRoutine(time));
    }

    // Swings the yaw from side to side around the kart's own heading, settling back at the end.
    IEnumerator WiggleRoutine(float time)
    {
        // applied is the offset already added, so each frame rotates only by the change and keeps
        // any steering done in between.
        float applied = 0f;

        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            // wiggleFrequency 4 gives four swings a second, and the 20° amplitude fades linearly
            // to 0 by the end of time.
            float angle = wiggleAngle * Mathf.Sin(t * wiggleFrequency * 2f * Mathf.PI) * (1f - t / time);
            transform.Rotate(new Vector3(0f, angle - applied, 0f));
            applied = angle;
            yield return null;
        }

        transform.Rotate(new Vector3(0f, -applied, 0f));
    }

    void SetYaw(float yaw)
    {
        Vector3 euler = transform.eulerAngles;
        transform.rotation = Quaternion.Euler(euler.x, yaw, euler.z);
    }
}
