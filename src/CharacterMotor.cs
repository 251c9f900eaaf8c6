using UnityEngine;

// Moves and turns a Rigidbody character: the player, the racing NPC and others.
[RequireComponent(typeof(Rigidbody))]
public class CharacterMotor : MonoBehaviour
{
    public bool sidescroller;
    [HideInInspector]
    public float distanceToTarget;

    private Rigidbody rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody>();

        if (sidescroller)
        {
            rb.constraints |= RigidbodyConstraints.FreezePositionZ;
        }
    }

    // Pushes toward destination until within stopDistance; returns whether it has arrived.
    public bool MoveTo(Vector3 destination, float acceleration, float stopDistance, bool ignoreY = false)
    {
        Vector3 relative = destination - transform.position;
        if (ignoreY)
        {
            relative.y = 0f;
        }

        distanceToTarget = relative.magnitude;

        if (distanceToTarget <= stopDistance)
        {
            return true;
        }

        rb.AddForce(relative.normalized * acceleration * Time.deltaTime, ForceMode.VelocityChange);
        return false;
    }

    public void RotateToDirection(Vector3 lookDir, float turnSpeed, bool ignoreY)
    {
        Vector3 dir = lookDir - transform.position;
        if (ignoreY)
        {
            dir.y = 0f;
        }

        Turn(dir, turnSpeed);
    }

    public void RotateToVelocity(float turnSpeed, bool ignoreY = true)
    {
        Vector3 dir = rb.velocity;
        if (ignoreY)
        {
            dir.y = 0f;
        }

        Turn(dir, turnSpeed);
    }

    void Turn(Vector3 dir, float turnSpeed)
    {
        // No heading to turn to when there is no direction.
        if (dir.sqrMagnitude > 0.0001f)
        {
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir), turnSpeed * Time.deltaTime);
        }
    }

    // Slows the (flat, with ignoreY) velocity by deceleration per second and caps it at maxSpeed.
    public void ManageSpeed(float deceleration, float maxSpeed, bool ignoreY = true)
    {
        Vector3 velocity = rb.velocity;
        Vector3 managed = velocity;
        if (ignoreY)
        {
            managed.y = 0f;
        }

        Vector3 slowed = managed * (1f - deceleration * Time.deltaTime);
        if (slowed.magnitude > maxSpeed)
        {
            slowed = slowed.normalized * maxSpeed;
        }

        rb.velocity = velocity - managed + slowed;
    }

    public void ToggleSidescroller(bool on, Vector3 cameraOffset)
    {
        sidescroller = on;

        RigidbodyConstraints freeze = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        rb.constraints = on ? freeze | RigidbodyConstraints.FreezePositionZ : freeze;

        CameraFollow camFollow = Camera.main.GetComponent<CameraFollow>();
        camFollow.targetOffset = cameraOffset;
        if (on)
        {
            // The sidescroller moves along world X, so the camera faces world forward.
            camFollow.followTarget.rotation = Quaternion.identity;
        }

        PlayerMove player = GetComponent<PlayerMove>();
        if (player)
        {
            player.ToggleSidescrollRotateSpeed(on);
        }
    }
}
